/*
 * Builds markup tag strings for alignment, links and images by inserting values into fixed format
 * strings as given.
 */
namespace Solrilor.TextEditor
{
    public class DocumentTags
    {
        public const string AlignmentFormat = "<alignment value=\"{0}\" />";
        public const string LinkFormat = "<a href=\"{0}\">{1}</a>";
        public const string ImageFormat = "<image id=\"{0}\" />";

        public static string GetAlignmentFormat(LineAlignment alignment)
        {
            return string.Format(AlignmentFormat, alignment.ToString());
        }

        /// <summary>
        /// The parameter order is swapped relative to the format, e.g. ("docs", "x") gives &lt;a
        /// href="x"&gt;docs&lt;/a&gt;.
        /// </summary>
        public static string GetLinkFormat(string text, string link)
        {
            return string.Format(LinkFormat, link, text);
        }

        public static string GetImageFormat(int imageId)
        {
            return string.Format(ImageFormat, imageId);
        }
    }
}
