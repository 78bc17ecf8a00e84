/*
 * Provides a design-time drop-down editor that lets a property grid user pick a subset of strings
 * offered by the edited control's parent. The editor returns the checked entries as a string
 * array. EditValue refills one reused CheckedListBox with the parent's ViewModes and pre-checks
 * entries found in the current value. It then shows the list through the editor service and reads
 * back the checked items once the drop-down closes. GetEditStyle makes the designer show this
 * editor as a drop-down.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// CheckBoxed ListBox
    /// </summary>
    public class CheckedStringListBox : UITypeEditor
    {
        /// <summary>
        /// One list box is created per editor instance and reused for every edit, so its items are
        /// rebuilt on each call.
        /// </summary>
        CheckedListBox _checkedListBox;
        public CheckedStringListBox()
        {
            _checkedListBox = new CheckedListBox();
            _checkedListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // If the context, its instance or the provider is missing, nothing is shown and the
            // method returns null.
            if ((context != null) && (context.Instance != null) && (provider != null))
            {
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (editorService != null)
                {
                    // Clearing first keeps entries from a previous edit from piling up; checked
                    // states are rebuilt from the current value each time.
                    _checkedListBox.Items.Clear();
                    // With several objects selected, context.Instance is an array, and only the
                    // first object's parent supplies the list of modes.
                    if (context.Instance is object[])
                    {
                        // it's properties editing
                        object[] os = (object[])context.Instance;
                        // These casts throw if the first object is not a Control or its parent
                        // does not implement IViewerMode.
                        Control c = (Control)os[0];
                        IViewerMode viewerMode = (IViewerMode)c.Parent;

                        System.Collections.IEnumerable s = (System.Collections.IEnumerable)value;


                        foreach (string i in viewerMode.ViewModes)
                        {
                            _checkedListBox.Items.Add(i);
                        }
                        if (s != null)
                        {
                            foreach (string i in s)
                            {
                                // The ViewModes index is reused as the list box index, which holds
                                // because items were added in that same order. Values not in
                                // ViewModes give -1 and are skipped: a value {"B","X"} with modes
                                // {"A","B"} checks only item 1.
                                int index = viewerMode.ViewModes.IndexOf(i);
                                if (index >= 0)
                                    _checkedListBox.SetItemChecked(index, true);
                            }
                        }

                        // DropDownControl blocks until the drop-down closes, so CheckedItems read
                        // below reflects the user's final choice.
                        editorService.DropDownControl(_checkedListBox);

                        // The result follows the list's order, not the order of the original
                        // value.
                        string[] val = new string[_checkedListBox.CheckedItems.Count];

                        for (int i = 0; i < val.Length; i++)
                            val[i] = _checkedListBox.CheckedItems[i].ToString();


                        return val;
                    }
                    else
                    {
                        Control c = (Control)context.Instance;
                        IViewerMode viewerMode = (IViewerMode)c.Parent;
                        // it's UI designer initializing
                        string[] s = (string[])value;
                        foreach (string i in viewerMode.ViewModes)
                        {
                            _checkedListBox.Items.Add(i);
                        }
                        if (s != null)
                        {
                            foreach (string i in s)
                            {
                                int index = viewerMode.ViewModes.IndexOf(i);
                                if (index >= 0)
                                    _checkedListBox.SetItemChecked(index, true);
                            }
                        }

                        editorService.DropDownControl(_checkedListBox);

                        string[] val = new string[_checkedListBox.CheckedItems.Count];

                        for (int i = 0; i < val.Length; i++)
                            val[i] = _checkedListBox.CheckedItems[i].ToString();

                        return val;
                    }
                }
            }

            return null;
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Makes the property grid show an arrow button that opens the drop-down from
            // EditValue.
            return UITypeEditorEditStyle.DropDown;
        }
    }


}
