using System;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Controls
{
    /// <summary>
    /// Dialog that sets a new password: the old one is asked for when one is set (given as MD5
    /// hash, as <see cref="PasswordDialog"/> checks it), the new one is typed twice.
    /// </summary>
    public class SetPasswordDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelOld;
        private System.Windows.Forms.TextBox tbOldPassword;
        private System.Windows.Forms.Label labelNew;
        private System.Windows.Forms.TextBox tbNewPassword;
        private System.Windows.Forms.Label labelConfirm;
        private System.Windows.Forms.TextBox tbConfirmPassword;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button Cancel;

        public SetPasswordDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The password set so far as MD5 hash; empty when none is set (then no old password is asked for).
        /// </summary>
        public string OldPassword
        {
            get { return _oldPassword; }
            set
            {
                _oldPassword = value;
                tbOldPassword.Enabled = !String.IsNullOrEmpty(value);
            }
        }
        private string _oldPassword;

        /// <summary>
        /// The new password as MD5 hash, empty when the new password is left empty (no password).
        /// </summary>
        public string NewPassword
        {
            get { return String.IsNullOrEmpty(tbNewPassword.Text) ? String.Empty : StringHelper.GetMD5Hash(tbNewPassword.Text, true); }
        }

        private void tbNewPassword_TextChanged(object sender, EventArgs e)
        {
            btOK.Enabled = tbNewPassword.Text == tbConfirmPassword.Text;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(_oldPassword) && !StringHelper.GetMD5Hash(tbOldPassword.Text, true).Equals(_oldPassword))
            {
                MsgBox.Show(ResControls.WrongPassword, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetPasswordDialog));
            this.labelOld = new System.Windows.Forms.Label();
            this.tbOldPassword = new System.Windows.Forms.TextBox();
            this.labelNew = new System.Windows.Forms.Label();
            this.tbNewPassword = new System.Windows.Forms.TextBox();
            this.labelConfirm = new System.Windows.Forms.Label();
            this.tbConfirmPassword = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this.labelOld, "labelOld");
            this.labelOld.Name = "labelOld";
            resources.ApplyResources(this.tbOldPassword, "tbOldPassword");
            this.tbOldPassword.Name = "tbOldPassword";
            this.tbOldPassword.UseSystemPasswordChar = true;
            resources.ApplyResources(this.labelNew, "labelNew");
            this.labelNew.Name = "labelNew";
            resources.ApplyResources(this.tbNewPassword, "tbNewPassword");
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.UseSystemPasswordChar = true;
            this.tbNewPassword.TextChanged += new System.EventHandler(this.tbNewPassword_TextChanged);
            resources.ApplyResources(this.labelConfirm, "labelConfirm");
            this.labelConfirm.Name = "labelConfirm";
            resources.ApplyResources(this.tbConfirmPassword, "tbConfirmPassword");
            this.tbConfirmPassword.Name = "tbConfirmPassword";
            this.tbConfirmPassword.UseSystemPasswordChar = true;
            this.tbConfirmPassword.TextChanged += new System.EventHandler(this.tbNewPassword_TextChanged);
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.tbConfirmPassword);
            this.Controls.Add(this.labelConfirm);
            this.Controls.Add(this.tbNewPassword);
            this.Controls.Add(this.labelNew);
            this.Controls.Add(this.tbOldPassword);
            this.Controls.Add(this.labelOld);
            this.Name = "SetPasswordDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
