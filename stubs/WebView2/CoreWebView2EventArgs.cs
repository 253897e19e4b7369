// Stand-in for Microsoft.Web.WebView2 (Core): hands the work to Debian's chromium through PuppeteerSharp.
using System.Text.Json;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2InitializationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess, CoreWebView2WebErrorStatus webErrorStatus)
        {
            IsSuccess = isSuccess;
            WebErrorStatus = webErrorStatus;
        }

        public bool IsSuccess { get; }

        public CoreWebView2WebErrorStatus WebErrorStatus { get; }
    }

    /// <summary>
    /// Named by handler signatures only; the stand-in raises no NavigationStarting event.
    /// </summary>
    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        private CoreWebView2NavigationStartingEventArgs()
        {
        }
    }

    /// <summary>
    /// Named by handler signatures only; the stand-in raises no ContentLoading event.
    /// </summary>
    public class CoreWebView2ContentLoadingEventArgs : EventArgs
    {
        private CoreWebView2ContentLoadingEventArgs()
        {
        }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        private readonly string _json;

        internal CoreWebView2WebMessageReceivedEventArgs(string json)
        {
            _json = json;
        }

        /// <summary>
        /// The posted string, or null when the page posted something else.
        /// </summary>
        public string? TryGetWebMessageAsString()
        {
            // A message that is not a JSON string gives null in this stub, where WebView2 throws
            // ArgumentException.
            return _json.StartsWith("\"", StringComparison.Ordinal) ? JsonSerializer.Deserialize<string>(_json) : null;
        }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        internal CoreWebView2NewWindowRequestedEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        public bool Handled { get; set; }
    }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
    {
        internal CoreWebView2WebResourceRequestedEventArgs(CoreWebView2WebResourceRequest request)
        {
            Request = request;
        }

        public CoreWebView2WebResourceRequest Request { get; }

        public CoreWebView2WebResourceResponse? Response { get; set; }
    }

    public class CoreWebView2WebResourceRequest
    {
        internal CoreWebView2WebResourceRequest(string uri, IDictionary<string, string> headers)
        {
            Uri = uri;
            Headers = new CoreWebView2HttpRequestHeaders(headers);
        }

        public string Uri { get; }

        public CoreWebView2HttpRequestHeaders Headers { get; }
    }

    public class CoreWebView2HttpRequestHeaders
    {
        private readonly Dictionary<string, string> _headers;

        internal CoreWebView2HttpRequestHeaders(IDictionary<string, string> headers)
        {
            _headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }

        public string GetHeader(string name)
        {
            return _headers.TryGetValue(name, out var value) ? value : throw new ArgumentException("No header named " + name, nameof(name));
        }
    }

    /// <summary>
    /// WebView2 also has ValidAuthenticationCredentialsRequired (17) and
    /// ValidProxyAuthenticationRequired (18), which this stub lacks.
    /// </summary>
    public enum CoreWebView2WebErrorStatus
    {
        Unknown = 0,
        CertificateCommonNameIsIncorrect = 1,
        CertificateExpired = 2,
        ClientCertificateContainsErrors = 3,
        CertificateRevoked = 4,
        CertificateIsInvalid = 5,
        ServerUnreachable = 6,
        Timeout = 7,
        ErrorHttpInvalidServerResponse = 8,
        ConnectionAborted = 9,
        ConnectionReset = 10,
        Disconnected = 11,
        CannotConnect = 12,
        HostNameNotResolved = 13,
        OperationCanceled = 14,
        RedirectFailed = 15,
        UnexpectedError = 16,
    }

    public enum CoreWebView2WebResourceContext
    {
        All = 0,
        Document = 1,
        Stylesheet = 2,
        Image = 3,
        Media = 4,
        Font = 5,
        Script = 6,
        XmlHttpRequest = 7,
        Fetch = 8,
        TextTrack = 9,
        EventSource = 10,
        Websocket = 11,
        Manifest = 12,
        SignedExchange = 13,
        Ping = 14,
        CspViolationReport = 15,
        Other = 16,
    }
}
