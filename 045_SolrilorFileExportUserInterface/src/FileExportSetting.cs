namespace Solrilor.FileExport.UserInterface
{
    /// <summary>
    /// Entry of the export settings list kept in the program's settings file.
    /// </summary>
    public class FileExportSetting
    {
    }
}
