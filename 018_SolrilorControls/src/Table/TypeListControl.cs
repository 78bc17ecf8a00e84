/*
 * A borderless form used as an embedded child, since TopLevel is false. It lists types in a list
 * box. SelectedItem translates between a Type and the list entry wrapping it, and each entry shows
 * the type's assembly-qualified name as its text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Solrilor.Controls.Table
{
    public class TypeListControl : Form
    {
        private IContainer components;
        private ListBox lbTypes;

        public TypeListControl()
        {
            InitializeComponent();
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            TopLevel = false;
            InitializeList();
        }

        private void InitializeList()
        {
        }

        /// <summary>
        /// Returns null when nothing is selected.
        /// </summary>
        public Type SelectedItem
        {
            get
            {
                if (lbTypes.SelectedItem != null)
                {
                    TypeItem item = (TypeItem) lbTypes.SelectedItem;
                    return item.Type;
                }
                return null;
            }
            // Selects the first entry whose Type equals the value. When none matches, selectedItem
            // stays null and the current selection is cleared.
            set
            {
                TypeItem selectedItem = null;
                foreach (TypeItem item in lbTypes.Items)
                    if (item.Type.Equals(value))
                    {
                        selectedItem = item;
                        break;
                    }
                lbTypes.SelectedItem = selectedItem;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lbTypes = new ListBox();
            SuspendLayout();
            // 
            // lbTypes
            // 
            lbTypes.Dock = DockStyle.Fill;
            lbTypes.FormattingEnabled = true;
            lbTypes.Location = new Point(0, 0);
            lbTypes.Name = "lbTypes";
            lbTypes.Size = new Size(284, 262);
            lbTypes.TabIndex = 0;
            // 
            // TypeListControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 262);
            Controls.Add(lbTypes);
            Name = "TypeListControl";
            Text = "TypeListControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// List-box entry wrapping a Type. The list box displays entries through ToString.
        /// </summary>
        private class TypeItem
        {
            private Type _type;

            public TypeItem(Type type)
            {
                Type = type;
            }

            public Type Type
            {
                get { return _type; }
                private set { _type = value; }
            }

            public override string ToString()
            {
                return Type.AssemblyQualifiedName;
            }
        }
    }
}
