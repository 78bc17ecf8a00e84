// Stand-in for the enums of Microsoft.Office.Interop.Excel and office.dll (Microsoft.Office.Core)
// that the code passes to Excel; Excel itself is not to be had here. The values are Excel's.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlOpenXMLWorkbook = 51,
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
    }

    public enum XlFindLookIn
    {
        xlValues = -4163,
    }

    public enum XlLookAt
    {
        xlWhole = 1,
        xlPart = 2,
    }

    public enum XlSearchOrder
    {
        xlByRows = 1,
        xlByColumns = 2,
    }

    public enum XlSearchDirection
    {
        xlNext = 1,
        xlPrevious = 2,
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
    }
}
