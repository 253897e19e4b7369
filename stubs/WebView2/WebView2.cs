// Stand-in for Microsoft.Web.WebView2 (WinForms): hands the work to Debian's chromium through PuppeteerSharp.
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    /// <summary>
    /// Shows the latest picture of its chromium page and passes mouse buttons, the wheel and typed
    /// keys to the page.
    /// </summary>
    public class WebView2 : Control, ISupportInitialize
    {
        private Task? _initialization;
        private Uri? _pendingSource;
        private double _zoomFactor = 1.0;
        private Bitmap? _screen;

        public WebView2()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
        }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs>? CoreWebView2InitializationCompleted;

        // CoreWebView2 and Source are nullable-oblivious, as in the real library.
#nullable disable annotations
        /// <summary>
        /// Null until EnsureCoreWebView2Async has succeeded.
        /// </summary>
        public CoreWebView2 CoreWebView2 { get; private set; }
#nullable restore annotations

        public CoreWebView2CreationProperties? CreationProperties { get; set; }

        public bool AllowExternalDrop { get; set; } = true;

        public Color DefaultBackgroundColor { get; set; } = Color.White;

        public double ZoomFactor
        {
            get => _zoomFactor;
            set
            {
                _zoomFactor = value;
                CoreWebView2?.Resize();
            }
        }

#nullable disable annotations
        /// <summary>
        /// Setting it navigates; before initialisation the address waits for it.
        /// </summary>
        public Uri Source
        {
            get => CoreWebView2 != null ? new Uri(CoreWebView2.Source) : _pendingSource;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                if (CoreWebView2 != null)
                {
                    CoreWebView2.Navigate(value.AbsoluteUri);
                }
                else
                {
                    // The address only waits here. In WebView2, setting Source starts
                    // initialisation, but in this stub nothing navigates until
                    // EnsureCoreWebView2Async is called.
                    _pendingSource = value;
                }
            }
        }
#nullable restore annotations

        private CoreWebView2 Core => CoreWebView2 ?? throw new InvalidOperationException("CoreWebView2 is not initialized.");

        /// <summary>
        /// Gives the control its page. CoreWebView2InitializationCompleted is raised, on the calling
        /// thread, before the task ends; a failure is raised with IsSuccess false and then thrown.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment? environment = null)
        {
            // A later call gets the first task whatever environment it passes. WebView2 throws
            // ArgumentException when a different environment is passed.
            return _initialization ??= InitializeAsync(environment, SynchronizationContext.Current);
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            return Core.ExecuteScriptAsync(script);
        }

        public void NavigateToString(string htmlContent)
        {
            Core.NavigateToString(htmlContent);
        }

        public void Reload()
        {
            Core.Reload();
        }

        public void GoBack()
        {
            Core.GoBack();
        }

        public void Stop()
        {
            Core.Stop();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        internal void ShowScreen(Bitmap screen)
        {
            if (IsDisposed)
            {
                screen.Dispose();
                return;
            }
            _screen?.Dispose();
            _screen = screen;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(DefaultBackgroundColor);
            if (_screen != null)
            {
                e.Graphics.DrawImageUnscaled(_screen, 0, 0);
            }
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            CoreWebView2?.Resize();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            // Only the left button reaches the page. Right and middle clicks, and mouse moves,
            // which WebView2 passes on, are not forwarded here.
            if (e.Button == MouseButtons.Left)
            {
                CoreWebView2?.MouseButton(e.X, e.Y, true);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                CoreWebView2?.MouseButton(e.X, e.Y, false);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            CoreWebView2?.Wheel(e.X, e.Y, e.Delta);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return KeyName(keyData) != null || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var name = KeyName(e.KeyData);
            if (name != null)
            {
                CoreWebView2?.PressKey(name);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!char.IsControl(e.KeyChar))
            {
                CoreWebView2?.TypeCharacter(e.KeyChar);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CoreWebView2?.Close();
                _screen?.Dispose();
            }
            base.Dispose(disposing);
        }

        private static string? KeyName(Keys keyData)
        {
            // Modifiers are masked off, so Shift+Tab or Ctrl+Left reach the page as plain Tab or
            // ArrowLeft. Keys not named here, such as PageUp or F5, arrive only as typed
            // characters or not at all.
            return (keyData & Keys.KeyCode) switch
            {
                Keys.Enter => "Enter",
                Keys.Back => "Backspace",
                Keys.Delete => "Delete",
                Keys.Tab => "Tab",
                Keys.Escape => "Escape",
                Keys.Left => "ArrowLeft",
                Keys.Right => "ArrowRight",
                Keys.Up => "ArrowUp",
                Keys.Down => "ArrowDown",
                Keys.Home => "Home",
                Keys.End => "End",
                _ => null,
            };
        }

        private async Task InitializeAsync(CoreWebView2Environment? environment, SynchronizationContext? context)
        {
            Exception? error = null;
            try
            {
                environment ??= await CoreWebView2Environment.CreateAsync();
                CoreWebView2 = await environment.CreateCoreWebView2Async(this, context);
                CoreWebView2.Resize();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(error == null));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            if (_pendingSource != null)
            {
                CoreWebView2!.Navigate(_pendingSource.AbsoluteUri);
            }
        }
    }

    /// <summary>
    /// Named by the designer, which sets it to null; the stand-in reads nothing from it.
    /// </summary>
    public class CoreWebView2CreationProperties
    {
    }
}
