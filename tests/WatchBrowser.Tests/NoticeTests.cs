/*
 * Drives a started Form1 to check watching and notices. The theory starts a watch through the
 * pane's watch button and its dialog, then checks which item code the watch keeps. One fact calls
 * the private WatchCheckSearch with hand-built WatchInfo objects and reads which item ids reach
 * _noticeProductHistory. Two facts call the private NoticeMain directly. Tests that depend on
 * which items exist call Sites.Reset first. Sites.Add then appends items whose listing time is
 * later than every earlier one.
 */
using System.Diagnostics;
using System.Text.Json;
using WatchBrowser.Model;
using WatchBrowser.UI.WatcherSettingForm;
using static WatchBrowser.Tests.WatchTests;

namespace WatchBrowser.Tests
{
    /// <summary>Each site's scripts, WatchCheckSearch's filters and NoticeMain's history.</summary>
    public class NoticeTests
    {
        /// <summary>
        /// Each row holds a tab type, the site key that Sites.Add takes, a search URL of that site,
        /// and the item code expected as newest before anything is added.
        /// </summary>
        [Theory]
        [InlineData(EnmTabType.PayPayFurima_Search, "paypay", "https://paypayfleamarket.yahoo.co.jp/search/Switch?sort=openTime&order=desc", "z10000000001")]
        [InlineData(EnmTabType.Rakuma_Search, "rakuma", "https://fril.jp/s?query=Switch&sort=created_at&order=desc", "r10000000001")]
        public async Task Yahoo_and_Rakuma_searches_are_watched_through_their_own_scripts(EnmTabType type, string site, string url, string baseline)
        {
            // Restores the item data file, so items added by earlier tests don't change which code
            // is newest here.
            Sites.Reset();
            await App.With(async form =>
            {
                var area = await SearchPane(form, type, url);
                // Queued before the click because Ui gives each modal dialog to the next queued
                // handler. With no handler queued, Ui would cancel the dialog and no watch would
                // start.
                Ui.OnDialog<BaseWatcher>(dialog => dialog.btnWatchStart.PerformClick());
                App.Click(WatchButton(area));
                await Ui.Until(() => area.WatchInfoObject.IsWatch);
                // Declared dynamic so LastItemCode can be read whatever WatchInfo subclass the
                // pane holds.
                dynamic watch = area.WatchInfoObject;

                await WatchNow(area);
                // The first pass only records the newest existing code. The list checked at the
                // end holds nothing from this pass.
                Assert.Equal(baseline, (string)watch.LastItemCode);
                // Sites.Add lists the item later than all others, so it becomes the pane's newest
                // result.
                var code = Sites.Add(site, "Switch 追加の品", 2500);
                await WatchNow(area);
                Assert.Equal(code, (string)watch.LastItemCode);
                // Only the added item was notified, which shows the baseline pass sent no notice.
                Assert.Equal(new[] { "Switch 追加の品" }, await ListNames(form));
            });
        }

        /// <summary>
        /// The pane's cache names the two oldest codes, so the three items added after the reset
        /// are the ones above the cache.
        /// </summary>
        [Fact]
        public async Task WatchCheckSearch_notifies_items_above_the_cached_ones_that_pass_price_and_words()
        {
            Sites.Reset();
            var cheap = Sites.Add("mercari", "Switch A", 200);
            var wanted = Sites.Add("mercari", "Switch B", 5000);
            var junk = Sites.Add("mercari", "Switch B ジャンク", 6000);
            await App.With(async form =>
            {
                var area = await SearchPane(form, EnmTabType.Mercari_Search, MercariSearch);
                var history = App.Get<List<string>>(form, "_noticeProductHistory");
                // Each call clears the history and builds a fresh WatchInfo whose LastItemCode and
                // spare list name existing items. It applies one filter setup, runs
                // WatchCheckSearch on the pane, and returns the ids that reached the history.
                async Task<string[]> Check(Action<WatchInfo_MercariSearch> set)
                {
                    history.Clear();
                    var watch = new WatchInfo_MercariSearch { LastItemCode = "m10000000002", LastItemCodeSpare = new List<string> { "m10000000002", "m10000000001" } };
                    set(watch);
                    area.WatchInfoObject = watch;
                    await App.CallAsync(form, "WatchCheckSearch", EnmTabType.Mercari_Search, area);
                    // A fixed pause before the history is read; the assertions rely on notices
                    // having been recorded by then.
                    await Task.Delay(2000);
                    return history.ToArray();
                }

                // With no filters, all three come back in listing order: 200, 5000, then 6000.
                Assert.Equal(new[] { cheap, wanted, junk }, await Check(w => { }));
                // Prices from 300 to 10000 drop only the 200 item.
                Assert.Equal(new[] { wanted, junk }, await Check(w => { w.IsPriceCheck = true; w.PriceMin = 300; w.PriceMax = 10000; }));
                // The 5500 maximum drops the 6000 item. The word "B" then keeps only titles
                // containing B, which leaves just the wanted item.
                Assert.Equal(new[] { wanted }, await Check(w => { w.IsPriceCheck = true; w.PriceMin = 300; w.PriceMax = 5500; w.IsTitleIncludeCheck = true; w.TitleIncludeText = "B"; }));
                // Comma-separated include words match A or B, so all three pass that check. The
                // exclude word then removes the junk title, with no price check applied.
                Assert.Equal(new[] { cheap, wanted }, await Check(w => { w.IsTitleIncludeCheck = true; w.TitleIncludeText = "A,B"; w.IsTitleExcluciveCheck = true; w.TitleExcluciveText = "ジャンク"; }));
                // Turning the new-item check off notifies nothing, even with no other filter set.
                Assert.Empty(await Check(w => w.IsNewCheck = false));
                // The junk item is the newest listing. Once its code is among the cached ones, no
                // item stands above the cache.
                Assert.Empty(await Check(w => w.LastItemCodeSpare.Add(junk)));
            });
        }

