using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;


namespace Solrilor.FileImport.Ifc
{
   /// <summary>
   /// Solves the problem with the designer of adding controls to the FileImportDefaultControl
   /// </summary>
   public class FileImportControlDesigner : ParentControlDesigner
   {
      /// <summary>
      /// Initializes the designer with the specified component.
      /// </summary>
      /// <param name="component">The IComponent to associate the designer with. This component must always be an instance of or derive from Control.</param>
      public override void Initialize(IComponent component)
      {
         base.Initialize(component);

         // added control:
         if (Control is FileImportDefaultControl)
         {
            // Exposes the Content panel under the name "Content", so controls dropped in the
            // designer go into that panel.
            EnableDesignMode(((FileImportDefaultControl)Control).Content, "Content");
         }
      }

      /// <summary>
      /// Accepts any non-null control as a child.
      /// </summary>
      public override bool CanParent(Control control)
      {
         return control != null;
      }
      public override bool CanParent(ControlDesigner controlDesigner)
      {
         if (controlDesigner != null && controlDesigner.Control != null)
         {
            return true;
         }
         else
         {
            return false;
         }
      }
   }
}
