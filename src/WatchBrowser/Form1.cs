/*
 * Runs the main window, which holds tabs of WebView2 areas that each watch a web page. On load it
 * reads a JSON settings file and an encrypted tab file, rebuilds each area's watch settings as the
 * class matching its tab type, prepares the watch-list view and the sub-window controllers,
 * restores the tabs and then starts the timers. Each tab gets a header panel in the tab strip and
 * a body panel that holds a grid of WatchWebView controls, each with a watch button that opens the
 * settings dialog for its tab type. JSON messages posted from a page carry a mode of url or
 * keyword, which makes that view navigate and show its button panel.
 */
using Common.FileSystem;
using Common.Notification;
using Common.Text;

using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

using System.Text.Json;
using System.Web;
using System.Windows.Forms;

using WatchBrowser.Model;
using WatchBrowser.UI;
using WatchBrowser.UI.WatcherSettingForm;

namespace WatchBrowser
{
    public partial class Form1 : Form
    {
        #region フィールド

        // タブ情報ファイル（TAB_DATA_PASSWORDで暗号化）
        private const string TAB_DATA_JSON_FILENAME = "tabData.dat";
        // 設定ファイル
        private const string SETTING_DATA_JSON_FILENAME = "setting.json";
        // タブ情報ファイルのパスワード
        private const string TAB_DATA_PASSWORD = "WatchBrowserTabData";
        // JS実行の再試行の基本待ち時間（ミリ秒）、再試行ごとに5ミリ秒ずつ短くなる
        private const int JS_RETRY_WAIT_MAX = 200;

        /// <summary>
        /// Replaced by the decrypted tab file in Form1_Load when that file exists.
        /// </summary>
        private TabData _tabData = new TabData();
        private Setting _setting = new Setting();
        // サブウィンドウ（最大４窓）
        private SubWindowController[] _subWindow = new SubWindowController[4];
        // 通知済み商品ID
        private List<string> _noticeProductHistory = new List<string>();
        // トースト通知用の画像取得
        private System.Net.Http.HttpClient _httpClientImage = new System.Net.Http.HttpClient();
        // トースト通知用の画像フォルダ
        private string _noticeImagePath = Path.GetFullPath("NoticeImage");

        private bool _closeFlag;
        private bool _flgLoading;
        /// <summary>
        /// Set only when reading the settings or tab file throws, just before the form closes.
        /// </summary>
        private bool _flgLoadingAbort;
        private bool _flgSecondClose;
        private ShowedTabType _showedTabType;
        private TabInfo? _showedFuncTabInfo;
        private int _userDataClearCount;

        #endregion

        /// <summary>
        /// The header pictures share the click handlers of the tab buttons, so clicking the image
        /// or the button does the same thing.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            picAddTab.Image = ResourceManager.GetImage("addTab.png");
            picWatchListTabHeader.Image = ResourceManager.GetImage("watchListTab.png");
            picSettingTabHeader.Image = ResourceManager.GetImage("settingTab.png");
            picWatchListTabHeader.Click += btnWatchListTab_Click;
            picSettingTabHeader.Click += btnSettingTab_Click;
            picAddTab.Click += btnAddTab_Click;

            // CreateDirectory does nothing when the folder exists, so this works on the first
            // start and on later ones; the path was made absolute from the current directory when
            // the field was set.
            Directory.CreateDirectory(_noticeImagePath);
        }

        /// <summary>
        /// The order matters: settings are read first because ListMax is pushed into the watch-list
        /// page, and tab data must be fully rebuilt before RestoreTab builds controls from it.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            _flgLoading = true;

