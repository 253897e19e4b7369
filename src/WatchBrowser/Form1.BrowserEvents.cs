/*
 * Handles the form's browser-side events: JSON messages posted by the watch-list page, requests to
 * open new windows, navigation completion, and the periodic watch timer. Each timer tick walks
 * every area of every tab and awaits AddWatchActionAsync for each in turn. WatchCheck starts a
 * navigation from an Idle area and marks it Restoreing or WatchEndWaiting.
 * CoreWebView2_NavigationCompleted reads that mark on completion: after a restore it records the
 * page's current item codes through SetLastItemCode, and after a watch navigation it runs the
 * check, counts toward a JS GC call and a WebView rebuild, and sets the area back to Idle.
 * _closeFlag and the view's CloseFlag end the work early at several points.
 */
using Common.Control.Web;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using WatchBrowser.Model;
using Common.FileSystem;
using System.Linq;
using System.Text.Json;
using System.Diagnostics;
using System.Management;
using Common;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Web.WebView2.Core;

namespace WatchBrowser
{
    public partial class Form1 : Form
    {
        #region WEBメッセージリスナ(監視一覧から呼ばれる)

        /// <summary>
        /// ブラウザ上のJSからホストアプリケーションへデータが送られると呼び出される処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebWatchList_WebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Only string messages are handled. The text is expected to be JSON whose "mode" key
            // picks the action and whose "url" key holds the target address.
            var message = e.TryGetWebMessageAsString();
            if (message != null && sender != null)
            {
                // Parsing sits outside the try block, so an exception thrown here is not turned
                // into the message box shown by the catch below.
                var jsonObject= Common.FileSystem.JsonToLibary.ParseJson(message);

                try
                {
                    // The as cast yields null for a mode that is not a string. Null, or any mode
                    // other than the two cases, matches nothing and the message is ignored.
                    switch (jsonObject["mode"] as string)
                    {
                        case "openbrowser":
                            var openUrl = (string)jsonObject["url"];
                            // Only absolute http or https addresses are passed to the OS. For
                            // example, a relative path or an address with any other scheme fails
                            // this test and shows the message box instead.
                            if (Uri.TryCreate(openUrl, UriKind.Absolute, out var openUri)
                                && (openUri.Scheme == Uri.UriSchemeHttp || openUri.Scheme == Uri.UriSchemeHttps))
                            {
                                // With UseShellExecute, passing the URL as FileName lets the OS
                                // open it in the default handler for that scheme.
                                ProcessStartInfo psi = new ProcessStartInfo();
                                psi.FileName = openUrl;
                                psi.UseShellExecute = true;
                                // Mono (Linux) のシェル実行はURLを開けないため、xdg-open に渡す
                                if (Environment.OSVersion.Platform == PlatformID.Unix)
                                {
                                    psi.FileName = "xdg-open";
                                    psi.Arguments = openUrl;
                                    psi.UseShellExecute = false;
                                }
                                // Any exception thrown by Process.Start, or by the string cast
                                // above, is caught below and shown as the same message.
                                Process.Start(psi);
                            }
                            else
                            {
                                // Shown when the address is not an absolute http or https URL.
                                MessageBox.Show("URLを認識できませんでした。");
                            }
                            break;
                        // Opens the URL in the detail view, and replaces the second detail view's
                        // page with an empty document.
                        case "opendetail":
                            // The second detail view is blanked first, so it no longer shows a
                            // page from the previous selection.
                            this.webWatchDetail2.NavigateToString("<html></html>");
                            // A missing or non-string "url" value makes the cast throw, and the
                            // catch below reports it.
                            this.webWatchDetail.CoreWebView2.Navigate((string)jsonObject["url"]);
                            break;
                    }
                }
                catch
                {
                    // Covers cast failures and process start failures from both cases with a
                    // single message.
                    MessageBox.Show("URLを認識できませんでした。");
                }
            }
        }
        #endregion

        #region ブラウザ新規ウインドウイベント

