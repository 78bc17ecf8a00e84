using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    /// <summary>
    /// Shows the picture of an image tag <c>&lt;img src="path"&gt;</c> (as the editor inserts them
    /// into comments) in place of the tag's text. Relative paths are taken from the experiment
    /// folder.
    /// </summary>
    public class ImageElementGenerator : VisualLineElementGenerator
    {
        static readonly Regex ImageRegex = new Regex("<img src=\"([^\"]*)\">", RegexOptions.IgnoreCase);

        TextView _textView;
        string _basePath;

        public ImageElementGenerator(TextView textView, string basePath)
        {
            _textView = textView;
            _basePath = basePath;
        }

        /// <summary>
        /// The first image tag from the offset to the end of its line.
        /// </summary>
        Match FindMatch(int startOffset)
        {
            TextDocument document = _textView.Document;
            int endOffset = document.GetLineByOffset(startOffset).EndOffset;
            return ImageRegex.Match(document.GetText(startOffset, endOffset - startOffset));
        }

        public override int GetFirstInterestedOffset(int startOffset)
        {
            Match m = FindMatch(startOffset);
            return m.Success ? startOffset + m.Index : -1;
        }

        public override VisualLineElement ConstructElement(int offset)
        {
            Match m = FindMatch(offset);
            if (!m.Success || m.Index != 0)
            {
                return null;
            }
            string path = m.Groups[1].Value;
            if (!Path.IsPathRooted(path) && _basePath != null)
            {
                path = Path.Combine(_basePath, path);
            }
            if (!File.Exists(path))
            {
                return null;
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(path);
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            Image image = new Image { Source = bitmap, Width = bitmap.PixelWidth, Height = bitmap.PixelHeight };
            return new InlineObjectElement(m.Length, image);
        }
    }
}
