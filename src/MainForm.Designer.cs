namespace LCAutoInvestor
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpLogin = new System.Windows.Forms.GroupBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkSaveCredentials = new System.Windows.Forms.CheckBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.lblUser = new System.Windows.Forms.Label();
            this.lvAccount = new System.Windows.Forms.ListView();
            this.colAccountItem = new System.Windows.Forms.ColumnHeader();
            this.colAccountValue = new System.Windows.Forms.ColumnHeader();
            this.lblLoanNotes = new System.Windows.Forms.Label();
            this.lvLoanNotes = new System.Windows.Forms.ListView();
            this.colKey = new System.Windows.Forms.ColumnHeader();
            this.colCreated = new System.Windows.Forms.ColumnHeader();
            this.colGrade = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colTerm = new System.Windows.Forms.ColumnHeader();
            this.colRate = new System.Windows.Forms.ColumnHeader();
            this.colAmount = new System.Windows.Forms.ColumnHeader();
            this.lblActivityLog = new System.Windows.Forms.Label();
            this.txtActivityLog = new System.Windows.Forms.RichTextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusIcon = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.grpLogin.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpLogin
            // 
            this.grpLogin.Controls.Add(this.lblUsername);
            this.grpLogin.Controls.Add(this.txtUsername);
            this.grpLogin.Controls.Add(this.lblPassword);
            this.grpLogin.Controls.Add(this.txtPassword);
            this.grpLogin.Controls.Add(this.chkSaveCredentials);
            this.grpLogin.Controls.Add(this.btnConnect);
            this.grpLogin.Controls.Add(this.btnSettings);
            this.grpLogin.Location = new System.Drawing.Point(12, 12);
            this.grpLogin.Name = "grpLogin";
            this.grpLogin.Size = new System.Drawing.Size(260, 170);
            this.grpLogin.TabIndex = 0;
            this.grpLogin.TabStop = false;
            this.grpLogin.Text = "Login";
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(10, 25);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Text = "Username";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(80, 22);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(168, 20);
            this.txtUsername.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(10, 55);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(80, 52);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(168, 20);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // chkSaveCredentials
            // 
            this.chkSaveCredentials.AutoSize = true;
            this.chkSaveCredentials.Location = new System.Drawing.Point(80, 82);
            this.chkSaveCredentials.Name = "chkSaveCredentials";
            this.chkSaveCredentials.TabIndex = 3;
            this.chkSaveCredentials.Text = "Save credentials";
            this.chkSaveCredentials.CheckedChanged += new System.EventHandler(this.chkSaveCredentials_CheckedChanged);
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(80, 110);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(168, 24);
            this.btnConnect.TabIndex = 4;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Location = new System.Drawing.Point(80, 138);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(168, 24);
            this.btnSettings.TabIndex = 5;
            this.btnSettings.Text = "Settings file";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(284, 12);
            this.lblUser.Name = "lblUser";
            this.lblUser.Text = "Not signed in";
            // 
            // lvAccount
            // 
            this.lvAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lvAccount.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colAccountItem, this.colAccountValue });
            this.lvAccount.Location = new System.Drawing.Point(284, 32);
            this.lvAccount.Name = "lvAccount";
            this.lvAccount.Size = new System.Drawing.Size(520, 150);
            this.lvAccount.TabIndex = 6;
            this.lvAccount.View = System.Windows.Forms.View.Details;
            this.colAccountItem.Text = "Account";
            this.colAccountItem.Width = 200;
            this.colAccountValue.Text = "Value";
            this.colAccountValue.Width = 150;
            // 
            // lblLoanNotes
            // 
            this.lblLoanNotes.AutoSize = true;
            this.lblLoanNotes.Location = new System.Drawing.Point(12, 192);
            this.lblLoanNotes.Name = "lblLoanNotes";
            this.lblLoanNotes.Text = "Loan notes under offer";
            // 
            // lvLoanNotes
            // 
            this.lvLoanNotes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lvLoanNotes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colKey, this.colCreated, this.colGrade, this.colType, this.colTerm, this.colRate, this.colAmount });
            this.lvLoanNotes.Location = new System.Drawing.Point(12, 210);
            this.lvLoanNotes.Name = "lvLoanNotes";
            this.lvLoanNotes.Size = new System.Drawing.Size(792, 140);
            this.lvLoanNotes.TabIndex = 7;
            this.lvLoanNotes.View = System.Windows.Forms.View.Details;
            this.colKey.Text = "Key";
            this.colKey.Width = 110;
            this.colCreated.Text = "Created";
            this.colCreated.Width = 130;
            this.colGrade.Text = "Grade";
            this.colGrade.Width = 60;
            this.colType.Text = "Type";
            this.colType.Width = 120;
            this.colTerm.Text = "Term";
            this.colTerm.Width = 90;
            this.colRate.Text = "Rate";
            this.colRate.Width = 70;
            this.colAmount.Text = "Amount";
            this.colAmount.Width = 100;
            // 
            // lblActivityLog
            // 
            this.lblActivityLog.AutoSize = true;
            this.lblActivityLog.Location = new System.Drawing.Point(12, 360);
            this.lblActivityLog.Name = "lblActivityLog";
            this.lblActivityLog.Text = "Activity";
            // 
            // txtActivityLog
            // 
            this.txtActivityLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtActivityLog.Location = new System.Drawing.Point(12, 378);
            this.txtActivityLog.Name = "txtActivityLog";
            this.txtActivityLog.ReadOnly = true;
            this.txtActivityLog.Size = new System.Drawing.Size(792, 200);
            this.txtActivityLog.TabIndex = 8;
            this.txtActivityLog.Text = "";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.statusIcon, this.statusLabel });
            this.statusStrip.Name = "statusStrip";
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "Disconnected";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusIcon.Name = "statusIcon";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // notifyIcon
            // 
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(816, 612);
            this.Controls.Add(this.grpLogin);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lvAccount);
            this.Controls.Add(this.lblLoanNotes);
            this.Controls.Add(this.lvLoanNotes);
            this.Controls.Add(this.lblActivityLog);
            this.Controls.Add(this.txtActivityLog);
            this.Controls.Add(this.statusStrip);
            this.Name = "MainForm";
            this.Text = "Lending Crowd Auto Investor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.grpLogin.ResumeLayout(false);
            this.grpLogin.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox grpLogin;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.CheckBox chkSaveCredentials;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.ListView lvAccount;
        private System.Windows.Forms.ColumnHeader colAccountItem;
        private System.Windows.Forms.ColumnHeader colAccountValue;
        private System.Windows.Forms.Label lblLoanNotes;
        private System.Windows.Forms.ListView lvLoanNotes;
        private System.Windows.Forms.ColumnHeader colKey;
        private System.Windows.Forms.ColumnHeader colCreated;
        private System.Windows.Forms.ColumnHeader colGrade;
        private System.Windows.Forms.ColumnHeader colType;
        private System.Windows.Forms.ColumnHeader colTerm;
        private System.Windows.Forms.ColumnHeader colRate;
        private System.Windows.Forms.ColumnHeader colAmount;
        private System.Windows.Forms.Label lblActivityLog;
        private System.Windows.Forms.RichTextBox txtActivityLog;
        private System.Windows.Forms.StatusStrip statusStrip;
        internal System.Windows.Forms.ToolStripStatusLabel statusIcon;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        internal System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.NotifyIcon notifyIcon;
    }
}
