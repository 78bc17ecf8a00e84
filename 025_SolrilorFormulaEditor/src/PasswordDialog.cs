using System;
using System.IO;
using System.Windows.Forms;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Asks for the password of an encrypted formula file; the user may have it remembered for the
    /// file (see FormulaPasswords).
    /// </summary>
    public class PasswordDialog : Form
    {
        private readonly Label _label = new Label();
        private readonly TextBox _tbPassword = new TextBox();
        private readonly CheckBox _cbRemember = new CheckBox();
        private string _filepath;
        private bool _isDeveloperPassword;

        public PasswordDialog()
        {
            var btOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            var btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btCancel, btOK });

            _label.AutoSize = true;
            _label.Text = FormulaEditor.EnterNormalPassword;
            _tbPassword.UseSystemPasswordChar = true;
            _tbPassword.Dock = DockStyle.Fill;
            _cbRemember.Text = "Remember password";
            _cbRemember.AutoSize = true;

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(8) };
            table.Controls.Add(_label, 0, 0);
            table.Controls.Add(_tbPassword, 0, 1);
            table.Controls.Add(_cbRemember, 0, 2);
            table.Controls.Add(buttons, 0, 3);
            Controls.Add(table);

            AcceptButton = btOK;
            CancelButton = btCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(340, 130);
        }

        /// <summary>
        /// The formula file the password is asked for; its name is the dialog's title.
        /// </summary>
        public string Filepath
        {
            get { return _filepath; }
            set
            {
                _filepath = value;
                Text = Path.GetFileName(value);
            }
        }

        /// <summary>
        /// Asks for the developer password instead of the normal one.
        /// </summary>
        public bool IsDeveloperPassword
        {
            get { return _isDeveloperPassword; }
            set
            {
                _isDeveloperPassword = value;
                _label.Text = value ? FormulaEditor.EnterDeveloperPassword : FormulaEditor.EnterNormalPassword;
            }
        }

        public string Password
        {
            get { return _tbPassword.Text; }
        }

        public bool RemeberPassword
        {
            get { return _cbRemember.Checked; }
        }
    }
}
