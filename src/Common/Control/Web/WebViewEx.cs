/*
 * Wraps a WebView2 control so callers can start a navigation and await its outcome as an
 * OPEN_WEB_RESULT. InitializeAsync creates the browser, and its completion handler sets the
 * initialized flag and hooks NavigationCompleted; InitialWait polls that flag before every
 * navigation. OpenWeb and ReloadWait start a navigation, count it as pending, reset the shared
 * completion flags and poll them in OpenWebWait until NavigationCompleted sets them or the
 * deadline stops the browser. OpenWebNoWait starts a navigation and returns at once. Progress is
 * reported as text through ActionLogEvent.
 */
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
namespace Common.Control.Web
{
    public class WebViewEx : WebView2
    {
        // ステータス
        public enum OPEN_WEB_RESULT
        {
            /// <summary>
            /// Of these values, OK_TIMEOUT is returned only by OpenWebWaitJS, for a page that timed
            /// out while its body script still returned text.
            /// </summary>
            OK,
            ERR,
            CANCEL,
            TIMEOUT,
            OK_TIMEOUT,
        };

        /// <summary>
        /// Holds the failure text. This is either the WebErrorStatus name from the last failed
        /// navigation, or an exception message with its stack trace. OpenWeb and ReloadWait clear
        /// it when they start.
        /// </summary>
        protected string _openWebResultDetail = "";
        public string OpenWebResultDetail
        {
            get { return _openWebResultDetail; }
        }

        public bool IsInitialized
        {
            get { return _flgInitialComp; }
        }

        public bool IsNavigating
        {
            get { return _flgNavigating; }
        }


        // ログ出力用
        private const string _MY_CLASS_NAME = "WebViewControl";

        /// <summary>
        /// タイムアウト時間（＊0以下は無限）
        /// </summary>
        private int _timeoutSec = DEFAULT_TIMEOUT_SEC;
        /// <summary>
        /// Used whenever a caller passes timeoutSec 0. For example, OpenWeb(url) waits up to 30
        /// seconds.
        /// </summary>
        public const int DEFAULT_TIMEOUT_SEC = 30;

        // 初期化終了しているかのフラグ
        private bool _flgInitialComp;
        // urlを記憶しておく
        private string _openUrl = "";
        // 完了チェック
        private bool _openComplete;
        // エラーかのフラグ
        private bool _webOpenError;

        /// <summary>
        /// True only while OpenWeb or ReloadWait is running. Their finally blocks clear it on every
        /// exit, including ERR, TIMEOUT and exceptions.
        /// </summary>
        private bool _flgNavigating;
        // このクラスで始めて、まだ完了していないナビゲーションの数
        private int _pendingNavigationCount;

        public delegate void ActionLogEventEventHandler(string mess);
        /// <summary>
        /// Raised inline on the calling thread, with one log line per step. With no subscriber, the
        /// null-conditional call does nothing.
        /// </summary>
        public event ActionLogEventEventHandler? ActionLogEvent;

        /// <summary>
        /// The handler is attached here, before any initialization can start, so the completion of
        /// EnsureCoreWebView2Async is always observed.
        /// </summary>
        public WebViewEx()
        {
            //初期化完了時のイベントハンドラー登録
            base.CoreWebView2InitializationCompleted += WebViewEx_CoreWebView2InitializationCompleted;
        }

