/*
 * Edits one watch's settings: timing kind and value, a light-load flag, and filters for new items,
 * a price range and title keywords. Load fills the controls from WatchInfoObject or from defaults,
 * and the CheckedChanged handlers keep each dependent input enabled only while its checkbox is on.
 * The start button validates the input, builds a settings object through the virtual
 * SetScreenItemToDataObject, stores it and its JSON in WatchInfoObject and WatchInfoJson, then
 * closes with DialogResult.OK. Derived forms override the load handler and
 * SetScreenItemToDataObject to use their own settings type while keeping this layout and
 * validation.
 */
using System.Text.Json;
using WatchBrowser.Model;

namespace WatchBrowser.UI.WatcherSettingForm
{
    /// <summary>
    /// メルカリ検索結果画面
    /// </summary>
    public partial class WatcherMercariSearch : BaseWatcher
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WatcherMercariSearch()
        {
            // Also binds Load to the virtual WatcherMercariSearch_Load, so a derived form's
            // override runs without any rewiring; derived constructors run their own
            // InitializeComponent after this.
            InitializeComponent();
        }

        /// <summary>
        /// 監視開始ボタン時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWatchStart_Click(object sender, EventArgs e)
        {
            // 下記、入力チェック

            // 監視間隔を手動で設定時は30秒未満アラート
            if (cmbTimingType.SelectedIndex == 0 && numWidthNum.Value < 30)
            {
                // Only timing index 0 is limited; under any other index the value 3 used by the
                // defaults passes.
                MessageBox.Show("監視間隔は30秒以上を指定してください。");
                return;
            }

            // 金額範囲チェックONの場合、最低金額未満アラート。
            if (chkPrice.Checked)
            {
                // These rules apply only while the price check is on: a minimum of 299 is
                // rejected, and 500 to 500 is rejected because the maximum must be strictly
                // greater.
                if (txtPriceMin.Number < 300)
                {
                    MessageBox.Show("最低金額は300円です。");
                    return;
                }
                // 金額範囲チェックでON時に最小より最大が小さい場合の警告
                if (txtPriceMin.Number >= txtPriceMax.Number)
                {
                    MessageBox.Show("最小金額より最大金額を大きく入力してください。");
                    return;
                }
            }

            // 含むキーワードチェックON時のテキスト入力チェック
            if (chkTitleInclude.Checked && txtTitleInclude.Text == "")
            {
                // Only an exactly empty string is rejected, so spaces pass. Title checkboxes keep
                // their Checked state when chkNew turns off and disables them, so this check still
                // applies to them.
                MessageBox.Show("テキストに文字を入力してください。");
                return;
            }
            // 除外キーワードチェックON時のテキスト入力チェック
            if (chkTitleExclude.Checked && txtTitleExclude.Text == "")
            {
                MessageBox.Show("テキストに文字を入力してください。");
                return;
            }

            // Reached only after every check above passed; on a derived form this virtual call
            // runs the override that builds that form's settings type.
            SetScreenItemToDataObject();


            DialogResult = DialogResult.OK;
            // Returning earlier leaves the dialog open so the user can correct the input.
            Close();
        }

