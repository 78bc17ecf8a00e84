using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Printing;
using Solrilor.Utils;
using System.Linq;


namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Makes use of all methods to get the view ready for displaying.
    /// </summary>
    public abstract class LayoutDrawing : DrawingElementContainer, ILayout, IPrintSettings
    {
        /// <summary>
        /// PrinterHelper for printing the design
        /// </summary>
        public PrintHelper PrintHelper
        {
            // Null until one of the InitializePrinter overloads runs, and the print settings
            // properties below dereference it.
            get
            {
                return _helper;
            }
        }
        //After Printing Reset the Backgroundcolor to the color used
        private Color _BeforePrintingBackgroundColor = Color.Empty;

        /// <summary>
        /// Set through EnableScalableLayout. When false, PointTest yields no handle or outline hits
        /// and a left press never starts a move.
        /// </summary>
        private bool _EnableScalableLayout;
        /// <summary>
        /// Handle hover flags. PointTest sets them and MouseLeave clears them. MouseDown reads them
        /// to pick which edge or corner a left press starts dragging.
        /// </summary>
        private bool _TopLeft;
        private bool _TopMiddle;
        private bool _TopRight;
        private bool _LeftMiddle;
        private bool _RightMiddle;
        private bool _BottomLeft;
        private bool _BottomMiddle;
        private bool _BottomRight;
        /// <summary>
        /// True while the last point test fell inside BorderBounds. OnDraw paints the handles only
        /// then.
        /// </summary>
        private bool _IsMouseOver;

        /// <summary>
        /// Offset in millimetres between the pointer and the drag anchor. MouseMove recomputes it
        /// on every move.
        /// </summary>
        private float _DragOffsetX;
        private float _DragOffsetY;

        /// <summary>
        /// Drag-in-progress flags. MouseDown sets at most one per press and MouseUp clears them
        /// all.
        /// </summary>
        private bool _IsTrackingTopLeft;
        private bool _IsTrackingTopMiddle;
        private bool _IsTrackingTopRight;
        private bool _IsTrackingLeftMiddle;
        private bool _IsTrackingRightMiddle;
        private bool _IsTrackingBottomLeft;
        private bool _IsTrackingBottomMiddle;
        private bool _IsTrackingBottomRight;
        private bool _IsMoving;

        /// <summary>
        /// Side length in millimetres of each square resize handle. Every Get...ScaleRect method
        /// uses it.
        /// </summary>
        private float ScaleRectLength = 2.5f;

        //Declared for Moving this DrawingElementContainered object
        private float _CurrentPosX = float.NaN;
        private float _CurrentPosY = float.NaN;

        //Current position
        private float _CurrentMovingXPos = float.NaN;
        private float _CurrentMovingYPos = float.NaN;

        /// <summary>
        /// Size captured on the press. Resizing adds or subtracts the drag offset from it, not from
        /// the live size.
        /// </summary>
        private float _CurrentWidth = float.NaN;
        private float _CurrentHeight = float.NaN;


        /// <summary>
        /// Constructor for DrawingElementContainer
        /// </summary>
        public LayoutDrawing()
        {
        }

        /// <summary>
        /// Initializes printing values for a layout
        /// </summary>
        /// <param name="helper"></param>
        public void InitializePrinter(PrintHelper helper)
        {
            // The given helper is kept as is, so page margins, orientation and paper size keep
            // whatever values it already holds.
            _helper = helper;
            _helper.DrawingElement = this;
        }

        /// <summary>
        /// Initializes printing values for a layout
        /// </summary>
        public void InitializePrinter()
        {
            // The helper must exist before the setters below, because PageMargins and IsLandscape
            // read and write its PrintDocument.
            _helper = new PrintHelper();
            PageMargins = _helper.PrintDocument.DefaultPageSettings.Margins;
            PrinterPaperSource = new PaperSource();
            Printername = null;
            // Setting orientation also resizes the layout to the default paper size turned
            // sideways.
            IsLandscape = true;
            _helper.DrawingElement = this;
        }

        /// <summary>
        /// Adds a DrawingElement in the Layout Control without BoundsData
        /// </summary>
        /// <param name="element"></param>
        public override void Add(DrawingElement element)
        {
            // Layout is set before the base Add so that it is already in place during the add.
            element.Layout = this;
            base.Add(element);
        }

        /// <summary>
        /// Adds a DrawingElement in the Layout Control
        /// </summary>
        /// <param name="element"></param>
        /// <param name="containerData"></param>
        protected override void Add(DrawingElement element, object containerData)
        {
            element.Layout = this;
            base.Add(element, containerData);
        }

        /// <summary>
        /// Get drawing context
        /// </summary>
        public DrawingContext DrawingContext
        {
            get
            {
                return _context;
            }
        }

        //Converts a device point to the client space
        public PointF ConvertToClient(Point devicePoint)
        {
            // PointToClient is applied first, so devicePoint is in screen coordinates. The
            // transform then turns client pixels into millimetres at the control's DPI.
            Point cp = DrawingSurface.DrawingControl.PointToClient(devicePoint);
            PointF[] ps = new PointF[] { cp };
            using (Graphics graphics = DrawingSurface.DrawingControl.CreateGraphics())
            {
                // The result is in page millimetres without zoom, because this Graphics has no
                // ScaleTransform.
                graphics.PageUnit = GraphicsUnit.Millimeter;
                GraphicsHelper.TransformPoints(graphics, CoordinateSpace.Page, CoordinateSpace.Device, ps);
            }
            return ps[0];
        }

        /// <summary>
        /// used to draw on grpahics -device space
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="rect"></param>
        public void DrawOn(System.Drawing.Graphics g, System.Drawing.RectangleF rect, System.Drawing.Drawing2D.CoordinateSpace coordinateSpace)
        {
            // Wraps the raw Graphics in a new DrawingContext built from only the Graphics.
            DrawOn(new DrawingContext(g), rect, coordinateSpace);
        }

        //Backwards compatible version of above
        /// <summary>
        /// used to draw on grpahics - device space
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="rect"></param>
        public void DrawOn(Graphics g, RectangleF rect)
        {
            // Treats rect as device pixels, which keeps the earlier two-argument meaning.
            DrawOn(g, rect, System.Drawing.Drawing2D.CoordinateSpace.Device);
        }
        /// <summary>
        /// used to draw on graphics with the specified DrawingContext and CoordinateSpace in which the rect Argument is in
        /// </summary>
        /// <param name="c"></param>
        /// <param name="rect"></param>
        /// <param name="coordinateSpace"></param>
        public virtual void DrawOn(DrawingContext c, System.Drawing.RectangleF rect, System.Drawing.Drawing2D.CoordinateSpace coordinateSpace)
        {
            // Only on-screen drawing is switched to HighSpeed smoothing. Printer and snapshot
            // contexts keep the quality settings their caller chose.
            if (!c.IsPrinter && !c.IsSnapshot)
            {
                c.graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

            }
            //define page unit as Millimeter conversions
            _context = c;
            // The state is saved before the unit and zoom change, so the finally block can undo
            // both before the message overlay is drawn.
            GraphicsState state = c.graphics.Save();
            c.graphics.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
            // Zoom is applied on top of millimetre units. TransformPoints below therefore gives
            // rect in zoomed page millimetres. For example, at ZoomFactor 2 a 100 px wide rect
            // maps to half as many millimetres as at zoom 1.
            c.graphics.ScaleTransform(c.ZoomFactor, c.ZoomFactor);
            try
            {
                //Converts the point of the rect object in the designated CoordinateSpace
                PointF[] pts = new PointF[] { rect.Location, rect.Location + rect.Size };
                // Both corners are converted, not the location plus size, so the width and height
                // come out in page units as well.
                GraphicsHelper.TransformPoints(c.graphics, System.Drawing.Drawing2D.CoordinateSpace.Page, coordinateSpace, pts);
                RectangleF tRect = new System.Drawing.RectangleF(pts[0], new System.Drawing.SizeF(pts[1].X - pts[0].X, pts[1].Y - pts[0].Y));

                //This means the clear must be handled by BackgroundColor
                if (!base.BackgroundColor.Equals(Color.Transparent))
                {
                    // On a real printer the background is forced to white and never cleared. The
                    // screen colour is remembered only on the first print pass, so repeated passes
                    // cannot overwrite it with white.
                    if (c.IsPrinter && !c.IsSnapshot)
                    {
                        if (_BeforePrintingBackgroundColor == Color.Empty)
                            _BeforePrintingBackgroundColor = base.BackgroundColor;
                        base.BackgroundColor = Color.White;
                    }
                    else
                    {
                        // The first draw that is not a printer draw puts the remembered colour
                        // back. This covers both screen and snapshot draws.
                        if (_BeforePrintingBackgroundColor != Color.Empty)
                        {
                            base.BackgroundColor = _BeforePrintingBackgroundColor;
                            _BeforePrintingBackgroundColor = Color.Empty;  
                        }
                        // The clear happens only off the printer path. A Transparent background
                        // skips the clear entirely, so whatever is already on the Graphics shows
                        // through.
                        c.graphics.Clear(base.BackgroundColor);
                    }
                }
                // This return still runs the finally block, so the message overlay is drawn even
                // when the layout itself is off-screen. A printer page under Mono (libgdiplus)
                // reports an empty visible clip, where everything counts as visible.
                if (!c.graphics.VisibleClipBounds.IsEmpty && !c.graphics.IsVisible(tRect))
                    return;// don't draw anything
                // using DrawingContext c, System.Drawing.RectangleF rect set the DrawingBounds
                SetDrawingBounds(tRect, c);

                // This check comes after SetDrawingBounds, so the bounds are still updated for an
                // invisible layout.
                if (IsInvisible())
                    return;
                bool keepgoing;
                // The preparation pass number handed to PrepareDrawing. It starts at 0 and grows
                // by one per pass.
                int level = 0;

                //Removes the elements from the original list and Prepares them for drawing
                List<DrawingElement> elementsToDraw = new List<DrawingElement>(c.IsPrinter ? ThisElementAndBelowPrinting : ThisElementAndBelow);
                List<DrawingElement> elementsRemoved;
                //Prepares the elements of the list and prepares them for drawing
                do
                {
                    elementsRemoved = new List<DrawingElement>();

                    //Prepares this list for drawing sorted by layer and event order
                    foreach (DrawingElement drawingElement in elementsToDraw)
                    {
                        drawingElement.PrepareDrawing(c, level, out keepgoing);
                        if (keepgoing)
                        {
                            elementsRemoved.Add(drawingElement);
                        }
                    }

                    //Next Level to check
                    level++;

                    //Remove the completely prepared objects beforehand
                    foreach (var item in elementsRemoved)
                    {
                        elementsToDraw.Remove(item);
                    }

                }
                while (elementsRemoved.Count != 0);

                //This method decides which Elements will be displayed later
                int start = int.MinValue, end = int.MaxValue;
                DrawZOrder(c, start, ref end);

                //Orders the elements (List) placed on Top by Z Order (Integer)
                _DrawingOnTopList = _DrawingOnTopList.OrderBy(item => item.Value.ZOrder).ToList();

                //Draws the Elements from this Class
                //key is the sourceElement, value is the ElementToDraw
                foreach (KeyValuePair<DrawingElement, DrawingElement> PairOfElements in _DrawingOnTopList)
                {
                    // The element that is drawn on top receives its source element as an argument.
                    PairOfElements.Value.DrawItself(c, PairOfElements.Key);
                }

                // The list is emptied after every draw, so each DrawOn call must queue its on-top
                // requests again.
                _DrawingOnTopList.Clear();
            }
            catch (Exception)
            {
            }

            finally
            {
                // The restore runs before DrawMessage, so the message is never scaled by
                // ZoomFactor. _context stays set for the message and is cleared only afterwards.
                c.graphics.Restore(state);
                DrawMessage(c);
                _context = null;
            }
        }
    
        /// <summary>
        /// Draws the message element above everything else in unzoomed millimetres over
        /// InnerBounds, with no clip. Any exception is swallowed so that a failing message cannot
        /// break painting.
        /// </summary>
        private void DrawMessage(DrawingContext c)
        {
            GraphicsState state = c.graphics.Save();
            try
            {
                // The clip and transform that the layout drawing left behind are dropped, so the
                // message always covers the inner bounds.
                c.graphics.ResetClip();
                c.graphics.ResetTransform();
                c.graphics.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
                if (_MessageElement != null)
                {
                    _MessageElement.SetDrawingBounds(base.InnerBounds, c);
                    _MessageElement.DrawItself(c, null);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                c.graphics.Restore(state);
            }
        }
        //key is the sourceElement, value is the ElementToDraw
        private List<KeyValuePair<DrawingElement, DrawingElement>> _DrawingOnTopList = new List<KeyValuePair<DrawingElement,DrawingElement>>();

        /// <summary>
        /// Draws an Element on top of its source
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="SourceElement"></param>
        /// <param name="ElementToDraw"></param>
        public void DrawOnTop(DrawingContext ctx, DrawingElement SourceElement, DrawingElement ElementToDraw)
        {
            //Adds the Pair of Elements to List where The ElementToDraw will be drawn on top of the SourceElement
            //in this case the scrollbar is the element to be drawn on top
            //scrollbar-DrawingSurface == SourceElement - ElementToDraw
            _DrawingOnTopList.Add(new KeyValuePair<DrawingElement,DrawingElement>(SourceElement, ElementToDraw));
        }

        /// <summary>
        /// Draws an Element on top of its source and holds it there
        /// </summary>
        /// <param name="element"></param>
        public void DrawAndHoldOnTop(DrawingElement element)
        {
            // A fixed ZOrder of 500 places the element above others that use lower values. Adding
            // it as an ordinary child keeps it drawn on every frame until RemoveDrawingFromTop.
            element.ZOrder = 500;
            // The Contains check keeps a repeated call from adding the element twice. The ZOrder
            // is still reset on every call.
            if (!Elements.Contains(element))
            {
                element.Layout = this;
                this.Add(element);
            }
            NeedsRedraw();
        }

        /// <summary>
        /// Removes an Element from Top List and stops Drawing it on top
        /// </summary>
        /// <param name="element"></param>
        public void RemoveDrawingFromTop(DrawingElement element)
        {
            this.Remove(element);
            this.NeedsRedraw();
        }

        /// <summary>
        /// Draws a DrawingElement in the Paint Process
        /// </summary>
        /// <param name="element"></param>
        public void DrawMessage(DrawingElement element)
        {
            // Only one message is held at a time. A new call replaces the previous element.
            _MessageElement = element;
            NeedsRedraw();
        }
        /// <summary>
        /// Clears the Message of the DrawingElement during the Paint Process
        /// </summary>
        public void ClearMessage()
        {
            _MessageElement = null;
            NeedsRedraw();
        }

        /// <summary>
        /// Creates a Bitmap out of this rendering surface
        /// </summary>
        /// <returns>Bitmap</returns>
        public Bitmap CreateBitmap()
        {
            // -1 means the size is taken from the control or the cell bounds. dpi 0 means no
            // scaling and the default bitmap resolution.
            return CreateBitmap(-1, -1, 0);
        }

        /// <summary>
        /// Creates a Bitmap out of this rendering surface with the specified dimensions
        /// </summary>
        /// <param name="width">Width of Bitmap</param>
        /// <param name="height">Height of Bitmap</param>
        /// <returns>Bitmap</returns>
        public Bitmap CreateBitmap(int width, int height)
        {
            return CreateBitmap(width, height, 0);
        }

        /// <summary>
        /// Creates a Bitmap out of this rendering surface with the specified dimensions and a clear backcolor
        /// </summary>
        /// <param name="width">Width of Bitmap</param>
        /// <param name="height">Height of Bitmap</param>
        /// <param name="ClearBackColor">Clear Background Color</param>
        /// <returns>Bitmap</returns>
        public Bitmap CreateBitmap(int width, int height, Color ClearBackColor)
        {
            return CreateBitmap(width, height, 0, ClearBackColor);
        }

        /// <summary>
        /// Create Snapshot with the adjusted dot per inch resolution.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public Bitmap CreateBitmap(int width, int height, int dpi)
        {
            return CreateBitmap(width, height, dpi, Color.White);
        }

        /// <summary>
        /// Create Snapshot with the adjusted dot per inch resolution and clear BackColor.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="dpi"></param>
        /// <param name="ClearBackColor"></param>
        /// <returns></returns>
        public Bitmap CreateBitmap(int width, int height, int dpi, Color ClearBackColor)
        {
            return CreateBitmap(width, height, dpi, true, ClearBackColor);
        }

        /// <summary>
        /// Create Snapshot with the adjusted resolution dots per inch with disabled scaling.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="dpi"></param>
        /// <param name="enableScaling"></param>
        /// <returns></returns>
        public Bitmap CreateBitmap(int width, int height, int dpi, bool enableScaling, Color ClearBackColor)
        {
            // A zero or negative width or height replaces both values. CellBounds are given in
            // millimetres and are converted to pixels at the screen DPI. When no cell bounds are
            // assigned, the control's pixel size is used.
            if (width <= 0 || height <= 0)
            {
                using (Graphics graphics = DrawingSurface.DrawingControl.CreateGraphics())
                {
                    width = DrawingSurface.DrawingControl.Width;
                    height = DrawingSurface.DrawingControl.Height;
                    if (CellBoundsAssigned)
                    {
                        width = (int)GraphicsHelper.MMtoPixel(graphics, CellBounds.Width);
                        height = (int)GraphicsHelper.MMtoPixel(graphics, CellBounds.Height);
                    }
                }
            }
            float ratio = 1f;
            if (dpi != 0 && enableScaling)
                ratio = dpi / 96f;

            Bitmap bmp = new Bitmap((int)(width * ratio), (int)(height * ratio), PixelFormat.Format32bppArgb);
            if (dpi != 0)
            {
                // Setting the resolution also changes the bitmap's millimetres per pixel. That is
                // why the draw below fills the larger bitmap at the same physical size.
                bmp.SetResolution(dpi, dpi);
            }
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                // The clear fills the whole bitmap before the layout draws. A transparent layout
                // background therefore leaves this colour visible.
                graphics.Clear(ClearBackColor);
                // The context is flagged as a snapshot, so DrawOn neither forces a white printer
                // background nor lowers smoothing to HighSpeed.
                DrawingContext c = new DrawingContext(graphics, true);
                c.IsSnapshot = true;
                DrawOn(c, new RectangleF(0, 0, width * ratio, height * ratio), CoordinateSpace.Device);
            }

            return bmp;
        }

        /// <summary>
        /// Saves the drawing into a Bitmap format from rendering surface size
        /// </summary>
        /// <param name="filename">Path or file</param>
        public void SaveAsBitmap(int width, int height, string fileName)
        {
            // The bitmap is disposed after saving. With no format given, Bitmap.Save picks the
            // encoder from the image itself rather than from the file extension.
            using (Bitmap bmp = CreateBitmap(width, height))
            {
                bmp.Save(fileName);
            }
        }

        /// <summary>
        /// Saves the drawing into a Bitmap format from rendering surface size
        /// </summary>
        /// <param name="filename">Path or file</param>
        public void SaveAsBitmap(int width, int height, int dpi, string fileName, ImageFormat format)
        {
            using (Bitmap bmp = CreateBitmap(width, height, dpi))
            {
                bmp.Save(fileName, format);
            }
        }


        /// <summary>
        /// Creates an emf vector metafile out of this graphic with the visible height and width and Clears the background
        /// </summary>
        /// <param name="filepath">Desired path</param>
        /// <returns>Image or null as result</returns>
        public Image CreateVectorImage(string filepath, Color ClearBackColor)
        {
            // A null or empty filepath makes the overload below record into memory and return the
            // live metafile.
            return CreateVectorImage(filepath, -1, -1, ClearBackColor);
        }

        /// <summary>
        /// Creates an emf vector metafile out of this graphic
        /// </summary>
        /// <param name="filepath">Desired path</param>
        /// <param name="width">Desired width</param>
        /// <param name="height">Desired height</param>
        /// <returns>Image or null as result</returns>
        public Metafile CreateVectorImage(string filepath, int width, int height, Color ClearBackColor)
        {
            // With no file path the metafile is recorded into this stream and returned to the
            // caller. Otherwise it is written to filepath.
            System.IO.MemoryStream memoryStream = null;
            Metafile metafile = null;
            if (string.IsNullOrEmpty(filepath))
            {
                memoryStream = new System.IO.MemoryStream();
            }
            using (Graphics graphics = DrawingSurface.DrawingControl.CreateGraphics())
            {

                // Same size fallback as CreateBitmap. The values are in pixels, matching
                // MetafileFrameUnit.Pixel below.
                if (width <= 0 || height <= 0)
                {
                    width = DrawingSurface.DrawingControl.Width;
                    height = DrawingSurface.DrawingControl.Height;
                    if (CellBoundsAssigned)
                    {
                        width = (int)GraphicsHelper.MMtoPixel(graphics, CellBounds.Width);
                        height = (int)GraphicsHelper.MMtoPixel(graphics, CellBounds.Height);
                    }
                }
                Rectangle bounds = new Rectangle(0, 0, width, height);
                Metafile metafile1 = null;
                if (memoryStream != null)
                {
                    // The screen HDC is used as the reference device, so the frame size in pixels
                    // follows the screen DPI. The HDC stays acquired until ReleaseHdc below, after
                    // drawing finishes.
                    metafile1 = new Metafile(memoryStream, graphics.GetHdc(), bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }
                else
                {
                    metafile1 = new Metafile(filepath, graphics.GetHdc(), bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }

                // The metafile only finishes recording once this Graphics is disposed. It must be
                // disposed before the metafile is disposed or returned.
                Graphics imageGraphics = Graphics.FromImage(metafile1);
                imageGraphics.Clear(ClearBackColor);

                DrawingContext c = new DrawingContext(imageGraphics, true);
                c.IsSnapshot = true;
                DrawOn(c, new RectangleF(0, 0, width, height), CoordinateSpace.Device);
                imageGraphics.Dispose();
                if (memoryStream == null)
                {
                    // Disposing the file-backed metafile closes the file. The method then reopens
                    // the file below and returns the reopened metafile.
                    metafile1.Dispose();
                }
                else
                {
                    metafile = metafile1;
                }
                // ReleaseHdc must pair with the GetHdc above before the Graphics is disposed.
                graphics.ReleaseHdc();
                graphics.Dispose();
            }
            if (memoryStream == null)
            {
                // Reopens the finished file for the caller. The caller owns the returned metafile
                // in both branches.
                metafile = new Metafile(filepath);
            }
            return metafile;
        }

        /// <summary>
        /// Creates Snaspshot in specified ColorTable format, default is 32 bit ARGB and saves to file 
        /// specified by file path string
        /// </summary>
        /// <param name="FilePath">Save file name</param>
        /// <param name="UseVectorGraphics">Defines whether must be saved as vector graphic type file</param>
        /// <param name="ClearBackColor"></param>
        /// <returns>The path of the saved file</returns>
        public string Snapshot(string FilePath, bool UseVectorGraphics, Color ClearBackColor)
        {
            return Snapshot(FilePath, -1, -1, UseVectorGraphics, ClearBackColor);
        }

        /// <summary>
        /// Creates Snaspshot in specified ColorTable format, default is 32 bit ARGB and saves to file 
        /// specified by file path string
        /// </summary>
        /// <param name="FilePath">Save file name</param>
        /// <param name="width">Image width in Px are not MM!!!</param>
        /// <param name="height">Image height in Px are not MM!!!</param>
        /// <param name="UseVectorGraphics">Defines whether must be saved as vector graphic type file</param>
        /// <returns>The path of the saved file</returns>
        public string Snapshot(string FilePath, int width, int height, bool UseVectorGraphics)
        {
            return Snapshot(FilePath, width, height, UseVectorGraphics, Color.White);
        }
        /// <summary>
        /// Creates Snaspshot in specified ColorTable format, default is 32 bit ARGB and saves to file 
        /// specified by file path string
        /// </summary>
        /// <param name="FilePath">Save file name</param>
        /// <param name="width">Image width in Px are not MM!!!</param>
        /// <param name="height">Image height in Px are not MM!!!</param>
        /// <param name="UseVectorGraphics">Defines whether must be saved as vector graphic type file</param>
        /// <param name="ClearBackColor">Clear Background Color</param>
        /// <returns>The path of the saved file</returns>
        public string Snapshot(string FilePath, int width, int height, bool UseVectorGraphics, Color ClearBackColor)
        {
            return Snapshot(FilePath, width, height, 0, UseVectorGraphics, ClearBackColor);
        }
        /// <summary>
        /// Creates Snaspshot in specified ColorTable format, default is 32 bit ARGB and saves to file 
        /// specified by file path string
        /// </summary>
        /// <param name="FilePath">Save file name</param>
        /// <param name="width">Image width in Px</param>
        /// <param name="height">Image height in Px</param>
        /// <param name="dpi">1 Inch = 96 Px Similar to Google Chrome</param>
        /// <param name="UseVectorGraphics">Defines whether must be saved as vector graphic type file</param>
        /// <param name="ClearBackColor">Clear Background Color</param>
        /// <returns>The path of the saved file</returns>
        public string Snapshot(string FilePath, int width, int height, int dpi, bool UseVectorGraphics, Color ClearBackColor)
        {
            if (UseVectorGraphics)
            {
                // The extension check is case-sensitive and compares the exact text. A path such
                // as "x.EMF" therefore becomes "x.EMF.emf".
                if (!String.IsNullOrEmpty(FilePath))
                {
                    string ext = System.IO.Path.GetExtension(FilePath);
                    if (string.IsNullOrEmpty(ext) || !ext.Equals(".emf"))
                        FilePath += ".emf";
                }
                // With an empty FilePath the image stays in memory and no file is written, but the
                // method still returns that empty path.
                Metafile metafile = CreateVectorImage(FilePath, width, height, ClearBackColor);
                if (metafile == null)
                {
                    metafile = new Metafile(FilePath);
                }
                // The metafile goes to the clipboard as an enhanced metafile tied to the control's
                // window handle, and is disposed here afterwards.
                ClipboardMetafileHelper.PutEnhMetafileOnClipboard(DrawingSurface.DrawingControl.Handle, metafile);
                metafile.Dispose();
            }
            else
            {
                // The bitmap branch always saves to a file. Any extension other than exactly
                // ".bmp" gets ".bmp" appended.
                using (Bitmap bmp = CreateBitmap(width, height, dpi, ClearBackColor))
                {
                    string ext = System.IO.Path.GetExtension(FilePath);
                    if (string.IsNullOrEmpty(ext) || !ext.Equals(".bmp"))
                        FilePath += ".bmp";
                    bmp.Save(FilePath);
                    // The same bitmap is also placed on the clipboard before it is disposed.
                    Clipboard.SetImage(bmp);
                }
            }
            return FilePath;
        }

        public bool EnableScalableLayout
        {
            get
            {
                return _EnableScalableLayout;
            }

            set
            {
                _EnableScalableLayout = value;
            }
        }
        /// <summary>
        /// Gets the top left Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetTopLeftScaleRect()
        {
            // The handles sit inside BorderBounds, flush with the corners and edge centres, each
            // ScaleRectLength millimetres square.
            return new RectangleF { X = BorderBounds.X, Y = BorderBounds.Y, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the top middle Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetTopMiddleScaleRect()
        {
            return new RectangleF { X = BorderBounds.GetCenterPoint().X - ScaleRectLength / 2, Y = BorderBounds.Y, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the top right Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetTopRightScaleRect()
        {
            return new RectangleF { X = BorderBounds.Right - ScaleRectLength, Y = BorderBounds.Y, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the left middle Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetLeftMiddleScaleRect()
        {
            PointF point = BorderBounds.GetCenterPoint();
            return new RectangleF { X = BorderBounds.Left, Y = point.Y - ScaleRectLength / 2, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the right middle Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetRightMiddleScaleRect()
        {
            PointF point = BorderBounds.GetCenterPoint();
            return new RectangleF { X = BorderBounds.Right - ScaleRectLength, Y = point.Y - ScaleRectLength / 2, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the bottom left Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetBottomLeftScaleRect()
        {
            return new RectangleF { X = BorderBounds.X, Y = BorderBounds.Bottom - ScaleRectLength, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the bottom middle Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetBottomMiddleScaleRect()
        {
            return new RectangleF { X = BorderBounds.GetCenterPoint().X - ScaleRectLength / 2, Y = BorderBounds.Bottom - ScaleRectLength, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        /// <summary>
        /// Gets the bottom right Rectangle of this Layout to Scale it
        /// </summary>
        /// <returns></returns>
        public RectangleF GetBottomRightScaleRect()
        {
            return new RectangleF { X = BorderBounds.Right - ScaleRectLength, Y = BorderBounds.Bottom - ScaleRectLength, Height = ScaleRectLength, Width = ScaleRectLength };
        }

        //This is for testing the surrond of the whole DrawingElement
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Pointer positions arrive relative to the visible area, so they are shifted by its
            // origin to compare with BorderBounds.
            float xShiftPos = ctx.X;
            float yShiftPos = ctx.Y;
            if (base.VisibleArea != null)
            {
                xShiftPos = xShiftPos + base.VisibleArea.Value.X;
                yShiftPos = yShiftPos + base.VisibleArea.Value.Y;
            }
            // This is an iterator, so the flags below change only when a caller enumerates the
            // results, not when the method is called.
            _IsMouseOver = false;

            if (EnableScalableLayout)
            {
                if (BorderBounds.Contains(xShiftPos, yShiftPos))
                {
                    _IsMouseOver = true;
                }
                // The handle flags are cleared on every test, so only handles under the current
                // point stay set.
                _TopLeft = false;
                _TopMiddle = false;
                _TopRight = false;
                _LeftMiddle = false;
                _RightMiddle = false;
                _BottomLeft = false;
                _BottomMiddle = false;
                _BottomRight = false;

                RectangleF BorderBoundsT = base.BorderBounds;
                RectangleF topLeftRect = GetTopLeftScaleRect();
                RectangleF topMiddleRect = GetTopMiddleScaleRect();
                RectangleF topRightRect = GetTopRightScaleRect();
                RectangleF leftMiddleRect = GetLeftMiddleScaleRect();
                RectangleF rightMiddleRect = GetRightMiddleScaleRect();
                RectangleF bottomLeftRect = GetBottomLeftScaleRect();
                RectangleF bottomMiddleRect = GetBottomMiddleScaleRect();
                RectangleF bottomRightRect = GetBottomRightScaleRect();

                // The checks are not exclusive. On a small layout the rectangles overlap, and one
                // point can set several flags and yield several results.
                if (topLeftRect.Contains(xShiftPos, yShiftPos))
                {
                    _TopLeft = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (topMiddleRect.Contains(xShiftPos, yShiftPos))
                {
                    _TopMiddle = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (topRightRect.Contains(xShiftPos, yShiftPos))
                {
                    _TopRight = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (leftMiddleRect.Contains(xShiftPos, yShiftPos))
                {
                    _LeftMiddle = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (rightMiddleRect.Contains(xShiftPos, yShiftPos))
                {
                    _RightMiddle = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (bottomLeftRect.Contains(xShiftPos, yShiftPos))
                {
                    _BottomLeft = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (bottomMiddleRect.Contains(xShiftPos, yShiftPos))
                {
                    _BottomMiddle = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (bottomRightRect.Contains(xShiftPos, yShiftPos))
                {
                    _BottomRight = true;
                    yield return new PointTestResult(this, 0, 1);
                }

                PointF point = new PointF(xShiftPos, yShiftPos);
                //check outline of the DrawingElementContainer
                double topInnerLine = AuxMath.DistancePointToLine(new PointF(topLeftRect.Right, topLeftRect.Y),
                                                                new PointF(topRightRect.X, topRightRect.Y), point);

                double leftInnerLine = AuxMath.DistancePointToLine(new PointF(topLeftRect.X, topLeftRect.Bottom),
                                                                new PointF(bottomLeftRect.X, bottomLeftRect.Y), point);

                double rightInnerLine = AuxMath.DistancePointToLine(new PointF(topRightRect.Right, topRightRect.Bottom),
                                                                new PointF(bottomRightRect.Right, bottomRightRect.Y), point);

                double bottomInnerLine = AuxMath.DistancePointToLine(new PointF(bottomLeftRect.Right, bottomLeftRect.Bottom),
                                                                new PointF(bottomRightRect.X, bottomRightRect.Bottom), point);

                // A point within 2 mm of any of those lines counts as a hit. Unlike the handles,
                // such a hit does not pick an edge to drag.
                if (topInnerLine < 2 || leftInnerLine < 2 || rightInnerLine < 2 || bottomInnerLine < 2)
                {
                    yield return new PointTestResult(this, 0, 1);
                }
            }
            // Results from the container always follow, so children remain hit-testable when
            // scaling is on.
            foreach (var result in base.PointTest(ctx))
            {
                yield return result;
            }
        }
        /// <summary>
        /// Handle draw routines
        /// </summary>
        /// <param name="c"></param>
        protected override void OnDraw(DrawingContext c)
        {
            // The base drawing runs first so the handles are painted over the content.
            base.OnDraw(c);
            if (EnableScalableLayout && _IsMouseOver)
            {
                //We're in a status of ResizingStatus
                RectangleF topLeftRect = GetTopLeftScaleRect();
                RectangleF topMiddleRect = GetTopMiddleScaleRect();
                RectangleF topRightRect = GetTopRightScaleRect();
                RectangleF leftMiddleRect = GetLeftMiddleScaleRect();
                RectangleF rightMiddleRect = GetRightMiddleScaleRect();
                RectangleF bottomLeftRect = GetBottomLeftScaleRect();
                RectangleF bottomMiddleRect = GetBottomMiddleScaleRect();
                RectangleF bottomRightRect = GetBottomRightScaleRect();

                c.graphics.FillRectangle(Brushes.White, topLeftRect);
                c.graphics.FillRectangle(Brushes.White, topMiddleRect);
                c.graphics.FillRectangle(Brushes.White, topRightRect);
                c.graphics.FillRectangle(Brushes.White, leftMiddleRect);
                c.graphics.FillRectangle(Brushes.White, rightMiddleRect);
                c.graphics.FillRectangle(Brushes.White, bottomLeftRect);
                c.graphics.FillRectangle(Brushes.White, bottomMiddleRect);
                c.graphics.FillRectangle(Brushes.White, bottomRightRect);
            }
        }

        /// <summary>
        /// Resize if Tracking
        /// </summary>
        /// <param name="e"></param>
        /// <param name="mousePosMm"></param>
        /// <param name="IsSender"></param>
        /// <param name="mouseState"></param>
        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            // Same visible-area shift as in PointTest, so the press point lines up with the
            // anchors taken from XPos and YPos.
            float xShiftPos = mousePosMm.X;
            float yShiftPos = mousePosMm.Y;
            if (base.VisibleArea != null)
            {
                xShiftPos = xShiftPos + base.VisibleArea.Value.X;
                yShiftPos = yShiftPos + base.VisibleArea.Value.Y;
            }
            if (e.Button == MouseButtons.Left)
            {
                // A corner is checked before the middle handles. If handles overlap, the first
                // flag in this order decides the drag.
                if (_TopLeft)
                {
                    _IsTrackingTopLeft = true;
                    // The anchor is taken only if no drag is active. A second press before MouseUp
                    // keeps the first anchor.
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos;
                        _CurrentPosY = YPos;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_TopMiddle)
                {
                    _IsTrackingTopMiddle = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos;
                        _CurrentPosY = YPos;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_TopRight)
                {
                    _IsTrackingTopRight = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        // Right-side handles anchor on the right edge, so the drag offset is how
                        // far that edge moves.
                        _CurrentPosX = XPos + Width;
                        _CurrentPosY = YPos;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_LeftMiddle)
                {
                    _IsTrackingLeftMiddle = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos;
                        _CurrentPosY = YPos;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_RightMiddle)
                {
                    _IsTrackingRightMiddle = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos + Width;
                        _CurrentPosY = YPos;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_BottomLeft)
                {
                    _IsTrackingBottomLeft = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos;
                        _CurrentPosY = YPos + Height;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_BottomMiddle)
                {
                    _IsTrackingBottomMiddle = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos;
                        _CurrentPosY = YPos + Height;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (_BottomRight)
                {
                    _IsTrackingBottomRight = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = XPos + Width;
                        _CurrentPosY = YPos + Height;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;

                    _CurrentWidth = Width;
                    _CurrentHeight = Height;

                    return true;
                }
                else if (EnableScalableLayout)
                {
                    _IsMoving = true;
                    if (float.IsNaN(_CurrentPosX))
                    {
                        _CurrentPosX = base.ToRelXPos(xShiftPos);
                        _CurrentPosY = base.ToRelYPos(yShiftPos);

                        _CurrentMovingXPos = this.XPos;
                        _CurrentMovingYPos = this.YPos;
                    }

                    _DragOffsetX = xShiftPos - _CurrentPosX;
                    _DragOffsetY = yShiftPos - _CurrentPosY;
                    return true;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right press is consumed here, and the popup menu is requested on MouseUp.
                return true;
            }


            return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

        /// <summary>
        /// Resize if Tracking and MouseLeftbutton is pressed
        /// </summary>
        /// <param name="e"></param>
        /// <param name="mousePosMm"></param>
        /// <param name="IsSender"></param>
        /// <param name="mouseState"></param>
        /// <param name="axis"></param>
        public override bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            // The pointer is made relative with ToRelXPos and ToRelYPos before the visible-area
            // shift, matching the anchor taken when a move starts.
            float xShiftPosMm = base.ToRelXPos(mousePosMm.X);
            float yShiftPosMm = base.ToRelYPos(mousePosMm.Y);

            if (base.VisibleArea != null)
            {
                xShiftPosMm = xShiftPosMm + base.VisibleArea.Value.X;
                yShiftPosMm = yShiftPosMm + base.VisibleArea.Value.Y;
            }
            // The panel size is only an upper bound for resizing. A drag past the opposite edge
            // can leave a zero or negative width or height.
            float maxOuterHeightMm = Layout.GetHeightOfPanel(this);
            float maxOuterWidthMm = Layout.GetWidthOfPanel(this);

            if (_IsMoving)
            {
                // A move keeps the size. The position is the start position plus the pointer
                // offset from the anchor.
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                XPos = _CurrentMovingXPos + _DragOffsetX;
                YPos = _CurrentMovingYPos + _DragOffsetY;

                this.NeedsRedraw();
            }

            if (_IsTrackingTopLeft)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm- _CurrentPosY;

                // The top-left anchor is the old top-left corner. The new position is therefore
                // the pointer itself, and the size shrinks by the same offset.
                XPos = _CurrentPosX + _DragOffsetX;
                YPos = _CurrentPosY + _DragOffsetY;

                // For example, a width of 100 mm with the pointer 10 mm to the right of the anchor
                // gives a width of 90 mm.
                float wMm = _CurrentWidth - _DragOffsetX;
                Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);
                float hMm = _CurrentHeight - _DragOffsetY;
                Height = (hMm <= maxOuterHeightMm ? hMm : maxOuterHeightMm);

                this.NeedsRedraw();
            }
            if (_IsTrackingTopMiddle)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                // Only the top edge moves. X stays at the anchor, which for this handle is the
                // original XPos.
                XPos = _CurrentPosX;
                YPos = _CurrentPosY + _DragOffsetY;

                float wMm = _CurrentWidth;
                Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);
                float hMm = _CurrentHeight - _DragOffsetY;
                Height = (hMm <= maxOuterHeightMm ? hMm : maxOuterHeightMm);

                this.NeedsRedraw();
            }
            if (_IsTrackingTopRight)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                YPos = _CurrentPosY + _DragOffsetY;

                // The anchor is the right edge, so moving right grows the width and the left side
                // stays put.
                float wMm = _CurrentWidth + _DragOffsetX;
                Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);
                float hMm = _CurrentHeight - _DragOffsetY;
                Height = (hMm <= maxOuterHeightMm ? hMm : maxOuterHeightMm);

                this.NeedsRedraw();
            }
            if (_IsTrackingLeftMiddle)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                XPos = _CurrentPosX + _DragOffsetX;

                float wMm = _CurrentWidth - _DragOffsetX;
                Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);

                this.NeedsRedraw();
            }
            if (_IsTrackingRightMiddle)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                float wMm = _CurrentWidth + _DragOffsetX;
                this.Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);

                XPos = XPos;
                this.NeedsRedraw();
            }
            if (_IsTrackingBottomLeft)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                XPos = _CurrentPosX + _DragOffsetX;

                float wMm = _CurrentWidth - _DragOffsetX;
                Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);
                float hMm = _CurrentHeight + _DragOffsetY;
                Height = (hMm <= maxOuterHeightMm ? hMm : maxOuterHeightMm);

                this.NeedsRedraw();
            }
            if (_IsTrackingBottomMiddle)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                float hMm = _CurrentHeight + _DragOffsetY;
                this.Height = (hMm <= maxOuterHeightMm ? hMm : maxOuterHeightMm);
                this.NeedsRedraw();
            }
            if (_IsTrackingBottomRight)
            {
                _DragOffsetX = xShiftPosMm - _CurrentPosX;
                _DragOffsetY = yShiftPosMm - _CurrentPosY;

                float wMm = _CurrentWidth + _DragOffsetX;
                Width = (wMm <= maxOuterWidthMm ? wMm : maxOuterWidthMm);
                float hMm = _CurrentHeight + _DragOffsetY;
                Height = (hMm <= maxOuterHeightMm ? hMm : maxOuterHeightMm);

                this.NeedsRedraw();
            }
            // Hovering over the layout redraws on every move so the handles follow the hover
            // state.
            if (_IsMouseOver)
            {
                this.NeedsRedraw();
            }
            return base.MouseMove(e, mousePosMm, IsSender, mouseState, axis);
        }

        /// <summary>
        /// Reset to original state when mouse not longer in area
        /// </summary>
        /// <param name="e"></param>
        /// <param name="mousePosMm"></param>
        /// <param name="IsSender"></param>
        /// <param name="mouseState"></param>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Right)
            {
                RequestPopupMenu(this);
            }
            // Resets the anchors to NaN so the next press captures fresh ones.
            _CurrentPosX = System.Single.NaN;
            _CurrentPosY = System.Single.NaN;

            _CurrentMovingXPos = System.Single.NaN;
            _CurrentMovingYPos = System.Single.NaN;

            _IsTrackingTopLeft = false;
            _IsTrackingTopMiddle = false;
            _IsTrackingTopRight = false;
            _IsTrackingLeftMiddle = false;
            _IsTrackingRightMiddle = false;
            _IsTrackingBottomLeft = false;
            _IsTrackingBottomMiddle = false;
            _IsTrackingBottomRight = false;
            _IsMoving = false;

            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }
       

        /// <summary>
        /// Used for resetting some values if mouse leaves this drawingElementContainer
        /// </summary>
        public override void MouseLeave()
        {
            // Leaving the layout clears hover state so OnDraw stops painting the handles. Active
            // drag flags are left as they are.
            _TopLeft = false;
            _TopMiddle = false;
            _TopRight = false;
            _LeftMiddle = false;
            _RightMiddle = false;
            _BottomLeft = false;
            _BottomMiddle = false;
            _BottomRight = false;
            _IsMouseOver = false;
            this.NeedsRedraw();
            base.MouseLeave();
        }

        /// <summary>
        /// PrinterName
        /// </summary>
        public string Printername
        {
            get
            {
                return _PrinterName;
            }

            set
            {
                _PrinterName = value;
            }
        }

        /// <summary>
        /// Landscape orientation?
        /// </summary>
        public bool IsLandscape
        {
            get
            {
                // Orientation lives in the helper's default page settings, so it needs
                // InitializePrinter first.
                return _helper.PrintDocument.DefaultPageSettings.Landscape;
            }

            set
            {
                // Changing orientation resizes the layout to the current paper turned to match.
                _helper.PrintDocument.DefaultPageSettings.Landscape = value;
                PaperSize ps = _helper.PrintDocument.DefaultPageSettings.PaperSize;
                SetPaperSize(ps);
            }
        }

        /// <summary>
        /// PaperSize is in hundredths of an inch, and 0.254 converts that to millimetres. For
        /// example, 827 x 1169 gives about 210.1 x 296.9 mm. Landscape swaps width and height.
        /// </summary>
        private void SetPaperSize(PaperSize paperSize)
        {
            if (IsLandscape)
            {
                this.Width = paperSize.Height * 0.254f;
                this.Height = paperSize.Width * 0.254f;
            }
            else
            {
                this.Width = paperSize.Width * 0.254f;
                this.Height = paperSize.Height * 0.254f;
            }
            this.NeedsRedraw();
        }


        /// <summary>
        /// PaperSource
        /// </summary>
        public PaperSource PrinterPaperSource
        {
            get
            {
                return _PaperSource;
            }

            set
            {
                _PaperSource = value;
            }
        }

        /// <summary>
        /// Margins of the page in Mms.
        /// </summary>
        public Margins PageMargins
        {
            get
            {
                return _helper.PrintDocument.DefaultPageSettings.Margins;
            }

            set
            {
                // The margins are stored unchanged, in the units System.Drawing.Printing.Margins
                // uses.
                _helper.PrintDocument.DefaultPageSettings.Margins = value;
            }
        }

        /// <summary>
        /// page size of the Layout
        /// </summary>
        public PaperSize PaperSize
        {
            get
            {
                return _helper.PrintDocument.DefaultPageSettings.PaperSize;
            }

            set
            {
                // Setting the paper also resizes the layout to it in the current orientation.
                _helper.PrintDocument.DefaultPageSettings.PaperSize = value;
                SetPaperSize(value);
            }
        }


        private PrintHelper _helper;
        private DrawingContext _context;
        private DrawingElement _MessageElement;
        private string _PrinterName;
        private PaperSource _PaperSource;

        /// <summary>
        /// This method is called if a container's width/height has changed while laying the components out
        /// </summary>
        public abstract void InvalidateLayout(DrawingElement SourceElement);

        /// <summary>
        /// This method is called by a drawingElementContainer to determine its size (e.g., with minimum height)
        /// </summary>
        /// <param name="element"></param>
        public abstract void RecalculateLayout(DrawingContext ctx, DrawingElement element);

        /// <summary>
        /// This method is called by a drawingElementContainer to determine its height in millimeters (e.g., depending on dock style)
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public abstract float GetHeightOfPanel(DrawingElement element);

        /// <summary>
        /// This method is called by a drawingElementContainer to determine its width in millimeters (e.g., depending on dock style)
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public abstract float GetWidthOfPanel(DrawingElement element);

        /// <summary>
        /// Start to init the layout.
        /// </summary>
        public abstract void BeginInit();
        
        /// <summary>
        /// End to init the layout.
        /// </summary>
        public abstract void EndInit();
        
        /// <summary>
        /// True if the layout is initialised.
        /// </summary>
        public abstract bool Init { get; }
        
        /// <summary>
        /// When true, the drawingElementContainers will use the DockStyle property (Orange), otherwise it will call methods like ScrollBarWidth.
        /// </summary>
        public abstract bool UseDockStyle { get; }

        /// <summary>
        /// This property is used by a drawingElementContainer if they use a kind of static layout (e.g., Blueprint or Orange).
        /// </summary>
        public abstract DrawingElementContainer DrawingElement { get; }
    }
}
