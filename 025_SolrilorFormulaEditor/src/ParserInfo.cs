using ICSharpCode.AvalonEdit;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Snapshot of an editor's text that the syntax check parses on its worker thread.
    /// </summary>
    public class ParserInfo
    {
        public ParserInfo(string filepath, string formula, TextEditor editor)
        {
            Filepath = filepath;
            Formula = formula;
            Editor = editor;
        }

        public string Filepath { get; private set; }

        public string Formula { get; private set; }

        /// <summary>
        /// The editor the text was taken from; the parse result is handed back to it.
        /// </summary>
        public TextEditor Editor { get; private set; }
    }
}
