/*
 * Runs one timed watch step for a single browser area. It returns early unless watching is enabled
 * and due. An overdue area that is still busy gets a forced reload. Otherwise the current URL is
 * checked with a per-tab-type validator before the page is reloaded. The next watch time is then
 * set, except when the URL check fails.
 */
using System;
using System.Drawing;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using WatchBrowser.Model;
using System.Runtime.CompilerServices;

namespace WatchBrowser
{
    public partial class Form1 : Form
    {

        private enum ShowedTabType
        {
            WatchList,
            Setting,
            Function
        }

        /// <summary>
        ///            定時の監視をする
        /// </summary>
        private async Task AddWatchActionAsync(AreaInfo areaInfo, EnmTabType tabType)
        {
            // Nothing happens while closing, when watching is off or not yet due, or when there is
            // no view.
            if (_closeFlag ||
                areaInfo.WatchInfoObject == null ||
                !areaInfo.WatchInfoObject.IsWatch ||
                areaInfo.WatchInfoObject.NextWatchTiming > DateTime.Now ||
                areaInfo.WebView == null)
            {
                return;
            }

            if (areaInfo.WebView.IsNavigating ||
                areaInfo.WebStatus == EnmWebStatus.WatchEnd ||
                areaInfo.WebStatus == EnmWebStatus.Restoreing ||
                areaInfo.WebStatus == EnmWebStatus.WatchEndWaiting)
            {
                // A busy area is reloaded only once it is more than 10 seconds overdue. For
                // example, a timing of 12:00:00 checked at 12:00:11 forces a reload.
                if (areaInfo.WatchInfoObject.NextWatchTiming.AddSeconds(10) < DateTime.Now)
                {
                    areaInfo.WebStatus = EnmWebStatus.WatchEndWaiting;
                    areaInfo.WebView.Reload();
                }
                return;
            }

            try
            {
                bool isValidUrl = true;
                // Update_Check and unknown tab types skip validation and stay valid.
                switch (tabType)
                {
                    case EnmTabType.Mercari_Search:
                        isValidUrl = WatchInfo_MercariSearch.UrlIsValidCheck(areaInfo.WebView.Source.ToString());
                        break;
                    case EnmTabType.Mercari_Follow:
                        isValidUrl = WatchInfo_MercariFollow.UrlIsValidCheck(areaInfo.WebView.Source.ToString());
                        break;
                    case EnmTabType.PayPayFurima_Search:
                        isValidUrl = WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(areaInfo.WebView.Source.ToString());
                        break;
                    case EnmTabType.Rakuma_Search:
                        isValidUrl = WatchInfo_RakumaSearch.UrlIsValidCheck(areaInfo.WebView.Source.ToString());
                        break;
                    case EnmTabType.Update_Check:
                    default:
                        break;
                }

                if (!isValidUrl)
                {
                    // Returning here skips SetNextWatchTiming, so the same check runs again on
                    // every later call.
                    areaInfo.WebView.Controls["pnlButtonList"].Controls["btnWatch"].BackColor = System.Drawing.Color.Red;
                    return;
                }

                // Each watch counts toward BLANK_PAGE_COUNT_MAX. Past it, the view loads an empty
                // document, steps back, and the count restarts at zero.
                areaInfo.BlankPageCount++;
                if (areaInfo.BlankPageCount > AreaInfo.BLANK_PAGE_COUNT_MAX)
                {
                    areaInfo.WebView.NavigateToString("<html></html>");
                    areaInfo.WebView.GoBack();
                    areaInfo.BlankPageCount = 0;
                }
                // This status makes the busy check above hold off further watches until it
                // changes.
                areaInfo.WebStatus = EnmWebStatus.WatchEndWaiting;
                areaInfo.WebView.Reload();
            }
            catch (Exception)
            {
            }

            // This also runs after a swallowed exception, so a failing step still gets
            // rescheduled.
            SetNextWatchTiming(areaInfo);
        }


    }

}
