/*
 * Keeps the open tabs and, inside each tab, its page areas in a shape System.Text.Json can save
 * and restore. Panels, web views and runtime counters are JsonIgnore, so after loading they are
 * attached again through the panel properties, SetTabInfo and SetWebView. Lookups scan every tab
 * and area by reference, returning the first match or throwing a plain Exception. Each area owns
 * one watch-settings object whose concrete type follows its tab type.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace WatchBrowser.Model
{
    internal class TabData
    {
        [JsonPropertyName("tab_info")]
        public List<TabInfo> TabInfos { get; set; } = new List<TabInfo>();

        /// <summary>
        /// Removes the tab found by reference, then lowers the No of every later tab by one, so Nos
        /// 0,1,2,3 become 0,1,2 after removing the tab at index 1.
        /// </summary>
        public void DeleteTabDataFromTabInfo(TabInfo tabInfo)
        {
            bool tabFind = false;
            int tabIndex = 0;
            for (tabIndex = 0; tabIndex < TabInfos.Count; tabIndex++)
            {
                if (TabInfos[tabIndex] == tabInfo)
                {
                    TabInfos.RemoveAt(tabIndex);
                    tabFind = true;
                    // Breaking leaves tabIndex at the removed slot, which after RemoveAt holds the
                    // tab that followed it.
                    break;
                }
            }

            if (!tabFind)
            {
                // When the tab is not in the list, nothing is removed or renumbered.
                throw new Exception("削除エラー");
            }

            for (int i = tabIndex; i < TabInfos.Count; i++)
            {
                TabInfos[i].No = TabInfos[i].No - 1;
            }
        }

        //WebViewCoreからエリア情報を取得
        public AreaInfo GetAreaInfoFromWebViewCore(CoreWebView2 wvcore)
        {
            // Every area scanned before the match needs a WebView, since WebView.CoreWebView2 is
            // read on each; the first area holding the same core instance wins.
            foreach (TabInfo tabInfo in TabInfos)
            {
                foreach (AreaInfo areaInfo in tabInfo.AreaInfos)
                {
                    if (areaInfo.WebView.CoreWebView2 == wvcore)
                    {
                        return areaInfo;
                    }
                }
            }
            throw new Exception("CoreWebView2が該当しない");
        }

        /// <summary>
        /// Same scan as GetAreaInfoFromWebViewCore, but returns the tab that owns the matching
        /// area.
        /// </summary>
        public TabInfo GetTabInfoFromWebViewCore(CoreWebView2 wvcore)
        {
            foreach (TabInfo tabInfo in TabInfos)
            {
                foreach (AreaInfo areaInfo in tabInfo.AreaInfos)
                {
                    if (areaInfo.WebView.CoreWebView2 == wvcore)
                    {
                        return tabInfo;
                    }
                }
            }
            throw new Exception("CoreWebView2が該当しない");
        }

        /// <summary>
        /// Header panels are compared by reference; this and the next two lookups differ only in
        /// returning the tab, its No or its area panel.
        /// </summary>
        public TabInfo GetTabInfoFromTabHeaderPanel(Panel tabHeaderPanel)
        {
            foreach (TabInfo tabInfo in TabInfos)
            {
                if (tabInfo.TabHeaderPanel == tabHeaderPanel)
                {
                    return tabInfo;
                }
            }
            throw new Exception("タブヘッダーパネルが該当しない");
        }

        public int GetTabNoFromTabHeaderPanel(Panel tabHeaderPanel)
        {
            foreach (TabInfo tabInfo in TabInfos)
            {
                if (tabInfo.TabHeaderPanel == tabHeaderPanel)
                {
                    return tabInfo.No;
                }
            }
            throw new Exception("タブヘッダーパネルが該当しない");
        }


        public Panel GetTabAreaPanelFromTabHeaderPanel(Panel tabHeaderPanel)
        {
            foreach (TabInfo tabInfo in TabInfos)
            {
                if (tabInfo.TabHeaderPanel == tabHeaderPanel)
                {
                    return tabInfo.TabAreaPanel;
                }
            }
            throw new Exception("タブヘッダーパネルが該当しない");
        }
    }

    internal class TabInfo
    {
        /// <summary>
        /// Panels stay out of the JSON, so a loaded tab has both null until they are set.
        /// </summary>
        [JsonIgnore]
        public Panel TabHeaderPanel { get; set; }

        [JsonIgnore]
        public Panel TabAreaPanel { get; set; }


        /// <summary>
        /// Decremented for every later tab when one is removed by DeleteTabDataFromTabInfo.
        /// </summary>
        [JsonPropertyName("no")]
        public int No { get; set; }

        [JsonPropertyName("tab_type")]
        public EnmTabType TabType { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("area_width_num")]
        public int AreaWidthNum { get; set; }

        [JsonPropertyName("area_height_num")]
        public int AreaHeightNum { get; set; }

        [JsonPropertyName("area_info")]
        public List<AreaInfo> AreaInfos { get; set; } = new List<AreaInfo>();
    }

    internal class AreaInfo
    {
        /// <summary>
        /// Exclusive upper bound for the random starting JsGcCount, so it starts between 0 and 9.
        /// </summary>
        public const int JS_GC_COUNT_MAX = 10;
        public const int BLANK_PAGE_COUNT_MAX = 20;         //中で20回ブランクページが発生した場合
        public const int WV_REMAKE_COUNT_MAX = 50;

        /// <summary>
        /// The public parameterless constructor System.Text.Json uses: TabInfo stays null and Clear
        /// is not called, so loaded Url, Zoom and watch JSON survive; SetTabInfo then links the tab
        /// and sets the counters.
        /// </summary>
        public AreaInfo()
        {
            this.WatchInfoObject = new BaseWatchInfo();
        }

        public AreaInfo(TabInfo tabInfo)
        {
            this.TabInfo = tabInfo;
            // TabType is copied before Clear, which picks the settings subtype from it; a null
            // tabInfo throws here.
            this.TabType = this.TabInfo.TabType;
            this.WatchInfoObject = new BaseWatchInfo();
            this.JsGcCount = new Random().Next(0, JS_GC_COUNT_MAX);
            this.BlankPageCount = 0;
            this.WVRemakeCount = 0;
            Clear();
        }

        /// <summary>
        /// Relinks the area and resets the counters like the constructor, but keeps Url, Zoom and
        /// the watch settings.
        /// </summary>
        public void SetTabInfo(TabInfo tabInfo)
        {
            this.TabInfo = tabInfo;
            this.TabType = this.TabInfo.TabType;
            this.JsGcCount = new Random().Next(0, JS_GC_COUNT_MAX);
            this.BlankPageCount = 0;
            this.WVRemakeCount = 0;
        }
        public void SetWebView(WatchWebView wb)
        {
            // The link is two-way: the web view gets a back reference to this area.
            this.WebView = wb;
            wb.AreaInfo = this;
        }

        //タブデータ
        [JsonIgnore]
        public TabInfo TabInfo { get; set; }

        //WEBビュー
        [JsonIgnore]
        public WatchWebView WebView { get; private set; }

        // Web状態
        [JsonIgnore]
        public EnmWebStatus WebStatus { get; set; }

        /// <summary>
        /// タブエリア情報
        /// </summary>

        //タブ内の位置
        [JsonPropertyName("no")]
        public int No { get; set; }

        //タブタイプ
        [JsonPropertyName("tabType")]
        public EnmTabType TabType { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("zoom")]
        public double? Zoom { get; set; }

        [JsonPropertyName("scrollY")]
        public int ScrollY { get; set; }

        //ローディング完了待ちに使用
        [JsonIgnore]
        public string LastSearchResultUrl { get; set; }


        /// <summary>
        /// 監視情報
        /// </summary>
        [JsonPropertyName("watchInfo")]
        public string WatchInfoJson { get; set; }

        [JsonIgnore]
        public BaseWatchInfo WatchInfoObject { get; set; }

        //余分なGCを行う回数
        [JsonIgnore]
        public int JsGcCount { get; set; }

        //白ページの出現回数
        [JsonIgnore]
        public int BlankPageCount { get; set; }

        //画面読み込まない回数
        [JsonIgnore]
        public int WVRemakeCount { get; set; }


        /// <summary>
        /// Unlike SetWebView, this leaves wv.AreaInfo untouched.
        /// </summary>
        public void ReplaceWebView(WatchWebView wv)
        {
            this.WebView = wv;
        }

        public void Clear()
        {
            Url = "";
            // Zoom becomes 0, not null; ScrollY and the counters are left as they are.
            Zoom = 0;
            WatchInfoJson = "";

            // Each supported tab type gets a fresh settings object with its defaults, replacing
            // any earlier one.
            if (TabType == EnmTabType.Mercari_Search)
            {
                WatchInfoObject = new WatchInfo_MercariSearch();
            }
            else if (TabType == EnmTabType.Mercari_Follow)
            {
                WatchInfoObject = new WatchInfo_MercariFollow();
            }
            else if (TabType == EnmTabType.PayPayFurima_Search)
            {
                WatchInfoObject = new WatchInfo_PayPayFurimaSearch();
            }
            else if (TabType == EnmTabType.Rakuma_Search)
            {
                WatchInfoObject = new WatchInfo_RakumaSearch();
            }
            else if (TabType == EnmTabType.Update_Check)
            {
                WatchInfoObject = new WatchInfo_UpdateCheck();
            }
            else
            {
                // Any other tab type throws, after Url, Zoom and WatchInfoJson have already been
                // reset.
                throw new Exception();
            }
        }
    }



}
