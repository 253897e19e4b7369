/*
 * Checks Form1's start, the settings tab, adding, switching and deleting tabs, and the blank
 * screen of a new pane. Each test drives the form as a user does, through App.Click, App.AddTab
 * and queued dialog handlers. The start tests first write setting.json or tabData.dat into a fresh
 * work folder, which App.Start makes the current folder before Form1 is built. Message box texts
 * are read from Ui.Messages. It is cleared before the action under test, so a box from an earlier
 * step can't satisfy the wait.
 */
using System.Text.Json;
using Common.Control.Web;
using Common.Window;
using WatchBrowser.Model;

namespace WatchBrowser.Tests
{
    /// <summary>Start, the settings tab, tabs and their panes' blank screens, through Form1 started as the program starts it.</summary>
    public class TabTests
    {
        [Fact]
        public async Task Start_opens_the_watch_list_with_the_saved_settings_and_tabs()
        {
            var dir = App.NewWorkDir();
            // Saved settings with a list maximum of 25, which the form must load into _setting and
            // into the watch list page.
            File.WriteAllText(Path.Combine(dir, "setting.json"),
                "{\"Notice\":{\"WindowsToast\":true,\"Sound\":false,\"SubWindow\":true},\"WatchList\":{\"ListMax\":25},\"License\":{\"Mail\":\"\"}}");
            var data = new TabData();
            var saved = new TabInfo { Name = "保存タブ", TabType = EnmTabType.Rakuma_Search, AreaWidthNum = 1, AreaHeightNum = 1 };
            // The pane's watch state is stored as JSON in WatchInfoJson. At start it must come
            // back as a WatchInfo_RakumaSearch object holding the same values.
            saved.AreaInfos.Add(new AreaInfo(saved) { WatchInfoJson = JsonSerializer.Serialize(new WatchInfo_RakumaSearch { IsWatch = true, WatchTimingVal = 7 }) });
            data.TabInfos.Add(saved);
            // WriteTabFile encrypts with Form1's own TAB_DATA_PASSWORD, so the form can read the
            // file.
            App.WriteTabFile(dir, JsonSerializer.Serialize(data));

            await App.With(async form =>
            {
                Assert.True(App.Get<Panel>(form, "pnlWatchListTabBody").Visible);
                Assert.Equal(25, App.Get<Setting>(form, "_setting").WatchList.ListMax);
                // ExecuteScriptAsync returns the script's value as JSON, so the page's number
                // comes back as the text "25".
                Assert.Equal("25", await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("listMax"));
                var tab = App.Tabs(form).TabInfos.Single();
                Assert.Equal("保存タブ", tab.Name);
                Assert.Contains(tab.TabHeaderPanel, App.Get<Panel>(form, "pnlTabSelect").Controls.Cast<Control>());
                var watch = Assert.IsType<WatchInfo_RakumaSearch>(tab.AreaInfos[0].WatchInfoObject);
                Assert.True(watch.IsWatch);
                Assert.Equal(7, watch.WatchTimingVal);
            }, dir);
        }

        [Fact]
        public async Task Start_with_an_unreadable_tab_file_says_so_and_closes_without_saving()
        {
            var dir = App.NewWorkDir();
            // Plain text rather than CryptAES output, so decrypting it at start fails.
            File.WriteAllText(Path.Combine(dir, "tabData.dat"), "not the program's file");
            // The form is started directly and left to close itself; the test only waits for it to
            // be disposed.
            await Ui.Run(async () =>
            {
                Ui.Messages.Clear();
                var form = await App.Start(dir);
                await Ui.Until(() => form.IsDisposed);
                Assert.Contains("設定ファイルの読み込みに失敗しました。アプリを終了します。", Ui.Messages);
            });
            // Read after the UI work ends. The unchanged text shows that closing after the failed
            // read wrote no tab data.
            Assert.Equal("not the program's file", File.ReadAllText(Path.Combine(dir, "tabData.dat")));
        }

        [Fact]
        public async Task Settings_tab_registers_the_setting_file_and_the_list_maximum_within_10_to_999()
        {
            await App.With(async form =>
            {
                Ui.Messages.Clear();
                App.Click(App.Get<PictureBox>(form, "picSettingTabHeader"));
                Assert.True(App.Get<Panel>(form, "pnlSettingTabBody").Visible);
                // Checked so the saved file can show that the notice settings were taken from the
                // form.
                App.Get<CheckBox>(form, "chkNoticeSound").Checked = true;
                var max = App.Get<TextBox>(form, "txtWatchListMax");
                var regist = App.Get<Button>(form, "btnSettingRegist");

                // 5 is below the 10 to 999 range. The refusal message appears and no setting.json
                // is written into the current work folder.
                max.Text = "5";
                App.Click(regist);
                await Ui.Until(() => Ui.Messages.Contains("監視一覧リストの最大数は、10～999の範囲内で入力してください。"));
                Assert.False(File.Exists("setting.json"));

                max.Text = "30";
                App.Click(regist);
                await Ui.Until(() => Ui.Messages.Contains("変更内容を登録しました。"));
                var saved = JsonSerializer.Deserialize<Setting>(File.ReadAllText("setting.json"));
                Assert.Equal(30, saved.WatchList.ListMax);
                Assert.True(saved.Notice.Sound);
                // Registering also pushes the new maximum into the watch list page.
                Assert.Equal("30", await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("listMax"));
            });
        }