        /// <summary>
        /// //初期化完了時のイベントハンドラー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void WebViewEx_CoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Stays false when initialization failed (CoreWebView2 is null), so InitialWait times out
            // and OpenWeb reports ERR instead of navigating a missing browser.
            _flgInitialComp = e.IsSuccess;
            // When initialization failed, CoreWebView2 is null and this access throws. The empty
            // catch absorbs that and leaves NavigationCompleted unhooked.
            try
            {
                //ナビゲーション終了した時のイベントハンドラー追加
                base.CoreWebView2.NavigationCompleted += WebViewEx_NavigationCompleted;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public async Task InitializeAsync(bool noSecurity = false)
        {
            if (noSecurity)
            {
                // SameSiteを無効化
                var options = new CoreWebView2EnvironmentOptions(
                                     "--disable-web-security --user-data-dir --disable-site-isolation-trials",
                                     null, null, false, null
                                   );
                var env = await CoreWebView2Environment.CreateAsync(null, null, options);
                await base.EnsureCoreWebView2Async(env);
            }
            else
            {
                await base.EnsureCoreWebView2Async();
            }
        }

        /// <summary>
        /// 指定url表示
        /// </summary>
        /// <param name="url">表示url</param>
        /// <param name="timeoutSec"> 終了待ち所間</param>
        /// <returns></returns>
        public async Task<OPEN_WEB_RESULT> OpenWeb(string url, int timeoutSec = 0)
        {
            ActionLogEvent?.Invoke($"WebViewControl.OpenWeb 開始 {url},{timeoutSec}");

            // 初期化終了待ち
            if (!await InitialWait())
            {
                // InitialWait gives up after 30 seconds. A browser whose initialization failed or
                // never ran therefore yields ERR here, without any navigation.
                ActionLogEvent?.Invoke("WebViewControl.OpenWeb 終了");
                return OPEN_WEB_RESULT.ERR;
            }

            try
            {
                _openWebResultDetail = "";
                // Zero means "use the default". A negative value is passed through unchanged,
                // which puts OpenWebWait's deadline in the past, so it returns TIMEOUT on its
                // first check.
                if (timeoutSec == 0)
                {
                    timeoutSec = _timeoutSec;
                }

                _flgNavigating = true;

                // URLを開く
                base.CoreWebView2.Navigate(url);
                // The count is raised right after Navigate so that NavigationCompleted can tell
                // whether the completion belongs to an earlier navigation this one replaced. For
                // example, a count of 2 when the old one completes is decremented to 1, and that
                // completion is ignored.
                _pendingNavigationCount++;

                _openUrl = url;
                // These resets follow Navigate with no await in between. When this runs on the UI
                // thread, the completion handler cannot run before them, so its result is not
                // wiped.
                _openComplete = false;
                _webOpenError = false;
                _openWebResultDetail = "";

                OPEN_WEB_RESULT openResult = OPEN_WEB_RESULT.ERR;

                // 待つ
                openResult = await OpenWebWait(false, timeoutSec);

                ActionLogEvent?.Invoke($"WebViewControl.OpenWeb 終了 {openResult}");
                return openResult;
            }
            catch (Exception e)
            {
                ActionLogEvent?.Invoke("WebViewControl.OpenWeb 終了：error " + e.Message);
                _openWebResultDetail = "例外、メッセージ：" + e.Message + "、スタックトレース：" + e.StackTrace;
                return OPEN_WEB_RESULT.ERR;
            }
            finally
            {
                _flgNavigating = false;
            }
        }

        /// <summary>
        /// Issues Navigate and returns OK immediately, without setting _flgNavigating or resetting
        /// the completion flags. The pending count is still raised, so the completion handler
        /// accounts for this navigation.
        /// </summary>
        public async Task<OPEN_WEB_RESULT> OpenWebNoWait(string url)
        {
            // 初期化終了待ち
            if (!await InitialWait())
            {
                ActionLogEvent?.Invoke("WebViewControl.OpenWeb 終了");
                return OPEN_WEB_RESULT.ERR;
            }

            try
            {
                // URLを開く
                base.CoreWebView2.Navigate(url);
                _pendingNavigationCount++;

                _openUrl = url;

                return OPEN_WEB_RESULT.OK;
            }
            catch (Exception e)
            {
                ActionLogEvent?.Invoke("WebViewControl.OpenWebNoWait 終了：error " + e.Message);
                _openWebResultDetail = "例外、メッセージ：" + e.Message + "、スタックトレース：" + e.StackTrace;
                return OPEN_WEB_RESULT.ERR;
            }
        }


        /// <summary>
        /// 現在表示しているを開きなおす
        /// </summary>
        /// <param name="timeoutSec"> 終了待ち所間</param>
        /// <returns></returns>
        public async Task<OPEN_WEB_RESULT> ReloadWait(int timeoutSec = 0)
        {
            ActionLogEvent?.Invoke($"WebViewControl.ReloadWait 開始 {timeoutSec}");

            // 初期化終了待ち
            if (!await InitialWait())
            {
                ActionLogEvent?.Invoke("WebViewControl.ReloadWait 終了");
                return OPEN_WEB_RESULT.ERR;
            }

            try
            {
                _openWebResultDetail = "";
                if (timeoutSec == 0)
                {
                    timeoutSec = _timeoutSec;
                }

                _flgNavigating = true;

                // URLを開く
                base.CoreWebView2.Reload();
                // Counted like a Navigate, so a navigation still pending from earlier is treated
                // as replaced. For example, the count goes from 1 to 2, and the old completion
                // only decrements it.
                _pendingNavigationCount++;

                _openComplete = false;
                _webOpenError = false;
                _openWebResultDetail = "";

                OPEN_WEB_RESULT openResult = OPEN_WEB_RESULT.ERR;

                // 待つ
                openResult = await OpenWebWait(false, timeoutSec);

                ActionLogEvent?.Invoke($"WebViewControl.ReloadWait 終了 {openResult}");
                return openResult;
            }
            catch (Exception e)
            {
                ActionLogEvent?.Invoke("WebViewControl.ReloadWait 終了：error " + e.Message);
                _openWebResultDetail = "例外、メッセージ：" + e.Message + "、スタックトレース：" + e.StackTrace;
                return OPEN_WEB_RESULT.ERR;
            }
            finally
            {
                _flgNavigating = false;
            }
        }

        /// <summary>
        /// ブラウザの終了を待つ
        /// </summary>
        /// <returns></returns>
        public async Task<OPEN_WEB_RESULT> OpenWebWait(bool ignoreAbortError = false, int timeoutSec = 0)
        {
            // Polls every 100 ms until NavigationCompleted sets _openComplete or the deadline
            // passes. With ignoreAbortError, a completion whose detail is ConnectionAborted is
            // discarded, and waiting resumes against the same deadline.
            if (timeoutSec == 0)
            {
                timeoutSec = _timeoutSec;
            }
            ActionLogEvent?.Invoke($"WebViewEx.OpenWebWait 開始：{ignoreAbortError},{timeoutSec}");

            try
            {
                // The deadline is fixed once. For example, with timeoutSec 30 started at time t,
                // the first poll after t+30 s returns TIMEOUT, so the actual wait can run up to
                // about 100 ms past the limit.
                DateTime waitTime = DateTime.Now.AddSeconds(timeoutSec);
                while (true)
                {
                    if (_openComplete)
                    {
                        if (_webOpenError && ignoreAbortError && _openWebResultDetail == "ConnectionAborted")
                        {
                            // ConnectionAbortedは非同期の初期化途中で発生するため、再度待つ
                            _openComplete = false;
                            _webOpenError = false;
                            _openWebResultDetail = "";
                            ActionLogEvent?.Invoke("WebViewEx.OpenWebWait ConnectionAbortedによる再待機開始");
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (waitTime < DateTime.Now)
                        {
                            // Stop has to run on the thread that owns the control, so when this
                            // polling runs on another thread the calls are marshalled there with
                            // Invoke.
                            if (base.InvokeRequired)
                            {
                                base.Invoke((MethodInvoker)(() =>
                                {
                                    base.CoreWebView2.Stop();
                                    base.Stop();
                                }));
                            }
                            else
                            {
                                base.CoreWebView2.Stop();
                                base.Stop();
                            }

                            ActionLogEvent?.Invoke("WebViewEx.OpenWebWait：タイムアウト");
                            return OPEN_WEB_RESULT.TIMEOUT;
                        }
                        await Task.Delay(100);
                    }
                }
                // Reached only through the break, so _webOpenError reflects the completion that
                // ended the wait. On ERR, its status name remains in OpenWebResultDetail.
                if (_webOpenError)
                {
                    ActionLogEvent?.Invoke("WebViewEx.OpenWebWait 終了：エラー");
                    return OPEN_WEB_RESULT.ERR;
                }
                else
                {
                    ActionLogEvent?.Invoke("WebViewEx.OpenWebWait 終了：正常");
                    return OPEN_WEB_RESULT.OK;
                }
            }
            catch (Exception e)
            {
                ActionLogEvent?.Invoke("WebViewEx.OpenWebWait 終了：例外：error " + e.Message);
                _openWebResultDetail = "例外、メッセージ：" + e.Message + "、スタックトレース：" + e.StackTrace;
                return OPEN_WEB_RESULT.ERR;
            }
        }

        /// <summary>
        /// ブラウザの終了を待つ
        /// </summary>
        /// <returns></returns>
        private async Task<OPEN_WEB_RESULT> OpenWebWaitJS(int timeoutSec = 0)
        {
            if (timeoutSec == 0)
            {
                timeoutSec = _timeoutSec;
            }
            ActionLogEvent?.Invoke($"WebViewControl.OpenWebWait 開始：{timeoutSec}");

            await Task.Delay(100);

            try
            {
                //タイマーをセット
                DateTime waitTime = DateTime.Now.AddSeconds(timeoutSec);
                while (true)
                {
                    string result = await base.ExecuteScriptAsync("document.readyState");
                    ActionLogEvent?.Invoke("WebViewControl.OpenWebWait 読み込み状態取得：" + result);
                    // ExecuteScriptAsync returns its result JSON-encoded, so the string complete
                    // arrives wrapped in quotes.
                    if (result == "\"complete\"")
                    {
                        break;
                    }
                    else
                    {
                        if (waitTime < DateTime.Now)
                        {
                            //タイムアウト
                            base.CoreWebView2.Stop();
                            base.Stop();

                            // InnerHTMLが取れていればOK
                            string innerHTML = await base.ExecuteScriptAsync("document.body.innerHTML");
                            // After stopping, a timed-out page whose body script returns any text
                            // is reported as OK_TIMEOUT rather than TIMEOUT.
                            if (innerHTML != "")
                            {
                                ActionLogEvent?.Invoke("WebViewControl.OpenWebWait：OK（タイムアウト）");
                                return OPEN_WEB_RESULT.OK_TIMEOUT;
                            }

                            ActionLogEvent?.Invoke("WebViewControl.OpenWebWait：タイムアウト");
                            return OPEN_WEB_RESULT.TIMEOUT;
                        }
                        await Task.Delay(100);
                    }
                }

                ActionLogEvent?.Invoke("WebViewControl.OpenWebWait 終了：正常");
                return OPEN_WEB_RESULT.OK;
            }
            catch (Exception e)
            {
                ActionLogEvent?.Invoke("WebViewControl.OpenWebWait 終了：例外：error " + e.Message);
                _openWebResultDetail = "例外、メッセージ：" + e.Message + "、スタックトレース：" + e.StackTrace;
                return OPEN_WEB_RESULT.ERR;
            }

        }

        /// <summary>
        /// ナビゲーション終わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebViewEx_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Fires for every navigation, including ones this class did not start, and sets the
            // same shared flags (but not for one that a later call of this class replaced).
            ActionLogEvent?.Invoke($"WebViewEx.WebViewEx_NavigationCompleted 開始：{_openUrl},{e.IsSuccess}");

            // 後から始めたナビゲーションが残っていれば、これは置き換えられた前のナビゲーションの完了なので結果にしない
            if (_pendingNavigationCount > 1)
            {
                _pendingNavigationCount--;
                return;
            }
            // The count is reset to zero rather than decremented, so navigations this class never
            // started cannot drive it negative. For example, OpenWeb(A) followed by OpenWeb(B)
            // before A finishes gives a count of 2: A's completion lowers it to 1 and is ignored,
            // and B's completion sets the result.
            _pendingNavigationCount = 0;

            if (e.IsSuccess)
            {
                ActionLogEvent?.Invoke("WebViewEx.WebViewEx_NavigationCompleted：complete");
            }
            else
            {
                ActionLogEvent?.Invoke($"WebViewEx.WebViewEx_NavigationCompleted Error：{e.WebErrorStatus}");
                // Stores the status name, such as ConnectionAborted, which OpenWebWait compares
                // against when ignoreAbortError is set.
                _openWebResultDetail = $"{e.WebErrorStatus}";
                _webOpenError = true;
            }
            // Set after the error fields, because OpenWebWait checks _openComplete first and then
            // reads _webOpenError.
            _openComplete = true;

            _openUrl = "";

            ActionLogEvent?.Invoke($"WebViewEx.WebViewEx_NavigationCompleted 終了 {e.IsSuccess}");
        }

        /// <summary>
        /// ナビゲーションを始めた時にくるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebViewControl_NavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
        {
            ActionLogEvent?.Invoke($"WebViewControl.WebViewControl_NavigationStarting");
        }

        /// <summary>
        /// コンテンツの読込みが開始されたタイミング
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebViewControl_ContentLoading(object? sender, CoreWebView2ContentLoadingEventArgs e)
        {
            ActionLogEvent?.Invoke($"WebViewControl.WebViewControl_ContentLoading");
        }

        /// <summary>
        /// 初期化完了の待機，処理
        /// </summary>
        /// <returns></returns>
        private async Task<bool> InitialWait()
        {
            // The limit is a fixed 30 seconds, independent of the caller's timeoutSec, polled
            // every 100 ms. A failed initialization therefore costs the caller 30 seconds before
            // ERR is returned.
            DateTime waitTime = DateTime.Now.AddSeconds(30);
            while (true)
            {
                if (_flgInitialComp)
                {
                    return true;
                }
                else
                {
                    if (waitTime < DateTime.Now)
                    {
                        return false;
                    }
                    await Task.Delay(100);
                }
            }
        }

    }
}
