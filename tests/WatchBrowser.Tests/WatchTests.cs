/*
 * Exercises watching end to end on a running Form1. Each test opens a pane on a site address,
 * starts a watch through the area's watch button and the dialog it shows, then forces runs by
 * making the watch due. It then checks the watch object, its JSON, the watch list page, toasts and
 * what was handed to the browser, which XDG_OPEN_LOG records. Sites adds or resets the items
 * served between runs. The shared helpers at the top chain together: SearchPane, then StartWatch,
 * then WatchNow, then ListNames. A dialog handler must be registered before the click that shows
 * its dialog.
 */
using System.Text.Json;
using Common.Control.Web;
using Common.Text;
using WatchBrowser.Model;
using WatchBrowser.UI;
using WatchBrowser.UI.WatcherSettingForm;

namespace WatchBrowser.Tests
{
    /// <summary>The watch dialogs, watching, notices, the watch list, saving and restoring.</summary>
    public class WatchTests
    {
        /// <summary>
        /// Shared by several tests; the restore test also compares the restored area's Url with it.
        /// </summary>
        internal const string MercariSearch = "https://jp.mercari.com/search?keyword=Switch&order=desc&sort=created_time";

        /// <summary>
        /// The script collects the text of every item name in the watch list; ExecuteScriptAsync
        /// returns its result as JSON, so it is deserialized into a string array, and an empty list
        /// gives an empty array.
        /// </summary>
        internal static async Task<string[]> ListNames(Form1 form) => JsonSerializer.Deserialize<string[]>(
            await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("Array.from(document.querySelectorAll('#list .item .name')).map(e => e.textContent)"));

        /// <summary>
        /// The tests read this button's BackColor: Lime while a watch is on and
        /// SystemColors.Control once it is off.
        /// </summary>
        internal static Button WatchButton(AreaInfo area) => (Button)area.WebView.Controls["pnlButtonList"].Controls["btnWatch"];

        /// <summary>Starts the area's watch through its 監視 button and the tab type's dialog.</summary>
        internal static async Task StartWatch<T>(AreaInfo area, Action<T> fill = null) where T : BaseWatcher
        {
            // Registered before the click below so the dialog is filled and confirmed as soon as
            // it opens; with no fill the dialog's defaults are kept.
            Ui.OnDialog<T>(dialog =>
            {
                fill?.Invoke(dialog);
                dialog.btnWatchStart.PerformClick();
            });
            App.Click(WatchButton(area));
            // The click returns before the watch is on, so the helper waits for IsWatch rather
            // than reading it straight away.
            await Ui.Until(() => area.WatchInfoObject.IsWatch);
        }

        /// <summary>Makes the watch due and waits until the timer has run it and the pane is idle again.</summary>
        internal static async Task WatchNow(AreaInfo area)
        {
            // A run counts as done only once the remake count has risen past this snapshot and the
            // pane is Idle again, so a load already finished before the call does not satisfy the
            // wait.
            var done = area.WVRemakeCount;
            // A due time of now lets the form's watch timer start the run without waiting out the
            // interval.
            area.WatchInfoObject.NextWatchTiming = DateTime.Now;
            await Ui.Until(() => area.WVRemakeCount > done && area.WebStatus == EnmWebStatus.Idle);
            // After a run the next due time has moved ahead by the interval, which callers rely on
            // to avoid a second run before their checks.
            Assert.True(area.WatchInfoObject.NextWatchTiming > DateTime.Now, "the next watch waits for the interval");
            await Task.Delay(2000);
        }

        internal static async Task<AreaInfo> SearchPane(Form1 form, EnmTabType type, string url)
        {
            // Adds a tab of the given type and loads the address in its first area, which is the
            // one the tests watch.
            var area = (await App.AddTab(form, "監視", type)).AreaInfos[0];
            await App.Open(area, url);
            return area;
        }

