// Stand-in for Microsoft.Web.WebView2 (Core): hands the work to Debian's chromium through PuppeteerSharp.
using System.Drawing;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// One chromium page. Navigation calls run one after another in call order; events reach their
    /// handlers through the synchronization context of the thread that initialised the control.
    /// PuppeteerSharp is called from the thread pool, so none of its work waits for the UI thread.
    /// </summary>
    public class CoreWebView2
    {
        // Lets every page post to the host, NavigateToString content included.
        private const string Bridge =
            "window.chrome = window.chrome || {};" +
            "window.chrome.webview = { postMessage: m => window.__webview2PostMessage(JSON.stringify(m) ?? 'null') };";

        private static readonly NavigationOptions Loaded = new NavigationOptions { WaitUntil = new[] { WaitUntilNavigation.Load } };

        private readonly WinForms.WebView2 _view;
        private readonly IPage _page;
        private readonly SynchronizationContext? _context;
        private readonly List<(Regex Uri, CoreWebView2WebResourceContext Context)> _filters = new List<(Regex, CoreWebView2WebResourceContext)>();
        private Task _navigations = Task.CompletedTask;
        private Task _inputs = Task.CompletedTask;
        private string? _failedUrl;
        private bool _httpError;

        internal CoreWebView2(CoreWebView2Environment environment, WinForms.WebView2 view, IPage page, SynchronizationContext? context)
        {
            Environment = environment;
            Profile = new CoreWebView2Profile(page);
            _view = view;
            _page = page;
            _context = context;
        }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs>? NavigationCompleted;

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs>? WebMessageReceived;

        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs>? NewWindowRequested;

        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs>? WebResourceRequested;

        public CoreWebView2Environment Environment { get; }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public CoreWebView2Profile Profile { get; }

        /// <summary>
        /// The page's address; about:blank for NavigateToString content, the attempted address after a
        /// failed navigation.
        /// </summary>
        public string Source
        {
            get
            {
                var url = _failedUrl ?? _page.Url;
                return url.StartsWith("data:", StringComparison.Ordinal) ? "about:blank" : url;
            }
        }

        public void Navigate(string uri)
        {
            if (!System.Uri.TryCreate(uri, UriKind.Absolute, out _))
            {
                throw new ArgumentException("Not an absolute URI: " + uri, nameof(uri));
            }
            Enqueue(ref _navigations, () => _page.GoToAsync(uri, Loaded));
        }

        public void Reload()
        {
            Enqueue(ref _navigations, () => _page.ReloadAsync(null, Loaded.WaitUntil));
        }

        public void Stop()
        {
            _ = Task.Run(() => _page.Client.SendAsync("Page.stopLoading"));
        }

        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext ResourceContext)
        {
            var pattern = "^" + Regex.Escape(uri).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            _filters.Add((new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline), ResourceContext));
            if (_filters.Count == 1)
            {
                Enqueue(ref _navigations, () => _page.SetRequestInterceptionAsync(true));
            }
        }

        internal void NavigateToString(string htmlContent)
        {
            var url = "data:text/html;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(htmlContent));
            Enqueue(ref _navigations, () => _page.GoToAsync(url, Loaded));
        }

        internal void GoBack()
        {
            Enqueue(ref _navigations, () => _page.GoBackAsync(Loaded));
        }

        /// <summary>
        /// Runs the script in the page as WebView2 does (no wait for promises) and gives its completion
        /// value as JSON text, "null" for undefined or for a script that throws.
        /// </summary>
        internal async Task<string> ExecuteScriptAsync(string script)
        {
            try
            {
                var evaluate = new Dictionary<string, object> { ["expression"] = script, ["returnByValue"] = true };
                var reply = await Task.Run(() => _page.Client.SendAsync("Runtime.evaluate", evaluate));
                if (reply is { } json && !json.TryGetProperty("exceptionDetails", out _) && json.GetProperty("result").TryGetProperty("value", out var value))
                {
                    // WebView2 gives JSON text with non-ASCII characters as they are; the protocol escapes them
                    return JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                }
                return "null";
            }
            catch (PuppeteerException)
            {
                return "null";
            }
        }

        internal async Task StartAsync()
        {
            _page.Load += (sender, e) => OnLoad();
            _page.Response += (sender, e) => OnResponse(e.Response);
            _page.RequestFailed += (sender, e) => OnRequestFailed(e.Request);
            _page.Request += (sender, e) => OnRequest(e.Request);
            _page.Popup += (sender, e) => OnPopup(e.PopupPage);
            await _page.ExposeFunctionAsync<string, bool>("__webview2PostMessage", json =>
            {
                Post(() => WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(json ?? "null")));
                return true;
            });
            await _page.EvaluateExpressionOnNewDocumentAsync(Bridge);
            _page.Client.MessageReceived += (sender, e) =>
            {
                if (e.MessageID == "Page.screencastFrame")
                {
                    OnScreencastFrame(e.MessageData);
                }
            };
            await _page.Client.SendAsync("Page.startScreencast", new Dictionary<string, object> { ["format"] = "png" });
        }

        /// <summary>
        /// Sizes the page to the control: the zoom factor becomes the device scale, so a picture has
        /// the control's size in pixels.
        /// </summary>
        internal void Resize()
        {
            var size = _view.ClientSize;
            var zoom = _view.ZoomFactor;
            if (size.Width > 0 && size.Height > 0 && zoom > 0)
            {
                var viewport = new ViewPortOptions { Width = (int)(size.Width / zoom), Height = (int)(size.Height / zoom), DeviceScaleFactor = zoom };
                Enqueue(ref _inputs, () => _page.SetViewportAsync(viewport));
            }
        }

        internal void MouseButton(int x, int y, bool down)
        {
            var zoom = (decimal)_view.ZoomFactor;
            Enqueue(ref _inputs, async () =>
            {
                await _page.Mouse.MoveAsync(x / zoom, y / zoom);
                await (down ? _page.Mouse.DownAsync() : _page.Mouse.UpAsync());
            });
        }

        internal void Wheel(int x, int y, int delta)
        {
            var zoom = (decimal)_view.ZoomFactor;
            Enqueue(ref _inputs, async () =>
            {
                await _page.Mouse.MoveAsync(x / zoom, y / zoom);
                await _page.Mouse.WheelAsync(0, -delta);
            });
        }

        internal void TypeCharacter(char character)
        {
            Enqueue(ref _inputs, () => _page.Keyboard.SendCharacterAsync(character.ToString()));
        }

        internal void PressKey(string key)
        {
            Enqueue(ref _inputs, () => _page.Keyboard.PressAsync(key));
        }

        internal void Close()
        {
            Task.Run(() => _page.CloseAsync());
        }

        private static void Enqueue(ref Task chain, Func<Task> step)
        {
            chain = chain.ContinueWith(async previous =>
            {
                try
                {
                    await step();
                }
                catch (Exception)
                {
                    // A failed navigation is reported by NavigationCompleted; the next step still runs.
                }
            }, TaskScheduler.Default).Unwrap();
        }

        private void Post(Action action)
        {
            if (_context == null)
            {
                action();
            }
            else
            {
                _context.Post(state => action(), null);
            }
        }

        /// <summary>
        /// Runs handlers on the UI thread and waits for them without holding up the browser's thread.
        /// An exception a handler throws is thrown again on the UI thread, as from any UI event.
        /// </summary>
        private Task SendAsync(Action action)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (_context == null)
                    {
                        action();
                    }
                    else
                    {
                        _context.Send(state => action(), null);
                    }
                }
                catch (Exception ex)
                {
                    Post(() => ExceptionDispatchInfo.Capture(ex).Throw());
                }
            });
        }

        private static bool IsMainDocument(IRequest request)
        {
            return request.IsNavigationRequest && request.Frame?.ParentFrame == null;
        }

        /// <summary>
        /// Chromium sends a picture of the page whenever it changes (loads, scripts, input) and the
        /// next one once this one is acknowledged.
        /// </summary>
        private void OnScreencastFrame(JsonElement frame)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(frame.GetProperty("data").GetString()!)))
            using (var image = Image.FromStream(stream))
            {
                var screen = new Bitmap(image);
                Post(() => _view.ShowScreen(screen));
            }
            var ack = new Dictionary<string, object> { ["sessionId"] = frame.GetProperty("sessionId").GetInt32() };
            Task.Run(() => _page.Client.SendAsync("Page.screencastFrameAck", ack));
        }

        private void OnResponse(IResponse response)
        {
            if (IsMainDocument(response.Request))
            {
                _httpError = (int)response.Status >= 400;
            }
        }

        private void OnLoad()
        {
            if (_page.Url.StartsWith("chrome-error:", StringComparison.Ordinal))
            {
                return;
            }
            _failedUrl = null;
            var args = new CoreWebView2NavigationCompletedEventArgs(!_httpError, CoreWebView2WebErrorStatus.Unknown);
            _httpError = false;
            Post(() => NavigationCompleted?.Invoke(this, args));
        }

        private void OnRequestFailed(IRequest request)
        {
            if (!IsMainDocument(request))
            {
                return;
            }
            _failedUrl = request.Url;
            var args = new CoreWebView2NavigationCompletedEventArgs(false, ErrorStatus(request.FailureText));
            Post(() => NavigationCompleted?.Invoke(this, args));
        }

        private static CoreWebView2WebErrorStatus ErrorStatus(string? failure)
        {
            return failure switch
            {
                "net::ERR_ABORTED" => CoreWebView2WebErrorStatus.OperationCanceled,
                "net::ERR_CONNECTION_ABORTED" => CoreWebView2WebErrorStatus.ConnectionAborted,
                "net::ERR_CONNECTION_RESET" => CoreWebView2WebErrorStatus.ConnectionReset,
                "net::ERR_CONNECTION_REFUSED" => CoreWebView2WebErrorStatus.CannotConnect,
                "net::ERR_NAME_NOT_RESOLVED" => CoreWebView2WebErrorStatus.HostNameNotResolved,
                "net::ERR_INTERNET_DISCONNECTED" => CoreWebView2WebErrorStatus.Disconnected,
                "net::ERR_TIMED_OUT" or "net::ERR_CONNECTION_TIMED_OUT" => CoreWebView2WebErrorStatus.Timeout,
                "net::ERR_CERT_DATE_INVALID" => CoreWebView2WebErrorStatus.CertificateExpired,
                "net::ERR_CERT_COMMON_NAME_INVALID" => CoreWebView2WebErrorStatus.CertificateCommonNameIsIncorrect,
                _ when failure?.StartsWith("net::ERR_CERT_", StringComparison.Ordinal) == true => CoreWebView2WebErrorStatus.CertificateIsInvalid,
                _ => CoreWebView2WebErrorStatus.Unknown,
            };
        }

        /// <summary>
        /// Chromium opens the window (window.open, target=_blank); the host hears of it here and, when
        /// it handles the request, the window is closed again.
        /// </summary>
        private async void OnPopup(IPage popup)
        {
            try
            {
                if (popup.Url == "about:blank")
                {
                    await popup.WaitForNavigationAsync(new NavigationOptions { Timeout = 5000, WaitUntil = new[] { WaitUntilNavigation.DOMContentLoaded } });
                }
            }
            catch (Exception)
            {
                // A window opened without an address stays at about:blank.
            }
            var args = new CoreWebView2NewWindowRequestedEventArgs(popup.Url);
            await SendAsync(() => NewWindowRequested?.Invoke(this, args));
            if (args.Handled)
            {
                _ = popup.CloseAsync();
            }
        }

        /// <summary>
        /// With a filter set every request pauses here. A matching one is shown to the host, on its
        /// thread and before the request goes on, so a Response set by the handler answers it.
        /// </summary>
        private async void OnRequest(IRequest request)
        {
            if (_filters.Count == 0)
            {
                return;
            }
            CoreWebView2WebResourceResponse? response = null;
            var context = ResourceContext(request.ResourceType);
            if (_filters.Exists(f => (f.Context == CoreWebView2WebResourceContext.All || f.Context == context) && f.Uri.IsMatch(request.Url)))
            {
                var args = new CoreWebView2WebResourceRequestedEventArgs(new CoreWebView2WebResourceRequest(request.Url, request.Headers));
                await SendAsync(() => WebResourceRequested?.Invoke(this, args));
                response = args.Response;
            }
            try
            {
                if (response == null)
                {
                    await request.ContinueAsync();
                }
                else
                {
                    await request.RespondAsync(new ResponseData
                    {
                        Status = (HttpStatusCode)response.StatusCode,
                        BodyData = response.Content,
                        Headers = response.Headers,
                    });
                }
            }
            catch (Exception)
            {
                // A request that cannot go on (page closed, interception not on yet) is left to chromium.
            }
        }

        private static CoreWebView2WebResourceContext ResourceContext(ResourceType type)
        {
            return type switch
            {
                ResourceType.Document => CoreWebView2WebResourceContext.Document,
                ResourceType.StyleSheet => CoreWebView2WebResourceContext.Stylesheet,
                ResourceType.Image or ResourceType.Img or ResourceType.ImageSet => CoreWebView2WebResourceContext.Image,
                ResourceType.Media => CoreWebView2WebResourceContext.Media,
                ResourceType.Font => CoreWebView2WebResourceContext.Font,
                ResourceType.Script => CoreWebView2WebResourceContext.Script,
                ResourceType.Xhr or ResourceType.Fetch or ResourceType.EventSource => CoreWebView2WebResourceContext.XmlHttpRequest,
                ResourceType.TextTrack => CoreWebView2WebResourceContext.TextTrack,
                ResourceType.WebSocket => CoreWebView2WebResourceContext.Websocket,
                ResourceType.Manifest => CoreWebView2WebResourceContext.Manifest,
                ResourceType.Ping => CoreWebView2WebResourceContext.Ping,
                _ => CoreWebView2WebResourceContext.Other,
            };
        }
    }

    public class CoreWebView2Settings
    {
        internal CoreWebView2Settings()
        {
        }

        /// <summary>
        /// Kept for the host; headless chromium offers no password saving.
        /// </summary>
        public bool IsPasswordAutosaveEnabled { get; set; }
    }

    public class CoreWebView2Profile
    {
        private readonly IPage _page;

        internal CoreWebView2Profile(IPage page)
        {
            _page = page;
        }

        /// <summary>
        /// Clears the browser's cookies and cache.
        /// </summary>
        public Task ClearBrowsingDataAsync()
        {
            return Task.Run(async () =>
            {
                await _page.Client.SendAsync("Network.clearBrowserCookies");
                await _page.Client.SendAsync("Network.clearBrowserCache");
            });
        }
    }
}
