// Stands in for ToastArguments of Microsoft.Toolkit.Uwp.Notifications: the key/value arguments a
// toast carries and hands back on a click.
// Format: "key=value;key=value", where '%', ';' and '=' in keys and values are written as
// "%25", "%3B" and "%3D".
namespace Microsoft.Toolkit.Uwp.Notifications
{
    public sealed class ToastArguments
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public bool TryGetValue(string key, out string value)
        {
            return _values.TryGetValue(key, out value);
        }

        public static ToastArguments Parse(string toastArgumentsStr)
        {
            var result = new ToastArguments();
            if (string.IsNullOrEmpty(toastArgumentsStr))
            {
                return result;
            }
            foreach (var pair in toastArgumentsStr.Split(';'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                var eq = pair.IndexOf('=');
                var key = eq < 0 ? pair : pair.Substring(0, eq);
                var value = eq < 0 ? "" : pair.Substring(eq + 1);
                result._values[Unescape(key)] = Unescape(value);
            }
            return result;
        }

        internal void Set(string key, string value)
        {
            _values[key] = value;
        }

        public override string ToString()
        {
            return string.Join(";", _values.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));
        }

        private static string Escape(string text)
        {
            return text.Replace("%", "%25").Replace(";", "%3B").Replace("=", "%3D");
        }

        private static string Unescape(string text)
        {
            return text.Replace("%3D", "=").Replace("%3B", ";").Replace("%25", "%");
        }
    }
}
