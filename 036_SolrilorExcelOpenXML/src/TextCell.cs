/*
 * Builds a cell that holds its text inline in the cell rather than in a shared string table.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;


namespace Solrilor.ExcelOpenXML
{
    public class TextCell : Cell
    {
        public TextCell(string cellReference, string text)
        {
            DataType = CellValues.InlineString;
            CellReference = cellReference;

            //Assign text to cell
            InlineString inlineString = new InlineString();
            Text t = new Text
            {
                Text = text
            };
            // The text must be wrapped in an InlineString, which is where the inline data type
            // reads it from.
            inlineString.Text = t;
            InlineString = inlineString;
        }
    }
}
