namespace Solrilor.Utils
{
    /// <summary>
    /// Entry of the import settings list kept in the program's settings file.
    /// </summary>
    public class FileImportSetting
    {
    }
}
