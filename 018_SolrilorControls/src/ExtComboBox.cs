/*
 * Combo box that can size itself to its text. With AutoSize on, its width and drop-down width
 * follow the widest item, MinText and a small margin. The base control's private item collection
 * is swapped by reflection for an ExtObjectCollection, so item changes made through Items call
 * back into UpdateAutoSizeComboBox. SuspendLayout and ResumeLayout bracket bulk changes: while
 * suspended nothing is measured, and ResumeLayout measures once.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;

namespace Solrilor.Controls
{
    [Designer(typeof(ExtComboBoxDesinger))]
    public class ExtComboBox : ComboBox
    {
        /// <summary>
        /// Private field of ComboBox that holds its item collection ("items" in Mono's ComboBox);
        /// replacing it makes the base control use ExtObjectCollection.
        /// </summary>
        private readonly FieldInfo _itemsField = typeof(ComboBox).GetField("itemsCollection", BindingFlags.NonPublic | BindingFlags.Instance)
            ?? typeof(ComboBox).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Last result of MeasureDropDownWidth taken in UpdateAutoSizeComboBox, trailing margin
        /// included; it keeps the width when the list becomes empty.
        /// </summary>
        private int _lastWidth;
        private string _minText;
        private bool _isSuspended;
        private bool _autoSize;

        public ExtComboBox()
        {
            Items = new ExtObjectCollection(this);
            // Done before anything else touches the items, so the base control and Items share one
            // collection. The update below does nothing during construction, because AutoSize
            // starts off.
            _itemsField.SetValue(this, Items);
            UpdateAutoSizeComboBox();
        }

        [Browsable(true)]
        [DefaultValue("")]
        public string MinText
        {
            get { return _minText; }
            set
            {
                _minText = value;
                UpdateAutoSizeComboBox();
            }
        }

        [Browsable(false)]
        public bool IsSuspended
        {
            get { return _isSuspended; }
            private set
            {
                _isSuspended = value;
            }
        }

        public new Size Size
        {
            get { return base.Size; }
            set 
            {
                // With AutoSize on, the assigned size is dropped and the width is measured
                // instead. This applies only when the size is set through an ExtComboBox
                // reference, because the property hides Control.Size.
                if (AutoSize)
                {
                    UpdateAutoSizeComboBox();
                    return;
                }
                base.Size = value; 
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool AutoSize
        {
            get { return _autoSize; }
            set
            {
                // Assigning the same value again does nothing, and turning AutoSize off leaves the
                // current width as it is.
                if (_autoSize == value) return;
                _autoSize = value;
                base.AutoSize = value;
                if (AutoSize)
                {
                    UpdateAutoSizeComboBox();
                }
            }
        }

        private ExtObjectCollection _items;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [Localizable(true)]
        [MergableProperty(false)]
        public new ExtObjectCollection Items
        {
            get { return _items; }
            private set { _items = value; }
        }

        protected override void OnDropDown(EventArgs e)
        {
            // Re-measures the drop-down width just before the list opens, so that it matches the
            // items' current text.
            UpdateComboBox();
            base.OnDropDown(e);
        }

        public void SuspendLayout()
        {
            this.IsSuspended = true;
            base.SuspendLayout();
        }

        public void ResumeLayout()
        {
            this.IsSuspended = false;
            UpdateAutoSizeComboBox();
            base.ResumeLayout();
        }

        public void ResumeLayout(bool performLayout)
        {
            this.IsSuspended = false;
            UpdateAutoSizeComboBox();
            base.ResumeLayout(performLayout);
        }
        
        private int MeasureDropDownWidth()
        {
            int width = 0;
            using (Graphics g = this.CreateGraphics())
            {
                foreach (object item in Items)
                {
                    string itemstring = item.ToString();
                    SizeF size = g.MeasureString(itemstring, this.Font);
                    if (size.Width > width)
                    {
                        width = (int)Math.Ceiling(size.Width);
                    }
                }

                // When no item measured, the last width is reused minus one "I" margin, which is
                // added back below. Example: items measuring 81 plus a 4 px margin give a
                // _lastWidth of 85; after Clear, 85 - 4 = 81, and the final width is 85 again.
                if (width == 0 && _lastWidth > 0)
                {
                    width = _lastWidth - (int)Math.Ceiling(g.MeasureString("I", this.Font).Width);
                }

                // When nothing has been measured before either, the control's Name sets the width.
                if (width == 0)
                {
                    width = (int)Math.Ceiling(g.MeasureString(Name, Font).Width);
                }

                if (!string.IsNullOrEmpty(MinText))
                {
                    SizeF size = g.MeasureString(MinText, this.Font);
                    if (size.Width > width)
                    {
                        width = (int)Math.Ceiling(size.Width);
                    }
                }

                // Every result gets one "I" width of margin.
                SizeF eSize = g.MeasureString("I", this.Font);
                width += (int)Math.Ceiling(eSize.Width);
            }
            return width;
        }

        internal void UpdateAutoSizeComboBox()
        {
            if (AutoSize && !IsSuspended)
            {
                int width = MeasureDropDownWidth();
                _lastWidth = width;

                // The control width is the measured width plus the system vertical scroll bar
                // width (for example 85 + 17 = 102), while the DropDownWidth set by UpdateComboBox
                // stays at the measured 85.
                int compensateVerticalScrollbarWidth = SystemInformation.VerticalScrollBarWidth;
                width += compensateVerticalScrollbarWidth;
                this.Width = width;
                UpdateComboBox();
            }
        }

        internal void UpdateComboBox()
        {
            if (AutoSize && !IsSuspended)
            {
                int width = MeasureDropDownWidth();
                if (width > 0)
                {
                    DropDownWidth = width;
                }
            }
        }
    }
}
