using System.Drawing;

namespace Solrilor.Utils
{
    /// <summary>
    /// A control that renders itself as an image (bitmap or vector), in memory or into a file.
    /// </summary>
    public interface ISnapshot
    {
        /// <summary>Image of the size the control has on screen.</summary>
        Image GetSnapshot(bool useVector, int dpi);

        Image GetSnapshot(int width, int height, int dpi, bool useVector);

        /// <summary>Writes the image of the on-screen size; returns the path written.</summary>
        string Snapshot(string filePath, int dpi, bool useVector);

        string Snapshot(string filePath, int width, int height, int dpi, bool useVector);
    }
}
