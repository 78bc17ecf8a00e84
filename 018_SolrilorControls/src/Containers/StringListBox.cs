using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Drop-down editor that lets the designer pick the view mode of an IViewerMode from its
    /// ViewModes.
    /// </summary>
    public class StringListBox : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IViewerMode viewerMode = context == null ? null : context.Instance as IViewerMode;
            IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (viewerMode == null || editorService == null)
                return value;
            ListBox listBox = new ListBox();
            listBox.BorderStyle = BorderStyle.None;
            foreach (string mode in viewerMode.ViewModes)
                listBox.Items.Add(mode);
            listBox.SelectedItem = value;
            listBox.Click += (sender, e) => editorService.CloseDropDown();
            editorService.DropDownControl(listBox);
            return listBox.SelectedItem ?? value;
        }
    }
}
