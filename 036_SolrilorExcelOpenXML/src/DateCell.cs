/*
 * Stores a DateTime as a numeric OLE Automation serial number, displayed through style index 1.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Globalization;

namespace Solrilor.ExcelOpenXML
{
    public class DateCell : Cell
    {
        public DateCell(string cellReference, DateTime dateTime)
        {
            DataType = CellValues.Number;
            CellReference = cellReference;

            // change date format to be able to add it
            StyleIndex = 1;

            // Invariant culture keeps a period as the decimal separator whatever the machine
            // locale is.
            CellValue = new CellValue { Text = dateTime.ToOADate().ToString(CultureInfo.InvariantCulture) };
        }
    }
}
