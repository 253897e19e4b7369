// Stand-in for Microsoft.Web.WebView2 (Core): hands the work to Debian's chromium through PuppeteerSharp.
using System.Diagnostics;
using System.Text.RegularExpressions;
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// One chromium. Environments created with the same folders and arguments share it, as WebView2
    /// shares a browser process per user data folder; the default environment is shared by every
    /// control that passes none.
    /// </summary>
    public class CoreWebView2Environment
    {
        private static readonly Dictionary<string, Task<IBrowser>> _browsers = new Dictionary<string, Task<IBrowser>>();

        private readonly Task<IBrowser> _browser;

        private CoreWebView2Environment(Task<IBrowser> browser)
        {
            _browser = browser;
        }

        public static async Task<CoreWebView2Environment> CreateAsync(string? browserExecutableFolder = null, string? userDataFolder = null, CoreWebView2EnvironmentOptions? options = null)
        {
            var folder = browserExecutableFolder ?? Environment.GetEnvironmentVariable("WEBVIEW2_BROWSER_EXECUTABLE_FOLDER");
            var executable = string.IsNullOrEmpty(folder) ? "/usr/bin/chromium" : Path.Combine(folder, "chromium");
            var args = new List<string>
            {
                "--disable-gpu", "--disable-background-networking", "--disable-component-update", "--disable-sync",
                "--no-first-run", "--disable-back-forward-cache",
                // the site stand-in serves its images from this machine, which chromium would block in other pages
                "--disable-features=LocalNetworkAccessChecks,BlockInsecurePrivateNetworkRequests,PrivateNetworkAccessRespectPreflightResults",
            };
            if (Environment.UserName == "root")
            {
                args.Add("--no-sandbox");
            }
            if (!string.IsNullOrEmpty(options?.Language))
            {
                args.Add("--lang=" + options!.Language);
            }
            args.AddRange(SplitArguments(options?.AdditionalBrowserArguments));
            args.AddRange(SplitArguments(Environment.GetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS")));

            var key = executable + "\n" + userDataFolder + "\n" + string.Join("\n", args);
            Task<IBrowser>? browser;
            lock (_browsers)
            {
                if (!_browsers.TryGetValue(key, out browser))
                {
                    browser = Task.Run(() => LaunchAsync(executable, userDataFolder, args.ToArray()));
                    _browsers[key] = browser;
                }
            }
            await browser;
            return new CoreWebView2Environment(browser);
        }

        /// <summary>
        /// Copies the content at once: callers may dispose the stream right after setting the response.
        /// The reason phrase is not passed on; chromium gets the standard one for the status code.
        /// </summary>
        public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream? Content, int StatusCode, string ReasonPhrase, string Headers)
        {
            var body = new MemoryStream();
            Content?.CopyTo(body);
            var headers = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in Headers.Split('\n'))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            return new CoreWebView2WebResourceResponse(body.ToArray(), StatusCode, headers);
        }

        internal Task<CoreWebView2> CreateCoreWebView2Async(WinForms.WebView2 view, SynchronizationContext? context)
        {
            return Task.Run(async () =>
            {
                // A window of its own keeps each page drawing, as a background tab may not.
                var page = await (await _browser).NewPageAsync(new CreatePageOptions { Type = CreatePageType.Window });
                var core = new CoreWebView2(this, view, page, context);
                await core.StartAsync();
                return core;
            });
        }

        private static async Task<IBrowser> LaunchAsync(string executable, string? userDataFolder, string[] args)
        {
            var profile = userDataFolder ?? Path.Combine(Path.GetTempPath(), "webview2-" + Guid.NewGuid().ToString("N"));
            var browser = await Puppeteer.LaunchAsync(new LaunchOptions
            {
                ExecutablePath = executable,
                Headless = true,
                UserDataDir = profile,
                Args = args,
            });
            // Like WebView2's browser process, chromium ends with its host however the host ends
            // (closed, killed, crashed): a shell watches the host, then stops chromium and removes
            // a profile made for this run.
            var cleanup = userDataFolder == null ? $"; sleep 2; rm -rf '{profile}'" : "";
            var watch = $"while kill -0 {Process.GetCurrentProcess().Id} 2>/dev/null; do sleep 1; done; kill {browser.Process.Id}{cleanup}";
            Process.Start(new ProcessStartInfo("/bin/sh", $"-c \"{watch}\"") { UseShellExecute = false })?.Dispose();
            return browser;
        }

        /// <summary>
        /// Splits a command line before each "--", so a value may hold spaces with or without quotes
        /// (--host-resolver-rules=MAP a b, MAP c d). PuppeteerSharp starts chromium with one command
        /// line string, so such a value goes on quoted. A bare --user-data-dir is dropped: the folder
        /// comes from CreateAsync.
        /// </summary>
        private static IEnumerable<string> SplitArguments(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return Enumerable.Empty<string>();
            }
            return Regex.Split(text!.Trim(), @"\s+(?=--)")
                .Select(arg => arg.Replace("\"", ""))
                .Where(arg => arg != "--user-data-dir")
                .Select(arg => arg.Contains(" ") ? Regex.Replace(arg, "=(.*)$", "=\"$1\"") : arg);
        }
    }

    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string? additionalBrowserArguments = null, string? language = null, string? targetCompatibleBrowserVersion = null, bool allowSingleSignOnUsingOSPrimaryAccount = false, IReadOnlyList<CoreWebView2CustomSchemeRegistration>? customSchemeRegistrations = null)
        {
            AdditionalBrowserArguments = additionalBrowserArguments;
            Language = language;
        }

        internal string? AdditionalBrowserArguments { get; }

        internal string? Language { get; }
    }

    /// <summary>
    /// Named by the options' constructor only; custom schemes are not supported.
    /// </summary>
    public class CoreWebView2CustomSchemeRegistration
    {
        private CoreWebView2CustomSchemeRegistration()
        {
        }
    }

    public class CoreWebView2WebResourceResponse
    {
        internal CoreWebView2WebResourceResponse(byte[] content, int statusCode, Dictionary<string, object> headers)
        {
            Content = content;
            StatusCode = statusCode;
            Headers = headers;
        }

        internal byte[] Content { get; }

        internal int StatusCode { get; }

        internal Dictionary<string, object> Headers { get; }
    }
}
