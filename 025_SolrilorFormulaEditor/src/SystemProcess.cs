using System.Diagnostics;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Opens a file with the program the system associates with it, and keeps the file's path for
    /// the handler of its end (which deletes the temporary file).
    /// </summary>
    public class SystemProcess : Process
    {
        public SystemProcess(string filepath)
        {
            Filepath = filepath;
            StartInfo.FileName = filepath;
            StartInfo.UseShellExecute = true;
        }

        public string Filepath { get; private set; }
    }
}