        /// <summary>
        /// Runs once per tab type; each row pairs the type with an address its watcher accepts.
        /// </summary>
        [Theory]
        [InlineData(EnmTabType.Mercari_Search, MercariSearch)]
        [InlineData(EnmTabType.Mercari_Follow, "https://jp.mercari.com/user/profile/100")]
        [InlineData(EnmTabType.PayPayFurima_Search, "https://paypayfleamarket.yahoo.co.jp/search/Switch?sort=openTime&order=desc")]
        [InlineData(EnmTabType.Rakuma_Search, "https://fril.jp/s?query=Switch&sort=created_at&order=desc")]
        [InlineData(EnmTabType.Update_Check, "https://www.google.com/search?q=Switch")]
        public async Task Watch_dialog_checks_its_input_starts_and_stops_the_watch(EnmTabType type, string url)
        {
            await App.With(async form =>
            {
                Ui.Messages.Clear();
                var area = await SearchPane(form, type, url);
                // Records the dialog's starting timing kind and interval so they can be checked
                // after the dialog has changed them.
                var defaults = "";
                Ui.OnDialog<BaseWatcher>(dialog =>
                {
                    defaults = $"{dialog.cmbTimingType.SelectedIndex} {dialog.numWidthNum.Value}";
                    // Index 0 is the seconds kind, as the later WatchTimingKind check shows; 10
                    // seconds is below the 30-second floor, so this first click is refused for
                    // every type.
                    dialog.cmbTimingType.SelectedIndex = 0;
                    dialog.numWidthNum.Value = 10;
                    dialog.btnWatchStart.PerformClick();
                    // Every type except the update check is expected to take this branch, since
                    // their expected messages and 45-second interval come from it. Each refused
                    // click adds one message: a blank minimum price and 100 both give the
                    // minimum-price message, and an empty include text gives the text message.
                    if (dialog is WatcherMercariSearch search)
                    {
                        search.numWidthNum.Value = 45;
                        search.chkPrice.Checked = true;
                        search.txtPriceMin.Text = "";
                        search.btnWatchStart.PerformClick();
                        search.txtPriceMin.Text = "100";
                        search.btnWatchStart.PerformClick();
                        search.txtPriceMin.Text = "300";
                        search.chkTitleInclude.Checked = true;
                        search.btnWatchStart.PerformClick();
                        search.txtTitleInclude.Text = "Switch";
                    }
                    else
                    {
                        // The update check is first refused for its empty text; with the text
                        // filled, the final click is accepted and its 10 seconds are raised to 30.
                        App.Control(dialog, "txtText1").Text = "テスト";
                    }
                    dialog.btnWatchStart.PerformClick();
                });
                App.Click(WatchButton(area));
                await Ui.Until(() => area.WatchInfoObject.IsWatch);

                // The update check takes an interval under 30 seconds as 30; the others refuse it.
                var seconds = type == EnmTabType.Update_Check ? 30 : 45;
                // "1 3" is the starting timing kind index and interval value read before anything
                // was changed.
                Assert.Equal("1 3", defaults);
                Assert.Equal(EnmWatchTimingKind.Second, area.WatchInfoObject.WatchTimingKind);
                Assert.Equal(seconds, area.WatchInfoObject.WatchTimingVal);
                Assert.Contains($"\"watchTimingVal\":{seconds}", area.WatchInfoJson);
                // The next watch is due about one interval from now; for 45 seconds the window is
                // 40 to 51 seconds, which allows for time spent in the dialog.
                Assert.InRange((area.WatchInfoObject.NextWatchTiming - DateTime.Now).TotalSeconds, seconds - 5, seconds + 6);
                Assert.Equal(Color.Lime, WatchButton(area).BackColor);
                if (type == EnmTabType.Update_Check)
                {
                    Assert.Equal(new[] { "テキストを入力してください。" }, Ui.Messages);
                }
                else
                {
                    Assert.Equal(new[] { "監視間隔は30秒以上を指定してください。", "最低金額は300円です。", "最低金額は300円です。", "テキストに文字を入力してください。" }, Ui.Messages);
                    // Read through dynamic because each tab type has its own watch info class.
                    Assert.Equal("Switch", ((dynamic)area.WatchInfoObject).TitleIncludeText);
                }

                // The same button opens the dialog again, and stopping from it clears IsWatch and
                // resets the button colour.
                Ui.OnDialog<BaseWatcher>(dialog => dialog.btnWatchStop.PerformClick());
                App.Click(WatchButton(area));
                await Ui.Until(() => !area.WatchInfoObject.IsWatch);
                // The stopped state is also written into the area's watch JSON.
                Assert.Contains("\"isWatch\":false", area.WatchInfoJson);
                Assert.Equal(SystemColors.Control, WatchButton(area).BackColor);
            });
        }

