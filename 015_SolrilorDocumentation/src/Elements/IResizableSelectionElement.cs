/*
 * Declares what an element hosted in a resizable selection exposes: a default identifier name,
 * flags for rendering while zooming and for showing on double click, and visibility. It also
 * declares a page description passed as an untyped object, a display-name hook, and a setter for
 * extern display and scalar table elements.
 */
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Utils.GDI;
using Solrilor.Documentation.Layout;
using System.Windows.Forms;
using Solrilor.Documentation.Design;

namespace Solrilor.Documentation.Elements
{
    public interface IResizableSelectionElement
    {
        string DefaultIdentifierName
        { get; }

        bool RenderElementOnZooming
        { get; }

        bool ShowControlOnDoubleClick
        { get; }

        bool Visible
        { get; set; }

        object GetPageDescription();

        void SetPageDescription(object description);

        void FinishSetDisplayName();


        void SetExternElements(IExternDisplayElements displayElements, IExternScalarTableElements scalarElements);
    }
}
