/*
 * Implements AvalonEdit's indentation strategy by copying the block level of the preceding code
 * line, as found by CodeFormatter, and also offers a manual formatter for a selection. IndentLine
 * reads the level of the previous line, adds one when that line opens a block, and rewrites the
 * line with that many indent units of spaces. ManualFormat instead applies the spacing and
 * four-column indentation rules to the code lines in the selected range.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit;

using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Editing;
using Solrilor.FormulaEditor.Parsers;
using System.Collections.Generic;
using System;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class FormulaIndentationStrategy : IIndentationStrategy
    {
        FormulaEditorManager _manager;
		CodeFormatter _formatter;
		SpacingRule _spacingRule = new SpacingRule();
		IndentationRule _indentationRule = new IndentationRule(4);
		public FormulaIndentationStrategy(FormulaEditorManager manager)
        {
            _manager = manager;
			_formatter = new CodeFormatter(_manager.TraceMath);

		}
      
        public virtual void IndentLine(TextDocument document, DocumentLine line)
        {
            // With auto-formatting off, the method returns before any argument checks, so a null
            // line then raises nothing.
            if (_manager.EnableAutoCodeFormatting == false || document == null)
                return;

            if (document == null)
                throw new ArgumentNullException("document");
            if (line == null)
                throw new ArgumentNullException("line");

            // Any exception leaves the line untouched, because the replacement comes last.
            try
            {
                _formatter.Document = document;
                var lines = _formatter.GetCodeLineBefore(line);
                if (lines.CodeLines.Count > 0)
                {
                    var item = lines.CodeLines[0];
                    // Example: with a previous line at Level 1 that opens a block and an
                    // IndentSize of 4, the line gets 2 × 4 = 8 leading spaces.
                    var level = item.IsBlockParent ? (item.Level + 1) : item.Level;

                    string spacingString = new string(' ', level * _manager.IndentSize);

                    // The existing leading whitespace is dropped and replaced entirely, so
                    // re-indenting a line always yields the same result.
                    string oldText = document.GetText(line);
                    oldText = oldText.TrimStart();
                    oldText = oldText.Insert(0, spacingString);
                    document.Replace(line, oldText);
                }
            }
            catch (Exception)
            {

            }
        }
		public void ManualFormat(TextEditor editor,int selectionStart,int selectionLength)
		{
			TextDocument document = editor.Document;
			_formatter.Document = document;
			// The end offset is inclusive: selectionStart + selectionLength - 1. With a
			// zero-length selection, the end falls one before the start.
			var lines = _formatter.GetCodeLines(selectionStart, selectionStart + selectionLength-1);
			lines.ApplyFormattingRules(new List<IFormattingRule>() { _spacingRule,_indentationRule });
		}

        public virtual void IndentLines(TextDocument document, int beginLine, int endLine)
        {
        }

       
    }
}
