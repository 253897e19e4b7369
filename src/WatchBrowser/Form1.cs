using Common.FileSystem;

using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

using System.Web;
using System.Windows.Forms;

using WatchBrowser.Model;

namespace WatchBrowser
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Handles a message posted from page script in any tab; the tab is found from the sending
        /// CoreWebView2, so one handler serves every tab.
        /// </summary>
        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // TryGetWebMessageAsString gives null, not an exception, when the page posted JSON
            // instead of a string, so non-string messages are ignored here.
            string strMessage = e.TryGetWebMessageAsString();
            if (strMessage != null && sender != null)
            {
                CoreWebView2 _webView2 = (CoreWebView2)sender;
                // Parsed before the try block, so malformed JSON is not caught by the "URL not
                // recognised" message below.
                var result = JsonToLibary.ParseJson(strMessage);

                // Any failure in lookup, missing keys, casts or navigation shows the same message;
                // the cause is not reported.
                try
                {
                    // Tab types without a case here ignore the message and the button panel stays
                    // as it was.
                    switch(_tabData.GetTabInfoFromWebViewCore(_webView2).TabType)
                    {
                        case EnmTabType.Mercari_Search:
                            // A "mode" that is missing, not a string, or unknown matches no case,
                            // so nothing is navigated and the panel is not shown.
                            switch (result["mode"] as string)
                            {
                                // Navigate accepts only absolute URIs; a relative or malformed
                                // "url" throws and lands in the catch.
                                case "url":
                                    // URL 登録
                                    _webView2.Navigate((string)result["url"]);

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;

                                // The keyword is URL-encoded so spaces and non-ASCII text survive
                                // in the query; the extra parameters ask for newest listings
                                // first.
                                case "keyword":
                                    // キーワード 登録
                                    _webView2.Navigate("https://jp.mercari.com/search?keyword=" + HttpUtility.UrlEncode((string)result["keyword"]) + "&order=desc&sort=created_time");

                                    //ボタンのパネルを表示する
                                    _tabData.GetAreaInfoFromWebViewCore(_webView2).WebView.Controls["pnlButtonList"].Visible = true;
                                    break;
                            }
                            break;

                        // Follow tabs only take direct URLs; a "keyword" message does nothing
                        // here.
                        case EnmTabType.Mercari_Follow:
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

                                // The keyword goes into the path rather than the query string, so
                                // it must be encoded to keep slashes and spaces out of the path.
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

                        // Keyword mode sends a Google search; the order and sort parameters are
                        // passed as written.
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
                    MessageBox.Show("URLを認識できませんでした。");
                }
            }
        }
    }
}