        [Fact]
        public async Task Tabs_are_added_through_CreateTab_up_to_three_switched_and_deleted()
        {
            await App.With(async form =>
            {
                Ui.Messages.Clear();
                var stayed = false;
                // Clicks OK with an empty name. The refusal message box is answered by Ui's timer
                // during the click. stayed records that the dialog is still open afterwards, and
                // the handler then closes it with Cancel.
                Ui.OnDialog<CreateTab>(dialog =>
                {
                    ((Button)App.Control(dialog, "btnOK")).PerformClick();
                    stayed = dialog.Visible;
                    dialog.DialogResult = DialogResult.Cancel;
                });
                App.Click(App.Get<PictureBox>(form, "picAddTab"));
                await Ui.Until(() => Ui.Messages.Contains("タブ名を入力してください。"));
                Assert.True(stayed);
                // The cancelled dialog added no tab.
                Assert.Empty(App.Tabs(form).TabInfos);

                // Width 2 by height 1 gives two panes in the tab.
                var first = await App.AddTab(form, "検索", EnmTabType.Mercari_Search, 2, 1);
                Assert.Equal(2, first.AreaInfos.Count);
                Assert.True(first.TabAreaPanel.Visible);
                // Showing a tab hides the watch list body.
                Assert.False(App.Get<Panel>(form, "pnlWatchListTabBody").Visible);
                var second = await App.AddTab(form, "フォロー", EnmTabType.Mercari_Follow);
                var third = await App.AddTab(form, "更新", EnmTabType.Update_Check);

                // No CreateTab handler is queued here. The fourth add stops at the three-tab
                // message, and the count stays 3.
                App.Click(App.Get<PictureBox>(form, "picAddTab"));
                await Ui.Until(() => Ui.Messages.Contains("無料版ではタブの最大数は３つです。"));
                Assert.Equal(3, App.Tabs(form).TabInfos.Count);

                // Clicking a header shows that tab's area and hides the one shown before.
                App.Click(first.TabHeaderPanel);
                Assert.True(first.TabAreaPanel.Visible);
                Assert.False(third.TabAreaPanel.Visible);

                // The header's only PictureBox deletes its tab. The remaining tabs are renumbered
                // 0 and 1, and the third header moves into the second's place.
                App.Click(second.TabHeaderPanel.Controls.OfType<PictureBox>().Single());
                Assert.Equal(new[] { first, third }, App.Tabs(form).TabInfos);
                Assert.Equal(new[] { 0, 1 }, App.Tabs(form).TabInfos.Select(t => t.No));
                // The third header's left edge now equals the first header's width.
                Assert.Equal(first.TabHeaderPanel.Width, third.TabHeaderPanel.Left);
                Assert.DoesNotContain(second.TabHeaderPanel, App.Get<Panel>(form, "pnlTabSelect").Controls.Cast<Control>());
            });
        }

        /// <summary>
        /// Each row holds the tab type, the id of the input filled on the blank screen, the value
        /// typed, and the page the pane must reach.
        /// </summary>
        [Theory]
        [InlineData(EnmTabType.Mercari_Search, "keyword", "Switch", "https://jp.mercari.com/search?keyword=Switch&order=desc&sort=created_time")]
        [InlineData(EnmTabType.Mercari_Follow, "url", "https://jp.mercari.com/user/profile/100", "https://jp.mercari.com/user/profile/100")]
        [InlineData(EnmTabType.PayPayFurima_Search, "keyword", "Switch テスト", "https://paypayfleamarket.yahoo.co.jp/search/Switch+%e3%83%86%e3%82%b9%e3%83%88?sort=openTime&order=desc")]
        [InlineData(EnmTabType.Rakuma_Search, "keyword", "Switch", "https://fril.jp/s?query=Switch&sort=created_at&order=desc")]
        [InlineData(EnmTabType.Update_Check, "keyword", "Switch", "https://www.google.com/search?q=Switch&order=desc&sort=created_time")]
        public async Task Blank_screen_sends_the_pane_to_the_site_page_asked_for(EnmTabType type, string field, string value, string expected)
        {
            await App.With(async form =>
            {
                var area = (await App.AddTab(form, "新規", type)).AreaInfos[0];
                // The button list stays hidden on the blank screen and is shown once the pane is
                // on a site page.
                Assert.False(area.WebView.Controls["pnlButtonList"].Visible);
                var button = field == "url" ? "btnUrl" : "btnKeyword";
                // The value is JSON-serialized so it lands in the script as a quoted string
                // literal, spaces and non-ASCII included.
                await area.WebView.ExecuteScriptAsync($"document.getElementById('{field}').value = {JsonSerializer.Serialize(value)}; document.getElementById('{button}').click();");
                // Compared without regard to case, so the case of percent-encoded bytes in the URL
                // doesn't matter.
                await Ui.Until(() => area.WebStatus == EnmWebStatus.Idle && area.Url.Equals(expected, StringComparison.OrdinalIgnoreCase));
                Assert.True(area.WebView.Controls["pnlButtonList"].Visible);
            });
        }

        [Fact]
        public async Task Blank_screen_refuses_an_address_that_is_not_a_URL()
        {
            await App.With(async form =>
            {
                Ui.Messages.Clear();
                var area = (await App.AddTab(form, "新規", EnmTabType.Mercari_Search)).AreaInfos[0];
                // Post sends the message as the page's own postMessage would. The url field here
                // is not a URL.
                await App.Post(area.WebView, "{\"mode\":\"url\",\"url\":\"jp.mercari.com no url\"}");
                await Ui.Until(() => Ui.Messages.Contains("URLを認識できませんでした。"));
                Ui.Messages.Clear();
                // A message that isn't JSON at all gets the same refusal.
                await App.Post(area.WebView, "not json");
                await Ui.Until(() => Ui.Messages.Contains("URLを認識できませんでした。"));
                // After both refusals the pane is still on its blank screen.
                Assert.False(area.WebView.Controls["pnlButtonList"].Visible);
            });
        }
    }
}