        [Fact]
        public async Task NoticeMain_keeps_the_last_99_ids_skips_ids_already_notified_and_goes_on_without_a_missing_image()
        {
            await App.With(async form =>
            {
                // Turns toast notices on, the setting under which the missing-image case is run.
                App.Get<Setting>(form, "_setting").Notice.WindowsToast = true;
                var area = await SearchPane(form, EnmTabType.Mercari_Search, MercariSearch);
                var history = App.Get<List<string>>(form, "_noticeProductHistory");
                // Fills the history to exactly 99 entries, old0 to old98, so the next id pushes
                // one out.
                history.AddRange(Enumerable.Range(0, 99).Select(i => "old" + i));
                // Sends one item per call, made of id, name, item URL, price "1000" and icon URL.
                async Task Notice(string id, string name, string iconUrl = "") => await App.CallAsync(form, "NoticeMain", EnmTabType.Mercari_Search, area, area.WatchInfoObject,
                    new List<(string id, string name, string url, string price, string iconUrl)> { (id, name, "https://jp.mercari.com/item/" + id, "1000", iconUrl) });

                // The image server has no picture for this item: the notice goes on without it.
                var images = JsonSerializer.Deserialize<string>(await area.WebView.ExecuteScriptAsync("new URL(document.querySelector('img').src).origin"));
                await Notice("m1", "新着", images + "/img/missing.png");
                // Trace: old0 to old98 plus m1 is 100 entries. The oldest, old0, is dropped,
                // leaving 99 with old1 first and m1 last.
                Assert.Equal(99, history.Count);
                Assert.Equal("old1", history[0]);
                Assert.Equal("m1", history[98]);
                // old5 is already in the history, so it is skipped. The count stays 99 and the
                // list still shows only the first notice.
                await Notice("old5", "通知済み");
                Assert.Equal(99, history.Count);
                Assert.Equal(new[] { "新着" }, await ListNames(form));
            });
        }

        [Fact]
        public async Task NoticeMain_with_the_sound_on_leaves_no_thread_busy()
        {
            await App.With(async form =>
            {
                App.Get<Setting>(form, "_setting").Notice.Sound = true;
                var area = await SearchPane(form, EnmTabType.Mercari_Search, MercariSearch);
                await App.CallAsync(form, "NoticeMain", EnmTabType.Mercari_Search, area, area.WatchInfoObject,
                    new List<(string id, string name, string url, string price, string iconUrl)> { ("m2", "音あり", "https://jp.mercari.com/item/m2", "1000", "") });
                // Gives the sound time to start before CPU use is measured.
                await Task.Delay(1000);

                // Without a sound device, the thread playing the beep stays at a full core.
                var process = Process.GetCurrentProcess();
                // Process CPU time is sampled over 4 s of wall clock. For example, 1000 ms of CPU
                // over 4000 ms gives 0.25, a quarter of one core on average.
                var cpu = process.TotalProcessorTime;
                var clock = Stopwatch.StartNew();
                await Task.Delay(4000);
                process.Refresh();
                var ratio = (process.TotalProcessorTime - cpu).TotalMilliseconds / clock.ElapsedMilliseconds;
                Assert.True(ratio < 0.5, $"CPU time was {ratio:P0} of the time that passed");
            });
        }
    }
}
