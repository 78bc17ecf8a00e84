using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    /// <summary>
    /// Carries the direction of an up/down step: +1 for up, -1 for down.
    /// </summary>
    public class UpDownClickEventArgs : EventArgs
    {
        public int sign;

        public UpDownClickEventArgs(int sign)
        {
            this.sign = sign;
        }
    }

    /// <summary>
    /// Text box with up/down buttons and a drop-down list button. The buttons and the Up and Down
    /// keys raise StepUpDown, leaving the changed text or pressing Enter raises TextValidation,
    /// picking an entry of Items shows it and raises ItemSelected. ListButtonClicked comes before
    /// the list opens, so a handler can fill Items then. While IsSuspended is set no event is
    /// raised. The box is at least as wide as MinText.
    /// </summary>
    public class UpDownEdit : UserControl
    {
        public delegate void UpDownEventHandler(object sender, UpDownClickEventArgs e);

        public delegate void TextValidationEventHandler(object sender, EventArgs e);

        private const int ButtonWidth = 16;

        private readonly TextBox _textBox = new TextBox();
        private readonly Button _btUp = new Button();
        private readonly Button _btDown = new Button();
        private readonly Button _btList = new Button();
        private readonly ListBox _list = new ListBox();
        private readonly ToolStripDropDown _dropDown = new ToolStripDropDown();
        private string _minText;
        private bool _textChanged;
        private int _maxDropDownItems = 8;

        public event UpDownEventHandler StepUpDown;
        public event TextValidationEventHandler TextValidation;
        public event EventHandler ItemSelected;
        public event EventHandler ListButtonClicked;

        public UpDownEdit()
        {
            _btUp.Text = "\u25B4";
            _btDown.Text = "\u25BE";
            _btList.Text = "\u2026";
            foreach (Button button in new[] { _btUp, _btDown, _btList })
            {
                button.FlatStyle = FlatStyle.System;
                button.TabStop = false;
                button.Font = new Font(Font.FontFamily, 6f);
                Controls.Add(button);
            }
            Controls.Add(_textBox);
            _list.BorderStyle = BorderStyle.None;
            ToolStripControlHost host = new ToolStripControlHost(_list);
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            _dropDown.Padding = Padding.Empty;
            _dropDown.Items.Add(host);
            _btUp.Click += (sender, e) => Step(1);
            _btDown.Click += (sender, e) => Step(-1);
            _btList.Click += BtList_Click;
            _list.Click += List_Click;
            _list.KeyDown += List_KeyDown;
            _textBox.TextChanged += TextBox_TextChanged;
            _textBox.KeyDown += TextBox_KeyDown;
            _textBox.Leave += TextBox_Leave;
            Height = _textBox.PreferredHeight;
        }

        #region Properties

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return _textBox.Text; }
            set
            {
                _textBox.Text = value;
                _textChanged = false;
                if (!SuspendAutoSize)
                    PerformLayout();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListBox.ObjectCollection Items
        {
            get { return _list.Items; }
        }

        /// <summary>
        /// Setting shows the entry's text without raising ItemSelected; -1 leaves the text.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return _list.SelectedIndex; }
            set
            {
                _list.SelectedIndex = value;
                if (value >= 0)
                    Text = Convert.ToString(_list.Items[value]);
            }
        }

        [Browsable(false)]
        public object SelectedItem
        {
            get { return _list.SelectedItem; }
            set
            {
                int index = value == null ? -1 : _list.Items.IndexOf(value);
                SelectedIndex = index;
            }
        }

        /// <summary>
        /// Text the box must be wide enough for, e.g. "10000000".
        /// </summary>
        [DefaultValue(null)]
        public string MinText
        {
            get { return _minText; }
            set
            {
                _minText = value;
                PerformLayout();
            }
        }

        [DefaultValue(100)]
        public int DropDownWidth { get; set; } = 100;

        [DefaultValue(8)]
        public int MaxDropDownItems
        {
            get { return _maxDropDownItems; }
            set { _maxDropDownItems = Math.Max(1, value); }
        }

        [DefaultValue(true)]
        public bool EnabledUp
        {
            get { return _btUp.Enabled; }
            set { _btUp.Enabled = value; }
        }

        [DefaultValue(true)]
        public bool EnabledDown
        {
            get { return _btDown.Enabled; }
            set { _btDown.Enabled = value; }
        }

        [DefaultValue(true)]
        public bool EnabledList
        {
            get { return _btList.Enabled; }
            set { _btList.Enabled = value; }
        }

        [DefaultValue(true)]
        public bool VisibleUpDownButtons { get; set; } = true;

        [DefaultValue(true)]
        public bool VisibleListButton { get; set; } = true;

        /// <summary>
        /// Raises no events while set.
        /// </summary>
        [DefaultValue(false)]
        public bool IsSuspended { get; set; }

        /// <summary>
        /// Keeps the size while the text changes.
        /// </summary>
        [DefaultValue(false)]
        public bool SuspendAutoSize { get; set; }

        public override Color ForeColor
        {
            get { return _textBox.ForeColor; }
            set { _textBox.ForeColor = value; }
        }

        #endregion

        #region Layout

        private int ButtonsWidth
        {
            get { return (VisibleUpDownButtons ? ButtonWidth : 0) + (VisibleListButton ? ButtonWidth : 0); }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            int textWidth = TextRenderer.MeasureText(string.IsNullOrEmpty(_minText) ? _textBox.Text : _minText, _textBox.Font).Width;
            textWidth = Math.Max(textWidth, TextRenderer.MeasureText(_textBox.Text, _textBox.Font).Width) + 8;
            return new Size(textWidth + ButtonsWidth, _textBox.PreferredHeight);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int height = ClientSize.Height;
            int right = ClientSize.Width;
            _btList.Visible = VisibleListButton;
            _btUp.Visible = VisibleUpDownButtons;
            _btDown.Visible = VisibleUpDownButtons;
            if (VisibleListButton)
            {
                right -= ButtonWidth;
                _btList.Bounds = new Rectangle(right, 0, ButtonWidth, height);
            }
            if (VisibleUpDownButtons)
            {
                right -= ButtonWidth;
                _btUp.Bounds = new Rectangle(right, 0, ButtonWidth, height / 2);
                _btDown.Bounds = new Rectangle(right, height / 2, ButtonWidth, height - height / 2);
            }
            _textBox.Bounds = new Rectangle(0, 0, Math.Max(0, right), height);
        }

        #endregion

        #region Events

        private void Step(int sign)
        {
            if (IsSuspended || StepUpDown == null)
                return;
            StepUpDown(this, new UpDownClickEventArgs(sign));
        }

        private void RaiseTextValidation()
        {
            _textChanged = false;
            if (!IsSuspended && TextValidation != null)
                TextValidation(this, EventArgs.Empty);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            _textChanged = true;
            OnTextChanged(e);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (EnabledUp)
                        Step(1);
                    e.Handled = true;
                    break;
                case Keys.Down:
                    if (e.Alt && VisibleListButton && EnabledList)
                        OpenList();
                    else if (EnabledDown)
                        Step(-1);
                    e.Handled = true;
                    break;
                case Keys.Enter:
                    RaiseTextValidation();
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        private void TextBox_Leave(object sender, EventArgs e)
        {
            if (_textChanged)
                RaiseTextValidation();
        }

        private void BtList_Click(object sender, EventArgs e)
        {
            OpenList();
        }

        private void OpenList()
        {
            if (!IsSuspended && ListButtonClicked != null)
                ListButtonClicked(this, EventArgs.Empty);
            if (_list.Items.Count == 0)
                return;
            _list.Width = Math.Max(DropDownWidth, Width);
            _list.Height = _list.ItemHeight * Math.Min(_list.Items.Count, _maxDropDownItems) + 4;
            int index = _list.Items.IndexOf(_textBox.Text);
            if (index >= 0)
                _list.SelectedIndex = index;
            _dropDown.Show(this, new Point(0, Height));
            _list.Focus();
        }

        private void List_Click(object sender, EventArgs e)
        {
            PickListItem();
        }

        private void List_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                PickListItem();
            else if (e.KeyCode == Keys.Escape)
                _dropDown.Close();
        }

        private void PickListItem()
        {
            _dropDown.Close();
            if (_list.SelectedIndex < 0)
                return;
            Text = Convert.ToString(_list.SelectedItem);
            _textBox.Focus();
            if (!IsSuspended && ItemSelected != null)
                ItemSelected(this, EventArgs.Empty);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
