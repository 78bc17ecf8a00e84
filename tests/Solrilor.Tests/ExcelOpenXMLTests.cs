using System.IO;
using System.Linq;
using Solrilor.ExcelOpenXML;
using Xunit;

namespace Solrilor.Tests
{
    public class ExcelOpenXMLTests
    {
        [Fact]
        public void WorkbookWithTwoSheetsIsReadBack()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "book.xlsx");
            var excel = new ExcelHelper();
            excel.OpenEmptyExcelWorkbook();
            excel.CreateWorksheet("Data");
            excel.CreateWorksheet("Summary");
            excel.SelectSheet("Data");
            excel.SetCellValues("B2", new[] { 1.5, double.NaN, 3.5 });
            excel.SelectSheet("Summary");
            excel.SetCellValue("A1", "total");
            excel.SaveExcelAs(path);
            excel.CloseExcel();

            excel = new ExcelHelper();
            excel.OpenExcelWorkbook(path);
            Assert.Equal(new[] { "Sheet 1", "Data", "Summary" }, excel.WorksheetNames);
            excel.SelectSheet("Data");
            object[,] values = excel.GetCellValues("B2:B4");
            Assert.Equal(1.5, values[0, 0]);
            Assert.Null(values[1, 0]);
            Assert.Equal(3.5, values[2, 0]);
            excel.SelectSheet(3);
            Assert.Equal("total", excel.GetCellValue("A1"));
        }

        [Fact]
        public void ReplacingASheetByATemplateKeepsItsPlace()
        {
            var excel = new ExcelHelper();
            excel.OpenEmptyExcelWorkbook();
            excel.CreateWorksheet("Template");
            excel.CreateWorksheet("Report");
            excel.CreateWorksheet("Last");
            excel.SelectSheet("Template");
            excel.SetCellValue("C3", "from template");

            excel.CreateWorksheet("Report", "Template");

            Assert.Equal(new[] { "Sheet 1", "Template", "Report", "Last" }, excel.WorksheetNames);
            excel.SelectSheet("Report");
            Assert.Equal("from template", excel.GetCellValue("C3"));
        }

        [Fact]
        public void CellRangesAreParsed()
        {
            var range = new ExcelRange("B3:D5");
            Assert.True(range.IsRange);
            Assert.Equal(2, range.FromCell.ColumnIndex);
            Assert.Equal(5, range.ToCell.Row);
            Assert.Equal(9, range.GetCellReferences().Count);
            Assert.Equal("AB", ExcelUtils.GetColumnName(28));
            Assert.True(new ExcelRange("A1:row").IsRowSelected);
            var cell = new ExcelReference("C2");
            cell.ChangeRow(-5);
            Assert.Equal(1, cell.Row);
        }
    }
}
