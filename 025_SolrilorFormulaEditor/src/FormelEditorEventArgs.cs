using System;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Eventargs Klasse für Editor bezogene Ereignisse.
    /// </summary>
    public class FormelEditorEventArgs : EventArgs
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="editor">Editor Instanz.</param>
        public FormelEditorEventArgs(SingleFormelEditor editor)
        {
            // The editor instance that raised the event is stored as given and exposed unchanged
            // through Editor.
            _editor = editor;
        }

        /// <summary>
        /// Editor bezogenes Ereignis.
        /// </summary>
        public SingleFormelEditor Editor { get { return _editor; } }

        // Editor Klasse bezogene Ereignis
        SingleFormelEditor _editor;
    }
}
