using System.IO;
using Solrilor.ExcelOpenXML;
using Xunit;

namespace Solrilor.Tests
{
    public class ExcelImporterTests
    {
        [Fact]
        public void EachBlockOfTheFileFillsASheet()
        {
            string folder = TestPaths.NewTempDirectory();
            string tpc5 = HdfFilesTests.WriteTwoChannelFile(folder);

            TestPaths.RunProgram("Solrilor.ExcelImporter.exe", "\"" + tpc5 + "\"", info => info.WorkingDirectory = folder);

            var excel = new ExcelHelper();
            excel.OpenExcelWorkbook(Path.Combine(folder, "Book1.xlsx"));
            Assert.Contains("Block 3", excel.WorksheetNames);
            excel.SelectSheet("Block 2");
            Assert.Equal("Time [s]", excel.GetCellValue("A1"));
            Assert.Equal("A1 [bar]", excel.GetCellValue("B1"));
            Assert.Equal(-101e-6 + 0.5, (double)excel.GetCellValue("A2"), 9);
            Assert.Equal(((1 | 0x1000) & 0x0FFF) * 0.01 * 2 - 20.48 * 2 + 1, (double)excel.GetCellValue("B2"), 9);
        }
    }
}
