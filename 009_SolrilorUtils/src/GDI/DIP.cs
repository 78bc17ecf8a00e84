using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Solrilor.Utils.GDI
{

    /// <summary>
    /// Device Independent Pixel.
    /// </summary>
    [TypeConverter(typeof (DIPTypeConverter))]
    public class DIP
    {
        /// <summary>
        /// Horizontal DPI of the screen device context, read once in the static constructor. Every
        /// DIP-to-pixel conversion scales by this value over 96, so a DPI change after startup is
        /// never picked up.
        /// </summary>
        private static readonly float _screenDpi;
        /// <summary>
        /// Font auto-scale factor. It stays (1, 1), which makes the font conversions identity,
        /// until EvaluateDIPForm reports the factor WinForms applied.
        /// </summary>
        private static SizeF _fontAutoScaleSize;

        static DIP()
        {
            _fontAutoScaleSize = new SizeF(1, 1);
            // The DIP value corresponds to a pixel on a monitor 
            // with a resolution of 96 pixels per logical inch 
            // (typical value for the small-font size). 
            // For other font sizes and monitor resolutions, multiply 
            // the DIP value with the appropriate scaling factor. 
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                // Only the horizontal DPI is kept, and vertical conversions reuse it.
                _screenDpi = g.DpiX;
            }
        }

        public DIP()
        {
        }

        public DIP(int dip)
        {
            DIPValue = dip;
        }

        public DIP(float dip)
        {
            DIPValue = dip;
        }

        public DIP(double dip)
        {
            DIPValue = (float) dip;
        }

        public static float ScreenDpi
        {
            get { return _screenDpi; }
        }

        /// <summary>
        /// The value that is scaled and aligned of target monitor DPI independently.
        /// </summary>
        [Browsable(true)]
        public float DIPValue { get; set; }

        /// <summary>
        /// Rounds toward positive infinity, so 10.2 gives 11 and -1.5 gives -1.
        /// </summary>
        public int DIPValueInt
        {
            get { return (int) Math.Ceiling(DIPValue); }
        }

        /// <summary>
        /// The value in pixels on a target monitor.
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public float PixelValue
        {
            // Example: at 144 DPI, 10 DIP is 10*144/96 = 15 pixels. At 96 DPI the value passes
            // through unchanged.
            get { return DIPValue*_screenDpi/96; }
            // Inverse of the getter: 15 pixels at 144 DPI store 10 DIP.
            set { DIPValue = value*96/_screenDpi; }
        }

        /// <summary>
        /// The value in pixels on a target monitor.
        /// </summary>
        public int PixelValueInt
        {
            // A partial pixel counts as a whole one, so 10.5 pixels give 11.
            get { return (int) Math.Ceiling(PixelValue); }
        }

        /// <summary>
        /// An incoming number is taken as a DIP value, not as pixels.
        /// </summary>
        public static implicit operator DIP(int value)
        {
            return new DIP(value);
        }

        public static implicit operator DIP(float value)
        {
            return new DIP(value);
        }

        public static implicit operator DIP(double value)
        {
            return new DIP(value);
        }

        /// <summary>
        /// Converting out yields screen pixels rather than the DIP value: a DIP of 10 at 144 DPI
        /// gives 15. A null DIP throws NullReferenceException here, because the operator
        /// dereferences it.
        /// </summary>
        public static implicit operator int(DIP value)
        {
            return value.PixelValueInt;
        }

        /// <summary>
        /// Same as the int conversion, but without rounding.
        /// </summary>
        public static implicit operator float(DIP value)
        {
            return value.PixelValue;
        }

        /// <summary>
        /// Create DIP from pixels of current screen.
        /// </summary>
        public static DIP FromPixels(int pixels)
        {
            return FromPixels((float) pixels);
        }

        /// <summary>
        /// Create DIP from pixels of current screen.
        /// </summary>
        public static DIP FromPixels(float pixels)
        {
            // Example: 15 pixels at 144 DPI give 15/(144/96) = 10 DIP.
            return new DIP(pixels/(_screenDpi/96));
        }

        /// <summary>
        /// Create DIP size from pixels of current screen.
        /// </summary>
        public static Size FromPixels(Size size)
        {
            // Each axis rounds its DIP value up, so 16 pixels at 144 DPI give 10.67 DIP and store
            // 11.
            return new Size(FromPixels(size.Width).DIPValueInt,
                FromPixels(size.Height).DIPValueInt);
        }

        /// <summary>
        /// Create DIP point from pixels of current screen.
        /// </summary>
        public static Point FromPixels(Point size)
        {
            return new Point(FromPixels(size.X).DIPValueInt,
                FromPixels(size.Y).DIPValueInt);
        }

        /// <summary>
        /// Convert DIP to pixels of current screen.
        /// </summary>
        public static int ToPixels(int dip)
        {
            return new DIP(dip).PixelValueInt;
        }

        /// <summary>
        /// Convert DIP to pixels of current screen.
        /// </summary>
        public static int ToPixels(DIP dip)
        {
            // A null DIP counts as zero pixels instead of throwing.
            if (dip == null)
                return 0;
            return dip.PixelValueInt;
        }

        /// <summary>
        /// Convert DIP to pixels of current screen.
        /// </summary>
        public static int ToPixels(float dip)
        {
            return new DIP(dip).PixelValueInt;
        }

        /// <summary>
        /// Convert DIP padding to pixels of current screen.
        /// </summary>
        public static Padding ToPixels(Padding dipPadding)
        {
            // Each side is rounded up independently.
            return new Padding(
                ToPixels(dipPadding.Left), ToPixels(dipPadding.Top),
                ToPixels(dipPadding.Right), ToPixels(dipPadding.Bottom));
        }

        /// <summary>
        /// Convert DIP size to pixels of current screen.
        /// </summary>
        public static Size ToPixels(Size dipSize)
        {
            return new Size(ToPixels(dipSize.Width), ToPixels(dipSize.Height));
        }

        /// <summary>
        /// Convert DIP to pixels of current screen.
        /// </summary>
        public static float ToPixelsF(float dip)
        {
            return new DIP(dip).PixelValue;
        }

        /// <summary>
        /// Convert DIP to pixels of current screen.
        /// </summary>
        public static float ToPixelsF(DIP dip)
        {
            if (dip == null)
                return 0;
            return dip.PixelValue;
        }

        /// <summary>
        /// Convert DIP point to pixels of current screen.
        /// </summary>
        public static Point ToPixels(Point dipPoint)
        {
            return new Point(ToPixels(dipPoint.X), ToPixels(dipPoint.Y));
        }

        /// <summary>
        /// Convert pixels with a scaling factor to pixels of current screen.
        /// </summary>
        public static SizeF ToPixelsF(float pixels, float sourceDpi)
        {
            // Rescales pixels measured at sourceDpi to the screen: 100 pixels at 96 DPI become 150
            // at 144 DPI. The same value fills both width and height. A sourceDpi of zero makes
            // the factor infinite.
            float factor = ScreenDpi/sourceDpi;
            return new SizeF(pixels*factor, pixels*factor);
        }

        /// <summary>
        /// Convert pixels with a scaling factor to pixels of current screen.
        /// </summary>
        public static Size ToPixels(float pixels, float sourceDpi)
        {
            float factor = ScreenDpi/sourceDpi;
            // Both dimensions round up to whole pixels.
            return new Size((int) Math.Ceiling(pixels*factor),
                (int) Math.Ceiling(pixels*factor));
        }

        /// <summary>
        /// Convert pixels with a scaling factor to pixels of current screen.
        /// </summary>
        public static Size ToPixels(int width, int heigth, float sourceDpi)
        {
            float factor = ScreenDpi/sourceDpi;
            return new Size((int) Math.Ceiling(width*factor),
                (int) Math.Ceiling(heigth*factor));
        }

        /// <summary>
        /// Convert pixels with a scaling factor to pixels of current screen.
        /// </summary>
        public static Size ToPixels(Size size, float sourceDpi)
        {
            float factor = ScreenDpi/sourceDpi;
            return new Size((int) Math.Ceiling(size.Width*factor),
                (int) Math.Ceiling(size.Height*factor));
        }

        /// <summary>
        /// Evaluate font scaling factor and set DIP result.
        /// Should be called at the application startup.
        /// </summary>
        public static void EvaluateFontScaling()
        {
            // Showing the form makes WinForms run font auto-scaling, which calls ScaleControl and
            // stores the factor. Hiding it straight away keeps it off screen.
            var form = new EvaluateDIPForm();
            form.Show();
            form.Hide();
        }

        /// <summary>
        /// Set scale factor of base class.
        /// </summary>
        /// <param name="factor">Font scale factor.</param>
        internal static void SetFontAutoScaleSize(SizeF factor)
        {
            // Overwrites the factor for all later font conversions, so the last form to scale
            // wins.
            _fontAutoScaleSize = factor;
        }

        /// <summary>
        /// Convert DIP font size to font pixels.
        /// </summary>
        /// <param name="dipWidth">Font width in DIP.</param>
        public static int ToFontWidthPixels(int dipWidth)
        {
            return ToFontWidthPixels((float) dipWidth);
        }

        /// <summary>
        /// Convert DIP font size to font pixels.
        /// </summary>
        /// <param name="dipHeight">Font height in DIP.</param>
        public static int ToFontHeightPixels(int dipHeight)
        {
            return ToFontHeightPixels((float) dipHeight);
        }

        /// <summary>
        /// Convert DIP font size to font pixels.
        /// </summary>
        /// <param name="dipWidth">Font width in DIP.</param>
        public static int ToFontWidthPixels(float dipWidth)
        {
            // Uses only the font factor and ignores ScreenDpi. Example: with a factor of 1.25, 10
            // DIP gives Ceiling(12.5) = 13 pixels.
            return (int) Math.Ceiling(dipWidth*_fontAutoScaleSize.Width);
        }

        /// <summary>
        /// Convert DIP font size to font pixels.
        /// </summary>
        /// <param name="dipHeight">Font height in DIP.</param>
        public static int ToFontHeightPixels(float dipHeight)
        {
            return (int) Math.Ceiling(dipHeight*_fontAutoScaleSize.Height);
        }

        /// <summary>
        /// Convert DIP font size to font pixels.
        /// </summary>
        /// <param name="dipSize">Font size in DIP.</param>
        public static Size ToFontPixels(Size dipSize)
        {
            return new Size(ToFontWidthPixels(dipSize.Width),
                ToFontHeightPixels(dipSize.Height));
        }

        /// <summary>
        /// Convert DIP font size to font pixels.
        /// </summary>
        /// <param name="dipSize">Font size in DIP.</param>
        public static SizeF ToFontPixels(SizeF dipSize)
        {
            // Float variant, so nothing is rounded.
            return new SizeF(dipSize.Width*_fontAutoScaleSize.Width,
                dipSize.Height*_fontAutoScaleSize.Height);
        }

        public override string ToString()
        {
            return string.Format("DIP: {0} Pixels: {1}", DIPValue, PixelValue);
        }

    }

    /// <summary>
    /// Both axes start as zero DIP, so ToPixels never meets a null axis unless a caller assigns
    /// one.
    /// </summary>
    public class DIPPoint
    {
        public DIP X
        {
            get;
            set;
        } = new DIP();

        public DIP Y
        {
            get;
            set;
        } = new DIP();

        public DIPPoint()
        {
        }

        public DIPPoint(float xDip, float yDip)
        {
            // Each float becomes a new DIP through the implicit operator, so the axes never share
            // an instance.
            X = xDip;
            Y = yDip;
        }

        public static DIPPoint FromPixels(PointF point)
        {
            return new DIPPoint(DIP.FromPixels(point.X).DIPValue, DIP.FromPixels(point.Y).DIPValue);
        }

        public static DIPPoint FromPixels(Point point)
        {
            return new DIPPoint(DIP.FromPixels(point.X).DIPValue, DIP.FromPixels(point.Y).DIPValue);
        }

        public static Point ToPixels(DIPPoint point)
        {
            if (point == null)
                return Point.Empty;
            // A null point gives Point.Empty, and each axis rounds up independently.
            return new Point(point.X.PixelValueInt, point.Y.PixelValueInt);
        }

        public static Point ToPixels(int xDip, int yDip)
        {
            return new Point(DIP.ToPixels(xDip), DIP.ToPixels(yDip));
        }

        public static PointF ToPixelsF(DIPPoint point)
        {
            if (point == null)
                return PointF.Empty;
            return new PointF(point.X.PixelValue, point.Y.PixelValue);
        }

        public static PointF ToPixelsF(float xDip, float yDip)
        {
            return new PointF(DIP.ToPixelsF(xDip), DIP.ToPixelsF(yDip));
        }
    }

    /// <summary>
    /// All four components start at zero DIP, so a default instance converts to an empty rectangle.
    /// </summary>
    public class DIPRectangle
    {
        public DIP X 
        { 
            get; 
            set; 
        } = new DIP();

        public DIP Y 
        { 
            get; 
            set; 
        } = new DIP();

        public DIP Width 
        {
            get;
            set;
        } = new DIP();

        public DIP Height 
        { 
            get; 
            set; 
        } = new DIP();

        public DIPRectangle()
        {
        }

        public DIPRectangle(float xDip, float yDip, float widthDip, float heightDip)
        {
            X = xDip;
            Y = yDip;
            Width = widthDip;
            Height = heightDip;
        }

        public DIPPoint Point
        {
            // Returns a new DIPPoint, so changing it leaves this rectangle unchanged.
            get { return new DIPPoint(X.DIPValue, Y.DIPValue); }
        }

        public DIPSize Size
        {
            get { return new DIPSize(Width.DIPValue, Height.DIPValue); }
        }

        public static DIPRectangle FromPixels(RectangleF rectangle)
        {
            return new DIPRectangle(DIP.FromPixels(rectangle.X).DIPValue, DIP.FromPixels(rectangle.Y).DIPValue,
                DIP.FromPixels(rectangle.Width).DIPValue, DIP.FromPixels(rectangle.Height).DIPValue);
        }

        public static DIPRectangle FromPixels(Rectangle rectangle)
        {
            return new DIPRectangle(DIP.FromPixels(rectangle.X).DIPValue, DIP.FromPixels(rectangle.Y).DIPValue,
                DIP.FromPixels(rectangle.Width).DIPValue, DIP.FromPixels(rectangle.Height).DIPValue);
        }

        public static Rectangle ToPixels(DIPRectangle rectangle)
        {
            if (rectangle == null)
                return Rectangle.Empty;
            // Each component is rounded up separately, so Right is not computed from rounded
            // values.
            return new Rectangle(rectangle.X.PixelValueInt, rectangle.Y.PixelValueInt,
                rectangle.Width.PixelValueInt, rectangle.Height.PixelValueInt);
        }

        public static Rectangle ToPixels(int xDip, int yDip, int widthDip, int heightDip)
        {
            return new Rectangle(DIP.ToPixels(xDip), DIP.ToPixels(yDip),
                DIP.ToPixels(widthDip), DIP.ToPixels(heightDip));
        }

        public static RectangleF ToPixelsF(DIPRectangle rectangle)
        {
            if (rectangle == null)
                return RectangleF.Empty;
            return new RectangleF(rectangle.X.PixelValue, rectangle.Y.PixelValue,
                rectangle.Width.PixelValue, rectangle.Height.PixelValue);
        }

        public static RectangleF ToPixelsF(float xDip, float yDip, float widthDip, float heightDip)
        {
            return new RectangleF(DIP.ToPixelsF(xDip), DIP.ToPixelsF(yDip),
                DIP.ToPixelsF(widthDip), DIP.ToPixelsF(heightDip));
        }
    }

    public class DIPSize
    {
        public DIP Width 
        {
            get;
            set;
        } = new DIP();

        public DIP Height 
        { 
            get; 
            set; 
        } = new DIP();

        public DIPSize()
        {
        }

        public DIPSize(float widthDip, float heightDip)
        {
            Width = widthDip;
            Height = heightDip;
        }

        public static DIPSize FromPixels(SizeF size)
        {
            return new DIPSize(DIP.FromPixels(size.Width).DIPValue, DIP.FromPixels(size.Height).DIPValue);
        }

        public static DIPSize FromPixels(Size size)
        {
            return new DIPSize(DIP.FromPixels(size.Width).DIPValue, DIP.FromPixels(size.Height).DIPValue);
        }

        public static Size ToPixels(DIPSize size)
        {
            if (size == null)
                return Size.Empty;
            return new Size(size.Width.PixelValueInt, size.Height.PixelValueInt);
        }

        public static Size ToPixels(int widthDip, int heightDip)
        {
            return new Size(DIP.ToPixels(widthDip), DIP.ToPixels(heightDip));
        }

        public static SizeF ToPixelsF(DIPSize size)
        {
            if (size == null)
                return SizeF.Empty;
            return new SizeF(size.Width.PixelValue, size.Height.PixelValue);
        }

        public static SizeF ToPixelsF(float widthDip, float heightDip)
        {
            return new SizeF(DIP.ToPixelsF(widthDip), DIP.ToPixelsF(heightDip));
        }
    }

    /// <summary>
    /// Lets a property grid edit a DIP as its DIP number, not as pixels.
    /// </summary>
    public class DIPTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof (string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
            object value)
        {
            if (value is string)
            {
                // Text that fails to parse yields a DIP of 0 rather than an error. Parsing uses
                // the current culture, not the culture argument.
                float.TryParse(value.ToString(), out float floatValue);
                return new DIP(floatValue);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
            object value, Type destinationType)
        {
            if (destinationType == typeof (string))
                return ((DIP) value).DIPValue.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
