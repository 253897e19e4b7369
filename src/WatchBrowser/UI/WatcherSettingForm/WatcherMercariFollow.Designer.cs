namespace WatchBrowser.UI.WatcherSettingForm
{
    partial class WatcherMercariFollow
    {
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

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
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
            btnCancel.Location = new Point(253, 359);
            // 
            // btnWatchStop
            // 
            btnWatchStop.Location = new Point(164, 359);
            // 
            // btnWatchStart
            // 
            btnWatchStart.Location = new Point(75, 359);
            // 
            // WatcherMercariFollow
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(349, 401);
            Name = "WatcherMercariFollow";
            Text = "監視設定　メルカリ（フォロー）";
            ((System.ComponentModel.ISupportInitialize)numWidthNum).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
