/*
 * Opens the workbook named by the first argument, or a fixed path, selects sheet "Tabelle1",
 * writes "test" into A1:L10, saves over the same file and closes it.
 */
using System.IO;

namespace Solrilor.ExcelOpenXML
{
    class Program
    {
        static void Main(string[] args)
        {
            // The workbook to fill is given as the first argument.
            var strInputFilePath = args.Length > 0 ? args[0] : @"C:\Users\jdoe\Desktop\EmptyExcelSheet.xlsx";
            var ex = new ExcelHelper();
            var ms = new MemoryStream();
            ex.OpenExcelWorkbook(strInputFilePath);
            ex.SelectSheet("Tabelle1");
            ex.SetCellValue("A1:L10", "test", -9999);

            ex.SaveExcelAs(strInputFilePath);
            ex.CloseExcel();
        }
    }
}
