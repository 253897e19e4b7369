/*
 * Loads images and text embedded in the executing assembly and caches them in static dictionaries
 * for the life of the process. Resource names are built as assembly name + "." + folder + "." +
 * file, so GetImage("logo.png") in an assembly named MyApp reads MyApp.Resources.logo.png. The
 * one-argument overloads use the Resources folder. GetBase64Image re-encodes the cached image as
 * PNG text.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace Common.FileSystem
{
    class ResourceManager
    {
        /// <summary>
        /// 保存している画像、テキスト
        /// </summary>
        private static Dictionary<string, Bitmap> _bitmap = new Dictionary<string, Bitmap>();
        private static Dictionary<string, string> _text = new Dictionary<string, string>();

        /// <summary>
        /// 画像を取得する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Bitmap GetImage(string fileName)
        {
            return GetImage("Resources", fileName);
        }
        /// <summary>
        /// 画像を取得する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Bitmap GetImage(string folderName, string fileName)
        {
            // The cache key is the file name alone. If the same name is requested from two
            // folders, both calls return whichever was loaded first.
            if (_bitmap.ContainsKey(fileName))
            {
                return _bitmap[fileName];
            }
            else
            {
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                // A missing resource gives a null stream, and constructing the Bitmap then throws,
                // so nothing is cached for that name.
                using (Stream myStream = myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + "." + folderName + "." + fileName))
                using (Bitmap source = new Bitmap(myStream))
                {
                    // The cached Bitmap is shared by every caller; disposing it breaks later
                    // GetImage results. GDI+ は読み込み元のストリームを使い続けるため、
                    // ストリームから切り離した複製をキャッシュする
                    Bitmap bmp = new Bitmap(source);
                    _bitmap.Add(fileName, bmp);
                    return bmp;
                }
            }
        }

        public static string GetBase64Image(string fileName)
        {
            Bitmap image = GetImage(fileName);
            using (var ms = new MemoryStream())
            {
                // Each call saves the shared cached Bitmap into a fresh stream. The cache keeps
                // the image as loaded, and callers get PNG bytes whatever the source format was.
                image.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        /// <summary>
        /// テキストファイルを取得する
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetText(string fileName)
        {
            return GetText("Resources", fileName);
        }
        public static string GetText(string folderName, string fileName)
        {
            if (_text.ContainsKey(fileName))
            {
                return _text[fileName];
            }
            else
            {
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                using (Stream myStream = myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + "." + folderName + "." + fileName))
                {
                    // The text is read with StreamReader's default UTF-8 decoding, though a
                    // byte-order mark, if present, selects the encoding instead.
                    string text = new System.IO.StreamReader(myStream).ReadToEnd();
                    _text.Add(fileName, text);
                    return text;
                }
            }
        }

    }
}
