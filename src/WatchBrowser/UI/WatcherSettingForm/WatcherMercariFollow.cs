/*
 * Reuses the controls, handlers and input checks of WatcherMercariSearch and changes only the
 * settings type to WatchInfo_MercariFollow. The base constructor builds and wires the controls,
 * this class's InitializeComponent then moves the buttons and replaces the price numbers, and the
 * Load override overwrites those values from the stored object or from defaults. When
 * btnWatchStart_Click in the base form accepts the input, it calls the SetScreenItemToDataObject
 * override here, so the caller gets a WatchInfo_MercariFollow in WatchInfoObject and its JSON in
 * WatchInfoJson.
 */
using WatchBrowser.Model;

namespace WatchBrowser.UI.WatcherSettingForm
{
    // ----- showDialog()で画面を表示するので画面ロード時に設定する初期値は、Loadイベントで記載する必要がある。

    /// <summary>
    /// メルカリ・フォロー画面
    /// </summary>
    public partial class WatcherMercariFollow : WatcherMercariSearch
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WatcherMercariFollow()
        {
            // Runs after the base constructor has created and wired all controls; here only the
            // button positions, client size, title and the price boxes' starting numbers change.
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
                // Defaults also apply when WatchInfoObject is exactly a BaseWatchInfo rather than
                // a subclass; any other type that is not WatchInfo_MercariFollow makes the cast
                // below throw InvalidCastException.
                UpdateWatchLabel(false);
                cmbTimingType.SelectedIndex = 1;
                numWidthNum.Value = 3;
                chkLightLoad.Checked = false;
                chkNew.Checked = true;
                chkPrice.Checked = false;
                // The default price range is saved only if the user enables the price check, and
                // btnWatchStart_Click then requires a minimum of at least 300, the default here.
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
            WatchInfo_MercariFollow watchInfo = (WatchInfo_MercariFollow)WatchInfoObject;
            // The label reflects the saved IsWatch flag, which SetScreenItemToDataObject sets to
            // true on every save.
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
            // WatchTimingVal is raised to 30 only for timing index 0: 12 is stored as 30 and 45
            // stays 45, while under any other index 3 stays 3. Prices are stored only while the
            // price check is on; otherwise both are 0, so a later reload shows 0 to 0 in the
            // disabled boxes.
            var watchInfoObject = new WatchInfo_MercariFollow()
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
