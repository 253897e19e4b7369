using Microsoft.Toolkit.Uwp.Notifications;
using System.Diagnostics;

namespace Common.Notification
{
    /// <summary>
    /// トースト通知クラス
    /// </summary>
    class ToastNotification
    {
        /// <summary>
        /// Adds one handler per call, so calling twice opens the link twice for each click. A toast
        /// without a "url" (Send) or "image" (Send, Send_Url) argument skips that step.
        /// </summary>
        public static void ListenActivation_Url_Image(bool deleteImage = false)
        {
            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                ToastArguments args = ToastArguments.Parse(toastArgs.Argument);
                var userInput = toastArgs.UserInput;

                // Send のトーストには "url" がないため、開くものはない
                if (!args.TryGetValue("url", out string url))
                {
                    return;
                }
                // Mono (Linux) のシェル実行はURLを開けないため、xdg-open に渡す
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                    ? new ProcessStartInfo("xdg-open", url) { UseShellExecute = false }
                    : new ProcessStartInfo(url) { UseShellExecute = true });

                // Send_Url のトーストには "image" がない
                if (deleteImage && args.TryGetValue("image", out string image))
                {
                    // The image is deleted only once the toast is clicked; ignored toasts leave
                    // their files in place.
                    System.IO.File.Delete(image);
                }

            };
        }

        /// <summary>
        /// Returns false instead of throwing when the toast cannot be shown.
        /// </summary>
        public static bool Send(string title, string detail)
        {
            try
            {
                // Toast
                new ToastContentBuilder()
                    .AddText(title)
                    .AddText(detail)
                    .Show(); // Not seeing the Show() method? Be sure to include "using Microsoft.Toolkit.Uwp.Notifications;" in your source code
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool Send_Url(string title, string detail,string url)
        {
            try
            {
                // Toast
                new ToastContentBuilder()
                    .AddArgument("url", url)
                    .AddText(title)
                    .AddText(detail)
                    .Show(); // Not seeing the Show() method? Be sure to include "using Microsoft.Toolkit.Uwp.Notifications;" in your source code
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The path goes into a file URI and also into the "image" argument that the click handler
        /// deletes, so it must be an absolute local path.
        /// </summary>
        public static bool Send_Url_Image(string title, string detail, string url, string imageFilePath)
        {
            try
            {
                // Toast
                new ToastContentBuilder()
                    .AddArgument("url", url)
                    .AddArgument("image", imageFilePath)
                    .AddText(title)
                    .AddText(detail)
                    .AddInlineImage(new Uri("file:///" + imageFilePath))
                    .Show(); // Not seeing the Show() method? Be sure to include "using Microsoft.Toolkit.Uwp.Notifications;" in your source code
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public static void Dispose()
        {
            // Removes the app's notification registration and its toasts; call it once at exit.
            ToastNotificationManagerCompat.Uninstall();
        }
    }
}
