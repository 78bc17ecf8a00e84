/*
 * Holds one shared case-insensitive pattern for a self-closing alignment tag with content.
 */
using System.Text.RegularExpressions;

namespace Solrilor.TextEditor
{
	public class RegexUtils
	{
		public static Regex AlignmentTag = new Regex("<\\s*alignment\\s*[^<^>]+\\s*/\\s*>", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
	}
}
