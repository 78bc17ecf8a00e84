/*
 * List box that can set its width to fit its items. With AutoSize on, the width becomes the widest
 * item or MinText plus the system vertical scroll bar width, and AutoSizeChanged is raised when
 * that changes the width. Its item collection is swapped by reflection for an
 * ExtListBoxObjectCollection, so edits made through Items trigger UpdateAutoSizeLayout. Two flags
 * hold measuring off: SuspendAutoSize for callers, and IsSuspended, which SuspendLayout and
 * ResumeLayout set. Clearing either flag re-measures once.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;

namespace Solrilor.Controls
{
    public class ExtListBox : ListBox
    {
        /// <summary>
        /// Private ListBox field holding its item collection; replacing it makes the base control
        /// store its items in the same ExtListBoxObjectCollection that Items exposes.
        /// </summary>
        private readonly FieldInfo _ageField = typeof(ListBox).GetField("itemsCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private bool _suspendAutoSize;
        private bool _isSuspended;
        private string _minText;
        private bool _autoSize;

        public ExtListBox()
        {
            this.Items = new ExtListBoxObjectCollection(this);
            _ageField.SetValue(this, Items);
            // Does nothing here, because AutoSize starts off.
            UpdateAutoSizeLayout();
        }

        [Browsable(false)]
        public bool SuspendAutoSize
        {
            get { return _suspendAutoSize; }
            set
            {
                if (_suspendAutoSize == value)
                    return;

                _suspendAutoSize = value;

                // Clearing the flag catches up on item changes made while it was set.
                if (!value)
                {
                    UpdateAutoSizeLayout();
                }
            }
        }

        [Browsable(false)]
        public bool IsSuspended
        {
            get { return _isSuspended; }
            set
            {
                // Unlike SuspendAutoSize, assigning false again still re-measures.
                _isSuspended = value;

                if (!_isSuspended)
                {
                    UpdateAutoSizeLayout();
                }
            }
        }

        [Browsable(true)]
        [DefaultValue("")]
        public string MinText
        {
            get { return _minText; }
            set
            {
                _minText = value;
                UpdateAutoSizeLayout();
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
                if (_autoSize == value)
                    return;

                _autoSize = value;
                base.AutoSize = value;

                if (AutoSize)
                {
                    UpdateAutoSizeLayout();
                }
            }
        }

        public new Size Size
        {
            get
            {
                return base.Size;
            }

            set
            {
                if (AutoSize)
                {
                    UpdateAutoSizeLayout();
                    return;
                }
                base.Size = value;              
            }
        }      

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [Localizable(true)]
        [MergableProperty(false)]
        public new ExtListBoxObjectCollection Items 
        {
            get { return _items; }
            private set { _items = value; } 
        }
        private ExtListBoxObjectCollection _items;

        /// <summary>
        /// Raised only from UpdateAutoSizeLayout, when an auto-size pass changes Width; it hides
        /// the base control's event of the same name.
        /// </summary>
        public event EventHandler AutoSizeChanged;

        protected void RaiseAutoSizeChangedEvent()
        {
            var eh = AutoSizeChanged;
            if (eh != null) eh(this, EventArgs.Empty);
        }

        public void SuspendLayout()
        {
            this.IsSuspended = true;
            base.SuspendLayout();
        }

        public void ResumeLayout()
        {
            base.ResumeLayout();
            // The base layout resumes first; clearing IsSuspended afterwards runs the width update
            // through the setter.
            this.IsSuspended = false;
        }

        public void ResumeLayout(bool performLayout)
        {
            base.ResumeLayout(performLayout);
            this.IsSuspended = false;
        }

        internal void UpdateAutoSizeLayout()
        {
            if (SuspendAutoSize)
            {
                return;
            }

            if (IsSuspended)
            {
                return;
            }

            if (AutoSize)
            {
                int width = MeasureItemsWidth();

                int compensateVerticalScrollbarWidth = SystemInformation.VerticalScrollBarWidth;
                width += compensateVerticalScrollbarWidth;
                
                // The event fires only on an actual change. Example: a widest item of 120 plus a
                // 17 px scroll bar gives 137, and if Width is already 137, nothing is raised.
                if (width != this.Width)
                {
                    this.Width = width;
                    RaiseAutoSizeChangedEvent();
                }
            }
        }

        private int MeasureItemsWidth()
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
                // MinText acts as a floor. With no items and no MinText the result is 0, so the
                // list ends up as wide as the scroll bar alone.
                if (!string.IsNullOrEmpty(MinText))
                {
                    SizeF size = g.MeasureString(MinText, this.Font);
                    if (size.Width > width)
                    {
                        width = (int)Math.Ceiling(size.Width);
                    }
                }
            }
            return width;
        }
    }
}
