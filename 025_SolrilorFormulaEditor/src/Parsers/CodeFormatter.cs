/*
 * Parses the whole document text and walks each resulting statement tree to build CodeLine
 * entries, each pairing a document line with its nesting depth. Only lines that overlap a
 * selection range are kept, so callers can target the whole text, one line, or the nearest
 * non-blank line above a given line. The container that comes back is what formatting rules are
 * applied to. GetCodeLineBefore reads Document directly, so Document must be set before calling
 * it.
 */
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using Solrilor.Experiment;
using Solrilor.Plots;

namespace Solrilor.FormulaEditor.Parsers
{
    public class CodeFormatter
    {
        private TextDocument _document = null;
        private TraceMath _traceMath;

        public CodeFormatter(TraceMath traceMath)
        {
            this._traceMath = traceMath;
        }

        public CodeFormatter(TraceMath traceMath, TextDocument document)
            : this(traceMath)
        {
            this.Document = document;
        }

        public TextDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
            }
        }

        /// <summary>
        /// Offsets are absolute document positions. A negative start means the document start, and
        /// a negative end means the last character, so the defaults select everything. The whole
        /// text is always parsed so that depth is known for lines inside blocks; the selection only
        /// filters which lines are emitted.
        /// </summary>
        public CodeLineContainer GetCodeLines(int selectionStart = -1, int selectionEnd = -1)
        {
            if (this.Document == null)
            {
                return new CodeLineContainer(Document);
            }

            if (selectionStart < 0)
            {
                selectionStart = 0;
            }
            if (selectionEnd < 0)
            {
                // For example, a 10-character document gets 9 as its end.
                selectionEnd = Document.TextLength - 1;
            }

            String textToScan = Document.Text;
            Parser parser = new Parser("", ExperimentHandle.ExperimentPath, this._traceMath, null, true);
            parser.IgnoreEndFormula = true;
            parser.IncludeComment = true;
            parser.IgnoreCheckingSymbolName = true;
            Parser.TExprParseResult result = parser.Parse0(null, textToScan);
            List<Parser.Stmt> parsedLines = result.Statements;

            CodeLineContainer container = new CodeLineContainer(Document);

            // Iterate all the code lines
            foreach (Parser.Stmt stmt in parsedLines)
            {
                // Each top-level statement is walked separately from depth zero, and its lines are
                // appended in walk order.
                TIpTreeNode node = stmt.Expr;

                List<CodeLine> codeLines = EvaluateFormattingNode(node, selectionStart, selectionEnd);
                container.CodeLines.AddRange(codeLines);
            }

            return container;
        }

        /// <summary>
        /// Steps back over blank or whitespace-only lines and returns the code lines of the first
        /// non-blank one. On the first document line there is no previous line, so that line itself
        /// is examined. If every line examined is blank, the result is empty.
        /// </summary>
        public CodeLineContainer GetCodeLineBefore(DocumentLine documentLine)
        {
            DocumentLine prev = documentLine.PreviousLine;
            if (prev == null)
            {
                prev = documentLine;
            }

            while (prev != null)
            {
                string text = Document.GetText(prev);
                text = text.Trim();

                if (!string.IsNullOrEmpty(text))
                {
                    break;
                }
                prev = prev.PreviousLine;
            }

            if (prev != null)
            {
                // The range covers only this line, but the result can hold one entry per node that
                // starts on it.
                return GetCodeLines(prev.Offset, prev.EndOffset);
            }

            return new CodeLineContainer(Document);
        }

        public CodeLineContainer GetCodeLine(DocumentLine documentLine)
        {
            return this.GetCodeLines(documentLine.Offset, documentLine.EndOffset);
        }

        /// <summary>
        /// Adds a CodeLine for the document line that contains offset, but only when that line
        /// overlaps the selection. An entry is marked as a block parent only for a block node's
        /// opening line; the closing-token line passes isEndToken.
        /// </summary>
        private void AddFormatLine(TIpTreeNode node, int offset, int selectionStart,
            int selectionEnd, List<CodeLine> formatLines, int level, bool isEndToken = false)
        {
            DocumentLine line = Document.GetLineByOffset(offset);

            // There are three overlap cases: the selection starts on this line, ends on it, or
            // covers it fully. For example, selection 12..12 and a line spanning 10..20 satisfy
            // the first case.
            bool addLine = (line.Offset <= selectionStart && selectionStart <= line.EndOffset)
                || (line.Offset <= selectionEnd && selectionEnd <= line.EndOffset)
                || (selectionStart <= line.Offset && line.EndOffset <= selectionEnd);

            if (addLine)
            {
                CodeLine codeLine = new CodeLine(line, level, node is TIpBlockTreeNode && !isEndToken);
                formatLines.Add(codeLine);
            }
        }

        /// <summary>
        /// A depth-first walk. It records the node's start line, then recurses into the children:
        /// block children go one level deeper, while else-if, else and catch nodes stay at the
        /// node's own level. The end-token line is recorded last. formatLines accumulates across
        /// the recursion and is also the return value.
        /// </summary>
        private List<CodeLine> EvaluateFormattingNode(TIpTreeNode node, int selectionStart, int selectionEnd,
            List<CodeLine> formatLines = null, int level = 0, TIpTreeNode parent = null, int parentLevel = 0)
        {
            if (formatLines == null)
            {
                formatLines = new List<CodeLine>();
            }

            if (node == null)
            {
                return formatLines;
            }

            // A child that starts on its parent's line takes the parent's level instead of level +
            // 1, so a one-line block does not indent that line twice.
            if (parent != null && parent.LineNr == node.LineNr)
            {
                level = parentLevel;
            }

            // Nodestart is located on the begin of the line for any kind of expression e.g. function(x)
            AddFormatLine(node, node.NodeStart, selectionStart, selectionEnd, formatLines, level);

            if (node is TIpIfStatementNode)
            {
                TIpIfStatementNode ifNode = (TIpIfStatementNode) node;
                foreach (TIpTreeNode subNode in ifNode.Block)
                {
                    EvaluateFormattingNode(subNode, selectionStart, selectionEnd, formatLines, level + 1, ifNode, level);
                }

                if (ifNode.ElseIfNodes != null)
                {
                    foreach (TIpTreeNode subNode in ifNode.ElseIfNodes)
                    {
                        EvaluateFormattingNode(subNode, selectionStart, selectionEnd, formatLines, level);
                    }
                }

                // ElseNode may be null; the null check at the top of the recursion then returns
                // without adding anything.
                EvaluateFormattingNode(ifNode.ElseNode, selectionStart, selectionEnd, formatLines, level);

                // The closing line is recorded only when the parser saw an end token, and at the
                // opening line's level, so it lines up with the opener.
                if (ifNode.ContainsEndToken)
                {
                    AddFormatLine(node, node.NodeEnd, selectionStart, selectionEnd, formatLines, level, true);
                }
            }

            else if (node is TIpTryNode)
            {
                TIpTryNode tryNode = (TIpTryNode)node;
                foreach (TIpTreeNode subNode in tryNode.Block)
                {
                    EvaluateFormattingNode(subNode, selectionStart, selectionEnd, formatLines, level + 1, tryNode, level);
                }

                if (tryNode.CatchNode != null)
                {
                    EvaluateFormattingNode(tryNode.CatchNode, selectionStart, selectionEnd, formatLines, level);
                }

                if (tryNode.ContainsEndToken)
                {
                    AddFormatLine(node, node.NodeEnd, selectionStart, selectionEnd, formatLines, level, true);
                }

            }

            else if (node is TIpBlockTreeNode)
            {
                TIpBlockTreeNode blockNode = (TIpBlockTreeNode) node;
                foreach (TIpTreeNode subNode in blockNode.Block)
                {
                    EvaluateFormattingNode(subNode, selectionStart, selectionEnd, formatLines, level + 1, blockNode, level);
                }

                if (blockNode.ContainsEndToken)
                {
                    AddFormatLine(node, node.NodeEnd, selectionStart, selectionEnd, formatLines, level, true);
                }
            }

            return formatLines;
        }
    }
}
