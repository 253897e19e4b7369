/*
 * Serves as a WebView2 control that, while LightLoadFlag is set, answers image, stylesheet and
 * script requests locally instead of fetching them. Images get a bodiless 404, stylesheets get an
 * empty 200, and scripts get an empty 200 only when their URL matches the block list.
 * IsInitialComp becomes true after the request filters and handler are registered.
 */
using System.Text;
using Microsoft.Web.WebView2.Core;

namespace WatchBrowser
{
    class WatchWebView : Common.Control.Web.WebViewEx
    {
        public bool IsInitialComp { get { return _flgInitialComp; } }
        public Model.AreaInfo AreaInfo { get; set; }
        public bool LightLoadFlag { get; set; }
        public bool CloseFlag { get; set; }
        /// <summary>
        /// Entries are matched as substrings of the request URI, so a script is blanked if any
        /// entry occurs anywhere in its URL.
        /// </summary>
        List<string> js_BlackUrlList = new List<string>();
        public WatchWebView()
        {
            LightLoadFlag = false;
            js_BlackUrlList.Add("https://www.googletagmanager.com/");
            js_BlackUrlList.Add("https://securepubads.g.doubleclick.net/");
            js_BlackUrlList.Add("https://s.yimg.jp/images/");
            js_BlackUrlList.Add("https://www.google-analytics.com/");
            js_BlackUrlList.Add("https://analytics.tiktok.com/");
        }

        private bool _flgInitialComp {get;set;}
        protected override void WebViewEx_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            base.WebViewEx_CoreWebView2InitializationCompleted(sender, e);
            // WebResourceRequested fires only for requests matching a registered filter, so these
            // three types are the only ones intercepted.
            this.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Image);
            this.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Stylesheet);
            this.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Script);
            this.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
            _flgInitialComp = true;
        }

        private void CoreWebView2_WebResourceRequested(object? sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            // The flag is read on every request, so toggling it affects later loads; when false,
            // no response is set and the request goes out normally.
            if (LightLoadFlag == false) { return; }
            string header_Accept = e.Request.Headers.GetHeader("Accept");
            // The branch is chosen from the Accept header, checked in order, so an Accept listing
            // both image/ and text/css gets the 404.
            if (header_Accept.Contains("image/"))
            {
                e.Response = this.CoreWebView2.Environment.CreateWebResourceResponse(null,
                        404, "NOT FOUND", "Content-Type: image/png");
            }
            else if (header_Accept.Contains("text/css"))
            {
                // ブラウザはハンドラーが戻った後で応答のストリームを読むため、ここでは破棄しない
                var ms = new MemoryStream(Encoding.GetEncoding("UTF-8").GetBytes(""));
                e.Response = this.CoreWebView2.Environment.CreateWebResourceResponse(ms,
                    200, "OK", "Content-Type: text/css");
            }
            else if (header_Accept.Contains("javascript") && js_BlackUrlList.Exists(x => e.Request.Uri.Contains(x)))
            {
                // ブラウザはハンドラーが戻った後で応答のストリームを読むため、ここでは破棄しない
                var ms = new MemoryStream(Encoding.GetEncoding("UTF-8").GetBytes(""));
                // Scripts whose Accept mentions javascript but whose URI matches no entry load
                // normally.
                e.Response = this.CoreWebView2.Environment.CreateWebResourceResponse(ms,
                    200, "OK", "Content-Type: text/javascript");
            }
        }
    }
}
