using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// An entry of the editor's completion list: a function, variable, constant or channel. Its
    /// click text replaces the typed part ("|" marks where the caret goes); functions show their
    /// help page as description.
    /// </summary>
    public class CompletionItem : ICompletionData
    {
        private readonly string _clickText;
        private readonly IContentHelper _helper;
        private readonly FormulaEditorManager _manager;

        public CompletionItem(TFuncRec function, IContentHelper helper, CompletionType type, FormulaEditorManager manager)
            : this(function.SyntaxName, function.ClickText, helper, type, manager)
        {
        }

        public CompletionItem(string text, IContentHelper helper, CompletionType type, FormulaEditorManager manager)
            : this(text, text, helper, type, manager)
        {
        }

        public CompletionItem(string text, string clickText, IContentHelper helper, CompletionType type, FormulaEditorManager manager)
        {
            Text = text;
            _clickText = string.IsNullOrEmpty(clickText) ? text : clickText;
            _helper = helper;
            Type = type;
            _manager = manager;
        }

        public CompletionType Type { get; private set; }

        public ImageSource Image
        {
            get { return null; }
        }

        public string Text { get; private set; }

        public object Content
        {
            get { return Text; }
        }

        /// <summary>
        /// The help page (HTML) of a function; null for the other kinds.
        /// </summary>
        public object Description
        {
            get
            {
                if (Type != CompletionType.function || _helper == null || string.IsNullOrEmpty(Text))
                    return null;
                return _helper.GetHtmlContent(Text);
            }
        }

        public double Priority
        {
            get { return 0; }
        }

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            TextEditorUtils.InsertText(textArea, _manager, _clickText, completionSegment.Offset, completionSegment.Length);
        }
    }
}
