/*
 * Builds and manages the function tabs in the main form: creating, restoring, switching, deleting
 * and laying out their header and body panels, and saving them on close. Each tab is a TabInfo in
 * _tabData that holds its header panel, its area panel and its grid of AreaInfo web views. The
 * add, restore and delete paths change _tabData and the controls together, then call
 * AdjustmentTabHeader to re-lay the headers. On close, SaveTabData writes _tabData to an encrypted
 * file, which a later RestoreTab rebuilds through MakeTabObject.
 */
using System.Text.Json;

using Common.Control;
using Common.Window;

using WatchBrowser.Model;

namespace WatchBrowser
{
    public partial class Form1
    {
        private void FuncTabHeaderDelete_Click(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // The delete icon sits directly inside the tab's header panel, so its parent is the
            // header panel used to look up the TabInfo.
            var targetHeadPanel = (Panel)((PictureBox)sender).Parent;

            // Nothing is removed unless the user answers Yes to the confirmation.
            if (MessageBox.Show("タブを削除しますか？（削除すると元には戻せません）",
                    "タブの削除", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            var targetTabInfo = _tabData.GetTabInfoFromTabHeaderPanel(targetHeadPanel);

            var targetBodyPanel = targetTabInfo.TabAreaPanel;

            // The controls are removed before the TabInfo leaves _tabData, so targetTabInfo still
            // holds its panels here.
            DeleteTabControl(targetHeadPanel, targetBodyPanel, targetTabInfo);

            _tabData.DeleteTabDataFromTabInfo(targetTabInfo);

            // If the deleted tab was on screen, another view must be shown: the first remaining
            // tab, or the watch list when no tabs are left.
            if (_showedFuncTabInfo == targetTabInfo)
            {
                if (_tabData.TabInfos.Count != 0)
                {
                    _showedFuncTabInfo = _tabData.TabInfos[0];
                    // This highlights the header and shows the area directly, without going
                    // through ActiveTabControl.
                    _showedFuncTabInfo.TabHeaderPanel.BackColor = Color.White;
                    _showedFuncTabInfo.TabAreaPanel.Visible = true;
                }
                else
                {
                    ActiveTabControl(ShowedTabType.WatchList, null);
                }
            }

            AdjustmentTabHeader();
        }

        /// <summary>
        /// Tabs are built one at a time in saved order; the true argument marks them as restored
        /// rather than new. The watch list is shown afterward, and the headers are laid out once at
        /// the end.
        /// </summary>
        private async Task RestoreTab()
        {
            foreach (var tabInfo in _tabData.TabInfos)
            {
                await MakeTabObject(tabInfo, true);
            }

            ActiveTabControl(ShowedTabType.WatchList, null);

            AdjustmentTabHeader();
        }

        /// <summary>
        /// Normalizes each area before writing: a blank page is stored as an empty URL, so on
        /// restore OpenWebInitialize shows the blank-screen resource instead. The file holds the
        /// whole _tabData as JSON encrypted with TAB_DATA_PASSWORD.
        /// </summary>
        private async Task SaveTabData()
        {
            foreach (TabInfo tabInfo in _tabData.TabInfos)
            {
                foreach (AreaInfo areaInfo in tabInfo.AreaInfos)
                {
                    if (areaInfo.Url == "about:blank")
                    {
                        areaInfo.Url = "";
                    }

                    // Zoom is read from the web view only when it is not docked to Fill; otherwise
                    // the stored Zoom is left unchanged.
                    if (areaInfo.WebView!.Dock != DockStyle.Fill)
                    {
                        areaInfo.Zoom = areaInfo.WebView?.ZoomFactor;
                    }

                    // For search and follow tabs, the saved URL becomes the last search result
                    // URL, but only when both URLs pass that tab type's UrlIsValidCheck. Example:
                    // a valid search page whose LastSearchResultUrl is also valid is saved as
                    // LastSearchResultUrl. If either check fails or the result URL is null, Url is
                    // kept.
                    switch(tabInfo.TabType)
                    {
                        case EnmTabType.Mercari_Search:
                            if ((WatchInfo_MercariSearch.UrlIsValidCheck(areaInfo.Url))
                                && (areaInfo.LastSearchResultUrl != null))
                            {
                                if (WatchInfo_MercariSearch.UrlIsValidCheck(areaInfo.LastSearchResultUrl))
                                {
                                    areaInfo.Url = areaInfo.LastSearchResultUrl;
                                }
                            }
                            break;
                        case EnmTabType.Mercari_Follow:
                            if ((WatchInfo_MercariFollow.UrlIsValidCheck(areaInfo.Url))
                                && (areaInfo.LastSearchResultUrl != null))
                            {
                                if (WatchInfo_MercariFollow.UrlIsValidCheck(areaInfo.LastSearchResultUrl))
                                {
                                    areaInfo.Url = areaInfo.LastSearchResultUrl;
                                }
                            }
                            break;
                        case EnmTabType.PayPayFurima_Search:
                            if ((WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(areaInfo.Url))
                                && (areaInfo.LastSearchResultUrl != null))
                            {
                                if (WatchInfo_PayPayFurimaSearch.UrlIsValidCheck(areaInfo.LastSearchResultUrl))
                                {
                                    areaInfo.Url = areaInfo.LastSearchResultUrl;
                                }
                            }
                            break;
                        case EnmTabType.Rakuma_Search:
                            if ((WatchInfo_RakumaSearch.UrlIsValidCheck(areaInfo.Url))
                                && (areaInfo.LastSearchResultUrl != null))
                            {
                                if (WatchInfo_RakumaSearch.UrlIsValidCheck(areaInfo.LastSearchResultUrl))
                                {
                                    areaInfo.Url = areaInfo.LastSearchResultUrl;
                                }
                            }
                            break;
                        case EnmTabType.Update_Check:
                            break;
                    }
                }
            }

            // This runs after the loop above, so the JSON holds the adjusted URLs and zooms.
            string saveData = JsonSerializer.Serialize(_tabData);

            saveData = Common.Text.CryptAES.Encrypt(saveData, TAB_DATA_PASSWORD);

            File.WriteAllText(TAB_DATA_JSON_FILENAME, saveData);
        }

        /// <summary>
        /// Because the handler is async void, e.Cancel has to be set before the first await. So the
        /// first close is cancelled, the data is saved, and then Close() is called again. On that
        /// second pass _flgSecondClose is true and the handler returns without cancelling, except
        /// that while _flgLoading is set the close stays cancelled.
        /// </summary>
        private async void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Notice images are deleted on every close attempt, before any early return.
            Common.FileSystem.FileControl.AllFileDelete(_noticeImagePath);

            // After an aborted load the window closes at once, with no save.
            if (_flgLoadingAbort)
            {
                return;
            }

            if (_flgLoading)
            {
                e.Cancel = true;
            }

            if (!_flgSecondClose)
            {
                e.Cancel = true;
            }
            else
            {
                return;
            }

            // _closeFlag and the stopped timer keep the watcher from running while the data is
            // saved.
            _closeFlag = true;

            timWatcher.Stop();

            await SaveTabData();

            Common.Notification.ToastNotification.Dispose();

            // The flag must be set before Close() re-enters this handler, or the close would be
            // cancelled again.
            _flgSecondClose = true;
            Close();
        }

        private void btnWatchListTab_Click(object sender, EventArgs e)
        {
            ActiveTabControl(ShowedTabType.WatchList, null);
        }

        /// <summary>
        /// The settings controls are refilled from _setting each time the tab is opened, so unsaved
        /// edits made earlier on that screen are dropped.
        /// </summary>
        private void btnSettingTab_Click(object sender, EventArgs e)
        {
            ActiveTabControl(ShowedTabType.Setting, null);

            chkNoticeWindowsToast.Checked = _setting.Notice.WindowsToast;
            chkNoticeSound.Checked = _setting.Notice.Sound;
            chkNoticeSubWindow.Checked = _setting.Notice.SubWindow;

            txtWatchListMax.Text = _setting.WatchList.ListMax.ToString();

            txtLicenseMail.Text = _setting.License.Mail;
        }

        private async void btnAddTab_Click(object sender, EventArgs e)
        {
            // The count is checked before the dialog opens, so a fourth tab cannot be created.
            if (_tabData.TabInfos.Count == 3)
            {
                MessageBox.Show("無料版ではタブの最大数は３つです。");
                return;
            }

            var crtTabForm = new CreateTab();
            if (crtTabForm.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            var tabInfo = await MakeNewTab(crtTabForm.TabName, crtTabForm.TabType, crtTabForm.WidthNum, crtTabForm.HeightNum);

            ActiveTabControl(ShowedTabType.Function, tabInfo);
        }

        /// <summary>
        /// This records the shown view in _showedTabType and _showedFuncTabInfo. First every header
        /// in pnlTabSelect is reset to the default colour; the exact-type test affects only plain
        /// Panel controls, not subclasses. Then the chosen header is highlighted and only its body
        /// is made visible.
        /// </summary>
        private void ActiveTabControl(ShowedTabType tabType, TabInfo? tabInfo)
        {
            _showedTabType = tabType;
            _showedFuncTabInfo = tabInfo;

            foreach (var control in pnlTabSelect.Controls)
            {
                if (control.GetType().Equals(typeof(Panel)))
                {
                    ((Panel)control).BackColor = SystemColors.Control;
                }
            }

            switch (tabType)
            {
                case ShowedTabType.WatchList:
                    picWatchListTabHeader.BackColor = Color.White;
                    picSettingTabHeader.BackColor = SystemColors.Control;

                    foreach (var control in pnlBaseTabBody.Controls)
                    {
                        if (control.GetType().Equals(typeof(Panel)))
                        {
                            ((Panel)control).Visible = false;
                        }
                    }

                    pnlWatchListTabBody.Visible = true;
                    pnlSettingTabBody.Visible = false;

                    break;
                case ShowedTabType.Setting:
                    picWatchListTabHeader.BackColor = SystemColors.Control;
                    picSettingTabHeader.BackColor = Color.White;

                    foreach (var control in pnlBaseTabBody.Controls)
                    {
                        if (control.GetType().Equals(typeof(Panel)))
                        {
                            ((Panel)control).Visible = false;
                        }
                    }

                    pnlWatchListTabBody.Visible = false;
                    pnlSettingTabBody.Visible = true;

                    break;
                // tabInfo must be non-null for Function, since its header and area panel are used
                // here.
                case ShowedTabType.Function:
                    picWatchListTabHeader.BackColor = SystemColors.Control;
                    picSettingTabHeader.BackColor = SystemColors.Control;

                    tabInfo!.TabHeaderPanel.BackColor = Color.White;

                    pnlWatchListTabBody.Visible = false;
                    pnlSettingTabBody.Visible = false;

                    // Every tab area panel in pnlBaseTabBody is hidden except the one belonging to
                    // tabInfo.
                    foreach (var control in pnlBaseTabBody.Controls)
                    {
                        if (control.GetType().Equals(typeof(Panel)))
                        {
                            ((Panel)control).Visible = ((object)tabInfo!.TabAreaPanel == control);
                        }
                    }

                    break;
            }
        }

        private async Task<TabInfo> MakeNewTab(string tabName, EnmTabType tabType, int widthNum, int heightNum)
        {
            var tabInfo = new TabInfo();

            // No is taken before the add, so it is the zero-based position of the new tab, e.g. 0
            // for the first tab.
            tabInfo.No = _tabData.TabInfos.Count;
            tabInfo.Name = tabName;

            tabInfo.TabType = tabType;

            tabInfo.AreaWidthNum = widthNum;
            tabInfo.AreaHeightNum = heightNum;

            // One AreaInfo is created per grid cell, so a 2 by 3 grid gives 6 areas.
            for (int i = 0; i < (widthNum * heightNum); i++)
            {
                tabInfo.AreaInfos.Add(new AreaInfo(tabInfo));
            }

            // The tab joins _tabData before its controls are built, so AdjustmentTabHeader already
            // includes it.
            _tabData.TabInfos.Add(tabInfo);

            await MakeTabObject(tabInfo, false);

            AdjustmentTabHeader();
            AdjustmentWebView(tabInfo);

            return tabInfo;
        }

        /// <summary>
        /// Headers are placed left to right in _tabData order, and the add button goes after the
        /// last one. Example: widths 100 and 120 give lefts 0 and 100, with picAddTab at 220.
        /// </summary>
        private void AdjustmentTabHeader()
        {
            var left = 0;
            foreach (var tabInfo in _tabData.TabInfos)
            {
                tabInfo.TabHeaderPanel.Left = left;
                left += tabInfo.TabHeaderPanel.Width;
            }

            picAddTab.Left = left;
        }

        /// <summary>
        /// CoreWebView2 is used directly, so this must run after the web view has finished
        /// initializing. A null or empty URL, which is how SaveTabData stores a blank page, shows
        /// the tab type's blank-screen resource instead.
        /// </summary>
        private void OpenWebInitialize(Microsoft.Web.WebView2.WinForms.WebView2 wv, EnmTabType tabType, string? url, double? zoom)
        {
            if((url != null) && (url != ""))
            {
                wv.CoreWebView2.Navigate(url);

                // The saved zoom applies only to a real URL; a null zoom leaves the current
                // factor.
                if(zoom != null)
                {
                    wv.ZoomFactor = (double)zoom;
                }
            }
            else
            {
                var blankScreenHtmlFileName = "";

                switch (tabType)
                {
                    case EnmTabType.Mercari_Search:
                        blankScreenHtmlFileName = "blankScreen_mercari_search.html";
                        break;
                    case EnmTabType.Mercari_Follow:
                        blankScreenHtmlFileName = "blankScreen_mercari_follow.html";
                        break;
                    case EnmTabType.PayPayFurima_Search:
                        blankScreenHtmlFileName = "blankScreen_paypayfurima_search.html";
                        break;
                    case EnmTabType.Rakuma_Search:
                        blankScreenHtmlFileName = "blankScreen_rakuma_search.html";
                        break;
                    case EnmTabType.Update_Check:
                        blankScreenHtmlFileName = "blankScreen_update_check.html";
                        break;
                    default:
                        // Any tab type without a blank-screen resource throws here.
                        throw new Exception();
                }

                wv.NavigateToString(Common.FileSystem.ResourceManager.GetText(blankScreenHtmlFileName));
                wv.ZoomFactor = 1.0;
                // The blank screen resets the zoom to 1.0 and hides the pnlButtonList control
                // inside the web view.
                wv.Controls["pnlButtonList"].Visible = false;
            }
        }

        /// <summary>
        /// The sender is expected to be a WatchWebView; password autosave is turned on only when
        /// initialization succeeds.
        /// </summary>
        private void CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                ((WatchWebView)sender).CoreWebView2.Settings.IsPasswordAutosaveEnabled = true;
            }
        }
    }
}
