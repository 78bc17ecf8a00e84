/*
 * Holds either an icon or an image, with an optional size that overrides the natural one. Size
 * prefers that explicit size, then the icon's, then the image's, and DrawImage draws whichever
 * source is held, stretched into the given bounds.
 */
using System.Drawing;
namespace Solrilor.Controls.Table.Nodes;
public class ImageWrapper
{
    private Icon? _icon;
    private Image? _image;
    private Size? _size;
    public ImageWrapper(Icon icon)
    {
        _icon = icon;
    }
    public ImageWrapper(Icon icon, Size size) : this(icon)
    {
        _size = size;
    }
    public ImageWrapper(Image image)
    {
        _image = image;
    }
    public ImageWrapper(Image image, Size size) : this(image)
    {
        _size = size;
    }

    public Size Size
    {
        get
        {
            if (_size.HasValue)
                return _size.Value;
            return _icon != null ? _icon.Size : _image!.Size;
        }
    }
    public void DrawImage(Graphics g, Rectangle bounds)
    {
        if (_icon != null)
        {
            g.DrawIcon(_icon, bounds);
        }
        else
        {
            g.DrawImage(_image!, bounds);
        }
    }
}
