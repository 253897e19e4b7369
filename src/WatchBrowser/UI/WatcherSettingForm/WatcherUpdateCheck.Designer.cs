namespace WatchBrowser.UI.WatcherSettingForm
{
    partial class WatcherUpdateCheck
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            groupBox1 = new GroupBox();
            cmbCheckType = new ComboBox();
            txtText1 = new TextBox();
            ((System.ComponentModel.ISupportInitialize)numWidthNum).BeginInit();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // btnWatchStart
            // 
            btnWatchStart.Click += btnWatchStart_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(cmbCheckType);
            groupBox1.Controls.Add(txtText1);
            groupBox1.Location = new Point(77, 122);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(200, 100);
            groupBox1.TabIndex = 22;
            groupBox1.TabStop = false;
            // 
            // cmbCheckType
            // 
            cmbCheckType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCheckType.FormattingEnabled = true;
            cmbCheckType.Location = new Point(6, 22);
            cmbCheckType.Name = "cmbCheckType";
            cmbCheckType.Size = new Size(188, 23);
            cmbCheckType.TabIndex = 23;
            // 
            // txtText1
            // 
            txtText1.Location = new Point(6, 65);
            txtText1.Name = "txtText1";
            txtText1.Size = new Size(188, 23);
            txtText1.TabIndex = 1;
            // 
            // WatcherUpdateCheck
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(344, 276);
            Controls.Add(groupBox1);
            Name = "WatcherUpdateCheck";
            Text = "WatcherUpdateCheck";
            Load += WatcherUpdateCheck_Load;
            Controls.SetChildIndex(numWidthNum, 0);
            Controls.SetChildIndex(cmbTimingType, 0);
            Controls.SetChildIndex(btnWatchStart, 0);
            Controls.SetChildIndex(btnWatchStop, 0);
            Controls.SetChildIndex(btnCancel, 0);
            Controls.SetChildIndex(chkLightLoad, 0);
            Controls.SetChildIndex(groupBox1, 0);
            ((System.ComponentModel.ISupportInitialize)numWidthNum).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private GroupBox groupBox1;
        private TextBox txtText1;
        private ComboBox cmbCheckType;
    }
}
