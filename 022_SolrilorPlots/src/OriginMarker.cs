/*
 * A vertical cursor with its own fixed layout. It keeps the name it was given, and it holds an
 * event time origin and a movie slave reference that callers set and read back. The constructor
 * replaces the base layout with a cyan, solid, 1-pixel style that shows a circle and a short
 * horizontal line but no vertical line. It then wires right clicks through to the owning plot.
 */
namespace Solrilor.Plots
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using Solrilor.Graph.DataDependency;
    using Solrilor.Graph.Scales;
    using Solrilor.Utils.Command;
    using Solrilor.DataSources;

    public class OriginMarker : VerticalCursor
    {
        /// <summary>
        /// Plain storage: nothing in this class reads the value; it only hands it back through
        /// EventTimeOrigin.
        /// </summary>
        private double _eventTimeOrigin;
        private string _cursorName;
        private IMovieSlave _vlcControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="OriginMarker"/> class.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="scale"></param>
        /// <param name="color"></param>
        /// <param name="name"></param>
        /// <param name="commandStack"></param>
        /// <param name="plot"></param>
        public OriginMarker(ValueHolder<double> pos, CartesianAxisScaling scale, Color color, string name, CommandStack commandStack, TransASPlotBase plot)
            : base(pos, scale, color, name, commandStack, plot)
        {
            _cursorName = name;
            // The layout is built from scratch, so its color is always Cyan whatever color was
            // passed in; the color argument only reaches the base constructor.
            VerticalCursorLayout layout = new VerticalCursorLayout();
            layout.color = Color.Cyan.ToArgb();
            layout.shape = DashStyle.Solid;
            layout.lineWidth = 1F;
            layout.showVerticalLine = false;
            layout.showHorizontalLine = true;
            layout.showFullHorizontalLine = false;
            layout.showCircle = true;
            layout.isLockedOnScreen = false;
            layout.name = _cursorName;
            // Copies the holder's value as it is at construction; later changes to pos are not
            // written into this layout object here.
            layout.CursorPos = pos.Value;
            CursorLayout = layout;
            // Each call to SetEventHandlers subscribes one more delegate, so calling it again
            // would forward each right click to the plot more than once.
            SetEventHandlers();
        }

        /// <summary>
        /// Gets or sets the vlc control.
        /// </summary>
        public IMovieSlave VlcControl
        {
            get { return _vlcControl; }
            set { _vlcControl = value; }
        }

        public double EventTimeOrigin
        {
            get { return _eventTimeOrigin; }
            set { _eventTimeOrigin = value; }
        }

        public void SetEventHandlers()
        {
            // Forwards the cursor's right-click event to the plot so handlers registered on the
            // plot see clicks on this marker.
            this.RightClicked += delegate(object sender, CursorEventArgs e) { Plot.RaiseCursorRightClicked(e); };
        }
    }
}
