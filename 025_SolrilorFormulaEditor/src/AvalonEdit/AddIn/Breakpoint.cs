using System;
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    /// <summary>
    /// A breakpoint of the debug margin: an anchor at the start of its line, so it follows the line
    /// when text above it is edited, and is removed from the margin when its line is deleted.
    /// </summary>
    public class Breakpoint
    {
        SingleFormelEditor _editor;
        DebugMargin _margin;
        TextAnchor _anchor;

        public Breakpoint(SingleFormelEditor editor, DebugMargin margin, TextAnchor anchor)
        {
            _editor = editor;
            _margin = margin;
            _anchor = anchor;
            _anchor.Deleted += Anchor_Deleted;
        }

        /// <summary>
        /// The line the breakpoint is on (1-based).
        /// </summary>
        public int LineNr
        {
            get { return _anchor.Line; }
        }

        /// <summary>
        /// The file of the editor the breakpoint belongs to, as the interpreter compares it.
        /// </summary>
        public string SourcePath
        {
            get { return _editor.FullFilepath; }
        }

        void Anchor_Deleted(object sender, EventArgs e)
        {
            _anchor.Deleted -= Anchor_Deleted;
            _margin.RemoveBreakpoint(this);
        }
    }
}