        /// <summary>
        /// 新規ウインドウが開かれた際、同じブラウザで開く。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Setting Handled stops WebView2 from opening a popup window. The view that raised the
            // event then navigates to the requested URI, so a link that targets a new window
            // replaces the current page instead.
            e.Handled = true;
            ((CoreWebView2)sender!).Navigate(e.Uri);
        }

        #endregion

        #region ブラウザイベント

        /// <summary>
        /// WEBブラウザの処理が完了した際に呼び出される処理
        /// </summary>
        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            //成功失敗どちらでも呼ばれるため失敗であればここで終了
            //（処理待ちのまま残さないようアイドル状態に戻す。別のナビゲーションに置き換えられた中断は、その完了を待つ）
            if (!e.IsSuccess)
            {
                // Failures for any other reason, such as a network error, are handled in the next
                // line.
                if (e.WebErrorStatus != CoreWebView2WebErrorStatus.OperationCanceled)
                {
                    // Setting the area to Idle lets a later timer tick start a new watch. Without
                    // it the area would stay in Restoreing or WatchEndWaiting, and WatchCheck,
                    // which acts only on Idle areas, would skip it for good.
                    _tabData.GetAreaInfoFromWebViewCore((CoreWebView2)sender).WebStatus = EnmWebStatus.Idle;
                }
                return;
            }

            //WebView・エリア情報・タブ情報を特定
            var wvcore = (CoreWebView2)sender;
            // The area is found from the core that raised the event, so every step below works on
            // the area that owns that view.
            var areaInfo = _tabData.GetAreaInfoFromWebViewCore(wvcore);
            var tabInfo = areaInfo.TabInfo;
            // A view that is being closed stops here, before its URL is saved or its status is
            // changed.
            if (areaInfo.WebView.CloseFlag == true)
            {
                return;
            }

            //URL保持
            areaInfo.Url = wvcore.Source.ToString();

            //処理待ちかだめであればここで終了(遷移完了イベントの発生がイマイチ酷いので・・・)
            if (areaInfo.WebStatus == EnmWebStatus.NoInialize || wvcore.Source.ToString() == "about:blank")
            {
                // Completions before initialization, or for blank pages, only return the area to
                // Idle. They run no restore or watch logic.
                areaInfo.WebStatus = EnmWebStatus.Idle;
                return;
            }

            //処理待ちからの遷移完了は復元完了でしかありえない
            if (areaInfo.WebStatus == EnmWebStatus.Restoreing)
            {
                // A restore completion only records the item codes currently shown, and only when
                // the area is watching and the loaded page passes its type's URL check. It does
                // not run a watch check.
                switch (tabInfo.TabType)
                {
                    case EnmTabType.Mercari_Search:
                        // The same guard is repeated for each of the four item tab types, each
                        // using its own watch-info class's URL check.
                        if (areaInfo.WatchInfoObject.IsWatch == true &&
                            WatchInfo_MercariSearch.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            // Awaited so that the item codes are stored before the area returns to
                            // Idle at the end of this handler.
                            await SetLastItemCode(areaInfo, EnmTabType.Mercari_Search);
                        }
                        break;
                    case EnmTabType.Mercari_Follow:
                        if (areaInfo.WatchInfoObject.IsWatch == true &&
                            WatchInfo_MercariFollow.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            await SetLastItemCode(areaInfo, EnmTabType.Mercari_Follow);
                        }
                        break;
                    case EnmTabType.PayPayFurima_Search:
                        if (areaInfo.WatchInfoObject.IsWatch == true &&
                            WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            await SetLastItemCode(areaInfo, EnmTabType.PayPayFurima_Search);
                        }
                        break;
                    case EnmTabType.Rakuma_Search:
                        if (areaInfo.WatchInfoObject.IsWatch == true &&
                            WatchInfo_RakumaSearch.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            await SetLastItemCode(areaInfo, EnmTabType.Rakuma_Search);
                        }
                        break;
                }
            }
            //監視終了待ちからの遷移完了は監視終了のみ
            else if (areaInfo.WebStatus == EnmWebStatus.WatchEndWaiting)
            {
                // The four item tab types run WatchCheckSearch on the loaded page. Update_Check
                // runs UpdateCheck. Any other tab type runs neither.
                switch (tabInfo.TabType)
                {
                    case EnmTabType.Mercari_Search:
                    case EnmTabType.Mercari_Follow:
                    case EnmTabType.PayPayFurima_Search:
                    case EnmTabType.Rakuma_Search:
                        // WatchCheckSearch receives the area and its tab type and works on the
                        // page that has just loaded.
                        await WatchCheckSearch(tabInfo.TabType, areaInfo);
                        break;
                    case EnmTabType.Update_Check:
                        // Handled by UpdateCheck instead of WatchCheckSearch.
                        await UpdateCheck(tabInfo.TabType, areaInfo);
                        break;
                }

                //JSのGC
                areaInfo.JsGcCount++;
                // The count must go above the maximum. For example, with a maximum of 10, the
                // script runs on the 11th completed watch. The counter is reset only when the
                // script actually runs, so an uninitialized view keeps counting and tries again
                // next time.
                if (areaInfo.JsGcCount > AreaInfo.JS_GC_COUNT_MAX)
                {
                    if (areaInfo.WebView.IsInitialComp == true)
                    {
                        // The script's result is discarded. Only the call matters.
                        _ = await areaInfo.WebView.ExecuteScriptAsync("window.gc();");
                        areaInfo.JsGcCount = 0;
                    }
                }

                //定期的な再作成
                areaInfo.WVRemakeCount++;
                // Like the GC counter, this fires on the first completion after the count passes
                // its maximum, and it only resets after a rebuild.
                if (areaInfo.WVRemakeCount > AreaInfo.WV_REMAKE_COUNT_MAX)
                {
                    if (areaInfo.WebView.IsInitialComp == true)
                    {
                        //再作成情報
                        var oldWebView = areaInfo.WebView;
                        // The name, current Source and parent control are saved before the old
                        // view is taken apart, so they can be applied to the new view.
                        var name = oldWebView.Name;
                        var url = oldWebView.Source;
                        var pControl = oldWebView.Parent;

                        //再作成と初期化
                        var newWebView = new WatchWebView();
                        // The initialization handler is attached before EnsureCoreWebView2Async so
                        // the new view's initialization-completed event reaches it.
                        newWebView.CoreWebView2InitializationCompleted += new EventHandler<CoreWebView2InitializationCompletedEventArgs>(this.CoreWebView2InitializationCompleted);
                        // Awaited so the new view's core exists before AddWebViewEvent attaches
                        // the other handlers to it.
                        await newWebView.EnsureCoreWebView2Async();
                        // AddWebViewEvent attaches the new view's remaining handlers. The old
                        // view's handlers are detached further down with DeleteWebViewEvent.
                        AddWebViewEvent(newWebView);

                        //ボタン集積エリアの移動
                        var plButtonList = oldWebView.Controls["pnlButtonList"];
                        // The panel is removed from the old view first and then added to the new
                        // one.
                        oldWebView.Controls.Remove(plButtonList);
                        // From here on, the panel belongs to the new view.
                        newWebView.Controls.Add(plButtonList);

                        //エリア情報・再作成以外の情報を置き換え(PictureBoxを再読み込みさせたくないのと重くなるので、置き換えてループを抜けるまで使い続ける)
                        newWebView.Location = oldWebView.Location;
                        // The new view takes over the old view's position and size within the same
                        // parent.
                        newWebView.Size = oldWebView.Size;
                        // The new view points at the same area object, so counters, URLs and watch
                        // state carry over unchanged.
                        newWebView.AreaInfo = areaInfo;
                        // The LightLoadFlag value is copied from the old view.
                        newWebView.LightLoadFlag = oldWebView.LightLoadFlag;

                        //参照の切り替え
                        pControl.Controls.Add(newWebView);
                        // ReplaceWebView is given the new view. Later lines in this handler read
                        // areaInfo.WebView, so after this point they work on the new view.
                        areaInfo.ReplaceWebView(newWebView);
                        // The old view leaves the parent only after the new view has been added
                        // and the area updated.
                        pControl.Controls.Remove(oldWebView);

                        //古いウェブページの終了
                        DeleteWebViewEvent(oldWebView);
                        // Event handlers are detached before Dispose, so the old view no longer
                        // reaches this form's handlers.
                        oldWebView.Dispose();
                        // The saved name is applied after the old view is disposed.
                        newWebView.Name = name;
                        // Setting Source makes the new view load the URL saved from the old view.
                        newWebView.Source = url;

                        //カウンタを戻す
                        areaInfo.WVRemakeCount = 0;
                    }
                }
            }

            //ここから監視処理

            //閉じてもしくは閉じるを待っていれば監視を先に進めずここで終了
            if (_closeFlag == true || areaInfo.WebView.CloseFlag == true)
            {
                // Returns without setting Idle, so the area keeps its current status.
                return;
            }

            //ボタン集積ゾーンを表示
            areaInfo.WebView.Controls["pnlButtonList"].Visible = true;

            //検索用ボタンの色を変える
            ChangeColorTabFuncWatchBtn(wvcore, areaInfo, tabInfo.TabType);

            //アイドル状態に戻す
            areaInfo.WebStatus = EnmWebStatus.Idle;
        }

        /// <summary>
        /// For each of the four item tab types, a page that passes the URL check is remembered as
        /// the return address, and the button turns Lime while watching. A page that fails the
        /// check turns the button Red while watching. When not watching, the color is left as it
        /// is. Update_Check and any other type do nothing here.
        /// </summary>
        private void ChangeColorTabFuncWatchBtn(CoreWebView2 wvcore, AreaInfo areaInfo, EnmTabType tabType)
        {
            switch (tabType)
            {
                case EnmTabType.Mercari_Search:
                    {
                        // The cast throws if the area's watch object is not of the class matching
                        // its tab type.
                        var watchObject = (WatchInfo_MercariSearch)areaInfo.WatchInfoObject;
                        // The button is found by name inside the panel named pnlButtonList.
                        var btnWatch = areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"];
                        //対象ページならボタンの背景色を変える
                        if (WatchInfo_MercariSearch.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            // WatchCheck reads this value: it reloads this address and, when the
                            // view drifts to a page that fails the check, navigates back to it.
                            areaInfo.LastSearchResultUrl = wvcore.Source.ToString();
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Lime;
                            }
                        }
                        //べつのURLなら赤
                        else
                        {
                            if (watchObject.IsWatch)
                            {
                                // Red marks an area that is watching while its view shows a page
                                // outside the watch target.
                                btnWatch.BackColor = Color.Red;
                            }
                        }
                    }
                    break;
                case EnmTabType.Mercari_Follow:
                    {
                        var watchObject = (WatchInfo_MercariFollow)areaInfo.WatchInfoObject;
                        var btnWatch = areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"];
                        //対象ページならボタンの背景色を変える
                        if (WatchInfo_MercariFollow.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            // The follow type keeps its return address on the watch object as
                            // LastFollowUrl, not in LastSearchResultUrl.
                            watchObject.LastFollowUrl = wvcore.Source.ToString();
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Lime;
                            }
                        }
                        //べつのURLなら赤
                        else
                        {
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Red;
                            }
                        }
                    }
                    break;
                case EnmTabType.PayPayFurima_Search:
                    {
                        var watchObject = (WatchInfo_PayPayFurimaSearch)areaInfo.WatchInfoObject;
                        var btnWatch = areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"];
                        //対象ページならボタンの背景色を変える
                        if (WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            areaInfo.LastSearchResultUrl = wvcore.Source.ToString();
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Lime;
                            }
                        }
                        //べつのURLなら赤
                        else
                        {
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Red;
                            }
                        }
                    }
                    break;
                case EnmTabType.Rakuma_Search:
                    {
                        var watchObject = (WatchInfo_RakumaSearch)areaInfo.WatchInfoObject;
                        var btnWatch = areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"];
                        //対象ページならボタンの背景色を変える
                        if (WatchInfo_RakumaSearch.UrlIsValidCheck(wvcore.Source.ToString()) == true)
                        {
                            areaInfo.LastSearchResultUrl = wvcore.Source.ToString();
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Lime;
                            }
                        }
                        //べつのURLなら赤
                        else
                        {
                            if (watchObject.IsWatch)
                            {
                                btnWatch.BackColor = Color.Red;
                            }
                        }
                    }
                    break;


            }
        }
        #endregion

        #region タイマーイベント

        /// <summary>
        /// 監視タイマー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void timWatcher_Tick(object sender, EventArgs e)
        {
            //監視は全てawaitで待つので管理が複雑
            //前回の監視が残っているとき、デッドロックしないように処理を止めておく。
            timWatcher.Stop();

            // The timer is stopped above for the whole tick. The finally block restarts it on
            // every exit path, including the early returns and the catch.
            try
            {
                //強制終了フラグで止める
                if (_closeFlag == true)
                {
                    return;
                }
                else if (CpuUsage.GetInstance().GetCpuUsage() > 95)
                {
                    // When the process reports CPU usage above 95, the whole tick is skipped. The
                    // timer still restarts, so the next interval tries again.
                    return;
                }

                // Areas are visited tab by tab. Each AddWatchActionAsync is awaited before the
                // next area starts, so areas are handled one at a time within a tick.
                var tabInfos = _tabData.TabInfos;
                foreach (var tmpTabInfo in tabInfos)
                {
                    var areaInfos = tmpTabInfo.AreaInfos;
                    foreach (var tmpAreaInfo in areaInfos)
                    {
                        //強制終了フラグで止める
                        if (_closeFlag == true)
                        {
                            // Checked before every area, so closing the form stops the loop
                            // partway through without starting more watch actions.
                            return;
                        }
                        await AddWatchActionAsync(tmpAreaInfo, tmpTabInfo.TabType);
                    }
                }
                return;
            }
            catch (Exception)
            {
                // Any exception ends the tick quietly. The finally block still restarts the timer.
                return;
            }
            finally
            {
                //タイマーを再開
                timWatcher.Start();
            }
        }

        #endregion

        #region ブラウザ監視

        /// <summary>
        /// 関数機能対象ならブラウザ監視を実施する。
        /// </summary>
        /// <param name="tabType"></param>
        /// <param name="areaInfo"></param>
        private async Task WatchCheck(EnmTabType tabType, AreaInfo areaInfo)
        {
            // Only Idle areas start a watch. An area still waiting on a restore or a watch
            // navigation is skipped until the completion handler sets it back to Idle.
            if (areaInfo.WebStatus == EnmWebStatus.Idle)
            {
                switch (tabType)
                {
                    case EnmTabType.Mercari_Search:
                        {
                            // The same chain of checks runs for each of the four item tab types:
                            // the view is initialized, watching is on, and the NextWatchTiming
                            // value is not in the future. Only then does a navigation start.
                            var watchObject = (WatchInfo_MercariSearch)areaInfo.WatchInfoObject;
                            //ブラウザの初期化が終わっていなければ何もしない
                            if (areaInfo.WebView.IsInitialComp == false)
                            {
                                break;
                            }
                            //監視中でなければ何もしない
                            else if (areaInfo.WatchInfoObject.IsWatch == false)
                            {
                                break;
                            }

                            //サーバーサイドの監視用検索エンジンは負荷が大きいので短時間での操作を避ける
                            else if (watchObject.NextWatchTiming > DateTime.Now)
                            {
                                // A NextWatchTiming later than now postpones the watch to a later
                                // tick.
                                break;
                            }

                            //現在監視対象外のURLになっているなら前回のURLに戻してから再監視する。
                            else if (string.IsNullOrEmpty(areaInfo.LastSearchResultUrl) == false && WatchInfo_MercariSearch.UrlIsValidCheck(areaInfo.WebView.Source.ToString()) == false)
                            {
                                // A restore happens only when a return address was saved and the
                                // view now shows a page that fails the check. The navigation is
                                // marked Restoreing, so its completion records item codes instead
                                // of running a watch check.
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebView.CoreWebView2.Navigate(areaInfo.LastSearchResultUrl);
                                areaInfo.WebStatus = EnmWebStatus.Restoreing;
                            }
                            else
                            {
                                // The button panel is hidden while the navigation runs. The
                                // completion handler shows it again when it reaches its end.
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebStatus = EnmWebStatus.WatchEndWaiting;
                                // If a return address is saved it is used, otherwise the area's
                                // Url, which the completion handler sets to the last loaded page.
                                // For example, before any valid search page has loaded,
                                // LastSearchResultUrl is empty and the current page is reloaded.
                                var url = string.IsNullOrEmpty(areaInfo.LastSearchResultUrl) == false ? areaInfo.LastSearchResultUrl : areaInfo.Url;
                                areaInfo.WebView.CoreWebView2.Navigate(url);
                            }
                        }
                        break;
                    case EnmTabType.Mercari_Follow:
                        {
                            var watchObject = (WatchInfo_MercariFollow)areaInfo.WatchInfoObject;
                            //ブラウザの初期化が終わっていなければ何もしない
                            if (areaInfo.WebView.IsInitialComp == false)
                            {
                                break;
                            }
                            //監視中でなければ何もしない
                            else if (areaInfo.WatchInfoObject.IsWatch == false)
                            {
                                break;
                            }

                            //サーバーサイドの監視用検索エンジンは負荷が大きいので短時間での操作を避ける
                            else if (watchObject.NextWatchTiming > DateTime.Now)
                            {
                                break;
                            }

                            //現在監視対象外のURLになっているなら前回のURLに戻してから再監視する。
                            else if (string.IsNullOrEmpty(watchObject.LastFollowUrl) == false && WatchInfo_MercariFollow.UrlIsValidCheck(areaInfo.WebView.Source.ToString()) == false)
                            {
                                // The follow type restores to the LastFollowUrl on its watch
                                // object.
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebView.CoreWebView2.Navigate(watchObject.LastFollowUrl);
                                areaInfo.WebStatus = EnmWebStatus.Restoreing;
                            }
                            else
                            {
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebStatus = EnmWebStatus.WatchEndWaiting;
                                // Unlike the search types, the follow type always reloads the
                                // area's Url for a watch navigation, not its saved follow address.
                                areaInfo.WebView.CoreWebView2.Navigate(areaInfo.Url);
                            }
                        }
                        break;
                    case EnmTabType.PayPayFurima_Search:
                        {
                            var watchObject = (WatchInfo_PayPayFurimaSearch)areaInfo.WatchInfoObject;
                            //ブラウザの初期化が終わっていなければ何もしない
                            if (areaInfo.WebView.IsInitialComp == false)
                            {
                                break;
                            }
                            //監視中でなければ何もしない
                            else if (areaInfo.WatchInfoObject.IsWatch == false)
                            {
                                break;
                            }

                            //サーバーサイドの監視用検索エンジンは負荷が大きいので短時間での操作を避ける
                            else if (watchObject.NextWatchTiming > DateTime.Now)
                            {
                                break;
                            }

                            //現在監視対象外のURLになっているなら前回のURLに戻してから再監視する。
                            else if (string.IsNullOrEmpty(areaInfo.LastSearchResultUrl) == false && WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(areaInfo.WebView.Source.ToString()) == false)
                            {
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebView.CoreWebView2.Navigate(areaInfo.LastSearchResultUrl);
                                areaInfo.WebStatus = EnmWebStatus.Restoreing;
                            }
                            else
                            {
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebStatus = EnmWebStatus.WatchEndWaiting;
                                var url = string.IsNullOrEmpty(areaInfo.LastSearchResultUrl) == false ? areaInfo.LastSearchResultUrl : areaInfo.Url;
                                // Same choice as above: the saved search address if there is one,
                                // otherwise the last loaded URL.
                                areaInfo.WebView.CoreWebView2.Navigate(url);
                            }
                        }
                        break;
                    case EnmTabType.Rakuma_Search:
                        {
                            var watchObject = (WatchInfo_RakumaSearch)areaInfo.WatchInfoObject;
                            //ブラウザの初期化が終わっていなければ何もしない
                            if (areaInfo.WebView.IsInitialComp == false)
                            {
                                break;
                            }
                            //監視中でなければ何もしない
                            else if (areaInfo.WatchInfoObject.IsWatch == false)
                            {
                                break;
                            }
                            
                            //サーバーサイドの監視用検索エンジンは負荷が大きいので短時間での操作を避ける
                            else if (watchObject.NextWatchTiming > DateTime.Now)
                            {
                                break;
                            }
                            
                            //現在監視対象外のURLになっているなら前回のURLに戻してから再監視する。
                            else if (string.IsNullOrEmpty(areaInfo.LastSearchResultUrl) == false && WatchInfo_RakumaSearch.UrlIsValidCheck(areaInfo.WebView.Source.ToString()) == false)
                            {
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebView.CoreWebView2.Navigate(areaInfo.LastSearchResultUrl);
                                areaInfo.WebStatus = EnmWebStatus.Restoreing;
                            }
                            else
                            {
                                areaInfo.WebView.Controls["pnlButtonList"].Visible = false;
                                areaInfo.WebStatus = EnmWebStatus.WatchEndWaiting;
                                var url = string.IsNullOrEmpty(areaInfo.LastSearchResultUrl) == false ? areaInfo.LastSearchResultUrl : areaInfo.Url;
                                // Same choice as above: the saved search address if there is one,
                                // otherwise the last loaded URL.
                                areaInfo.WebView.CoreWebView2.Navigate(url);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs a per-site script in the area's view and stores the returned item codes on the
        /// watch object. Both Mercari tab types use the same script. A tab type other than the four
        /// item types throws.
        /// </summary>
        private async Task SetLastItemCode(AreaInfo areaInfo, EnmTabType tabType)
        {
            object watchInfo;
            string jsFile;
            if (tabType == EnmTabType.Mercari_Search)
            {
                // The cast only checks the watch object's type. The value is stored as object, and
                // the properties are set later through dynamic.
                watchInfo = (WatchInfo_MercariSearch)areaInfo.WatchInfoObject;
                jsFile = "Mercari_GetLastProductCode.js";
            }
            else if (tabType == EnmTabType.Mercari_Follow)
            {
                watchInfo = (WatchInfo_MercariFollow)areaInfo.WatchInfoObject;
                jsFile = "Mercari_GetLastProductCode.js";
            }
            else if (tabType == EnmTabType.PayPayFurima_Search)
            {
                watchInfo = (WatchInfo_PayPayFurimaSearch)areaInfo.WatchInfoObject;
                jsFile = "PayPayFurima_GetLastProductCode.js";
            }
            else if (tabType == EnmTabType.Rakuma_Search)
            {
                watchInfo = (WatchInfo_RakumaSearch)areaInfo.WatchInfoObject;
                jsFile = "Rakuma_GetLastProductCode.js";
            }
            else
            {
                //異常終了
                throw new Exception("");
            }

            //遷移完了イベントが発生しない場面があり、一定時間ループさせることでその場面を補う
            await Task.Delay(500);

            //IDが撮影できるまで待機するために空の状態で検索する。
            string js = ResourceManager.GetText("JS", jsFile);
            // Stays empty if the loop is left before any script call.
            var jsonString = "";
            // Tries the script up to 20 times and stops at the first result that is not empty,
            // "null" or "[]".
            for (int i = 0; i < 20; i++)
            {
                // Checked on every try, so closing the form ends the wait without changing the
                // watch object.
                if (_closeFlag == true)
                {
                    return;
                }

                // ExecuteScriptAsync returns the script's value serialized as JSON. An empty array
                // comes back as "[]" and null or undefined as "null", which is why the check below
                // compares against those strings.
                jsonString = await areaInfo.WebView.ExecuteScriptAsync(js);
                if (string.IsNullOrEmpty(jsonString) == false
                    && jsonString != "null"
                    && jsonString != "[]")
                {
                    break;
                }
                // The wait shrinks by 5 each try. For example, the first wait is
                // JS_RETRY_WAIT_MAX, the second is 5 less, and the twentieth is 95 less.
                await Task.Delay(JS_RETRY_WAIT_MAX - (i * 5));
            }
            // If no try produced items, the method returns and the previously stored codes are
            // kept.
            if (string.IsNullOrEmpty(jsonString) == true || jsonString == "null")
            {
                return;
            }
            else if (jsonString == "[]")
            {
                return;
            }
            // The result must be a JSON array of objects with string values. Each object must have
            // a "cd" key, or the indexer below throws.
            var items = System.Text.Json.JsonSerializer.Deserialize<List<Dictionary<string, string>>>(jsonString);
            switch (items.Count)
            {
                // An array that deserializes to zero items clears the stored code and the spare
                // list.
                case 0:
                    ((dynamic)watchInfo).LastItemCode = "";
                    ((dynamic)watchInfo).LastItemCodeSpare = new List<string>();
                    break;
                // The first item's code becomes LastItemCode. The spare list holds every code in
                // order, the first one included. For example, [{"cd":"a"},{"cd":"b"}] gives "a"
                // and ["a","b"].
                default:
                    ((dynamic)watchInfo).LastItemCode = items[0]["cd"];
                    ((dynamic)watchInfo).LastItemCodeSpare = new List<string>();
                    // A new list is created on each call, so codes from an earlier call are not
                    // kept.
                    for (int i = 0; i < items.Count; i++)
                    {
                        ((dynamic)watchInfo).LastItemCodeSpare.Add(items[i]["cd"]);
                    }
                    break;

            }
        }

        #endregion
    }

}
