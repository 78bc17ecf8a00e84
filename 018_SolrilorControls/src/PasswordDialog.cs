/*
 * Shows a modal password prompt and a static helper that repeats it until the entered text hashes
 * to the expected value or the user cancels. ShowPasswordDialog uses one dialog instance for every
 * attempt and reads its Password property after each OK. It compares StringHelper.GetMD5Hash of
 * that text with the stored hash. A mismatch shows a warning box and opens the prompt again.
 */
using System;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Controls
{
    /// <summary>
    /// Dialog für die Passworteingabe
    /// </summary>
    public class PasswordDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button Cancel;

        public PasswordDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the text box live. Because the instance is reused, a retry opens with the previous
        /// attempt still in the box.
        /// </summary>
        public string Password { get { return tbPassword.Text; } }

        /// <summary>
        /// Setting DialogResult closes the modal dialog and becomes the return value of ShowDialog.
        /// The Cancel button needs no handler because its DialogResult property and CancelButton
        /// already do this.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Eine Dialog zur Passworteingabe anzeigen, bis ein gültiges Passwort eingegeben oder abgebrochen wurde
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="md5Password">Das Soll-Passwort als MD5-Hash</param>
        /// <returns>wenn ein korrektes Passwort eingegeben wurde oder kein Passwort gesetzt ist wird false zurückgegeben, bei Abbruch true</returns>
        public static bool ShowPasswordDialog(IWin32Window parent, string md5Password)
        {
            // Wenn kein Passwort gesetzt ist muss der Dialoge nicht angezeigt werden.
            if (!String.IsNullOrEmpty(md5Password))
            {
                // Starts as true, so a cancel on the first attempt returns true. For example, two
                // wrong attempts and then a correct one show two warnings and return false.
                bool bPasswordNOK = true;
                using (PasswordDialog pwdDlg = new PasswordDialog())
                {
                    pwdDlg.StartPosition = FormStartPosition.CenterParent;
                    bool bAbort = false;

                    do
                    {
                        DialogResult dlgRes = pwdDlg.ShowDialog(parent);
                        if (dlgRes == DialogResult.OK)
                        {
                            String strTempHash = StringHelper.GetMD5Hash(pwdDlg.Password, true);
                            // String.Equals compares ordinally and is case-sensitive, so the
                            // stored hash must use the same letter case that GetMD5Hash returns
                            // when its second argument is true.
                            if (!strTempHash.Equals(md5Password))
                            {
                                MsgBox.Show(ResControls.WrongPassword, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                bPasswordNOK = false;
                            }
                        }
                        else
                        {
                            // Any result other than OK ends the loop, including closing the
                            // window, and the flag for a not-yet-accepted password stays true.
                            bAbort = true;
                        }
                    } while (bPasswordNOK && !bAbort);
                }
                return bPasswordNOK;
            }

            // Kein Passwort definiert --> gültig
            return false;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // PasswordDialog
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.label1);
            this.Name = "PasswordDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
