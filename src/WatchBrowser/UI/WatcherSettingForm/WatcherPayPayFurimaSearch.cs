/*
 * Reuses the layout, handlers and start-button checks of WatcherMercariSearch and changes only the
 * settings type to WatchInfo_PayPayFurimaSearch. The Load override fills the inherited controls
 * from the stored object or from defaults, and the base start-button handler calls the
 * SetScreenItemToDataObject override here once the input passes its checks. The caller then reads
 * a WatchInfo_PayPayFurimaSearch from WatchInfoObject and its JSON from WatchInfoJson.
 */
using WatchBrowser.Model;

namespace WatchBrowser.UI.WatcherSettingForm
{
    // ----- showDialog()で画面を表示するので画面ロード時に設定する初期値は、Loadイベントで記載する必要がある。

    /// <summary>
    /// PayPayフリマ・検索結果画面
    /// </summary>
    public partial class WatcherPayPayFurimaSearch : WatcherMercariSearch
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WatcherPayPayFurimaSearch()
        {
            // Its InitializeComponent puts the buttons at y 360 and the client height at 411, and
            // sets price numbers that the Load override replaces before the form appears.
            InitializeComponent();
        }

        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void WatcherMercariSearch_Load(object? sender, EventArgs e)
        {
            // 監視オブジェクトがNULLの場合はデフォルトを設定する
            if (WatchInfoObject == null || typeof(BaseWatchInfo) == WatchInfoObject.GetType())
            {
                // Both null and a plain BaseWatchInfo mean there are no saved settings for this
                // form; the defaults match the base form's, including the 300 to 10000 price
                // range.
                UpdateWatchLabel(false);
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
                return;
            }

            // 各画面に監視情報を設定する
            WatchInfo_PayPayFurimaSearch watchInfo = (WatchInfo_PayPayFurimaSearch)WatchInfoObject;
            // Past the guard the object is cast to WatchInfo_PayPayFurimaSearch, and a settings
            // object of another subclass raises InvalidCastException.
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

        /// <summary>
        /// 画面の項目をオブジェクトに格納する。
        /// </summary>
        protected override void SetScreenItemToDataObject()
        {
            // Builds the same fields as the base form, but as WatchInfo_PayPayFurimaSearch, so the
            // JSON in WatchInfoJson carries this type's properties. IsWatch is set to true on
            // every save, and unchecked filters store 0 prices and empty texts.
            var watchInfoObject = new WatchInfo_PayPayFurimaSearch()
            {
                IsWatch = true,
                WatchTimingKind = (EnmWatchTimingKind)cmbTimingType.SelectedIndex,
                WatchTimingVal = cmbTimingType.SelectedIndex == 0 ? (((int)numWidthNum.Value) < 30 ? 30 : (int)numWidthNum.Value) : (int)numWidthNum.Value,
                IsLightLoad = chkLightLoad.Checked,
                IsNewCheck = chkNew.Checked,
                IsPriceCheck = chkPrice.Checked,
                PriceMin = chkPrice.Checked ? int.Parse(txtPriceMin.Text) : 0,
                PriceMax = chkPrice.Checked ? int.Parse(txtPriceMax.Text) : 0,
                IsTitleIncludeCheck = chkTitleInclude.Checked,
                TitleIncludeText = chkTitleInclude.Checked ? txtTitleInclude.Text : "",
                IsTitleExcluciveCheck = chkTitleExclude.Checked,
                TitleExcluciveText = chkTitleExclude.Checked ? txtTitleExclude.Text : "",
            };
            WatchInfoObject = watchInfoObject;
            WatchInfoJson = global::System.Text.Json.JsonSerializer.Serialize(watchInfoObject);
        }
    }
}
