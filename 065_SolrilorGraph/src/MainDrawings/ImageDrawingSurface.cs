/*
 * Renders drawing elements offscreen into either an enhanced metafile or a 32-bit bitmap, and can
 * also write the result to disk and put it on the clipboard. The constructor builds a private
 * Drawing sized to the requested pixel area and tied to a control. AddDrawing docks each element
 * to fill that area. RenderToImage then paints the whole drawing once into the chosen target
 * through a snapshot drawing context.
 */
#region

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using CompositingQuality = System.Drawing.Drawing2D.CompositingQuality;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;


#endregion

namespace Solrilor.Graph.MainDrawings
{
  public class ImageDrawingSurface
  {
    int _width;
    int _height;
    bool _useVectorGraphics;
    Drawing _drawing;

    public ImageDrawingSurface(int width, int height, bool useVectorGraphics, Control control)
    {
      _width = width;
      _height = height;
      _useVectorGraphics = useVectorGraphics;

      _drawing = new Drawing();
      _drawing.DrawingControl = control;
      _drawing.Width = _width;
      _drawing.Height = _height;
    }

    public void AddDrawing(DrawingElement element)
    {
      element.DockStyle = Layout.DockStyle.Fill;
      _drawing.Add(element);
    }

    /// <summary>
    /// Passes a null path and dpi 0, so nothing is written to disk and the bitmap is drawn at the
    /// plain width and height.
    /// </summary>
    public Image RenderToImage(Color ClearBackColor, bool copyToClipboard)
    {
      string tmp = null;
      return RenderToImage(ref tmp, 0, ClearBackColor, copyToClipboard);
    }

    /// <summary>
    /// filePath is passed by ref because an extension may be appended, so the caller gets back the
    /// name actually written; dpi only affects the bitmap path.
    /// </summary>
    public Image RenderToImage(ref string filePath, int dpi, Color ClearBackColor, bool copyToClipboard)
    {
      if(_useVectorGraphics)
      {
        MemoryStream _memStream = null;
        Metafile _imageFile = null;

        using(Graphics _graphics = _drawing.DrawingControl.CreateGraphics())
        {
          // Without a path the metafile records into memory; with one it is written straight to
          // that file.
          if(string.IsNullOrEmpty(filePath))
          {
            _memStream = new MemoryStream();
          }
          else
          {
            string fext = Path.GetExtension(filePath);
            // The comparison is case-sensitive, so any extension other than exactly ".emf" gets
            // ".emf" appended after it.
            if(string.IsNullOrEmpty(fext) || (!fext.Equals(".emf")))
            {
              filePath = filePath + ".emf";
            }
          }

          Rectangle _desRect = new Rectangle(0, 0, _width, _height);

          Metafile _metafile = null;
          if(_memStream != null)
          {
            // The control's device context only serves as the metafile's reference device, and it
            // is released once drawing is finished.
            _metafile = new Metafile(_memStream, _graphics.GetHdc(), _desRect, MetafileFrameUnit.Pixel,
                                     EmfType.EmfPlusDual);
          }
          else
          {
            _metafile = new Metafile(filePath, _graphics.GetHdc(), _desRect, MetafileFrameUnit.Pixel,
                                     EmfType.EmfPlusDual);
          }
          using(Graphics metaGraph = Graphics.FromImage(_metafile))
          {
            metaGraph.Clear(ClearBackColor);
            DrawingContext newctx = new DrawingContext(metaGraph, true);
            newctx.IsSnapshot = true;
            // draw into the metafile
            _drawing.DrawOn(newctx, new RectangleF(0, 0, _width, _height), CoordinateSpace.Device);
          }
          // A file-backed metafile is disposed so its contents are completed on disk, then
          // reopened from the file below; the memory-backed one is returned as it is.
          if(_memStream == null)
          {
            _metafile.Dispose();
          }
          else
          {
            _imageFile = _metafile;
          }
          _graphics.ReleaseHdc();
        }

        if(_memStream == null)
        {
          _imageFile = new Metafile(filePath);
        }

        if(copyToClipboard)
        {
          ClipboardMetafileHelper.PutEnhMetafileOnClipboard(_drawing.DrawingControl.Handle, _imageFile);
        }
        return _imageFile;
      }
      float dpirelation = 1.0f;
      if(dpi != 0)
      {
        // Scale relative to 96 dpi: dpi 192 gives 2.0, so a 400 by 300 surface becomes an 800 by
        // 600 bitmap tagged at 192 dpi.
        dpirelation = dpi/96.0f;
      }
      Image image = new Bitmap((int) (_width*dpirelation), (int) (_height*dpirelation), PixelFormat.Format32bppArgb);
      if(dpi != 0)
      {
        ((Bitmap) image).SetResolution(dpi, dpi);
      }
      using(Graphics g = Graphics.FromImage(image))
      {
        g.CompositingQuality = CompositingQuality.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        g.SmoothingMode = SmoothingMode.HighQuality;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

        g.Clear(ClearBackColor);
        DrawingContext ctx = new DrawingContext(g, true);
        ctx.IsSnapshot = true;
        // The target rectangle is scaled by the same ratio, so the drawing is laid out over the
        // enlarged bitmap.
        _drawing.DrawOn(ctx, new RectangleF(0, 0, _width*dpirelation, _height*dpirelation), CoordinateSpace.Device);
      }
      if(!string.IsNullOrEmpty(filePath))
      {
        string fext = Path.GetExtension(filePath);
        // Same case-sensitive extension rule as the metafile path, here with ".bmp".
        if(string.IsNullOrEmpty(fext) || (!fext.Equals(".bmp")))
        {
          filePath = filePath + ".bmp";
        }
        image.Save(filePath, ImageFormat.Bmp);
      }
      if(copyToClipboard)
      {
        Clipboard.SetImage(image);
      }
      return image;
    }
  }
}