        [Fact]
        public async Task Watching_a_search_notifies_new_items_that_pass_the_filters_once()
        {
            Sites.Reset();
            await App.With(async form =>
            {
                var setting = App.Get<Setting>(form, "_setting");
                setting.Notice.WindowsToast = true;
                setting.Notice.SubWindow = true;
                setting.Notice.Sound = true;
                var area = await SearchPane(form, EnmTabType.Mercari_Search, MercariSearch);
                await StartWatch<WatcherMercariSearch>(area, dialog =>
                {
                    dialog.chkPrice.Checked = true;
                    dialog.txtPriceMin.Text = "300";
                    dialog.txtPriceMax.Text = "20000";
                    dialog.chkTitleExclude.Checked = true;
                    dialog.txtTitleExclude.Text = "ジャンク";
                });
                var watch = (WatchInfo_MercariSearch)area.WatchInfoObject;

                await WatchNow(area);
                // The first run only records the newest code already on the page as a baseline and
                // notifies nothing.
                Assert.Equal("m10000000002", watch.LastItemCode);
                Assert.Empty(await ListNames(form));

                // Of the three new items only this one passes both filters. The ジャンク one is
                // excluded by title, and the 50000 one is above the 20000 maximum.
                var wanted = Sites.Add("mercari", "Switch 新品 本体", 9800);
                Sites.Add("mercari", "Switch ジャンク", 5000);
                var newest = Sites.Add("mercari", "Switch 限定 本体", 50000);
                await WatchNow(area);
                // Single proves exactly one toast was shown, for the one item that passed.
                var toast = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "ToastWindow");
                // The notice image is named after the item code; clicking the toast opens the item
                // address and the image is deleted afterwards.
                var image = Path.Combine(App.Get<string>(form, "_noticeImagePath"), wanted + ".png");
                Assert.True(File.Exists(image));
                App.Click(toast);
                var log = Environment.GetEnvironmentVariable("XDG_OPEN_LOG");
                await Ui.Until(() => File.Exists(log) && File.ReadAllText(log).Contains("https://jp.mercari.com/item/" + wanted));
                Assert.False(File.Exists(image));
                // The last item code moves to the newest item even though that item was filtered
                // out, so it is not reconsidered later.
                Assert.Equal(newest, watch.LastItemCode);
                Assert.Equal(new[] { "Switch 新品 本体" }, await ListNames(form));
                // The price is shown with a thousands separator and the yen suffix; the quotes
                // come from the JSON result.
                Assert.Equal("\"9,800円\"", await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("document.querySelector('#list .item .price').textContent"));
                Assert.True(App.Get<SubWindowController[]>(form, "_subWindow")[0].Visible);

                // A run with no new items adds nothing, so the item is listed once.
                await WatchNow(area);
                Assert.Single(await ListNames(form));
            });
        }