        /// <summary>
        /// 画面の項目をオブジェクトに格納する。
        /// ボタンは継承先の画面を使用するのでオブジェクト共通
        /// </summary>
        protected virtual void SetScreenItemToDataObject()
        {
            // The interval clamp repeats the start-button check: under index 0, 20 would become
            // 30. int.Parse reads the price boxes' Text only while the price check is on, so
            // disabled price boxes are never parsed.
            var watchInfoObject = new WatchInfo_MercariSearch()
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
            // Serialize uses the declared type WatchInfo_MercariSearch, so every property of that
            // type is written to the JSON.
            WatchInfoJson = JsonSerializer.Serialize(watchInfoObject);
        }

        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void WatcherMercariSearch_Load(object? sender, EventArgs e)
        {
            // 監視オブジェクトがNULLの場合はデフォルトを設定する
            if (WatchInfoObject == null || typeof(BaseWatchInfo) == WatchInfoObject.GetType())
            {
                // Defaults are timing index 1 with value 3, the new-item filter on, and the price
                // and both title filters off, with a 300 to 10000 range ready for when the price
                // check is turned on.
                UpdateWatchLabel(false);
                cmbTimingType.SelectedIndex = 1;
                numWidthNum.Value = 3;
                chkLightLoad.Checked = false;
                chkNew.Checked = true;
                chkPrice.Checked = false;
                txtPriceMin.Number = 300;
                // Assigning a Checked value the box already has raises no CheckedChanged, so each
                // Enabled state is set here directly instead of being left to the handlers.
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
            WatchInfo_MercariSearch watchInfo = (WatchInfo_MercariSearch)WatchInfoObject;
            UpdateWatchLabel(watchInfo.IsWatch);
            // The enum value is used directly as the combo index, so the order of
            // EnmWatchTimingKind members must match the order of cmbTimingType items.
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
        /// 新着情報のチェック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkNew_CheckedChanged(object sender, EventArgs e)
        {
            // Turning new-item checking off disables the dependent checkboxes but leaves their
            // Checked values and their text boxes' Enabled state unchanged.
            chkPrice.Enabled = chkNew.Checked;
            chkTitleInclude.Enabled = chkNew.Checked;
            chkTitleExclude.Enabled = chkNew.Checked;
        }

        /// <summary>
        /// 金額チェックONチェック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkPrice_CheckedChanged(object sender, EventArgs e)
        {
            txtPriceMin.Enabled = chkPrice.Checked;
            txtPriceMax.Enabled = chkPrice.Checked;
        }

        /// <summary>
        /// タイトルに次の文字が含まれるチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkTitleInclude_CheckedChanged(object sender, EventArgs e)
        {
            txtTitleInclude.Enabled = chkTitleInclude.Checked;
        }

        /// <summary>
        /// タイトルに次の文字が含まれると除外
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkTitleExclude_CheckedChanged(object sender, EventArgs e)
        {
            txtTitleExclude.Enabled = chkTitleExclude.Checked;
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            groupBox1 = new GroupBox();
            chkTitleExclude = new CheckBox();
            label5 = new Label();
            label4 = new Label();
            label3 = new Label();
            chkTitleInclude = new CheckBox();
            chkPrice = new CheckBox();
            chkNew = new CheckBox();
            txtTitleExclude = new TextBox();
            txtTitleInclude = new TextBox();
            txtPriceMin = new Common.Control.NumberTextBox();
            txtPriceMax = new Common.Control.NumberTextBox();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numWidthNum).BeginInit();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(253, 359);
            // 
            // btnWatchStop
            // 
            btnWatchStop.Location = new Point(164, 359);
            // 
            // btnWatchStart
            // 
            btnWatchStart.Location = new Point(75, 359);
            btnWatchStart.Click += btnWatchStart_Click;
            // 
            // chkNew
            // 
            chkNew.AutoSize = true;
            chkNew.Checked = true;
            chkNew.CheckState = CheckState.Checked;
            chkNew.Location = new Point(18, 22);
            chkNew.Name = "chkNew";
            chkNew.Size = new Size(68, 19);
            chkNew.TabIndex = 20;
            chkNew.Text = "新着あり";
            chkNew.UseVisualStyleBackColor = true;
            chkNew.CheckedChanged += chkNew_CheckedChanged;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(txtTitleExclude);
            groupBox1.Controls.Add(chkTitleExclude);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(txtPriceMax);
            groupBox1.Controls.Add(txtPriceMin);
            groupBox1.Controls.Add(txtTitleInclude);
            groupBox1.Controls.Add(chkTitleInclude);
            groupBox1.Controls.Add(chkPrice);
            groupBox1.Controls.Add(chkNew);
            groupBox1.Location = new Point(73, 115);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(257, 226);
            groupBox1.TabIndex = 21;
            groupBox1.TabStop = false;
            // 
            // chkTitleExclude
            // 
            chkTitleExclude.AutoSize = true;
            chkTitleExclude.Location = new Point(18, 163);
            chkTitleExclude.Name = "chkTitleExclude";
            chkTitleExclude.Size = new Size(201, 19);
            chkTitleExclude.TabIndex = 29;
            chkTitleExclude.Text = "タイトルに次の文字が含まれると除外";
            chkTitleExclude.UseVisualStyleBackColor = true;
            chkTitleExclude.CheckedChanged += chkTitleExclude_CheckedChanged;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(112, 75);
            label5.Name = "label5";
            label5.Size = new Size(19, 15);
            label5.TabIndex = 28;
            label5.Text = "円";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(216, 75);
            label4.Name = "label4";
            label4.Size = new Size(19, 15);
            label4.TabIndex = 27;
            label4.Text = "円";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(128, 75);
            label3.Name = "label3";
            label3.Size = new Size(19, 15);
            label3.TabIndex = 22;
            label3.Text = "～";
            // 
            // chkTitleInclude
            // 
            chkTitleInclude.AutoSize = true;
            chkTitleInclude.Location = new Point(18, 103);
            chkTitleInclude.Name = "chkTitleInclude";
            chkTitleInclude.Size = new Size(187, 19);
            chkTitleInclude.TabIndex = 22;
            chkTitleInclude.Text = "タイトルに次の文字が含まれるもの";
            chkTitleInclude.UseVisualStyleBackColor = true;
            chkTitleInclude.CheckedChanged += chkTitleInclude_CheckedChanged;
            // 
            // chkPrice
            // 
            chkPrice.AutoSize = true;
            chkPrice.Location = new Point(18, 47);
            chkPrice.Name = "chkPrice";
            chkPrice.Size = new Size(118, 19);
            chkPrice.TabIndex = 21;
            chkPrice.Text = "次の金額の範囲内";
            chkPrice.UseVisualStyleBackColor = true;
            chkPrice.CheckedChanged += chkPrice_CheckedChanged;
            // 
            // txtTitleExclude
            // 
            txtTitleExclude.Location = new Point(35, 188);
            txtTitleExclude.Name = "txtTitleExclude";
            txtTitleExclude.Size = new Size(216, 23);
            txtTitleExclude.TabIndex = 30;
            // 
            // txtTitleInclude
            // 
            txtTitleInclude.Location = new Point(35, 128);
            txtTitleInclude.Name = "txtTitleInclude";
            txtTitleInclude.Size = new Size(216, 23);
            txtTitleInclude.TabIndex = 23;
            // 
            // txtPriceMin
            // 
            txtPriceMin.ImeMode = ImeMode.Disable;
            txtPriceMin.Location = new Point(49, 72);
            txtPriceMin.MaxLength = 6;
            txtPriceMin.Name = "txtPriceMin";
            txtPriceMin.Number = 123456;
            txtPriceMin.ShortcutsEnabled = false;
            txtPriceMin.Size = new Size(57, 23);
            txtPriceMin.TabIndex = 25;
            txtPriceMin.Text = "123456";
            // 
            // txtPriceMax
            // 
            txtPriceMax.ImeMode = ImeMode.Disable;
            txtPriceMax.Location = new Point(153, 72);
            txtPriceMax.MaxLength = 6;
            txtPriceMax.Name = "txtPriceMax";
            txtPriceMax.Number = 123456;
            txtPriceMax.ShortcutsEnabled = false;
            txtPriceMax.Size = new Size(57, 23);
            txtPriceMax.TabIndex = 26;
            txtPriceMax.Text = "123456";
            // 
            // WatcherMercariSearch
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(349, 401);
            Controls.Add(groupBox1);
            Name = "WatcherMercariSearch";
            StartPosition = FormStartPosition.CenterParent;
            Text = "監視設定　メルカリ（検索結果）";
            Load += WatcherMercariSearch_Load;
            Controls.SetChildIndex(numWidthNum, 0);
            Controls.SetChildIndex(cmbTimingType, 0);
            Controls.SetChildIndex(btnWatchStart, 0);
            Controls.SetChildIndex(btnWatchStop, 0);
            Controls.SetChildIndex(btnCancel, 0);
            Controls.SetChildIndex(groupBox1, 0);
            ((System.ComponentModel.ISupportInitialize)numWidthNum).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private GroupBox groupBox1;
        private Label label5;
        private Label label4;
        private Label label3;
        /// <summary>
        /// The derived forms' load, save and designer code use these controls directly, so they
        /// must stay accessible to those classes.
        /// </summary>
        public CheckBox chkTitleInclude;
        public CheckBox chkPrice;
        public TextBox txtTitleInclude;
        public Common.Control.NumberTextBox txtPriceMax;
        public Common.Control.NumberTextBox txtPriceMin;
        public TextBox txtTitleExclude;
        public CheckBox chkTitleExclude;
        public CheckBox chkNew;
    }
}
