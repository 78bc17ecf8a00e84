namespace Solrilor.Utils.GDI
{
    /// <summary>
    /// Unit of a UnitScalar. Callers use several spellings of the same unit; each alias has the
    /// value of the unit it names (Pixel is a device unit).
    /// </summary>
    public enum Unit
    {
        DeviceUnit,
        Inches,
        Millimeters,
        Twip,
        /// <summary>1/72 inch.</summary>
        Point,
        /// <summary>Device independent pixel, 1/96 inch.</summary>
        DIP,
        Centimeter,

        Pixel = DeviceUnit,
        PIXEL = DeviceUnit,
        PIXELS = DeviceUnit,
        Inch = Inches,
        Millimeter = Millimeters,
        Millimetre = Millimeters,
        Mmilimeter = Millimeters,
        MILLIMETER = Millimeters,
        mm = Millimeters,
    }

    /// <summary>
    /// Colours used when drawing text in the disabled state.
    /// </summary>
    public interface IColorPalette
    {
        System.Drawing.Color DisabledText { get; }
    }
}
