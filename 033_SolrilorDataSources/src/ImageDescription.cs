/*
 * Holds an image either as a file path with a display size, or as encoded bytes with their format.
 * Each constructor fills one pair and leaves the other at its default, so readers have to check
 * which pair is set. The parameterless constructor leaves path, format and data null and ImageSize
 * empty.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace Solrilor.DataSources
{
    public class ImageDescription
    {
        private string _filepath;
        private ImageFormat _format;
        private byte[] _data;
        private SizeF _imageSize = SizeF.Empty;

        public ImageDescription() { }
        public ImageDescription(string filepath, SizeF imageSize)
        {
            this.Filepath = filepath;
            this.ImageSize = imageSize;
        }

        public ImageDescription(ImageFormat format, byte[] data)
        {
            this.Format = format;
            this.Data = data;
        }

        public string Filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }

        public SizeF ImageSize
        {
            get { return _imageSize; }
            set { _imageSize = value; }
        }

        public ImageFormat Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

    }
}
