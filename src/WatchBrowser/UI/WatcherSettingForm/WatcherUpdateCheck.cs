/*
 * Settings dialog for an update-check watch. On load it fills the check-type combo, then sets the
 * controls from defaults or from an existing WatchInfo_UpdateCheck. The start button copies the
 * controls into a new WatchInfo_UpdateCheck, stores it and its JSON, and closes the dialog with
 * OK.
 */
using System.Text.Json;
using WatchBrowser.Model;

namespace WatchBrowser.UI.WatcherSettingForm
{
    /// <summary>
    /// 更新チェック
    /// </summary>
    public partial class WatcherUpdateCheck : BaseWatcher
    {
        public WatcherUpdateCheck()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The combo items are added in the order of the EnmUpdateCheckType values, because the
        /// selected index is cast straight to that enum on save and the enum is loaded back as an
        /// index.
        /// </summary>
        private void WatcherUpdateCheck_Load(object sender, EventArgs e)
        {
            //コンボの初期化
            cmbCheckType.Items.AddRange(new object[] {
            WatchInfo_UpdateCheck.CHECK_TYPE_SHOWTEXT,
            WatchInfo_UpdateCheck.CHECK_TYPE_HIDETEXT });

            if (WatchInfoObject == null || typeof(Model.BaseWatchInfo) == WatchInfoObject.GetType())
            {
                //デフォルト値設定
                UpdateWatchLabel(false);
                cmbTimingType.SelectedIndex = 1;
                numWidthNum.Value = 3;
                chkLightLoad.Checked = false;
                cmbCheckType.SelectedIndex = 0;
                txtText1.Text = "";
            }
            else
            {
                var watchInfo = (Model.WatchInfo_UpdateCheck)WatchInfoObject;
                UpdateWatchLabel(watchInfo.IsWatch);
                cmbTimingType.SelectedIndex = (int)watchInfo.WatchTimingKind;
                numWidthNum.Value = watchInfo.WatchTimingVal;
                chkLightLoad.Checked = watchInfo.IsLightLoad;
                cmbCheckType.SelectedIndex = (int)watchInfo.CheckType;
                txtText1.Text = watchInfo.Text1;
            }
        }

        private void btnWatchStart_Click(object sender, EventArgs e)
        {
            // Empty text blocks saving: a message is shown and the dialog stays open with nothing
            // stored.
            if (txtText1.Text == "")
            {
                MessageBox.Show("テキストを入力してください。");
                return;
            }

            var setObj = new Model.WatchInfo_UpdateCheck();
            {
                setObj.IsWatch = true;
                setObj.WatchTimingKind = (Model.EnmWatchTimingKind)cmbTimingType.SelectedIndex;
                // Timing kind index 0 enforces a minimum of 30, so 5 is saved as 30.
                setObj.WatchTimingVal = cmbTimingType.SelectedIndex == 0 ?
                    ((int)numWidthNum.Value < 30 ? 30 : (int)numWidthNum.Value) : (int)numWidthNum.Value;
                setObj.IsLightLoad = chkLightLoad.Checked;
                setObj.CheckType = (Model.WatchInfo_UpdateCheck.EnmUpdateCheckType)cmbCheckType.SelectedIndex;
                setObj.Text1 = txtText1.Text;
            }
            this.WatchInfoObject = setObj;
            this.WatchInfoJson = JsonSerializer.Serialize(setObj);
            // Setting DialogResult to OK before closing lets a ShowDialog caller tell that the new
            // settings were accepted.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
