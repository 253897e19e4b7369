using System.Drawing;

namespace WatchBrowser
{
    /// <summary>
    /// フォーム
    /// </summary>
    public partial class Form1 : Form
    {
        #region フィールド
        /// <summary>
        /// Static, so every Form1 instance shares this one lock.
        /// </summary>
        private static object lockObj = new object();
        #endregion

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pnlTabSelect = new Panel();
            picAddTab = new PictureBox();
            pnlBaseTabBody = new Panel();
            pnlSettingTabBody = new Panel();
            panel2 = new Panel();
            chkNoticeSubWindow = new CheckBox();
            label8 = new Label();
            label2 = new Label();
            label7 = new Label();
            chkNoticeWindowsToast = new CheckBox();
            txtLicenseMail = new TextBox();
            chkNoticeSound = new CheckBox();
            label6 = new Label();
            chkNoticeMail = new CheckBox();
            label5 = new Label();
            chkNoticeLINE = new CheckBox();
            txtWatchListMax = new Common.Control.NumberTextBox();
            chkNoticeSMS = new CheckBox();
            label4 = new Label();
            label3 = new Label();
            label1 = new Label();
            btnSettingRegist = new Button();
            pnlWatchListTabBody = new Panel();
            splitContainer1 = new SplitContainer();
            webWatchList = new Common.Control.Web.WebViewEx();
            splitContainer2 = new SplitContainer();
            webWatchDetail = new Common.Control.Web.WebViewEx();
            webWatchDetail2 = new Common.Control.Web.WebViewEx();
            timWatcher = new System.Windows.Forms.Timer(components);
            panel1 = new Panel();
            picWatchListTabHeader = new PictureBox();
            picSettingTabHeader = new PictureBox();
            timUserDataClear = new System.Windows.Forms.Timer(components);
            pnlTabSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picAddTab).BeginInit();
            pnlBaseTabBody.SuspendLayout();
            pnlSettingTabBody.SuspendLayout();
            panel2.SuspendLayout();
            pnlWatchListTabBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)webWatchList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)webWatchDetail).BeginInit();
            ((System.ComponentModel.ISupportInitialize)webWatchDetail2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)picWatchListTabHeader).BeginInit();
            ((System.ComponentModel.ISupportInitialize)picSettingTabHeader).BeginInit();
            SuspendLayout();
            // 
            // pnlTabSelect
            // 
            pnlTabSelect.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnlTabSelect.AutoScroll = true;
            pnlTabSelect.BackColor = SystemColors.Control;
            pnlTabSelect.Controls.Add(picAddTab);
            pnlTabSelect.Location = new Point(54, 0);
            pnlTabSelect.Name = "pnlTabSelect";
            pnlTabSelect.Size = new Size(1231, 75);
            pnlTabSelect.TabIndex = 12;
            // 
            // picAddTab
            // 
            picAddTab.Location = new Point(0, 1);
            picAddTab.Name = "picAddTab";
            picAddTab.Size = new Size(26, 26);
            picAddTab.TabIndex = 10;
            picAddTab.TabStop = false;
            // 
            // pnlBaseTabBody
            // 
            pnlBaseTabBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pnlBaseTabBody.Controls.Add(pnlSettingTabBody);
            pnlBaseTabBody.Controls.Add(pnlWatchListTabBody);
            pnlBaseTabBody.Location = new Point(0, 26);
            pnlBaseTabBody.Name = "pnlBaseTabBody";
            pnlBaseTabBody.Size = new Size(1318, 532);
            pnlBaseTabBody.TabIndex = 13;
            // 
            // pnlSettingTabBody
            // 
            pnlSettingTabBody.BackColor = Color.White;
            pnlSettingTabBody.Controls.Add(panel2);
            pnlSettingTabBody.Controls.Add(label1);
            pnlSettingTabBody.Controls.Add(btnSettingRegist);
            pnlSettingTabBody.Location = new Point(291, 16);
            pnlSettingTabBody.Name = "pnlSettingTabBody";
            pnlSettingTabBody.Size = new Size(1015, 484);
            pnlSettingTabBody.TabIndex = 15;
            pnlSettingTabBody.Visible = false;
            // 
            // panel2
            // 
            panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel2.AutoScroll = true;
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(chkNoticeSubWindow);
            panel2.Controls.Add(label8);
            panel2.Controls.Add(label2);
            panel2.Controls.Add(label7);
            panel2.Controls.Add(chkNoticeWindowsToast);
            panel2.Controls.Add(txtLicenseMail);
            panel2.Controls.Add(chkNoticeSound);
            panel2.Controls.Add(label6);
            panel2.Controls.Add(chkNoticeMail);
            panel2.Controls.Add(label5);
            panel2.Controls.Add(chkNoticeLINE);
            panel2.Controls.Add(txtWatchListMax);
            panel2.Controls.Add(chkNoticeSMS);
            panel2.Controls.Add(label4);
            panel2.Controls.Add(label3);
            panel2.Location = new Point(13, 48);
            panel2.Name = "panel2";
            panel2.Size = new Size(989, 422);
            panel2.TabIndex = 15;
            // 
            // chkNoticeSubWindow
            // 
            chkNoticeSubWindow.AutoSize = true;
            chkNoticeSubWindow.Location = new Point(37, 174);
            chkNoticeSubWindow.Name = "chkNoticeSubWindow";
            chkNoticeSubWindow.Size = new Size(192, 19);
            chkNoticeSubWindow.TabIndex = 16;
            chkNoticeSubWindow.Text = "サブウィンドウを起動（最大４窓）";
            chkNoticeSubWindow.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(123, 359);
            label8.Name = "label8";
            label8.Size = new Size(331, 15);
            label8.TabIndex = 15;
            label8.Text = "※ライセンスを入力した場合は、登録後にアプリを再起動してください。";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Yu Gothic UI", 11.25F, FontStyle.Bold, GraphicsUnit.Point);
            label2.Location = new Point(13, 16);
            label2.Name = "label2";
            label2.Size = new Size(69, 20);
            label2.TabIndex = 2;
            label2.Text = "通知設定";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(37, 336);
            label7.Name = "label7";
            label7.Size = new Size(68, 15);
            label7.TabIndex = 14;
            label7.Text = "メールアドレス";
            // 
            // chkNoticeWindowsToast
            // 
            chkNoticeWindowsToast.AutoSize = true;
            chkNoticeWindowsToast.Location = new Point(37, 49);
            chkNoticeWindowsToast.Name = "chkNoticeWindowsToast";
            chkNoticeWindowsToast.Size = new Size(132, 19);
            chkNoticeWindowsToast.TabIndex = 3;
            chkNoticeWindowsToast.Text = "Windowsトースト通知";
            chkNoticeWindowsToast.UseVisualStyleBackColor = true;
            // 
            // txtLicenseMail
            // 
            txtLicenseMail.Location = new Point(123, 333);
            txtLicenseMail.Name = "txtLicenseMail";
            txtLicenseMail.Size = new Size(329, 23);
            txtLicenseMail.TabIndex = 13;
            // 
            // chkNoticeSound
            // 
            chkNoticeSound.AutoSize = true;
            chkNoticeSound.Location = new Point(37, 74);
            chkNoticeSound.Name = "chkNoticeSound";
            chkNoticeSound.Size = new Size(62, 19);
            chkNoticeSound.TabIndex = 4;
            chkNoticeSound.Text = "通知音";
            chkNoticeSound.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Font = new Font("Yu Gothic UI", 11.25F, FontStyle.Bold, GraphicsUnit.Point);
            label6.Location = new Point(13, 294);
            label6.Name = "label6";
            label6.Size = new Size(97, 20);
            label6.TabIndex = 12;
            label6.Text = "ライセンス登録";
            // 
            // chkNoticeMail
            // 
            chkNoticeMail.AutoSize = true;
            chkNoticeMail.Enabled = false;
            chkNoticeMail.Location = new Point(37, 99);
            chkNoticeMail.Name = "chkNoticeMail";
            chkNoticeMail.Size = new Size(52, 19);
            chkNoticeMail.TabIndex = 5;
            chkNoticeMail.Text = "メール";
            chkNoticeMail.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(185, 249);
            label5.Name = "label5";
            label5.Size = new Size(19, 15);
            label5.TabIndex = 11;
            label5.Text = "件";
            // 
            // chkNoticeLINE
            // 
            chkNoticeLINE.AutoSize = true;
            chkNoticeLINE.Enabled = false;
            chkNoticeLINE.Location = new Point(37, 124);
            chkNoticeLINE.Name = "chkNoticeLINE";
            chkNoticeLINE.Size = new Size(50, 19);
            chkNoticeLINE.TabIndex = 6;
            chkNoticeLINE.Text = "LINE";
            chkNoticeLINE.UseVisualStyleBackColor = true;
            // 
            // txtWatchListMax
            // 
            txtWatchListMax.ImeMode = ImeMode.Disable;
            txtWatchListMax.Location = new Point(147, 246);
            txtWatchListMax.MaxLength = 3;
            txtWatchListMax.Name = "txtWatchListMax";
            txtWatchListMax.Number = 100;
            txtWatchListMax.ShortcutsEnabled = false;
            txtWatchListMax.Size = new Size(32, 23);
            txtWatchListMax.TabIndex = 10;
            txtWatchListMax.Text = "100";
            // 
            // chkNoticeSMS
            // 
            chkNoticeSMS.AutoSize = true;
            chkNoticeSMS.Enabled = false;
            chkNoticeSMS.Location = new Point(37, 149);
            chkNoticeSMS.Name = "chkNoticeSMS";
            chkNoticeSMS.Size = new Size(49, 19);
            chkNoticeSMS.TabIndex = 7;
            chkNoticeSMS.Text = "SMS";
            chkNoticeSMS.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(37, 249);
            label4.Name = "label4";
            label4.Size = new Size(113, 15);
            label4.TabIndex = 9;
            label4.Text = "一覧の最大表示数：";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Yu Gothic UI", 11.25F, FontStyle.Bold, GraphicsUnit.Point);
            label3.Location = new Point(13, 215);
            label3.Name = "label3";
            label3.Size = new Size(92, 20);
            label3.TabIndex = 8;
            label3.Text = "監視一覧タブ";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(94, 20);
            label1.Name = "label1";
            label1.Size = new Size(289, 15);
            label1.TabIndex = 1;
            label1.Text = "※変更後は登録ボタンを押さないと設定が反映されません。";
            // 
            // btnSettingRegist
            // 
            btnSettingRegist.Font = new Font("Yu Gothic UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point);
            btnSettingRegist.Location = new Point(13, 10);
            btnSettingRegist.Name = "btnSettingRegist";
            btnSettingRegist.Size = new Size(75, 32);
            btnSettingRegist.TabIndex = 0;
            btnSettingRegist.Text = "登録";
            btnSettingRegist.UseVisualStyleBackColor = true;
            btnSettingRegist.Click += btnRegist_Click;
            // 
            // pnlWatchListTabBody
            // 
            pnlWatchListTabBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pnlWatchListTabBody.Controls.Add(splitContainer1);
            pnlWatchListTabBody.Location = new Point(12, 16);
            pnlWatchListTabBody.Name = "pnlWatchListTabBody";
            pnlWatchListTabBody.Size = new Size(273, 502);
            pnlWatchListTabBody.TabIndex = 14;
            pnlWatchListTabBody.Visible = false;
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(webWatchList);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(splitContainer2);
            splitContainer1.Panel2.Paint += splitContainer1_Panel2_Paint;
            splitContainer1.Size = new Size(273, 502);
            splitContainer1.SplitterDistance = 167;
            splitContainer1.TabIndex = 1;
            // 
            // webWatchList
            // 
            webWatchList.AllowExternalDrop = true;
            webWatchList.CreationProperties = null;
            webWatchList.DefaultBackgroundColor = Color.White;
            webWatchList.Dock = DockStyle.Fill;
            webWatchList.Location = new Point(0, 0);
            webWatchList.Name = "webWatchList";
            webWatchList.Size = new Size(167, 502);
            webWatchList.TabIndex = 0;
            webWatchList.ZoomFactor = 1D;
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Location = new Point(0, 0);
            splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.Controls.Add(webWatchDetail);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(webWatchDetail2);
            splitContainer2.Size = new Size(102, 502);
            splitContainer2.SplitterDistance = 51;
            splitContainer2.TabIndex = 16;
            // 
            // webWatchDetail
            // 
            webWatchDetail.AllowExternalDrop = true;
            webWatchDetail.CreationProperties = null;
            webWatchDetail.DefaultBackgroundColor = Color.White;
            webWatchDetail.Dock = DockStyle.Fill;
            webWatchDetail.Location = new Point(0, 0);
            webWatchDetail.Name = "webWatchDetail";
            webWatchDetail.Size = new Size(51, 502);
            webWatchDetail.TabIndex = 1;
            webWatchDetail.ZoomFactor = 1D;
            // 
            // webWatchDetail2
            // 
            webWatchDetail2.AllowExternalDrop = true;
            webWatchDetail2.CreationProperties = null;
            webWatchDetail2.DefaultBackgroundColor = Color.White;
            webWatchDetail2.Dock = DockStyle.Fill;
            webWatchDetail2.Location = new Point(0, 0);
            webWatchDetail2.Name = "webWatchDetail2";
            webWatchDetail2.Size = new Size(47, 502);
            webWatchDetail2.TabIndex = 17;
            webWatchDetail2.ZoomFactor = 1D;
            // 
            // timWatcher
            // 
            timWatcher.Interval = 1000;
            timWatcher.Tick += timWatcher_Tick;
            // 
            // panel1
            // 
            panel1.BackColor = Color.Gray;
            panel1.Location = new Point(26, 1);
            panel1.Name = "panel1";
            panel1.Size = new Size(1, 26);
            panel1.TabIndex = 0;
            // 
            // picWatchListTabHeader
            // 
            picWatchListTabHeader.Location = new Point(1, 0);
            picWatchListTabHeader.Name = "picWatchListTabHeader";
            picWatchListTabHeader.Size = new Size(26, 26);
            picWatchListTabHeader.TabIndex = 14;
            picWatchListTabHeader.TabStop = false;
            // 
            // picSettingTabHeader
            // 
            picSettingTabHeader.Location = new Point(27, 0);
            picSettingTabHeader.Name = "picSettingTabHeader";
            picSettingTabHeader.Size = new Size(26, 26);
            picSettingTabHeader.TabIndex = 15;
            picSettingTabHeader.TabStop = false;
            // 
            // timUserDataClear
            // 
            timUserDataClear.Interval = 300000;
            timUserDataClear.Tick += timUserDataClear_Tick;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1318, 556);
            Controls.Add(picSettingTabHeader);
            Controls.Add(picWatchListTabHeader);
            Controls.Add(panel1);
            Controls.Add(pnlBaseTabBody);
            Controls.Add(pnlTabSelect);
            Name = "Form1";
            Text = "フリマ監視ブラウザ";
            FormClosing += Form1_FormClosing;
            Load += Form1_Load;
            Resize += Form1_Resize;
            pnlTabSelect.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picAddTab).EndInit();
            pnlBaseTabBody.ResumeLayout(false);
            pnlSettingTabBody.ResumeLayout(false);
            pnlSettingTabBody.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            pnlWatchListTabBody.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)webWatchList).EndInit();
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)webWatchDetail).EndInit();
            ((System.ComponentModel.ISupportInitialize)webWatchDetail2).EndInit();
            ((System.ComponentModel.ISupportInitialize)picWatchListTabHeader).EndInit();
            ((System.ComponentModel.ISupportInitialize)picSettingTabHeader).EndInit();
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer? components = null;
        private Panel pnlTabSelect;
        private PictureBox picAddTab;
        private Panel pnlBaseTabBody;
        private Panel pnlSettingTabBody;
        private Panel panel2;
        private CheckBox chkNoticeSubWindow;
        private Label label8;
        private Label label2;
        private Label label7;
        private CheckBox chkNoticeWindowsToast;
        private TextBox txtLicenseMail;
        private CheckBox chkNoticeSound;
        private Label label6;
        private CheckBox chkNoticeMail;
        private Label label5;
        private CheckBox chkNoticeLINE;
        private Common.Control.NumberTextBox txtWatchListMax;
        private CheckBox chkNoticeSMS;
        private Label label4;
        private Label label3;
        private Label label1;
        private Button btnSettingRegist;
        private Panel pnlWatchListTabBody;
        private SplitContainer splitContainer1;
        private Common.Control.Web.WebViewEx webWatchList;
        private SplitContainer splitContainer2;
        private Common.Control.Web.WebViewEx webWatchDetail;
        private Common.Control.Web.WebViewEx webWatchDetail2;
        private System.Windows.Forms.Timer timWatcher;
        private Panel panel1;
        private PictureBox picWatchListTabHeader;
        private PictureBox picSettingTabHeader;
        private System.Windows.Forms.Timer timUserDataClear;
    }
}
