using System;
using System.Windows.Forms;
using Solrilor.Documentation.Design;
using Solrilor.Documentation.Commands;
using Solrilor.Documentation.Elements;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Services;
using System.Drawing;

namespace Solrilor.Documentation.GdiGraphics
{
    /// <summary>
    /// Represents a controller for Drawing shapes.
    /// </summary>
    public class DrawingController : IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs when shape changes
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        protected void RaisePropertyChangedEvent(Object sender)
        {
            EventHandler h = PropertyChanged;
            if (h != null)
            {
                h(sender, EventArgs.Empty);
            }
        }



        /// <summary>
        /// Occurs when an element is removed.
        /// </summary>
        public event EventHandler ElementRemoved;

        /// <summary>
        /// Raises the ElementRemoved event.
        /// </summary>
        /// <param name="element">Event source.</param>
        protected void RaiseElementRemoved(Object element)
        {
            EventHandler h = ElementRemoved;
            if (h != null)
            {
                h(element, EventArgs.Empty);
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Handlers are attached when an item is added and detached when it is removed, so a
        /// removed shape no longer triggers redraws or property events on this controller.
        /// </summary>
        private void _shapes_ListChanged(object sender, ListChangedEventArgs<AbstractShape> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                    e.Item.RedrawNeeded += new EventHandler(Item_RedrawNeeded);
                    e.Item.PropertyChanged += new EventHandler(Item_PropertyChanged);
                    // A new shape is selectable only while the paper is in design mode.
                    e.Item.IsSelectable = _designController.IsDesign;
                    Refresh();
                    break;
                case ChangeType.ItemRemoved:
                    e.Item.RedrawNeeded -= new EventHandler(Item_RedrawNeeded);
                    e.Item.PropertyChanged -= new EventHandler(Item_PropertyChanged);
                    Refresh();
                    // ElementRemoved is raised after the refresh, with the removed shape as
                    // sender.
                    RaiseElementRemoved(e.Item);
                    break;
            }
        }
        private void Item_PropertyChanged(object sender, EventArgs e)
        {
            RaisePropertyChangedEvent(sender);
        }

        private void Item_RedrawNeeded(object sender, EventArgs e)
        {
            Refresh();
        }
        #endregion

        #region Private Fields
        private PaperView _designController;
        private DesignPanel _designPanel;
        private ListWithEvents<AbstractShape> _shapes = new ListWithEvents<AbstractShape>();
        private Snapping _snapping;
        private ElementSelection _selection;
        /// <summary>
        /// Current Shape, used by DrawingController to track shape.
        /// </summary>
        private AbstractShape _currentTrackShape;
        /// <summary>
        /// Find if Shape is being added or not.
        /// </summary>
        private static Boolean _addLine = false;        
        /// <summary>
        /// Find if Shape is being added or not.
        /// </summary>
        private static Boolean _addRect = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of DrawingController.
        /// </summary>
        /// <param name="paperView">Document controller for access paper.</param>
        /// <param name="control">Panel for handling mouse events.</param>
        /// <param name="serviceLocator">Services</param>
        public DrawingController(PaperView paperView, DesignPanel control, ServiceLocator serviceLocator)
        {
            _designController = paperView;
            _designPanel = control;
            _designPanel.MouseDown += new MouseEventHandler(control_MouseDown);
            _designPanel.MouseMove += new MouseEventHandler(control_MouseMove);
            _designPanel.MouseUp += new MouseEventHandler(control_MouseUp);
            _shapes.SuspendableListChanged += new EventHandler<ListChangedEventArgs<AbstractShape>>(_shapes_ListChanged);
            // The services are cast directly, and null is checked only by debug asserts, so in a
            // release build a missing service fails later with a null reference.
            _snapping = (Snapping)serviceLocator.GetService(typeof(Snapping));
            System.Diagnostics.Debug.Assert(_snapping != null);
            _selection = (ElementSelection)serviceLocator.GetService(typeof(ElementSelection));
            System.Diagnostics.Debug.Assert(_selection != null);
            _selection.ActiveElementChanged += new EventHandler<SelectionEventArgs>(_selection_ActiveElementChanged);
        }
        #endregion

        #region Public property
        /// <summary>
        /// Gets shapes of elements.
        /// </summary>
        public ListWithEvents<AbstractShape> Shapes
        {
            get { return _shapes; }
        }

        /// <summary>
        /// Get and set add line event.
        /// </summary>
        public static bool CreateLine
        {
            get { return _addLine; }
            set { _addLine = value; }
        }

        /// <summary>
        /// Get and set add rectangle.
        /// </summary>
        public static bool CreateRectangle
        {
            get { return _addRect; }
            set { _addRect = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Dispose every event to avoid memory leak
        /// </summary>
        public void Dispose()
        {
            // Removing a fresh delegate detaches the earlier handler because delegates built on
            // the same instance method compare equal.
            _designPanel.MouseDown -= new MouseEventHandler(control_MouseDown);
            _designPanel.MouseMove -= new MouseEventHandler(control_MouseMove);
            _designPanel.MouseUp -= new MouseEventHandler(control_MouseUp);
            _shapes.SuspendableListChanged -= new EventHandler<ListChangedEventArgs<AbstractShape>>(_shapes_ListChanged);
            _selection.ActiveElementChanged -= new EventHandler<SelectionEventArgs>(_selection_ActiveElementChanged);
        }
        /// <summary>
        /// Adds a LineShape and starts it to follow mouse pointer.
        /// </summary>
        /// <param name="start">Start point of Line.</param>
        /// <returns>A line.</returns>
        public IShape AddLine(UnitPoint start, Boolean isCommand)
        {
            // In command mode the element goes through the command stack so it can be undone.
            // Merging is broken on both sides so the add stays a single undo step, not joined with
            // its neighbours.
            if(isCommand==true)
            {
                AddElementCommand command = new AddElementCommand(_designController, _designPanel, ElementType.Line, start);

                _designPanel.CommandStack.BreakMerging();
                _designPanel.CommandStack.ExecuteCommand(command);
                _designPanel.CommandStack.BreakMerging();
                return command.ConvertElement<IShape>();
            }
            else
            {
                // Both ends start at the same point. The line constructor begins dragging at the
                // end point, so the mouse then stretches the line.
                LineShape newLine = new LineShape(_designPanel, start, start, 0.25f, _snapping);
                this.Shapes.Add(newLine);
                DesignPanel.StopAddingElement(true);                
                return newLine;
            }
        }

        /// <summary>
        /// Adds a RectangleShape and starts it to follow mouse pointer.
        /// </summary>
        /// <param name="start">Start point of Rectangle.</param>
        /// <returns>A Rectangle</returns>
        public IShape AddRectangle(UnitPoint start, Boolean isCommand)
        {
            if(isCommand==true)
            {
                // The add is wrapped in merge breaks for the same reason as in AddLine, so it
                // undoes as one step.
                AddElementCommand command = new AddElementCommand(_designController, _designPanel, ElementType.Rectangle, start);

                _designPanel.CommandStack.BreakMerging();
                _designPanel.CommandStack.ExecuteCommand(command);
                _designPanel.CommandStack.BreakMerging();
                return command.ConvertElement<IShape>();
            }
            else
            {
                // All four corners start at the start point, and the constructor begins dragging
                // corner 3, the corner opposite the start.
                RectangleShape newRectangle = new RectangleShape(_designPanel, 0.25f, start, _snapping);
                this.Shapes.Add(newRectangle);
                DesignPanel.StopAddingElement(true);
                return newRectangle;
            }                        
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Refreshes the drawing results.
        /// </summary>
        public void Refresh()
        {
            _designPanel.Refresh();
        }

        /// <summary>
        /// Delegated method from panel to draw all shapes.
        /// </summary>
        /// <param name="context">GDI Drawing context</param>        
        /// <param name="boundsRect">Bounds Rectangle</param>
        public void OnDraw(GdiDrawingContext context, RectangleF boundsRect)
        {
            foreach (IShape element in Shapes)
            {
                element.OnDraw(context, boundsRect);
            }
        }
        #endregion

        #region Event method
        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            // To place a new line. On first click the startpoint is placed. Further
            // movement of the mouse temporarily places the point. The second click
            // finally determines the point's position.
            Unit globalUnit = _snapping.GlobalUnit;
            // The click is snapped first to the pixel grid and then to the unit grid, so a new
            // element starts exactly on a grid intersection.
            float newPixelX = _snapping.FitPixelToPixelGrid(e.X);
            float newPixelY = _snapping.FitPixelToPixelGrid(e.Y);
            float coordUnitX = _snapping.FitPixelToUnitGrid(newPixelX);
            float coordUnitY = _snapping.FitPixelToUnitGrid(newPixelY);
            UnitPoint coord = new UnitPoint(coordUnitX, coordUnitY, globalUnit);

            if(CreateLine == true)
            {
                // The flag is cleared before the add, so one click creates one element.
                CreateLine = false;
                IShape newLine = AddLine(coord, true);
                // The points are set to the raw snapped coordinate after the add, overwriting
                // whatever the command created.
                newLine.Points[0] = coord;
                newLine.Points[1] = coord;                
            }
            else if(CreateRectangle == true)
            {
                CreateRectangle = false;
                IShape newRectangle = AddRectangle(coord, true);
                newRectangle.Points[0] = coord;
                newRectangle.Points[1] = coord;
                newRectangle.Points[2] = coord;
                newRectangle.Points[3] = coord;           
            }

            // Look at whether we can select an existing shape. We find the 
            // relevant shape by hit-test. If one is found, it will be marked as the TrackShape, so 
            // subsequent MouseMove and MouseUp will know what shape is selected.
            foreach (AbstractShape shape in Shapes)
            {
                if (shape.ShapeHitTest(e.Location))
                {
                    _currentTrackShape = shape;
                    _currentTrackShape.MouseDown(e);                        
                    break;
                }
            }
            if (_currentTrackShape != null)
            {                
                _selection.ActiveElement = _currentTrackShape;
                // Locking the selection keeps the active element fixed during the drag. It is
                // released again in MouseUp.
                _selection.PreventChangingActiveElement = true;
            }            
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            Boolean hittest =false;
            Cursor hittestCursor=Cursors.Default;
            if (_currentTrackShape != null)
            {
                _currentTrackShape.MouseMove(e);
            }
            else
            {
                foreach (AbstractShape shape in Shapes)
                {
                    // This is an assignment, not a comparison. hittest keeps the result of the
                    // last shape tested, so it is true only when the loop broke on a hit.
                    if (hittest = shape.ShapeHitTest(e.Location))
                    {
                        shape.MouseMove(e);
                        hittestCursor = shape.CurrentCursor;
                        break;
                    }
                }
            }

            if (!DesignPanel.IsAddingElement)
            {                
                // While an element is being added the cursor is left as the add mode set it.
                // Otherwise a hit shows the hand cursor.
                Cursor.Current = hittest ? Cursors.Hand : hittestCursor;                     
            }
        }

        private void control_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (_currentTrackShape != null)
                {
                    _currentTrackShape.MouseUp(e);
                    _currentTrackShape = null;
                    _selection.RaiseElementPropertyChanged(this);
                }
            }
            finally
            {
                if (_selection != null)
                {
                    _selection.PreventChangingActiveElement = false;
                }
            }
        }      
        private void _selection_ActiveElementChanged(object sender, SelectionEventArgs e)
        {
            // Only shapes carry the IsSelected flag, so other element types that become active are
            // ignored here.
            if (e.ActiveElementBefore != null)
            {
                if (e.ActiveElementBefore is AbstractShape)
                {
                    AbstractShape lineBefore = (AbstractShape)e.ActiveElementBefore;
                    lineBefore.IsSelected = false;
                }
            }
            if (e.ActiveElement != null)
            {
                if (e.ActiveElement is AbstractShape)
                {
                    AbstractShape line = (AbstractShape)e.ActiveElement;
                    line.IsSelected = true;
                }
            }
           
        }
        #endregion
    }
}
