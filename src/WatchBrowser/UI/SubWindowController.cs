/*
 * A single reusable window that holds one WebViewEx for opening pages. Closing it by hand only
 * hides it, so the same window and browser serve the next URL. OpenUrl shows the window and starts
 * browser initialisation, but only on the first call, and then hands the URL to the browser.
 */
using Common.Control.Web;

namespace WatchBrowser.UI
{
    /// <summary>
    /// 通知された商品を開くサブウィンドウ
    /// </summary>
    class SubWindowController : Form
    {
        private readonly WebViewEx _webView = new WebViewEx();
        private Task? _initializeTask;

        public SubWindowController()
        {
            Text = "サブウィンドウ";
            Size = new Size(800, 600);
            _webView.Dock = DockStyle.Fill;
            Controls.Add(_webView);
            FormClosing += SubWindowController_FormClosing;
        }

        /// <summary>
        /// 表示してブラウザを初期化する
        /// </summary>
        public void OpenInitial()
        {
            Show();
            // The task is stored so that later calls reuse the browser that is already being
            // initialised instead of starting again.
            if (_initializeTask == null)
            {
                _initializeTask = _webView.InitializeAsync();
            }
        }

        /// <summary>
        /// 表示してブラウザの初期化後にurlを開く
        /// </summary>
        /// <param name="url"></param>
        public async void OpenUrl(string url)
        {
            OpenInitial();
            await _webView.OpenWebNoWait(url);
        }

        /// <summary>
        /// 手で閉じた場合は非表示にして、次の通知で再利用する
        /// </summary>
        private void SubWindowController_FormClosing(object? sender, FormClosingEventArgs e)
        {
            // Only a close by the user is cancelled and turned into Hide. Closes for other
            // reasons, such as the application exiting, go through, and the form then closes for
            // real.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