        [Fact]
        public async Task Watching_a_seller_page_notifies_the_sellers_new_item_under_the_sellers_name()
        {
            Sites.Reset();
            await App.With(async form =>
            {
                var area = await SearchPane(form, EnmTabType.Mercari_Follow, "https://jp.mercari.com/user/profile/100");
                await StartWatch<WatcherMercariFollow>(area);
                await WatchNow(area);

                // A watch load that fails (the site answers 500) leaves the pane idle, not waiting.
                File.WriteAllText(Environment.GetEnvironmentVariable("SITES_DATA"), "[");
                // finally restores the site data even when a wait times out, so later steps and
                // tests see valid data.
                try
                {
                    area.WatchInfoObject.NextWatchTiming = DateTime.Now;
                    // A moved due time shows the failed run was attempted; the next wait then
                    // checks that the pane returned to Idle within the given limit.
                    await Ui.Until(() => area.WatchInfoObject.NextWatchTiming > DateTime.Now);
                    await Ui.Until(() => area.WebStatus == EnmWebStatus.Idle, 8);
                }
                finally
                {
                    Sites.Reset();
                }
                // Only the item added with 100, the id in the watched profile address, is expected
                // in the list.
                Sites.Add("mercari", "出品者の新作", 1200, "100");
                Sites.Add("mercari", "他の出品者の品", 1200, "200");
                await WatchNow(area);
                Assert.Equal(new[] { "出品者の新作" }, await ListNames(form));
                // For a seller watch the list's title column shows the seller's name instead of
                // the item title.
                Assert.Equal("\"テスト出品者\"", await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("document.querySelector('#list .item .title').textContent"));
            });
        }

