/*
 * An inline-text cell that keeps TextCell's content and replaces its style index with 11.
 */
using DocumentFormat.OpenXml;

namespace Solrilor.ExcelOpenXML
{
    public class HeaderCell : TextCell
    {
        public HeaderCell(string cellReference, string text)
            : base(cellReference, text)
        {

            StyleIndex = (UInt32Value)11U;
        }
    }
}
