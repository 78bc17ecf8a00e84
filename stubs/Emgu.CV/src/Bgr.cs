// Stand-in for Emgu.CV.Structure.Bgr (Emgu CV is not served): the colour type of a
// blue-green-red 8-bit image.
namespace Emgu.CV.Structure
{
    /// <summary>A blue, green, red colour.</summary>
    public struct Bgr
    {
        public Bgr(double blue, double green, double red)
        {
            Blue = blue;
            Green = green;
            Red = red;
        }

        public double Blue { get; set; }
        public double Green { get; set; }
        public double Red { get; set; }
    }
}
