// Stands in for a toast of the Windows notification centre: a small borderless top-most window
// with the texts and the inline image, that closes by itself after some seconds or on a click.
using Timer = System.Windows.Forms.Timer;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    internal sealed class ToastWindow : Form
    {
        private const int ShowMilliseconds = 7000;

        private readonly Timer _closeTimer = new Timer { Interval = ShowMilliseconds };
        private readonly Timer _imageTimer = new Timer { Interval = 100 };
        private readonly PictureBox _picture = new PictureBox();
        private readonly string[] _imagePaths = new string[0];
        private int _imageTries;

        public ToastWindow(IList<string> texts, Uri? inlineImage, string arguments)
        {
            Arguments = arguments;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            ShowInTaskbar = false;
            BackColor = Color.FromArgb(43, 43, 43);
            ForeColor = Color.White;
            Size = new Size(364, 104);

            var textLeft = 12;
            if (inlineImage != null && inlineImage.IsFile)
            {
                // "file:///" + "/tmp/a.png" is a UNC path to Mono's Uri, so the text after
                // "file:///" is tried too.
                var raw = inlineImage.OriginalString;
                _imagePaths = raw.StartsWith("file:///", StringComparison.OrdinalIgnoreCase)
                    ? new[] { inlineImage.LocalPath, raw.Substring("file:///".Length) }
                    : new[] { inlineImage.LocalPath };
                _picture.SetBounds(12, 12, 80, 80);
                _picture.SizeMode = PictureBoxSizeMode.Zoom;
                Controls.Add(_picture);
                textLeft = 104;
            }

            var title = new Label
            {
                Text = texts.Count > 0 ? texts[0] : "",
                Font = new Font(Font, FontStyle.Bold),
                AutoEllipsis = true,
            };
            title.SetBounds(textLeft, 12, Width - textLeft - 12, 22);
            var body = new Label
            {
                Text = string.Join(Environment.NewLine, texts.Skip(1)),
                AutoEllipsis = true,
            };
            body.SetBounds(textLeft, 36, Width - textLeft - 12, Height - 48);
            Controls.Add(title);
            Controls.Add(body);

            Click += OnToastClick;
            foreach (Control control in Controls)
            {
                control.Click += OnToastClick;
            }
            _closeTimer.Tick += (s, e) => Close();
            _imageTimer.Tick += (s, e) => LoadImage();
        }

        public event EventHandler? Clicked;

        public string Arguments { get; }

        protected override bool ShowWithoutActivation => true;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _closeTimer.Start();
            if (_imagePaths.Length > 0)
            {
                // Loaded after Show() has returned: the caller may still hold the file open.
                _imageTimer.Start();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _closeTimer.Dispose();
            _imageTimer.Dispose();
            _picture.Image?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Reads the image into memory so the file can be deleted while the toast is open. Tries
        /// for about two seconds, then leaves the picture empty.
        /// </summary>
        private void LoadImage()
        {
            try
            {
                var path = _imagePaths.FirstOrDefault(File.Exists) ?? _imagePaths[0];
                using var stream = new MemoryStream(File.ReadAllBytes(path));
                using var image = Image.FromStream(stream);
                _picture.Image = new Bitmap(image);
                _imageTimer.Stop();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                if (++_imageTries >= 20)
                {
                    _imageTimer.Stop();
                }
            }
        }

        private void OnToastClick(object? sender, EventArgs e)
        {
            Close();
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
