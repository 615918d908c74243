/*
 * Asks for the user name and password of the firmware server before a network burn. The firmware
 * page shows it modally and, on OK, signs in with UserName and UserPwd; Cancel leaves the page as
 * it was. The password box masks its text.
 */
using System;
using System.Windows.Forms;

namespace DORVORIA.ui_forms.firmware_upgrade
{
    /// <summary>
    /// 服务器登录对话框
    /// </summary>
    public class FirmwareUpgradeLoginForm : Form
    {
        /// <summary>
        /// The two-column table gives labels a fixed 90 pixels and the text boxes the remaining
        /// width, with a third row for the buttons.
        /// </summary>
        private TableLayoutPanel tlpLogin;
        private Label lblUserName;
        private Label lblUserPwd;
        private TextBox txtUserName;
        /// <summary>
        /// UseSystemPasswordChar masks only the display; UserPwd still returns the plain text.
        /// </summary>
        private TextBox txtUserPwd;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Entries are neither trimmed nor checked, so empty boxes give empty strings to the
        /// caller.
        /// </summary>
        public FirmwareUpgradeLoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get { return txtUserName.Text; } }

        /// <summary>
        /// 密码
        /// </summary>
        public string UserPwd { get { return txtUserPwd.Text; } }

        /// <summary>
        /// Builds the layout: two labelled text boxes above the OK and Cancel buttons. Enter
        /// accepts and Escape cancels.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpLogin = new System.Windows.Forms.TableLayoutPanel();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblUserPwd = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtUserPwd = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tlpLogin.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpLogin
            // 
            this.tlpLogin.ColumnCount = 2;
            this.tlpLogin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpLogin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLogin.Controls.Add(this.lblUserName, 0, 0);
            this.tlpLogin.Controls.Add(this.txtUserName, 1, 0);
            this.tlpLogin.Controls.Add(this.lblUserPwd, 0, 1);
            this.tlpLogin.Controls.Add(this.txtUserPwd, 1, 1);
            this.tlpLogin.Controls.Add(this.btnOk, 0, 2);
            this.tlpLogin.Controls.Add(this.btnCancel, 1, 2);
            this.tlpLogin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLogin.Name = "tlpLogin";
            this.tlpLogin.Padding = new System.Windows.Forms.Padding(10);
            this.tlpLogin.RowCount = 3;
            this.tlpLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpLogin.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLogin.TabIndex = 0;
            // 
            // lblUserName
            // 
            this.lblUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Text = "User name";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUserName
            // 
            this.txtUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.TabIndex = 1;
            // 
            // lblUserPwd
            // 
            this.lblUserPwd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUserPwd.Name = "lblUserPwd";
            this.lblUserPwd.Text = "Password";
            this.lblUserPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUserPwd
            // 
            this.txtUserPwd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtUserPwd.Name = "txtUserPwd";
            this.txtUserPwd.TabIndex = 2;
            this.txtUserPwd.UseSystemPasswordChar = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // FirmwareUpgradeLoginForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(300, 120);
            this.Controls.Add(this.tlpLogin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirmwareUpgradeLoginForm";
            this.ShowInTaskbar = false;
            this.Text = "Login";
            this.tlpLogin.ResumeLayout(false);
            this.tlpLogin.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
