// Stand-in for AvalonEdit's DocumentHighlighter, HighlightedLine, HtmlClipboard and HtmlOptions
// (AvalonEdit is not served): colours the lines of a document by a highlighting definition, with
// spans carried over line ends, and writes highlighted text as an HTML fragment.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>Colours the lines of a document.</summary>
    public interface IHighlighter
    {
        TextDocument Document { get; }

        HighlightedLine HighlightLine(int lineNumber);
    }

    /// <summary>A coloured stretch of a line.</summary>
    public class HighlightedSection
    {
        public int Offset { get; set; }

        public int Length { get; set; }

        public HighlightingColor Color { get; set; }
    }

    /// <summary>The coloured stretches of one line, outer ones first.</summary>
    public class HighlightedLine
    {
        public HighlightedLine(TextDocument document, DocumentLine documentLine)
        {
            Document = document;
            DocumentLine = documentLine;
        }

        public TextDocument Document { get; }

        public DocumentLine DocumentLine { get; }

        public IList<HighlightedSection> Sections { get; } = new List<HighlightedSection>();
    }

    /// <summary>Highlights a document by a definition.</summary>
    public class DocumentHighlighter : IHighlighter
    {
        private readonly IHighlightingDefinition _definition;

        public DocumentHighlighter(TextDocument document, IHighlightingDefinition definition)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
        }

        public TextDocument Document { get; }

        /// <summary>Highlights a line, starting from the spans still open at the end of the line before.</summary>
        public HighlightedLine HighlightLine(int lineNumber)
        {
            var stack = new Stack<HighlightingSpan>();
            HighlightedLine result = null;
            for (int number = 1; number <= lineNumber; number++)
                result = Highlight(Document.GetLineByNumber(number), stack);
            return result;
        }

        private HighlightedLine Highlight(DocumentLine line, Stack<HighlightingSpan> stack)
        {
            var result = new HighlightedLine(Document, line);
            string text = Document.GetText(line.Offset, line.Length);
            var open = new Stack<HighlightedSection>();
            foreach (var span in stack.Reverse())
                open.Push(AddSection(result, line.Offset, span.SpanColor));
            int position = 0;
            while (position <= text.Length)
            {
                var ruleSet = stack.Count > 0 ? stack.Peek().RuleSet : _definition.MainRuleSet;
                System.Text.RegularExpressions.Match best = null;
                HighlightingSpan bestSpan = null;
                HighlightingRule bestRule = null;
                bool isEnd = false;
                if (stack.Count > 0 && stack.Peek().EndExpression != null)
                {
                    var m = stack.Peek().EndExpression.Match(text, position);
                    if (m.Success)
                    {
                        best = m;
                        isEnd = true;
                    }
                }
                if (ruleSet != null)
                {
                    foreach (var span in ruleSet.Spans)
                    {
                        var m = span.StartExpression.Match(text, position);
                        if (m.Success && (best == null || m.Index < best.Index))
                        {
                            best = m;
                            bestSpan = span;
                            isEnd = false;
                        }
                    }
                    foreach (var rule in ruleSet.Rules)
                    {
                        var m = rule.Regex.Match(text, position);
                        if (m.Success && m.Length > 0 && (best == null || m.Index < best.Index))
                        {
                            best = m;
                            bestSpan = null;
                            bestRule = rule;
                            isEnd = false;
                        }
                    }
                }
                if (best == null)
                    break;
                if (isEnd)
                {
                    stack.Pop();
                    var section = open.Pop();
                    if (section != null)
                        section.Length = line.Offset + best.Index + best.Length - section.Offset;
                }
                else if (bestSpan != null)
                {
                    stack.Push(bestSpan);
                    open.Push(AddSection(result, line.Offset + best.Index, bestSpan.SpanColor));
                }
                else if (bestRule.Color != null)
                {
                    result.Sections.Add(new HighlightedSection { Offset = line.Offset + best.Index, Length = best.Length, Color = bestRule.Color });
                }
                // An empty match must still move on.
                position = best.Length > 0 ? best.Index + best.Length : best.Index + 1;
            }
            // Open spans reach to the line end; those that are not multi-line close there.
            foreach (var section in open.Where(s => s != null))
                section.Length = line.EndOffset - section.Offset;
            while (stack.Count > 0 && !(stack.Peek().Multiline && stack.Peek().EndExpression != null))
                stack.Pop();
            return result;
        }

        private static HighlightedSection AddSection(HighlightedLine line, int offset, HighlightingColor color)
        {
            if (color == null)
                return null;
            var section = new HighlightedSection { Offset = offset, Color = color };
            line.Sections.Add(section);
            return section;
        }
    }

    /// <summary>Options of the HTML output.</summary>
    public class HtmlOptions
    {
        /// <summary>Spaces written for a tab.</summary>
        public int TabSize { get; set; } = 4;
    }

    /// <summary>Writes highlighted text as HTML.</summary>
    public static class HtmlClipboard
    {
        /// <summary>
        /// HTML of the segment (the whole document when null): each coloured stretch in a
        /// &lt;span style=...&gt;, spaces as &amp;nbsp;, lines ended by &lt;br&gt;.
        /// </summary>
        public static string CreateHtmlFragment(TextDocument document, IHighlighter highlighter, ISegment segment, HtmlOptions options)
        {
            int start = segment?.Offset ?? 0, end = segment?.EndOffset ?? document.TextLength;
            var html = new StringBuilder();
            var first = document.GetLineByOffset(start);
            for (var line = first; line != null && line.Offset <= end; line = line.NextLine)
            {
                if (line != first)
                    html.Append("<br>").Append(Environment.NewLine);
                int from = Math.Max(start, line.Offset), to = Math.Min(end, line.EndOffset);
                var colors = new HighlightingColor[to - from];
                if (highlighter != null)
                {
                    foreach (var section in highlighter.HighlightLine(line.LineNumber).Sections)
                    {
                        for (int i = Math.Max(from, section.Offset); i < Math.Min(to, section.Offset + section.Length); i++)
                            colors[i - from] = section.Color;
                    }
                }
                int run = 0;
                while (run < colors.Length)
                {
                    int runEnd = run + 1;
                    while (runEnd < colors.Length && colors[runEnd] == colors[run])
                        runEnd++;
                    string text = Escape(document.GetText(from + run, runEnd - run), options);
                    string style = Style(colors[run]);
                    if (style.Length > 0)
                        html.Append("<span style=\"").Append(style).Append("\">").Append(text).Append("</span>");
                    else
                        html.Append(text);
                    run = runEnd;
                }
            }
            return html.ToString();
        }

        private static string Escape(string text, HtmlOptions options)
        {
            var result = new StringBuilder();
            foreach (char c in text)
            {
                if (c == ' ')
                    result.Append("&nbsp;");
                else if (c == '\t')
                    for (int i = 0; i < options.TabSize; i++)
                        result.Append("&nbsp;");
                else
                    result.Append(WebUtility.HtmlEncode(c.ToString()));
            }
            return result.ToString();
        }

        private static string Style(HighlightingColor color)
        {
            if (color == null)
                return string.Empty;
            var style = new StringBuilder();
            if (color.Foreground != null)
                style.AppendFormat("color: #{0:x2}{1:x2}{2:x2}; ", color.Foreground.Value.R, color.Foreground.Value.G, color.Foreground.Value.B);
            if (color.Background != null)
                style.AppendFormat("background-color: #{0:x2}{1:x2}{2:x2}; ", color.Background.Value.R, color.Background.Value.G, color.Background.Value.B);
            if (color.Bold == true)
                style.Append("font-weight: bold; ");
            if (color.Italic == true)
                style.Append("font-style: italic; ");
            return style.ToString().TrimEnd();
        }
    }
}
