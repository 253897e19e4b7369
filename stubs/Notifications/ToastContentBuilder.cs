// Stands in for ToastContentBuilder of Microsoft.Toolkit.Uwp.Notifications. Show() plays the
// Windows notification centre: see ToastWindow.
namespace Microsoft.Toolkit.Uwp.Notifications
{
    public class ToastContentBuilder
    {
        private readonly ToastArguments _arguments = new ToastArguments();
        private readonly List<string> _texts = new List<string>();
        private Uri? _inlineImage;

        public ToastContentBuilder AddArgument(string key, string value)
        {
            _arguments.Set(key, value);
            return this;
        }

        /// <summary>
        /// The first text is the title.
        /// </summary>
        public ToastContentBuilder AddText(string text)
        {
            _texts.Add(text);
            return this;
        }

        public ToastContentBuilder AddInlineImage(Uri uri)
        {
            _inlineImage = uri;
            return this;
        }

        /// <summary>
        /// Call it on the UI thread. Writes the toast as one line to standard output and opens
        /// its window at the lower right of the screen.
        /// </summary>
        public void Show()
        {
            var arguments = _arguments.ToString();
            var title = _texts.Count > 0 ? _texts[0] : "";
            var line = $"Toast: title=\"{title}\"";
            foreach (var text in _texts.Skip(1))
            {
                line += $" text=\"{text}\"";
            }
            if (_inlineImage != null)
            {
                line += $" image=\"{_inlineImage.OriginalString}\"";
            }
            line += $" arguments=\"{arguments}\"";
            Console.WriteLine(line.Replace("\r", " ").Replace("\n", " "));

            ToastNotificationManagerCompat.Open(new ToastWindow(_texts, _inlineImage, arguments));
        }
    }
}
