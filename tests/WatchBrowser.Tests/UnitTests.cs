/*
 * Exercises single classes and private methods without showing Form1. Static helpers are called
 * directly. Anything that creates controls runs inside Ui.Run on the shared UI thread. Protected
 * or private members of Control and Form1 are reached through reflection.
 */
using System.Security.Cryptography;
using Common.Control;
using Common.Control.Web;
using Common.FileSystem;
using Common.Text;
using WatchBrowser.Model;

namespace WatchBrowser.Tests
{
    /// <summary>URL checks, the cipher, JSON, the number box, tab data, WebViewEx and the watch timing, a class or method at a time.</summary>
    public class UnitTests
    {
        /// <summary>
        /// Empty and null URLs must count as invalid, as must item pages of the same site.
        /// </summary>
        [Theory]
        [InlineData(EnmTabType.Mercari_Search, "https://jp.mercari.com/search?keyword=a&order=desc", true)]
        [InlineData(EnmTabType.Mercari_Search, "https://jp.mercari.com/search?order=desc", false)]
        [InlineData(EnmTabType.Mercari_Search, "", false)]
        [InlineData(EnmTabType.Mercari_Follow, "https://jp.mercari.com/user/profile/100", true)]
        [InlineData(EnmTabType.Mercari_Follow, "https://jp.mercari.com/item/m1", false)]
        [InlineData(EnmTabType.PayPayFurima_Search, "https://paypayfleamarket.yahoo.co.jp/search/a?sort=openTime", true)]
        [InlineData(EnmTabType.PayPayFurima_Search, "https://paypayfleamarket.yahoo.co.jp/item/z1", false)]
        [InlineData(EnmTabType.PayPayFurima_Search, null, false)]
        [InlineData(EnmTabType.Rakuma_Search, "https://fril.jp/s?query=a", true)]
        [InlineData(EnmTabType.Rakuma_Search, "https://item.fril.jp/r1", false)]
        public void UrlIsValidCheck_accepts_only_the_watchable_pages_of_each_site(EnmTabType type, string url, bool valid)
        {
            // Picks the static check for the row's tab type. Every other type falls to the Rakuma
            // check, which the Rakuma rows use.
            Func<string, bool> check = type switch
            {
                EnmTabType.Mercari_Search => WatchInfo_MercariSearch.UrlIsValidCheck,
                EnmTabType.Mercari_Follow => WatchInfo_MercariFollow.UrlIsValidCheck,
                EnmTabType.PayPayFurima_Search => WatchInfo_PayPayFurimaSearch.UrlIsValidCheck,
                _ => WatchInfo_RakumaSearch.UrlIsValidCheck,
            };
            Assert.Equal(valid, check(url));
        }

        [Fact]
        public void CryptAES_round_trips_and_refuses_a_wrong_password()
        {
            // Non-ASCII text checks that the round trip keeps multi-byte characters.
            var secret = CryptAES.Encrypt("{\"tab_info\":[]} タブ", "pass");
            Assert.NotEqual("{\"tab_info\":[]} タブ", secret);
            Assert.Equal("{\"tab_info\":[]} タブ", CryptAES.Decrypt(secret, "pass"));
            // ThrowsAny also accepts subclasses of CryptographicException, whichever kind the
            // wrong key produces.
            Assert.ThrowsAny<CryptographicException>(() => CryptAES.Decrypt(secret, "other"));
        }

        [Fact]
        public void JsonToLibary_gives_strings_decimals_bools_lists_nulls_and_nested_dictionaries()
        {
            // Numbers come back as decimal, arrays as List<object> and objects as nested
            // Dictionary<string, object>.
            var result = JsonToLibary.ParseJson("{\"mode\":\"url\",\"n\":3,\"ok\":true,\"list\":[1,\"a\"],\"none\":null,\"sub\":{\"x\":false}}");
            Assert.Equal("url", result["mode"]);
            Assert.Equal(3m, result["n"]);
            Assert.Equal(true, result["ok"]);
            Assert.Equal(new List<object> { 1m, "a" }, (List<object>)result["list"]);
            Assert.Null(result["none"]);
            Assert.Equal(false, ((Dictionary<string, object>)result["sub"])["x"]);
        }

        /// <summary>
        /// Handled true means the key is blocked: here a digit and backspace pass, while a letter
        /// and a minus sign don't.
        /// </summary>
        [Theory]
        [InlineData('5', false)]
        [InlineData('\b', false)]
        [InlineData('a', true)]
        [InlineData('-', true)]
        public async Task NumberTextBox_lets_only_digits_and_backspace_through(char key, bool handled)
        {
            await Ui.Run(() =>
            {
                var box = new NumberTextBox();
                var e = new KeyPressEventArgs(key);
                // OnKeyPress is protected on Control, so it is reached by reflection. As a virtual
                // call it still reaches any override in NumberTextBox.
                typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(box, new object[] { e });
                Assert.Equal(handled, e.Handled);
            });
        }

