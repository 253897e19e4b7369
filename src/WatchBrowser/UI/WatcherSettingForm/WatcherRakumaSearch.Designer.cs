namespace WatchBrowser.UI.WatcherSettingForm
{
    partial class WatcherRakumaSearch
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
            ((System.ComponentModel.ISupportInitialize)numWidthNum).BeginInit();
            SuspendLayout();
            // 
            // txtPriceMax
            // 
            txtPriceMax.Number = 10000;
            txtPriceMax.Text = "10000";
            // 
            // txtPriceMin
            // 
            txtPriceMin.Number = 1;
            txtPriceMin.Text = "1";
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(253, 360);
            // 
            // btnWatchStop
            // 
            btnWatchStop.Location = new Point(164, 360);
            // 
            // btnWatchStart
            // 
            btnWatchStart.Location = new Point(75, 360);
            // 
            // WatcherRakumaSearch
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(349, 401);
            Name = "WatcherRakumaSearch";
            Text = "監視設定\u3000ラクマ（検索結果）";
            ((System.ComponentModel.ISupportInitialize)numWidthNum).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
