/*
 * Settings dialog for a Rakuma search-result watch that reuses the Mercari search form's controls
 * and overrides its load and save hooks. On load it fills the controls either with fixed defaults
 * or from an existing WatchInfo_RakumaSearch. On save it reads them back into a new
 * WatchInfo_RakumaSearch and stores both the object and its JSON. Each filter box is enabled only
 * while its checkbox is ticked, and an unticked filter is saved as 0 or an empty string.
 */
using System.Text.Json;
using WatchBrowser.Model;

namespace WatchBrowser.UI.WatcherSettingForm
{
    /// <summary>
    /// ラクマ（検索結果）
    /// </summary>
    public partial class WatcherRakumaSearch : WatcherMercariSearch
    {
        public WatcherRakumaSearch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults are used when there is no stored watch or the stored object is exactly a
        /// BaseWatchInfo, not a subclass; any other object is cast to WatchInfo_RakumaSearch, and
        /// that cast throws InvalidCastException for a different subclass.
        /// </summary>
        protected override void WatcherMercariSearch_Load(object sender, EventArgs e)
        {
            if (WatchInfoObject == null || typeof(Model.BaseWatchInfo) == WatchInfoObject.GetType())
            {
                //デフォルト値設定
                UpdateWatchLabel(false);
                // Defaults are timing kind index 1 with a value of 3 and only the new-item check
                // ticked; the price bounds 300 to 10000 are prefilled but stay disabled until the
                // price check is ticked.
                cmbTimingType.SelectedIndex = 1;
                numWidthNum.Value = 3;
                chkLightLoad.Checked = false;
                chkNew.Checked = true;
                chkPrice.Checked = false;
                txtPriceMin.Number = 300;
                txtPriceMin.Enabled = false;
                txtPriceMax.Number = 10000;
                txtPriceMax.Enabled = false;
                chkTitleInclude.Checked = false;
                txtTitleInclude.Text = "";
                txtTitleInclude.Enabled = false;
                chkTitleExclude.Checked = false;
                txtTitleExclude.Text = "";
                txtTitleExclude.Enabled = false;
            }
            else
            {
                var watchInfo = (Model.WatchInfo_RakumaSearch)WatchInfoObject;
                UpdateWatchLabel(watchInfo.IsWatch);
                cmbTimingType.SelectedIndex = (int)watchInfo.WatchTimingKind;
                numWidthNum.Value = watchInfo.WatchTimingVal;
                chkLightLoad.Checked = watchInfo.IsLightLoad;
                chkNew.Checked = watchInfo.IsNewCheck;
                chkPrice.Checked = watchInfo.IsPriceCheck;
                txtPriceMin.Number = watchInfo.PriceMin;
                txtPriceMin.Enabled = chkPrice.Checked;
                txtPriceMax.Number = watchInfo.PriceMax;
                txtPriceMax.Enabled = chkPrice.Checked;
                chkTitleInclude.Checked = watchInfo.IsTitleIncludeCheck;
                txtTitleInclude.Text = watchInfo.TitleIncludeText;
                txtTitleInclude.Enabled = chkTitleInclude.Checked;
                chkTitleExclude.Checked = watchInfo.IsTitleExcluciveCheck;
                txtTitleExclude.Text = watchInfo.TitleExcluciveText;
                txtTitleExclude.Enabled = chkTitleExclude.Checked;
            }
        }

        /// <summary>
        /// A fresh object is built on every save rather than editing the loaded one, so IsWatch is
        /// always saved as true.
        /// </summary>
        protected override void SetScreenItemToDataObject()
        {
            var setObj = new Model.WatchInfo_RakumaSearch();
            {
                setObj.IsWatch = true;
                setObj.WatchTimingKind = (Model.EnmWatchTimingKind)cmbTimingType.SelectedIndex;
                // For timing kind index 0 the value is raised to at least 30, so 10 becomes 30
                // while 45 stays 45.
                setObj.WatchTimingVal = cmbTimingType.SelectedIndex == 0 ?
                    ((int)numWidthNum.Value < 30 ? 30 : (int)numWidthNum.Value) : (int)numWidthNum.Value;
                setObj.IsLightLoad = chkLightLoad.Checked;
                setObj.IsNewCheck = chkNew.Checked;
                setObj.IsPriceCheck = chkPrice.Checked;
                // Prices are parsed from the box text rather than its Number property.
                setObj.PriceMin = chkPrice.Checked ? int.Parse(txtPriceMin.Text) : 0;
                setObj.PriceMax = chkPrice.Checked ? int.Parse(txtPriceMax.Text) : 0;
                setObj.IsTitleIncludeCheck = chkTitleInclude.Checked;
                setObj.TitleIncludeText = chkTitleInclude.Checked ? txtTitleInclude.Text : "";
                setObj.IsTitleExcluciveCheck = chkTitleExclude.Checked;
                setObj.TitleExcluciveText = chkTitleExclude.Checked ? txtTitleExclude.Text : "";
            }
            WatchInfoObject = setObj;
            WatchInfoJson = JsonSerializer.Serialize(setObj);
        }
    }
}
