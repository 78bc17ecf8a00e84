using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Solrilor.ExcelOpenXML
{
    public class NumberCell : Cell
    {
        /// <summary>
        /// The text is stored unchanged and must be a plain number such as "1234.5", with a dot as
        /// decimal separator.
        /// </summary>
        public NumberCell(string cellReference, string text)
        {
            DataType = CellValues.Number;
            CellReference = cellReference;

            // Assign text to cell
            CellValue = new CellValue(text);
        }
    }

    public class FormatedNumberCell : NumberCell
    {
        public FormatedNumberCell(string cellReference, string text)
            : base(cellReference, text)
        {
            // 2 valid format index for a decimal two digit number
            StyleIndex = 2;
        }
    }
}
