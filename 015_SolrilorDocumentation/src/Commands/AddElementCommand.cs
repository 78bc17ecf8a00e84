/*
 * Adds one document element to a page's design panel as an undoable command, and lets it be added
 * again after an undo. The first Execute builds the element from its ElementType. Undo saves a
 * ShapeDescription for shapes, or a ResizableDescription for hosted child controls, then deletes
 * the element and clears Element. Later Execute calls rebuild the element from whichever
 * description was saved. The panel is reached through the stored page index, so the command still
 * works after panels are disposed and recreated. The Element setter inherited from ElementCommand
 * hooks the control's Disposed event and assigns the command an identifier.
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
using Solrilor.Utils.GDI;
using static Solrilor.Plots.WaveformDisplay;
using System.Windows.Forms;
using Solrilor.ScalarTables;
using System.Drawing;

namespace Solrilor.Documentation.Commands
{
    public class AddElementCommand : ElementCommand
    {
        private ElementType _elementType;
        private PaperView _paperView;
        private DesignPanel _designPanel;
        /// <summary>
        /// Page index taken from the panel at construction; the DesignPanel getter uses it to find
        /// the current ContentPanel of that page in the paper view.
        /// </summary>
        private int _pageNr;

        // used after undone for adding childControls
        private ResizableDescription _layoutDescription;

        // used after undone for adding shapes
        private ShapeDescription _shapeDescription;

        /// <summary>
        /// Set only by the second constructor and read only for Line and Rectangle; other element
        /// types ignore it, and with the first constructor it keeps its default value.
        /// </summary>
        private UnitPoint _startPoint;

        public AddElementCommand(PaperView paperView, DesignPanel designPanel, ElementType type)
        {
            _paperView = paperView;
            _designPanel = designPanel;
            _pageNr = _designPanel.PaperControl.PageNumber;
            _elementType = type;
        }

        public AddElementCommand(PaperView paperView, DesignPanel designPanel, ElementType type, UnitPoint startPoint)
            : this(paperView, designPanel, type)
        {
            _startPoint = startPoint;
        }

        /// <summary>
        /// we can not save references in the history, because they are disposed after editing
        /// so we store the index of the page
        /// </summary>
        public DesignPanel DesignPanel
        {
            get
            {
                // A cached panel can be disposed while the command waits in the history, so it is
                // replaced by the ContentPanel now found at the stored page index.
                if (_designPanel == null || _designPanel.IsDisposed)
                {
                    _designPanel = _paperView.PaperControls[_pageNr].ContentPanel;
                }
                return _designPanel;
            }
        }

        public override void Dispose()
        {
            // Only the panel reference is dropped here; the base Dispose then unhooks the
            // element's Disposed handler and clears the element.
            _designPanel = null;
            base.Dispose();
        }

        public T ConvertElement<T>()
        {
            return (T)Element;
        }

        public override void Execute()
        {
            DesignPanel designPanel = DesignPanel;
            // not undone yet
            if (_layoutDescription == null && _shapeDescription == null)
            {
                switch (_elementType)
                {
                    case ElementType.YT: Element = designPanel.AddDisplay(WfmSlaveMode.Normal, false); break;
                    case ElementType.FFT: Element = designPanel.AddDisplay(WfmSlaveMode.FFT, false); break;
                    case ElementType.Zoom: Element = designPanel.AddDisplay(WfmSlaveMode.Zoom, false); break;
                    case ElementType.Marker: Element = designPanel.AddDisplay(WfmSlaveMode.Marker, false); break;
                    case ElementType.XY: Element = designPanel.AddDisplay(WfmSlaveMode.XY, false); break;
                    case ElementType.ScalarA: Element = designPanel.AddScalarTableA(false); break;
                    case ElementType.ScalarB: Element = designPanel.AddScalarTableB(false); break;
                    case ElementType.Harmonics: Element = designPanel.AddHarmonicTable(false); break;
                    case ElementType.VideoPlayer: Element = designPanel.AddVideoPlayer(false); break;
                    case ElementType.Attribute: Element = designPanel.AddAttributeElement(false); break;
                    case ElementType.Image: Element = designPanel.AddImageElement(false); break;
                    case ElementType.RecLog: Element = designPanel.AddRecLogElement(false); break;
                    case ElementType.TextEditor: Element = designPanel.AddTextEditorElement(false); break;
                    case ElementType.Template: Element = designPanel.AddPageTemplateElement(false); break;
                    case ElementType.Line: Element = designPanel.AddLine(_startPoint, false); break;
                    case ElementType.Rectangle: Element = designPanel.AddRectangle(_startPoint, false); break;
                    default:
                        // None and any value without a case end here.
                        throw new NotImplementedException("ElementType not recognized or implemented");
                }
            }
            else
            {
                // The layout description is checked first; a single Undo call sets at most one of
                // the two.
                if (_layoutDescription != null)
                {
                    // add the childControl again (loading from description creates a new ControlObject)
                    ResizableSelection resizableSelection = designPanel.SetChildDescription(_layoutDescription, true);
                    Element = resizableSelection.ChildControl;
                }
                else
                {
                    Element = designPanel.SetShapeDescription(_shapeDescription);
                }
            }
        }

        public override void Undo()
        {
            DesignPanel designPanel = DesignPanel;
            if (Element is IShape)
            {
                IShape shape = (IShape)Element;

                // store the shapeDescription for adding later
                ShapeDescription description = designPanel.GetShapeDescription(shape);
                _shapeDescription = description;

                designPanel.DeleteElement(shape, false, false);
            }
            else
            {
                // find the resizableselection to which the childControl belongs
                ResizableSelection resizableSelection = designPanel.ResizableItems.Find(item => item.ChildControl.Equals(Element));
                // Without a hosting selection no description is saved, yet the element is still
                // deleted below, so the next Execute finds both descriptions null and builds a
                // fresh element from the type.
                if (resizableSelection != null)
                {
                    // get ResizableInfo
                    ResizableInfo resizableInfo = designPanel.InfoContainer.GetResizableInfo(resizableSelection);

                    // store the layoutDescription for adding later
                    ResizableDescription layoutDescription = designPanel.GetChildDescription(resizableSelection, resizableInfo);
                    _layoutDescription = layoutDescription;
                }

                designPanel.DeleteElement(Element, false, false);
            }
            // With the field cleared, the inherited Element getter can return the element of
            // another history command that shares this Identifier and still holds one.
            Element = null;
        }
    }
}
