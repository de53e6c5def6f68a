namespace VideoConferenceAddin
{
    partial class Configuration
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configuration));
            this.lblurl = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txturl = new System.Windows.Forms.TextBox();
            this.txtusername = new System.Windows.Forms.TextBox();
            this.txtpassword = new System.Windows.Forms.TextBox();
            this.btncancel = new System.Windows.Forms.Button();
            this.btnLogin = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblError = new System.Windows.Forms.Label();
            this.grplogin = new System.Windows.Forms.GroupBox();
            this.pnlSsoLogin = new System.Windows.Forms.Panel();
            this.loaderOfConfig = new System.Windows.Forms.PictureBox();
            this.picLoader = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnLogout = new System.Windows.Forms.Button();
            this.lblSSOLoginInfo = new System.Windows.Forms.Label();
            this.timerForCheckLogin = new System.Windows.Forms.Timer(this.components);
            this.grplogin.SuspendLayout();
            this.pnlSsoLogin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loaderOfConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoader)).BeginInit();
            this.SuspendLayout();
            // 
            // lblurl
            // 
            this.lblurl.AutoSize = true;
            this.lblurl.Location = new System.Drawing.Point(11, 94);
            this.lblurl.Name = "lblurl";
            this.lblurl.Size = new System.Drawing.Size(26, 13);
            this.lblurl.TabIndex = 0;
            this.lblurl.Text = "URL";
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(11, 31);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(59, 13);
            this.lblUserName.TabIndex = 1;
            this.lblUserName.Text = "User Name";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(11, 61);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(53, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password";
            // 
            // txturl
            // 
            this.txturl.Location = new System.Drawing.Point(84, 91);
            this.txturl.Name = "txturl";
            this.txturl.Size = new System.Drawing.Size(293, 21);
            this.txturl.TabIndex = 3;
            this.txturl.TextChanged += new System.EventHandler(this.txturl_TextChanged);
            // 
            // txtusername
            // 
            this.txtusername.Location = new System.Drawing.Point(84, 26);
            this.txtusername.Name = "txtusername";
            this.txtusername.Size = new System.Drawing.Size(293, 21);
            this.txtusername.TabIndex = 4;
            this.txtusername.TextChanged += new System.EventHandler(this.txtusername_TextChanged);
            // 
            // txtpassword
            // 
            this.txtpassword.Location = new System.Drawing.Point(84, 58);
            this.txtpassword.Name = "txtpassword";
            this.txtpassword.PasswordChar = '*';
            this.txtpassword.Size = new System.Drawing.Size(293, 21);
            this.txtpassword.TabIndex = 5;
            this.txtpassword.TextChanged += new System.EventHandler(this.txtpassword_TextChanged);
            // 
            // btncancel
            // 
            this.btncancel.Location = new System.Drawing.Point(214, 140);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(75, 23);
            this.btncancel.TabIndex = 6;
            this.btncancel.Text = "Close";
            this.btncancel.UseVisualStyleBackColor = true;
            this.btncancel.Click += new System.EventHandler(this.btncancel_Click);
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(301, 140);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 23);
            this.btnLogin.TabIndex = 7;
            this.btnLogin.Text = "Login";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.GrayText;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(410, 48);
            this.panel1.TabIndex = 8;
            // 
            // lblError
            // 
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(82, 118);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(263, 18);
            this.lblError.TabIndex = 9;
            // 
            // grplogin
            // 
            this.grplogin.Controls.Add(this.pnlSsoLogin);
            this.grplogin.Controls.Add(this.txtpassword);
            this.grplogin.Controls.Add(this.lblurl);
            this.grplogin.Controls.Add(this.btncancel);
            this.grplogin.Controls.Add(this.lblUserName);
            this.grplogin.Controls.Add(this.lblError);
            this.grplogin.Controls.Add(this.lblPassword);
            this.grplogin.Controls.Add(this.txturl);
            this.grplogin.Controls.Add(this.btnLogin);
            this.grplogin.Controls.Add(this.txtusername);
            this.grplogin.Location = new System.Drawing.Point(12, 57);
            this.grplogin.Name = "grplogin";
            this.grplogin.Size = new System.Drawing.Size(394, 176);
            this.grplogin.TabIndex = 12;
            this.grplogin.TabStop = false;
            this.grplogin.Text = "Login";
            // 
            // pnlSsoLogin
            // 
            this.pnlSsoLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSsoLogin.BackColor = System.Drawing.Color.White;
            this.pnlSsoLogin.Controls.Add(this.loaderOfConfig);
            this.pnlSsoLogin.Controls.Add(this.picLoader);
            this.pnlSsoLogin.Controls.Add(this.btnClose);
            this.pnlSsoLogin.Controls.Add(this.btnLogout);
            this.pnlSsoLogin.Controls.Add(this.lblSSOLoginInfo);
            this.pnlSsoLogin.Location = new System.Drawing.Point(-12, -12);
            this.pnlSsoLogin.Name = "pnlSsoLogin";
            this.pnlSsoLogin.Size = new System.Drawing.Size(411, 205);
            this.pnlSsoLogin.TabIndex = 11;
            this.pnlSsoLogin.Visible = false;
            // 
            // loaderOfConfig
            // 
            this.loaderOfConfig.Image = global::VideoConferencePlugin.Properties.Resources.ajax_loader;
            this.loaderOfConfig.Location = new System.Drawing.Point(178, 96);
            this.loaderOfConfig.Name = "loaderOfConfig";
            this.loaderOfConfig.Size = new System.Drawing.Size(55, 50);
            this.loaderOfConfig.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.loaderOfConfig.TabIndex = 6;
            this.loaderOfConfig.TabStop = false;
            this.loaderOfConfig.Visible = false;
            // 
            // picLoader
            // 
            this.picLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picLoader.Image = global::VideoConferencePlugin.Properties.Resources.ajloader;
            this.picLoader.Location = new System.Drawing.Point(0, 0);
            this.picLoader.Name = "picLoader";
            this.picLoader.Size = new System.Drawing.Size(411, 205);
            this.picLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picLoader.TabIndex = 5;
            this.picLoader.TabStop = false;
            this.picLoader.Visible = false;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(168, 97);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 30);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Visible = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnLogout
            // 
            this.btnLogout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLogout.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLogout.Location = new System.Drawing.Point(317, 133);
            this.btnLogout.Name = "btnLogout";
            this.btnLogout.Size = new System.Drawing.Size(75, 50);
            this.btnLogout.TabIndex = 1;
            this.btnLogout.Text = "Logout";
            this.btnLogout.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnLogout.UseVisualStyleBackColor = true;
            this.btnLogout.Visible = false;
            this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
            // 
            // lblSSOLoginInfo
            // 
            this.lblSSOLoginInfo.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblSSOLoginInfo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSSOLoginInfo.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblSSOLoginInfo.Location = new System.Drawing.Point(12, 29);
            this.lblSSOLoginInfo.Name = "lblSSOLoginInfo";
            this.lblSSOLoginInfo.Size = new System.Drawing.Size(382, 65);
            this.lblSSOLoginInfo.TabIndex = 0;
            this.lblSSOLoginInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblSSOLoginInfo.Visible = false;
            // 
            // timerForCheckLogin
            // 
            this.timerForCheckLogin.Tick += new System.EventHandler(this.timerForCheckLogin_Tick);
            // 
            // Configuration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(410, 245);
            this.Controls.Add(this.grplogin);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configuration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configuration";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Configuration_FormClosed);
            this.Load += new System.EventHandler(this.Configuration_Load);
            this.grplogin.ResumeLayout(false);
            this.grplogin.PerformLayout();
            this.pnlSsoLogin.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.loaderOfConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoader)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lblurl;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txturl;
        private System.Windows.Forms.TextBox txtusername;
        private System.Windows.Forms.TextBox txtpassword;
        private System.Windows.Forms.Button btncancel;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.GroupBox grplogin;
        private System.Windows.Forms.Panel pnlSsoLogin;
        private System.Windows.Forms.Label lblSSOLoginInfo;
        private System.Windows.Forms.Button btnLogout;
        private System.Windows.Forms.Timer timerForCheckLogin;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.PictureBox picLoader;
        private System.Windows.Forms.PictureBox loaderOfConfig;
    }
}