            try
            {
                //設定の読込
                if (File.Exists(SETTING_DATA_JSON_FILENAME))
                {
                    // A missing settings file is not an error; the default Setting from the field
                    // is kept.
                    _setting = JsonSerializer.Deserialize<Setting>(File.ReadAllText(SETTING_DATA_JSON_FILENAME))!;
                }

                //タブ情報の読込
                if (File.Exists(TAB_DATA_JSON_FILENAME))
                {
                    // The tab file holds encrypted text, which is decrypted with the constant
                    // password before it is parsed as JSON.
                    _tabData = JsonSerializer.Deserialize<TabData>(CryptAES.Decrypt(File.ReadAllText(TAB_DATA_JSON_FILENAME), TAB_DATA_PASSWORD))!;
                    foreach (var tabInfo in _tabData.TabInfos)
                    {
                        foreach (var areaInfo in tabInfo.AreaInfos)
                        {
                            // Gives the area a back reference to its tab, which btnWatch_Click
                            // reads through areaInfo.TabInfo.
                            areaInfo.SetTabInfo(tabInfo);
                            //監視情報をタブタイプのクラスで復元
                            var watchInfoType = tabInfo.TabType switch
                            {
                                EnmTabType.Mercari_Search => typeof(WatchInfo_MercariSearch),
                                EnmTabType.Mercari_Follow => typeof(WatchInfo_MercariFollow),
                                EnmTabType.PayPayFurima_Search => typeof(WatchInfo_PayPayFurimaSearch),
                                EnmTabType.Rakuma_Search => typeof(WatchInfo_RakumaSearch),
                                _ => typeof(WatchInfo_UpdateCheck),
                            };
                            // Watch settings are stored as a JSON string and parsed into the
                            // concrete class picked by tab type, with any other type falling back
                            // to the update-check class; an empty string gives a new default
                            // instance.
                            areaInfo.WatchInfoObject = string.IsNullOrEmpty(areaInfo.WatchInfoJson)
                                ? (BaseWatchInfo)Activator.CreateInstance(watchInfoType)
                                : (BaseWatchInfo)JsonSerializer.Deserialize(areaInfo.WatchInfoJson, watchInfoType)!;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Reading or decrypting fails here, not on a missing file; the flag is set before
                // Close, and the return keeps the rest of loading from running on half-read data.
                _flgLoadingAbort = true;
                MessageBox.Show("設定ファイルの読み込みに失敗しました。アプリを終了します。");
                Close();
                return;
            }

            //監視一覧
            await webWatchList.EnsureCoreWebView2Async();
            // The handler is attached before the page is loaded, so messages the page posts while
            // starting are not missed.
            webWatchList.CoreWebView2.WebMessageReceived += WebWatchList_WebMessageReceived;
            webWatchList.NavigateToString(ResourceManager.GetText("watchList.html"));
            // Waits on OpenWebWait before the script runs, so listMax is assigned in the page that
            // was loaded from watchList.html.
            await webWatchList.OpenWebWait();
            await webWatchList.ExecuteScriptAsync($"listMax = {_setting.WatchList.ListMax}");
            await webWatchDetail.EnsureCoreWebView2Async();
            await webWatchDetail2.EnsureCoreWebView2Async();

            //サブウィンドウ
            for (int i = 0; i < _subWindow.Length; i++)
            {
                // One controller per slot of the four-element array is created up front, so later
                // code can index any slot.
                _subWindow[i] = new SubWindowController();
            }

            ToastNotification.ListenActivation_Url_Image(true);

            await RestoreTab();
            // Resizing after the restore sizes the panels and grids that RestoreTab has just
            // created to the current window.
            Form1_Resize(this, EventArgs.Empty);

            // Timers start only after the tabs exist, so their first ticks see the restored tabs.
            timWatcher.Start();
            timUserDataClear.Start();

            _flgLoading = false;
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            //タブの中身をタブ領域いっぱいに広げる
            foreach (Control control in pnlBaseTabBody.Controls)
            {
                // Every child of the body panel, including each tab's area panel, is stretched to
                // the body's client area before the web views inside are laid out again.
                control.Bounds = pnlBaseTabBody.ClientRectangle;
            }
            foreach (var tabInfo in _tabData.TabInfos)
            {
                AdjustmentWebView(tabInfo);
            }
        }

        /// <summary>
        /// タブのヘッダーとエリア（WEBビューとボタン）を作成する
        /// </summary>
        private async Task MakeTabObject(TabInfo tabInfo, bool restore)
        {
            //タブヘッダー
            var pnlHeader = new Panel();
            // Fixed header layout: the 112-pixel label ends at x=114 and the 16-pixel delete icon
            // sits at 118 to 134, inside the 140-pixel panel.
            pnlHeader.BorderStyle = BorderStyle.FixedSingle;
            pnlHeader.Size = new Size(140, 26);
            var lblName = new Label();
            lblName.Text = tabInfo.Name;
            lblName.Location = new Point(2, 5);
            lblName.Size = new Size(112, 18);
            var picDelete = new PictureBox();
            picDelete.Image = ResourceManager.GetImage("tabDelete.png");
            picDelete.Location = new Point(118, 4);
            picDelete.Size = new Size(16, 16);
            picDelete.Click += FuncTabHeaderDelete_Click;
            // Both the panel and the label select the tab, since the label covers most of the
            // panel and would otherwise swallow clicks.
            pnlHeader.Click += (sender, e) => ActiveTabControl(ShowedTabType.Function, tabInfo);
            lblName.Click += (sender, e) => ActiveTabControl(ShowedTabType.Function, tabInfo);
            pnlHeader.Controls.Add(lblName);
            pnlHeader.Controls.Add(picDelete);
            pnlTabSelect.Controls.Add(pnlHeader);
            // Stored so DeleteTabControl can later remove and dispose this header.
            tabInfo.TabHeaderPanel = pnlHeader;

            //タブエリア
            var pnlArea = new Panel();
            pnlArea.Bounds = pnlBaseTabBody.ClientRectangle;
            // Created hidden; the area only shows when its tab is made active.
            pnlArea.Visible = false;
            pnlBaseTabBody.Controls.Add(pnlArea);
            tabInfo.TabAreaPanel = pnlArea;

            foreach (var areaInfo in tabInfo.AreaInfos)
            {
                var webView = new WatchWebView();
                areaInfo.SetWebView(webView);

                //ボタン集積エリア
                var pnlButtonList = new Panel();
                // This name is the key used by CoreWebView2_WebMessageReceived to find the panel
                // through Controls["pnlButtonList"].
                pnlButtonList.Name = "pnlButtonList";
                pnlButtonList.Size = new Size(60, 26);
                var btnWatch = new Button();
                btnWatch.Name = "btnWatch";
                btnWatch.Text = "監視";
                btnWatch.Size = new Size(60, 26);
                btnWatch.UseVisualStyleBackColor = true;
                btnWatch.Click += btnWatch_Click;
                pnlButtonList.Controls.Add(btnWatch);
                // The button panel is a child of the web view, which is why btnWatch_Click reaches
                // the WatchWebView through btnWatch.Parent.Parent.
                webView.Controls.Add(pnlButtonList);
                pnlArea.Controls.Add(webView);

                // Subscribed before EnsureCoreWebView2Async is awaited, so the completion event
                // cannot fire before a handler is attached.
                webView.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;
                await webView.EnsureCoreWebView2Async();
                // AddWebViewEvent uses webView.CoreWebView2, which exists only after the await
                // above.
                AddWebViewEvent(webView);
                webView.LightLoadFlag = areaInfo.WatchInfoObject.IsLightLoad;

                //復元時は遷移完了で最後の商品コードを読み直す
                if (restore && string.IsNullOrEmpty(areaInfo.Url) == false)
                {
                    // Only an area with a saved URL is marked as restoring; on restore the last
                    // product code is read again when navigation completes.
                    areaInfo.WebStatus = EnmWebStatus.Restoreing;
                }
                OpenWebInitialize(webView, tabInfo.TabType, areaInfo.Url, areaInfo.Zoom);
            }

            AdjustmentWebView(tabInfo);
        }

        /// <summary>
        /// エリアのWEBビューを横AreaWidthNum×縦AreaHeightNumに並べる
        /// </summary>
        private void AdjustmentWebView(TabInfo tabInfo)
        {
            // Integer division gives each cell its size; for example a 1000×600 area with 2 across
            // and 2 down gives 500×300 cells, and any leftover pixels stay unused. Both counts
            // must be at least 1, or the division throws.
            var width = tabInfo.TabAreaPanel.ClientSize.Width / tabInfo.AreaWidthNum;
            var height = tabInfo.TabAreaPanel.ClientSize.Height / tabInfo.AreaHeightNum;
            for (int i = 0; i < tabInfo.AreaInfos.Count; i++)
            {
                // Areas fill the grid row by row: with 2 across, index 3 goes to column 3 % 2 = 1
                // and row 3 / 2 = 1, at (500, 300) in the example above.
                tabInfo.AreaInfos[i].WebView.Bounds = new Rectangle(
                    (i % tabInfo.AreaWidthNum) * width, (i / tabInfo.AreaWidthNum) * height, width, height);
            }
        }

        /// <summary>
        /// Must be called only after the core exists; DeleteWebViewEvent removes exactly these
        /// three handlers.
        /// </summary>
        private void AddWebViewEvent(WatchWebView webView)
        {
            webView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            webView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
            webView.CoreWebView2.NewWindowRequested += NewWindowRequested;
        }

        private void DeleteWebViewEvent(WatchWebView webView)
        {
            webView.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
            webView.CoreWebView2.WebMessageReceived -= CoreWebView2_WebMessageReceived;
            webView.CoreWebView2.NewWindowRequested -= NewWindowRequested;
        }

        /// <summary>
        /// タブのヘッダーとエリアを削除する
        /// </summary>
        private void DeleteTabControl(Panel tabHeaderPanel, Panel tabAreaPanel, TabInfo tabInfo)
        {
            // Each view is flagged and its handlers are removed before the panels go, so
            // navigation and message events from these views stop reaching this form once the tab
            // is gone.
            foreach (var areaInfo in tabInfo.AreaInfos)
            {
                areaInfo.WebView.CloseFlag = true;
                DeleteWebViewEvent(areaInfo.WebView);
            }
            pnlTabSelect.Controls.Remove(tabHeaderPanel);
            tabHeaderPanel.Dispose();
            pnlBaseTabBody.Controls.Remove(tabAreaPanel);
            // Disposing a WinForms control also disposes its children, so the area panel takes its
            // web views and their button panels with it.
            tabAreaPanel.Dispose();
        }

        /// <summary>
        /// 監視ボタン：タブタイプの監視設定画面を開く
        /// </summary>
        private void btnWatch_Click(object? sender, EventArgs e)
        {
            var btnWatch = (Button)sender!;
            // The sender is a button inside pnlButtonList, which is inside the WatchWebView, so
            // two Parent steps lead to the view and its area.
            var areaInfo = ((WatchWebView)btnWatch.Parent.Parent).AreaInfo;
            var tabType = areaInfo.TabInfo.TabType;

            using BaseWatcher watcher = tabType switch
            {
                EnmTabType.Mercari_Search => new WatcherMercariSearch(),
                EnmTabType.Mercari_Follow => new WatcherMercariFollow(),
                EnmTabType.PayPayFurima_Search => new WatcherPayPayFurimaSearch(),
                EnmTabType.Rakuma_Search => new WatcherRakumaSearch(),
                _ => new WatcherUpdateCheck(),
            };
            // The dialog starts from the current settings; on anything but OK the area keeps them
            // unchanged.
            watcher.WatchInfoObject = areaInfo.WatchInfoObject;
            if (watcher.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The object and its JSON form are kept together: the object is used while running and
            // the JSON is what Form1_Load parses back on the next start.
            areaInfo.WatchInfoObject = watcher.WatchInfoObject!;
            areaInfo.WatchInfoJson = watcher.WatchInfoJson;
            areaInfo.WebView.LightLoadFlag = areaInfo.WatchInfoObject.IsLightLoad;
            // The next watch time is worked out again, since the interval or the watch switch may
            // have changed.
            SetNextWatchTiming(areaInfo);

            //ボタンの色（監視停止は通常の色、更新チェックはどのページも監視対象）
            if (areaInfo.WatchInfoObject.IsWatch == false)
            {
                btnWatch.BackColor = SystemColors.Control;
                // Setting UseVisualStyleBackColor again brings back the themed look that a custom
                // BackColor turns off.
                btnWatch.UseVisualStyleBackColor = true;
            }
            else if (tabType == EnmTabType.Update_Check)
            {
                // An update check watches whatever page is open, so the button is lit without
                // looking at the page.
                btnWatch.BackColor = Color.Lime;
            }
            else
            {
                // For the other tab types the color depends on the page now open, which
                // ChangeColorTabFuncWatchBtn checks.
                ChangeColorTabFuncWatchBtn(areaInfo.WebView.CoreWebView2, areaInfo, tabType);
            }
        }

        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Only string messages go on; a null result or null sender does nothing.
            string strMessage = e.TryGetWebMessageAsString();
            if (strMessage != null && sender != null)
            {
                CoreWebView2 _webView2 = (CoreWebView2)sender;

                try
                {
                    // The page posts JSON with a mode key and either a url or a keyword key,
                    // depending on the mode.
                    var result = JsonToLibary.ParseJson(strMessage);

                    // The tab is found from the sending core, so the same handler serves every
                    // area of every tab.
                    switch(_tabData.GetTabInfoFromWebViewCore(_webView2).TabType)
                    {
                        case EnmTabType.Mercari_Search:
                            switch (result["mode"] as string)
                            {
                                case "url":
                                    // URL 登録
                                    _webView2.Navigate((string)result["url"]);

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;

                                case "keyword":
                                    // キーワード 登録
                                    _webView2.Navigate("https://jp.mercari.com/search?keyword=" + HttpUtility.UrlEncode((string)result["keyword"]) + "&order=desc&sort=created_time");

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;
                            }
                            break;

                        case EnmTabType.Mercari_Follow:
                            // This tab type takes only the url mode; a keyword message falls
                            // through and does nothing.
                            switch (result["mode"] as string)
                            {
                                case "url":
                                    // URL 登録
                                    _webView2.Navigate((string)result["url"]);

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;
                            }
                            break;

                        case EnmTabType.PayPayFurima_Search:
                            switch (result["mode"] as string)
                            {
                                case "url":
                                    // URL 登録
                                    _webView2.Navigate((string)result["url"]);

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;

                                case "keyword":
                                    // キーワード 登録
                                    _webView2.Navigate("https://paypayfleamarket.yahoo.co.jp/search/" + HttpUtility.UrlEncode((string)result["keyword"]) + "?sort=openTime&order=desc");

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;
                            }
                            break;

                        case EnmTabType.Rakuma_Search:
                            switch (result["mode"] as string)
                            {
                                case "url":
                                    // URL 登録
                                    _webView2.Navigate((string)result["url"]);

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;

                                case "keyword":
                                    // キーワード 登録
                                    _webView2.Navigate("https://fril.jp/s?query=" + HttpUtility.UrlEncode((string)result["keyword"]) + "&sort=created_at&order=desc");

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;
                            }
                            break;

                        case EnmTabType.Update_Check:
                            switch (result["mode"] as string)
                            {
                                case "url":
                                    // URL 登録
                                    _webView2.Navigate((string)result["url"]);

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;

                                case "keyword":
                                    // キーワード 登録
                                    _webView2.Navigate("https://www.google.com/search?q=" + HttpUtility.UrlEncode((string)result["keyword"]) + "&order=desc&sort=created_time");

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;
                            }
                            break;
                    }
                }
                catch
                {
                    // Any failure in parsing, tab lookup, casting or navigation ends here, and the
                    // view is left where it was.
                    MessageBox.Show("URLを認識できませんでした。");
                }
            }
        }
    }
}