        [Fact]
        public async Task Update_check_alerts_once_when_the_text_appears_and_stops_watching()
        {
            Sites.Reset();
            await App.With(async form =>
            {
                App.Get<Setting>(form, "_setting").Notice.WindowsToast = true;
                var area = await SearchPane(form, EnmTabType.Update_Check, "https://www.google.com/search?q=Switch");
                await StartWatch<WatcherUpdateCheck>(area, dialog => App.Control(dialog, "txtText1").Text = "限定モデル");
                // The text is not on the page yet, so the watch stays on after this run.
                await WatchNow(area);
                Assert.True(area.WatchInfoObject.IsWatch);

                Sites.Add("paypay", "Switch 限定モデル", 30000);
                // Once the text appears the run alerts and turns the watch off, leaving one list
                // entry that is labelled with the check's kind.
                await WatchNow(area);
                Assert.False(area.WatchInfoObject.IsWatch);
                Assert.Equal(SystemColors.Control, WatchButton(area).BackColor);
                Assert.Equal("\"サイト更新チェック\"", await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("document.querySelector('#list .item .func').textContent"));
                Assert.Equal("1", await App.Get<WebViewEx>(form, "webWatchList").ExecuteScriptAsync("document.querySelectorAll('#list .item').length"));

                // Its toast has a URL and no image: a click opens the page and the handler does not fail.
                var errors = new StringWriter();
                // Console.Error is redirected so the test can assert that clicking the toast wrote
                // nothing there; finally restores it before the assert.
                var stderr = Console.Error;
                Console.SetError(errors);
                try
                {
                    App.Click(Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "ToastWindow"));
                    var log = Environment.GetEnvironmentVariable("XDG_OPEN_LOG");
                    await Ui.Until(() => File.Exists(log) && File.ReadAllText(log).Contains("https://www.google.com/search?q=Switch"));
                }
                finally
                {
                    Console.SetError(stderr);
                }
                Assert.Equal("", errors.ToString());
            });
        }

        [Fact]
        public async Task Update_check_alerts_when_the_text_disappears()
        {
            Sites.Reset();
            // Seeded before the form starts, so the watched text is already present at the first
            // run.
            var gone = Sites.Add("paypay", "Switch 予約受付中", 30000);
            await App.With(async form =>
            {
                var area = await SearchPane(form, EnmTabType.Update_Check, "https://www.google.com/search?q=Switch");
                await StartWatch<WatcherUpdateCheck>(area, dialog =>
                {
                    ((ComboBox)App.Control(dialog, "cmbCheckType")).SelectedIndex = 1;
                    App.Control(dialog, "txtText1").Text = "予約受付中";
                });
                await WatchNow(area);
                Assert.True(area.WatchInfoObject.IsWatch);
                // Removing the item makes the text disappear, which is the case selected by index
                // 1; the next run then stops the watch.
                Sites.Reset();
                await WatchNow(area);
                Assert.False(area.WatchInfoObject.IsWatch);
            });
        }

        [Fact]
        public async Task Watch_list_opens_an_entry_in_the_detail_pane_and_only_web_addresses_in_the_browser()
        {
            await App.With(async form =>
            {
                Ui.Messages.Clear();
                var list = App.Get<WebViewEx>(form, "webWatchList");
                var item = "https://jp.mercari.com/item/m10000000001";
                // With listMax at 2, each addTop puts its entry on top and drops the oldest, so
                // after a, b, c only c and b remain.
                await list.ExecuteScriptAsync("listMax = 2");
                foreach (var name in new[] { "a", "b", "c" })
                {
                    await list.ExecuteScriptAsync($"addTop('メルカリ（検索結果）', 'Switch', '', '{name}', '1,000円', '', '{item}')");
                }
                Assert.Equal(new[] { "c", "b" }, await ListNames(form));

                // Clicking an entry loads its address in the detail pane, not in the browser.
                await list.ExecuteScriptAsync("document.querySelector('#list .item').click()");
                var detail = App.Get<WebViewEx>(form, "webWatchDetail");
                await Ui.Until(() => detail.Source?.ToString() == item);

                var log = Environment.GetEnvironmentVariable("XDG_OPEN_LOG");
                await list.ExecuteScriptAsync("document.querySelector('#list .item .openBrowser').click()");
                await Ui.Until(() => File.Exists(log) && File.ReadAllText(log).Contains(item));
                // A message posted directly with a file address is refused with the
                // unrecognized-address message and is not passed to the open log.
                await list.ExecuteScriptAsync("window.chrome.webview.postMessage(JSON.stringify({mode: 'openbrowser', url: 'file:///etc/passwd'}))");
                await Ui.Until(() => Ui.Messages.Contains("URLを認識できませんでした。"));
                Assert.DoesNotContain("passwd", File.ReadAllText(log));
            });
        }

        [Fact]
        public async Task Light_load_answers_images_with_404_and_stylesheets_empty()
        {
            await App.With(async form =>
            {
                var area = await SearchPane(form, EnmTabType.Mercari_Search, MercariSearch);
                // Loads an image of the page and a stylesheet that the image server does not have.
                async Task<string> Load()
                {
                    // The image address gets a timestamp query so it is fetched again rather than
                    // taken from cache. The stylesheet points at a missing path on the image's
                    // origin, and each probe key is set once its load ends.
                    await area.WebView.ExecuteScriptAsync(@"(() => {
                        window.probe = {};
                        const img = new Image(), css = document.createElement('link'), src = document.querySelector('#item-grid img').src;
                        img.onload = () => window.probe.image = 'loaded'; img.onerror = () => window.probe.image = 'failed';
                        css.onload = () => window.probe.css = 'loaded'; css.onerror = () => window.probe.css = 'failed';
                        img.src = src + '?' + Date.now();
                        css.rel = 'stylesheet'; css.href = new URL(src).origin + '/missing.css?' + Date.now();
                        document.head.appendChild(css);
                    })()");
                    // Polls up to 100 times at 100 ms, about ten seconds, and returns "timeout" if
                    // either load never finishes.
                    for (int i = 0; i < 100; i++)
                    {
                        var result = await area.WebView.ExecuteScriptAsync("Object.keys(window.probe).length == 2 ? window.probe.image + ' ' + window.probe.css : ''");
                        if (result != "\"\"")
                        {
                            return result;
                        }
                        await Task.Delay(100);
                    }
                    return "timeout";
                }

                // Without light load the image loads and the missing stylesheet fails; with it on,
                // the result reverses, as the test name describes.
                Assert.Equal("\"loaded failed\"", await Load());
                await StartWatch<WatcherMercariSearch>(area, dialog => dialog.chkLightLoad.Checked = true);
                Assert.True(area.WebView.LightLoadFlag);
                Assert.Equal("\"failed loaded\"", await Load());
            });
        }

        [Fact]
        public async Task Tabs_are_saved_encrypted_on_close_and_restored_with_the_baseline_codes_read_back()
        {
            Sites.Reset();
            var dir = App.NewWorkDir();
            await App.With(async form =>
            {
                var area = await SearchPane(form, EnmTabType.Mercari_Search, MercariSearch);
                await StartWatch<WatcherMercariSearch>(area);
            }, dir);
            // The saved file must not contain the tab name in plain text, yet decrypting it with
            // App.Key gives TabData carrying that name.
            var file = File.ReadAllText(Path.Combine(dir, "tabData.dat"));
            Assert.DoesNotContain("監視", file);
            Assert.Equal("監視", JsonSerializer.Deserialize<TabData>(CryptAES.Decrypt(file, App.Key)).TabInfos.Single().Name);

            await Ui.Run(async () =>
            {
                var form = await App.Start(dir);
                // Stopping the watch timer before any run means the baseline codes checked below
                // can only come from reading the page on restore.
                App.Get<System.Windows.Forms.Timer>(form, "timWatcher").Stop();
                var area = App.Tabs(form).TabInfos.Single().AreaInfos.Single();
                Assert.Equal(MercariSearch, area.Url);
                var watch = Assert.IsType<WatchInfo_MercariSearch>(area.WatchInfoObject);
                Assert.True(watch.IsWatch);
                await Ui.Until(() => watch.LastItemCode == "m10000000002");
                // The spare codes hold the page's existing codes, newest first.
                Assert.Equal(new[] { "m10000000002", "m10000000001" }, watch.LastItemCodeSpare);
                await Ui.Until(() => WatchButton(area).BackColor == Color.Lime);
                await App.Close(form);
            });
        }

        [Fact]
        public async Task Browsing_data_clearing_walks_over_the_areas_of_all_tabs_and_new_windows_stay_in_the_pane()
        {
            await App.With(async form =>
            {
                // The cookie set in the first area is the marker used to see whether browsing data
                // was cleared.
                var first = await App.AddTab(form, "検索", EnmTabType.Mercari_Search, 2, 1);
                await App.AddTab(form, "ラクマ", EnmTabType.Rakuma_Search);
                var area = first.AreaInfos[0];
                await App.Open(area, MercariSearch);
                await area.WebView.ExecuteScriptAsync("document.cookie = 'seen=1; max-age=3600'");
                Assert.Equal("\"seen=1\"", await area.WebView.ExecuteScriptAsync("document.cookie"));

                var counts = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    // The tick is called directly three times. The count goes 1, 2, then back to
                    // 0, so each tick moves on one area and the walk starts over after the last,
                    // by which time the cookie is gone.
                    App.Call(form, "timUserDataClear_Tick", null, EventArgs.Empty);
                    await Task.Delay(1000);
                    counts.Add(App.Get<int>(form, "_userDataClearCount"));
                }
                Assert.Equal(new[] { 1, 2, 0 }, counts);
                Assert.Equal("\"\"", await area.WebView.ExecuteScriptAsync("document.cookie"));

                var item = "https://jp.mercari.com/item/m10000000001";
                // A page opening a new window is expected to navigate the same area rather than
                // create a window.
                await area.WebView.ExecuteScriptAsync($"window.open('{item}')");
                await Ui.Until(() => area.Url == item && area.WebStatus == EnmWebStatus.Idle);
            });
        }
    }
}
