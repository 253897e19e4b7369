namespace Common.Window
{
    partial class CreateTab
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
            txtTabName = new TextBox();
            label2 = new Label();
            cmbTabType = new ComboBox();
            label3 = new Label();
            numWidthNum = new NumericUpDown();
            label4 = new Label();
            numHeightNum = new NumericUpDown();
            label5 = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)numWidthNum).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numHeightNum).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 15);
            label1.Name = "label1";
            label1.Size = new Size(43, 15);
            label1.TabIndex = 0;
            label1.Text = "タブ名";
            // 
            // txtTabName
            // 
            txtTabName.Location = new Point(90, 12);
            txtTabName.MaxLength = 30;
            txtTabName.Name = "txtTabName";
            txtTabName.Size = new Size(200, 23);
            txtTabName.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 44);
            label2.Name = "label2";
            label2.Size = new Size(43, 15);
            label2.TabIndex = 2;
            label2.Text = "種類";
            // 
            // cmbTabType
            // 
            cmbTabType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTabType.FormattingEnabled = true;
            cmbTabType.Location = new Point(90, 41);
            cmbTabType.Name = "cmbTabType";
            cmbTabType.Size = new Size(200, 23);
            cmbTabType.TabIndex = 3;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(12, 73);
            label3.Name = "label3";
            label3.Size = new Size(43, 15);
            label3.TabIndex = 4;
            label3.Text = "画面数";
            // 
            // numWidthNum
            // 
            numWidthNum.Location = new Point(90, 71);
            numWidthNum.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            numWidthNum.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numWidthNum.Name = "numWidthNum";
            numWidthNum.Size = new Size(50, 23);
            numWidthNum.TabIndex = 5;
            numWidthNum.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(146, 73);
            label4.Name = "label4";
            label4.Size = new Size(19, 15);
            label4.TabIndex = 6;
            label4.Text = "×";
            // 
            // numHeightNum
            // 
            numHeightNum.Location = new Point(171, 71);
            numHeightNum.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            numHeightNum.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numHeightNum.Name = "numHeightNum";
            numHeightNum.Size = new Size(50, 23);
            numHeightNum.TabIndex = 7;
            numHeightNum.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(227, 73);
            label5.Name = "label5";
            label5.Size = new Size(55, 15);
            label5.TabIndex = 8;
            label5.Text = "（横×縦）";
            // 
            // btnOK
            // 
            btnOK.Location = new Point(126, 110);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 27);
            btnOK.TabIndex = 9;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(215, 110);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 27);
            btnCancel.TabIndex = 10;
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // CreateTab
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Font = new Font("Segoe UI", 9F);
            CancelButton = btnCancel;
            ClientSize = new Size(304, 147);
            Controls.Add(label1);
            Controls.Add(txtTabName);
            Controls.Add(label2);
            Controls.Add(cmbTabType);
            Controls.Add(label3);
            Controls.Add(numWidthNum);
            Controls.Add(label4);
            Controls.Add(numHeightNum);
            Controls.Add(label5);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CreateTab";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "タブの追加";
            ((System.ComponentModel.ISupportInitialize)numWidthNum).EndInit();
            ((System.ComponentModel.ISupportInitialize)numHeightNum).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox txtTabName;
        private ComboBox cmbTabType;
        private NumericUpDown numWidthNum;
        private NumericUpDown numHeightNum;
        private Button btnOK;
        private Button btnCancel;
    }
}
