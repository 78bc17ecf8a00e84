using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for SystemTypeEditor.
	/// </summary>
	public class SystemTypeEditor : UITypeEditor {
		/// <summary>
		/// Returns the drop-down edit style so that EditValue is invoked.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			// The DropDown style makes the property grid show an arrow and call EditValue.
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Edits the specified object's value using the editor style indicated by the GetEditStyle method.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Without an editor service, as outside a designer host, the value is returned
			// unchanged.
			IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (editorService != null) {
				// The current value must be a Type or null for the cast. DropDownControl blocks
				// until the drop-down closes, and the list's selection then becomes the new value.
				TypeListControl typeListControl = new TypeListControl();

				// Set the initial selection
				typeListControl.SelectedItem = (Type)(value);

				// Show the editor as a drop-down
				editorService.DropDownControl(typeListControl);

				// Save the changed value
				value = typeListControl.SelectedItem;
			}
			return value;
		}
	}
}
