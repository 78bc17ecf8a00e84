/*
 * Deletes one document element from a page's design panel as an undoable command. Execute saves a
 * ShapeDescription for shapes, or a ResizableDescription for child controls hosted in a
 * ResizableSelection, then deletes the element and clears Element. Undo rebuilds the element from
 * the saved description, which yields a new object rather than the original, and then calls
 * FinishUpdating on the panel's InfoContainer. As in AddElementCommand, the panel is found again
 * through the stored page index when the cached one is gone.
 */
using System;
using System.Linq;
using Solrilor.Documentation.Design;
using Solrilor.Utils.Command;
using Solrilor.Plots;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Documentation.GdiGraphics;

namespace Solrilor.Documentation.Commands
{
    public enum DeletionType
    {
        Single
        ,RangeFrom
        ,All
        , SpecificPageNumbers
    }

    public class DeleteElementCommand : ElementCommand
    {
        private PaperView _paperView;
        private DesignPanel _designPanel;
        private int _pageNr;
        private ResizableDescription _layoutDescription;
        private ShapeDescription _shapeDescription;

        public DeleteElementCommand(PaperView paperView, DesignPanel designPanel, Object element)
        {
            _paperView = paperView;
            _designPanel = designPanel;
            _pageNr = _designPanel.PaperControl.PageNumber;
            // Assigning through the inherited setter hooks the control's Disposed event; the
            // identifier is assigned only once the command has a Stack.
            Element = element;
        }

        /// <summary>
        /// we can not save references in the history, because they are disposed after editing
        /// so we store the index of the page
        /// </summary>
        public DesignPanel DesignPanel
        {
            get
            {
                if (_designPanel == null || _designPanel.IsDisposed)
                {
                    _designPanel = _paperView.PaperControls[_pageNr].ContentPanel;
                }
                return _designPanel;
            }
        }

        public override void Dispose()
        {
            _designPanel = null;
            base.Dispose();
        }

        public override void Execute()
        {
            // remove the childControl from the resizableSelection
            DesignPanel designPanel = DesignPanel;
            if (Element is IShape)
            {
                IShape shape = (IShape)Element;
                // store the shapeDescription for adding later
                _shapeDescription = designPanel.GetShapeDescription(shape);

                designPanel.DeleteElement(Element, false, false);
            }
            else
            {
                // find the resizableselection to which the childControl belongs
                ResizableSelection resizableSelection = designPanel.ResizableItems.Find(item => item.ChildControl.Equals(Element));

                // A child control without a hosting selection is left in place and nothing is
                // saved, though Element is still cleared below.
                if (resizableSelection != null)
                {
                    // get ResizableInfo
                    ResizableInfo resizableInfo = designPanel.InfoContainer.GetResizableInfo(resizableSelection);

                    // store the layoutDescription for adding later
                    ResizableDescription layoutDescription = designPanel.GetChildDescription(resizableSelection, resizableInfo);
                    _layoutDescription = layoutDescription;

                    designPanel.DeleteElement(Element, false, false);
                }
            }
            Element = null;
        }

        public override void Undo()
        {
            DesignPanel designPanel = DesignPanel;
            if (_layoutDescription != null)
            {
                // add the childControl again (loading from description creates a new ControlObject)
                ResizableSelection resizableSelection = designPanel.SetChildDescription(_layoutDescription, true);
                // Later commands with the same Identifier and a cleared element can reach this new
                // control through the inherited Element getter.
                Element = resizableSelection.ChildControl;
            }
            else
            {
                Element = designPanel.SetShapeDescription(_shapeDescription);
            }
            designPanel.InfoContainer.FinishUpdating();
        }
    }
}
