namespace WatchBrowser.UI.WatcherSettingForm
{
    partial class BaseWatcher
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            lblWatchStatus = new Label();
            label2 = new Label();
            numWidthNum = new NumericUpDown();
            cmbTimingType = new ComboBox();
            chkLightLoad = new CheckBox();
            btnWatchStart = new Button();
            btnWatchStop = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)numWidthNum).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(73, 15);
            label1.Name = "label1";
            label1.Size = new Size(43, 15);
            label1.TabIndex = 0;
            label1.Text = "状態：";
            // 
            // lblWatchStatus
            // 
            lblWatchStatus.AutoSize = true;
            lblWatchStatus.ForeColor = Color.Gray;
            lblWatchStatus.Location = new Point(140, 15);
            lblWatchStatus.Name = "lblWatchStatus";
            lblWatchStatus.Size = new Size(46, 15);
            lblWatchStatus.TabIndex = 1;
            lblWatchStatus.Text = "停止中";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(73, 47);
            label2.Name = "label2";
            label2.Size = new Size(55, 15);
            label2.TabIndex = 2;
            label2.Text = "監視間隔";
            // 
            // numWidthNum
            // 
            numWidthNum.Location = new Point(140, 45);
            numWidthNum.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            numWidthNum.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numWidthNum.Name = "numWidthNum";
            numWidthNum.Size = new Size(60, 23);
            numWidthNum.TabIndex = 3;
            numWidthNum.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // cmbTimingType
            // 
            cmbTimingType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTimingType.FormattingEnabled = true;
            cmbTimingType.Items.AddRange(new object[] { "秒", "分", "時間", "日" });
            cmbTimingType.Location = new Point(206, 45);
            cmbTimingType.Name = "cmbTimingType";
            cmbTimingType.Size = new Size(70, 23);
            cmbTimingType.TabIndex = 4;
            // 
            // chkLightLoad
            // 
            chkLightLoad.AutoSize = true;
            chkLightLoad.Location = new Point(75, 80);
            chkLightLoad.Name = "chkLightLoad";
            chkLightLoad.Size = new Size(214, 19);
            chkLightLoad.TabIndex = 5;
            chkLightLoad.Text = "ライトロード（画像を読み込まない）";
            chkLightLoad.UseVisualStyleBackColor = true;
            // 
            // btnWatchStart
            // 
            btnWatchStart.Location = new Point(75, 243);
            btnWatchStart.Name = "btnWatchStart";
            btnWatchStart.Size = new Size(75, 27);
            btnWatchStart.TabIndex = 100;
            btnWatchStart.Text = "監視開始";
            btnWatchStart.UseVisualStyleBackColor = true;
            // 
            // btnWatchStop
            // 
            btnWatchStop.Location = new Point(164, 243);
            btnWatchStop.Name = "btnWatchStop";
            btnWatchStop.Size = new Size(75, 27);
            btnWatchStop.TabIndex = 101;
            btnWatchStop.Text = "監視停止";
            btnWatchStop.UseVisualStyleBackColor = true;
            btnWatchStop.Click += btnWatchStop_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(253, 243);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 27);
            btnCancel.TabIndex = 102;
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // BaseWatcher
            // 
            Font = new Font("Segoe UI", 9F);
            CancelButton = btnCancel;
            ClientSize = new Size(349, 276);
            Controls.Add(label1);
            Controls.Add(lblWatchStatus);
            Controls.Add(label2);
            Controls.Add(numWidthNum);
            Controls.Add(cmbTimingType);
            Controls.Add(chkLightLoad);
            Controls.Add(btnWatchStart);
            Controls.Add(btnWatchStop);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BaseWatcher";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "監視設定";
            ((System.ComponentModel.ISupportInitialize)numWidthNum).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private Label label2;
        private Label lblWatchStatus;
        public NumericUpDown numWidthNum;
        public ComboBox cmbTimingType;
        public CheckBox chkLightLoad;
        public Button btnWatchStart;
        public Button btnWatchStop;
        public Button btnCancel;
    }
}
