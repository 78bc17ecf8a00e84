using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Solrilor.ExcelOpenXML
{
    public class FormulaCell : Cell
    {
        public FormulaCell(string cellReference, string text)
        {
            // Assign formula to cell
            CellFormula = new CellFormula { Text = text, CalculateCell = true };

            // Except the result of the formula
            DataType = CellValues.Number;
            CellReference = cellReference;

            // 2 valid format index for a decimal two digit number
            StyleIndex = 2;
        }


    }
}