        [Fact]
        public async Task TabData_renumbers_after_a_delete_and_its_lookups_throw_for_unknown_parts()
        {
            await Ui.Run(() =>
            {
                var data = new TabData();
                var panels = new List<Panel>();
                // Four tabs numbered 0 to 3, each with its own header panel kept for lookups.
                for (int i = 0; i < 4; i++)
                {
                    panels.Add(new Panel());
                    data.TabInfos.Add(new TabInfo { No = i, TabHeaderPanel = panels[i], TabAreaPanel = new Panel() });
                }
                var removed = data.TabInfos[1];
                // Deleting tab 1 leaves the old tabs 0, 2 and 3, renumbered 0, 1 and 2. So
                // panels[2] now belongs to TabInfos[1], and panels[3] maps to number 2.
                data.DeleteTabDataFromTabInfo(removed);

                Assert.Equal(new[] { 0, 1, 2 }, data.TabInfos.Select(t => t.No));
                Assert.Same(data.TabInfos[1], data.GetTabInfoFromTabHeaderPanel(panels[2]));
                Assert.Equal(2, data.GetTabNoFromTabHeaderPanel(panels[3]));
                Assert.Same(data.TabInfos[0].TabAreaPanel, data.GetTabAreaPanelFromTabHeaderPanel(panels[0]));
                // A deleted tab, a header panel of no tab, and a null core each throw a plain
                // Exception.
                Assert.Throws<Exception>(() => data.DeleteTabDataFromTabInfo(removed));
                Assert.Throws<Exception>(() => data.GetTabInfoFromTabHeaderPanel(panels[1]));
                Assert.Throws<Exception>(() => data.GetAreaInfoFromWebViewCore(null));
            });
        }

        [Fact]
        public async Task WebViewEx_OpenWeb_reports_its_own_page_not_the_one_it_replaced()
        {
            await Ui.Run(async () =>
            {
                using var form = new Form();
                var view = new WebViewEx { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                form.Show();
                await view.InitializeAsync();
                // A page that doesn't exist is opened without waiting. OpenWeb of a valid page
                // must then report OK instead of the error from the page still loading.
                var missing = "https://jp.mercari.com/item/m404";
                await view.OpenWebNoWait(missing);
                Assert.Equal(WebViewEx.OPEN_WEB_RESULT.OK, await view.OpenWeb(WatchTests.MercariSearch));
                Assert.Equal(WebViewEx.OPEN_WEB_RESULT.ERR, await view.OpenWeb(missing));
            });
        }

        /// <summary>
        /// Expected seconds are the value times the unit, for example 3 minutes = 180 and 2 hours =
        /// 7200.
        /// </summary>
        [Theory]
        [InlineData(EnmWatchTimingKind.Second, 45, 45)]
        [InlineData(EnmWatchTimingKind.Minute, 3, 180)]
        [InlineData(EnmWatchTimingKind.Hour, 2, 7200)]
        [InlineData(EnmWatchTimingKind.Day, 1, 86400)]
        public async Task SetNextWatchTiming_counts_in_the_watch_unit_plus_up_to_five_seconds(EnmWatchTimingKind kind, int value, int seconds)
        {
            await Ui.Run(() =>
            {
                // Form1 is built but not shown, only to reach its private SetNextWatchTiming.
                using var form = new Form1();
                var area = new AreaInfo(new TabInfo { TabType = EnmTabType.Mercari_Search });
                area.WatchInfoObject.IsWatch = true;
                area.WatchInfoObject.WatchTimingKind = kind;
                area.WatchInfoObject.WatchTimingVal = value;
                var before = DateTime.Now;
                App.Call(form, "SetNextWatchTiming", area);
                var wait = (area.WatchInfoObject.NextWatchTiming - before).TotalSeconds;
                // The range allows 1 s for clock drift before the call and up to 5 s of added
                // time. For 3 minutes the wait must fall between 179 and 185.
                Assert.InRange(wait, seconds - 1, seconds + 5);

                // With watching off, a second call must leave the next timing unchanged.
                area.WatchInfoObject.IsWatch = false;
                var stopped = area.WatchInfoObject.NextWatchTiming;
                App.Call(form, "SetNextWatchTiming", area);
                Assert.Equal(stopped, area.WatchInfoObject.NextWatchTiming);
            });
        }
    }
}
