using System;
using System.Linq;
using Solrilor.ExcelOpenXML;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public partial class ExcelMethods
    {
        /// <summary>
        /// Writes a value into the selected sheet: at a cell, or, where the second argument is no
        /// cell reference, into every cell whose text is that key. Arrays, lists and the samples of
        /// a trace go down the column from that cell.
        /// </summary>
        public static IpValue SetExcelCellValue(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            string excelAppRefKey = args[0].StringValue;
            string cellOrKey = args[1].StringValue;
            object[] values = GetCellValues(args[2]);
            bool isCell = new ExcelRange(cellOrKey).ValidRange;

            if (IsExcelCOM(ctx))
            {
                var worksheet = ExcelCOM.FindApplication(excelAppRefKey) != null ? ExcelCOM.FindWorksheet(excelAppRefKey) : null;
                if (worksheet == null)
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                var cells = isCell ? new System.Collections.Generic.List<string> { new ExcelRange(cellOrKey).FromCell.ToString() }
                    : ExcelCOM.ExcelSearchCellReference(excelAppRefKey, new ExcelRange(null), cellOrKey, false);
                foreach (string cell in cells)
                {
                    ExcelCOM.WriteExcelArray(worksheet, cell, true, values);
                }
                return null;
            }

            ExcelHelper e;
            if (!ExcelXML.TryGetHelper(excelAppRefKey, out e))
            {
                ExcelCOM.ExcelApplicationNotFound();
            }
            if (isCell)
            {
                e.SetCellValues(new ExcelRange(cellOrKey).FromCell.ToString(), values);
            }
            else
            {
                e.SetCellValues("", cellOrKey, values);
            }
            return null;
        }

        /// <summary>
        /// The cell values of a formula value: one number or string, or the elements of an array,
        /// list or trace.
        /// </summary>
        private static object[] GetCellValues(IpValue value)
        {
            if (value.IsTrace)
                return value.WaveformValue.Samples.ToArray().Cast<object>().ToArray();
            if (value.IsDoubleArray)
                return value.DoubleArray.ToArray().Cast<object>().ToArray();
            if (value.IsStringArray)
                return value.StringArray.ToArray().Cast<object>().ToArray();
            if (value.IsList)
                return value.ListValue.Select(item => item is IpValue ? ((IpValue)item).Value : item).ToArray();
            return new object[] { value.Value };
        }
    }
}
