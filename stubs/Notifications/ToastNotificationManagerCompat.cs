// Stands in for ToastNotificationManagerCompat of Microsoft.Toolkit.Uwp.Notifications: the click
// event of the toasts and the closing of those still open.
namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>
    /// What a clicked toast hands to OnActivated.
    /// </summary>
    public class ToastNotificationActivatedEventArgsCompat
    {
        internal ToastNotificationActivatedEventArgsCompat(string argument)
        {
            Argument = argument;
        }

        /// <summary>
        /// The toast's arguments; ToastArguments.Parse reads them.
        /// </summary>
        public string Argument { get; }

        /// <summary>
        /// The toasts here have no input boxes, so this is always empty.
        /// </summary>
        public IReadOnlyDictionary<string, object> UserInput { get; } = new Dictionary<string, object>();
    }

    public static class ToastNotificationManagerCompat
    {
        private static readonly List<ToastWindow> OpenToasts = new List<ToastWindow>();

        /// <summary>
        /// Raised on the UI thread when a toast is clicked, after the toast has closed.
        /// </summary>
        public static event Action<ToastNotificationActivatedEventArgsCompat>? OnActivated;

        /// <summary>
        /// Closes the toasts still open.
        /// </summary>
        public static void Uninstall()
        {
            foreach (var toast in OpenToasts.ToArray())
            {
                if (toast.InvokeRequired)
                {
                    toast.BeginInvoke(new Action(toast.Close));
                }
                else
                {
                    toast.Close();
                }
            }
        }

        /// <summary>
        /// The notification centre runs outside the program, so an exception in a handler is
        /// written to standard error instead of ending the program.
        /// </summary>
        private static void Activate(string arguments)
        {
            try
            {
                OnActivated?.Invoke(new ToastNotificationActivatedEventArgsCompat(arguments));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Toast activation handler failed: {ex}");
            }
        }

        internal static void Open(ToastWindow toast)
        {
            // A new toast goes above those still open.
            var area = Screen.PrimaryScreen.WorkingArea;
            var bottom = area.Bottom - 12 - OpenToasts.Sum(t => t.Height + 8);
            toast.Location = new Point(area.Right - toast.Width - 12, Math.Max(area.Top, bottom - toast.Height));
            toast.FormClosed += (s, e) => OpenToasts.Remove(toast);
            toast.Clicked += (s, e) => Activate(toast.Arguments);
            OpenToasts.Add(toast);
            toast.Show();
        }
    }
}
