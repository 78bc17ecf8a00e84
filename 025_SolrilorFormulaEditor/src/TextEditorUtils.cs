/*
 * Static helpers for an AvalonEdit formula editor: they keep one shared search-and-replace window,
 * insert help examples and typed snippets, and locate the editor's background renderers and
 * element generators. Inserted snippets are tab-expanded and optionally re-formatted, and the
 * caret is placed at a '|' marker, which is then removed. Afterwards, text beginning with file or
 * using opens a file dialog, and the chosen path is written over the characters at the caret.
 * Search methods turn word hits into TextSegments for the highlighters, and one helper prunes
 * empty attached-data segments before handing the rest to their renderer.
 */
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FormulaEditor.AvalonEdit.AddIn;
using Solrilor.FormulaEditor.Parsers;
using Solrilor.FormulaInterface;
using Solrilor.Utils;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Collections;
using Solrilor.Mathematic;
using System.IO;

// Description: Klasse mit Hilfsmethoden für den TextEditor.

namespace Solrilor.FormulaEditor
{
    public class TextEditorUtils
    {
        /// <summary>
        /// The dialogs are created once and reused, so their properties, such as the last chosen
        /// file name and filter, carry over from one call to the next.
        /// </summary>
        private static OpenFileDialog _openFileDialog2;
        private static OpenFileDialog _openFunctionDialog;
        /// <summary>
        /// The single open search window, or null when none is open; the window's FormClosed
        /// handler resets it to null.
        /// </summary>
        private static SearchReplace _searchDialog;

        /// <summary>
        /// Builds both file dialogs once; each gets its combined filter list and the filter index
        /// that CombineFileFilters reports through its out parameter.
        /// </summary>
        static TextEditorUtils()
        {
            _openFileDialog2 = new OpenFileDialog();
            _openFileDialog2.DefaultExt = "tpc5";
            int filterIndexFileDlg;
            _openFileDialog2.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndexFileDlg,
                new string[] { "Trace File (*.tpc5)|*.tpc5", "Page File (*.tdp)|*.tdp", "BDF File (*.bdf)|*.bdf" });
            _openFileDialog2.FilterIndex = filterIndexFileDlg;

            _openFunctionDialog = new OpenFileDialog();
            _openFunctionDialog.ValidateNames = false;
            _openFunctionDialog.DefaultExt = "fnc";
            _openFunctionDialog.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndexFileDlg,
                new string[] { "Function File (*.fnc)|*.fnc", "Formula File (*.for)|*.for", "Experiment Set (*.zip)|*.zip", "Dynamic Library (*.dll)|*.dll" });
            _openFunctionDialog.FilterIndex = filterIndexFileDlg;
        }

        /// <summary>
        /// Zugriff auf zuletzt verwendete SearchWindow()-Instanz.
        /// </summary>
        public static TextEditor ActiveSearchEditor
        {
            get
            {
                // Null when no search window is open; in that case the setter does nothing, so a
                // new editor only takes effect for an open window.
                return _searchDialog?.Editor ;
            }
            set
            {
                if (_searchDialog != null)
                {
                    _searchDialog.Editor = value;
                }
            }
        }

        /// <summary>
        /// Since the SearchReplace Dialog is A .Net form, it can only realize
        /// the highlight using a simple renderer (No truly anti-alias). 
        /// Therefore a SearchReplace dialog with a customized (WPF) Avalon Editor will be opened.
        /// </summary>
        /// <param name="editor">weitender Editor</param>
        /// <remarks>use existing FormulaEditor</remarks>
        public static void OpenSearchReplaceDialog(TextEditor editor)
        {
            // Only one search window exists: while it is open, a new call just retargets it to the
            // given editor and keeps its position.
            if (_searchDialog != null)
            {
                _searchDialog.Editor = editor;
                return;
            }

            // Both highlighters are looked up by unique name among the editor's background
            // renderers; either is null if the editor has none with that name.
            ExpressionHighlighter selector = GetExpressionHighlighter(editor, "SelectionWordRenderer");
            ExpressionHighlighter searcher = GetExpressionHighlighter(editor, "SearchWordRenderer");

            _searchDialog = new SearchReplace(editor, selector, searcher, editor.SelectedText);

            // Position of Editor
            double editorOffsetX = editor.Margin.Left;
            double editorOffsetY = editor.Margin.Top;
            double editorWidth = editor.ActualWidth;
            double editorHeight = editor.ActualHeight;

            // The editor's corners are converted to screen coordinates because the search window
            // is a Windows Forms form positioned in screen pixels.
            Point editorScreenLeftTop = editor.PointToScreen(new Point(0.0, 0.0));
            Point editorScreenRightBottom = editor.PointToScreen(new Point(editorWidth, editorHeight));

            _searchDialog.TopMost = true;

            // Clearing the static field on close lets the next call create a fresh window instead
            // of retargeting a closed one.
            _searchDialog.FormClosed += (sender, e) =>
            {
                _searchDialog = null;
            };
            _searchDialog.Show();
            // The window's right edge lines up with the editor's right edge and its top with the
            // editor's top: for an editor whose right edge is at screen x 900 and a window 300
            // pixels wide, Left becomes 600.
            _searchDialog.Left = (int)(editorScreenRightBottom.X- _searchDialog.Width);
            _searchDialog.Top = (int)(editorScreenLeftTop.Y);
        }

        /// <summary>
        /// Write the example text to the Formula editor in place of the caret.
        /// </summary>
        /// <param name="editor">weitender Editor</param>
        /// <param name="helper">Helferklasse zum Lesen des Hilfetextes</param>
        /// <param name="command">Einfügebefehl</param>
        public static void InsertFormula(TextEditor editor, IContentHelper helper, string command)
        {
            if (String.IsNullOrEmpty(command))
            {
                return;
            }

            // Commands look like insert_formula:Name; the second colon-separated part is
            // lowercased before lookup, so insert_formula:Sin asks the helper for sin.
            if (command.StartsWith("insert_formula"))
            {
                string[] args = command.Split(':');
                string htmlContent = helper.GetHtmlContent(args[1].ToLower()); // kind attention, the Function Name must in lower case 

                string startEx = "<hFormulaExample>";
                string endEx = "</hFormulaExample>";

                // The example is the text between the first <hFormulaExample> and the first
                // </hFormulaExample>; if either tag is missing, nothing is inserted.
                int startIndex = htmlContent.IndexOf(startEx);
                int endIndex = htmlContent.IndexOf(endEx);

                if (startIndex != -1 && endIndex != -1)
                {
                    startIndex = startIndex + startEx.Length;
                    string example = htmlContent.Substring(startIndex, endIndex - startIndex);

                    // Tabs and line breaks are stripped, so the example is inserted as a single
                    // line.
                    char tab = '\t';
                    example = example.Replace(tab.ToString(), "");
                    example = example.Replace(Environment.NewLine, "");
                    example = example.Replace("\n", "");

                    // The example replaces the current selection, and the caret ends right after
                    // it: starting at offset 10, a 6-character example leaves the caret at 16.
                    int selectionStart = editor.SelectionStart;
                    editor.SelectedText = example;
                    editor.Focus();
                    editor.SelectionLength = 0;
                    editor.CaretOffset = selectionStart + example.Length;
                }
            }
        }

        /// <summary>
        /// Einfügen Text im TextEditor, derzeit werden Pfad-Information und Leerzeichen angeglichen.
        /// </summary>
        /// <param name="textArea">TextArea des TextEditors</param>
        /// <param name="manager">EditorManager</param>
        /// <param name="text">einzufügender Text</param>
        /// <param name="offset">Zeichenindex im TextEditor</param>
        /// <param name="length">Textlänge</param>
        public static void InsertText(TextArea textArea, FormulaEditorManager manager, string text, int offset, int length)
        {
            // Each tab becomes IndentSize spaces before insertion, so with an IndentSize of 4 a
            // tab before x goes in as four spaces before x.
            text = text.Replace("\t", new String(' ', manager.IndentSize));

            TextDocument document = textArea.Document;
            CodeFormatter codeFormatter = new CodeFormatter(manager.TraceMath, document);

            // Batches the replacement, the formatting and the marker removal into one document
            // update that lasts until the using block ends.
            using (document.RunUpdate())
            {
                document.Replace(offset, length, text);

                // Collects the code lines spanning the inserted text; when auto-formatting is on
                // they are trimmed and re-indented to IndentSize, which can move where the
                // inserted text ends.
                CodeLineContainer lineContainer = codeFormatter.GetCodeLines(offset, offset + text.Length);
                if (manager.EnableAutoCodeFormatting)
                {
                    lineContainer.ApplyFormattingRules(new List<IFormattingRule>()
                        {
                            new TrimRule(true, true),
                            new IndentationRule(manager.IndentSize),
                        });
                }

                // The '|' marker is searched from the insertion point to the end of the formatted
                // lines; if that range is empty, only the rest of the line at the insertion point
                // is searched.
                int delta = lineContainer.EndOffset - offset;
                int cursorOffset;

                if (delta > 0)
                {
                    cursorOffset = document.IndexOf('|', offset, delta);
                }
                else
                {
                    DocumentLine docLine = document.GetLineByOffset(offset);
                    cursorOffset = document.IndexOf('|', offset, docLine.EndOffset - offset);
                }

                // Without a marker the caret goes one before the end of the document. With a
                // marker, that character is deleted and the caret sits where it was, so inserting
                // sin(|) at offset 20 removes the bar and leaves the caret at 24, between the
                // brackets.
                if (cursorOffset < 0)
                {
                    // caret is moved to the end
                    cursorOffset = document.TextLength - 1;
                }
                else
                {
                    document.Remove(cursorOffset, 1);
                }

                textArea.Caret.Offset = cursorOffset;

                // The owning editor is fetched from the text area's services so that
                // CheckFunctions can act on file and using snippets.
                TextEditor editor = (TextEditor)textArea.GetService(typeof(TextEditor));
                CheckFunctions(editor, text);
            }
        }

        /// <summary>
        /// Check some functions like file & using a file dialog is involved.
        /// </summary>
        /// <param name="editor">weitender Editor</param>
        /// <param name="text">Text zum Einfügen in den TextEditor</param>
        public static void CheckFunctions(TextEditor editor, string text)
        {
            // Case-insensitive prefix test: text starting with file opens the trace file dialog in
            // the experiment's data folder, except for fileexist and fileindexexist, which open
            // nothing.
            if (text.ToLower().StartsWith("file") && !text.ToLower().StartsWith("fileexist") && !text.ToLower().StartsWith("fileindexexist"))
            {
                string defaultDir = Path.Combine(ExperimentHandle.ExperimentPath, "data");

                DialogResult result = FileHelper.ShowDialog(_openFileDialog2, "checkFunctionsDialog1", defaultDir);
                if (result == DialogResult.OK)
                {
                    String filename = _openFileDialog2.FileName;
                    filename = FormulaUtils.ReplaceFilename(filename);
                    int selectionStart = editor.SelectionStart;

                    string ext = Path.GetExtension(filename);
                    // The chosen name overwrites five characters from the selection start onward,
                    // the length of ".tpc5", and the caret then moves to that start plus the name
                    // length plus 2; with a start of 30 and a 12-character name, the caret ends at
                    // 44.
                    editor.SelectionLength = ".tpc5".Length;
                    editor.SelectedText = filename;
                    editor.SelectionLength = 0;

                    editor.CaretOffset = selectionStart + filename.Length + 2;
                }
            }
            else if (text.ToLower().StartsWith("using"))
            {
                string fileDir = ExperimentHandle.ExperimentPath;

                DialogResult result = FileHelper.ShowDialog(_openFunctionDialog, "checkFunctionsDialog2", fileDir);
                if (result == DialogResult.OK)
                {
                    String filename = _openFunctionDialog.FileName;
                    string ext = Path.GetExtension(filename);

                    // For a zip archive, one formula has to be picked from it, and the inserted
                    // name becomes the archive's file name joined with the first checked entry,
                    // for example set.zip\f1.for; cancelling the picker inserts nothing.
                    if (ext.Equals(".zip"))
                    {
                        using (FormulaSelectionDialog popup = new FormulaSelectionDialog())
                        {
                            popup.SingleCheck = true;
                            popup.ArchiveFilepath = filename;

                            popup.StartPosition = FormStartPosition.CenterParent;
                            DialogResult showResult = popup.ShowDialog();
                            if (showResult == DialogResult.OK)
                            {
                                filename = popup.CheckedFormulas[0];
                                filename = Path.Combine(Path.GetFileName(_openFunctionDialog.FileName), filename);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    // Relative Dateipfade
                    filename = filename.Replace(ExperimentHandle.ExperimentPath + "\\", "");

                    int selectionStart = editor.SelectionStart;

                    ext = Path.GetExtension(filename);

                    // The replaced selection is as long as the final name's extension, four
                    // characters for a name ending in .fnc, and the caret then lands one past the
                    // end of the inserted name.
                    editor.SelectionLength = ext.Length;
                    editor.SelectedText = filename;
                    editor.SelectionLength = 0;

                    editor.CaretOffset = selectionStart + filename.Length + 1;
                }
            }
        }

        #region search

        /// <summary>
        /// Finds whole-word hits with a regex bounded by \b on both sides, lowercasing both strings
        /// when CaseSensitive is false; searching for a in "a ab a" gives segments at 0 and 5 but
        /// none inside ab. The offsets are relative to text.
        /// </summary>
        public static TextSegmentCollection<TextSegment> SearchExactWord(TextDocument document, string word, string text, bool CaseSensitive)
        {
            TextSegmentCollection<TextSegment> words = new TextSegmentCollection<TextSegment>(document);

            if (!CaseSensitive)
            {
                word = word.ToLower();
                text = text.ToLower();
            }

            MatchCollection matches = Regex.Matches(text, @"\b" + Regex.Escape(word) + @"\b");

            foreach (Match match in matches)
            {
                TextSegment seg = new TextSegment();
                seg.StartOffset = match.Index;
                seg.Length = match.Length;
                words.Add(seg);
            }
            return words;
        }

        /// <summary>
        /// Die Suche ist lediglich exact-match
        /// </summary>
        public static TextSegment SearchWord(string word, string text, int offset, bool CaseSensitive)
        {
            // Returns the first occurrence of word at or after offset as a segment, or null when
            // offset is not inside text or there is no hit; it matches substrings, so in is found
            // inside sin(min) at 1, ending at 3.
            int index = 0;
            if (!CaseSensitive)
            {
                word = word.ToLower();
                text = text.ToLower();
            }

            if (offset < text.Length)
            {
                if ((index = text.IndexOf(word, offset)) > -1)
                {
                    offset = index + word.Length;
                    TextSegment seg = new TextSegment();
                    seg.StartOffset = index;
                    seg.EndOffset = seg.StartOffset + word.Length;
                    return seg;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first background renderer that is an ExpressionHighlighter with exactly this
        /// unique name, or null for a null editor or no match.
        /// </summary>
        public static ExpressionHighlighter GetExpressionHighlighter(TextEditor editor, string UniqueName)
        {
            if (editor == null)
            {
                return null;
            }

            foreach (IBackgroundRenderer renderer in editor.TextArea.TextView.BackgroundRenderers)
            {
                ExpressionHighlighter rend = renderer as ExpressionHighlighter;
                if (rend != null && rend.UniqueName.Equals(UniqueName))
                {
                    return rend;
                }
            }
            return null;
        }

        /// <summary>
        /// Yields each ImageElementGenerator among the element generators lazily, so the editor is
        /// only read when the result is enumerated.
        /// </summary>
        public static IEnumerable<ImageElementGenerator> GetAllImageGenerators(TextEditor editor)
        {
            foreach (VisualLineElementGenerator generator in editor.TextArea.TextView.ElementGenerators)
            {
                ImageElementGenerator rend = generator as ImageElementGenerator;
                if (rend != null)
                {
                    yield return rend;
                }
            }
        }

        /// <summary>
        /// Returns the first error highlight renderer on the editor, or null; the two methods below
        /// follow the same pattern for the attached-data and parentheses renderers.
        /// </summary>
        public static ErrorHighlightRenderer GetErrorRenderer(TextEditor editor)
        {
            if (editor == null)
            {
                return null;
            }

            foreach (IBackgroundRenderer renderer in editor.TextArea.TextView.BackgroundRenderers)
            {
                ErrorHighlightRenderer rend = renderer as ErrorHighlightRenderer;
                if (rend != null)
                {
                    return rend;
                }
            }
            return null;
        }

        public static AttachedDataHighlightRenderer GetAttachedDataRenderer(TextEditor editor)
        {
            if (editor == null)
            {
                return null;
            }

            foreach (IBackgroundRenderer renderer in editor.TextArea.TextView.BackgroundRenderers)
            {
                AttachedDataHighlightRenderer rend = renderer as AttachedDataHighlightRenderer;
                if (rend != null)
                {
                    return rend;
                }
            }
            return null;
        }

        public static ParenthesesHighlightRenderer GetParenthesesRenderer(TextEditor editor)
        {
            if (editor == null)
            {
                return null;
            }

            foreach (IBackgroundRenderer renderer in editor.TextArea.TextView.BackgroundRenderers)
            {
                ParenthesesHighlightRenderer rend = renderer as ParenthesesHighlightRenderer;
                if (rend != null)
                {
                    return rend;
                }
            }
            return null;
        }

        public static int GetFirstViewLineOffset(TextEditor editor)
        {
            TextView textView = editor.TextArea.TextView;
            textView.EnsureVisualLines(); // force editor update, otherwise InvalidOperationException will be thrown                

            // Once the visual lines are ensured, the list holds the lines currently laid out, so
            // index 0 is the topmost visible line, and its start offset is returned.
            VisualLine firstLine = textView.VisualLines[0];
            return firstLine.StartOffset;
        }

        public static int GetLastViewLineOffset(TextEditor editor)
        {
            TextView textView = editor.TextArea.TextView;
            textView.EnsureVisualLines(); // force editor update, otherwise InvalidOperationException will be thrown

            // The end is the last visible line's start offset plus its visual length.
            VisualLine lastLine = textView.VisualLines[textView.VisualLines.Count - 1];
            // VisualLines are invalidated as soon as you change the document, 
            // so just keep a copy of the important parts of the line.
            return lastLine.StartOffset + lastLine.VisualLength;
        }

        // only for highlighting
        public static TextSegmentCollection<TextSegment> SearchWords(TextEditor editor, string word, string
            text, int offset, bool CaseSensitive)
        {
            // Collects non-overlapping occurrences of word, lowercasing both strings when
            // CaseSensitive is false. Each search resumes right after the previous hit, and offset
            // is added to each start so that text can be a slice of the document beginning there;
            // ab in abab with offset 100 yields segments at 100 and 102, each 2 long.
            int index = 0;
            int length = 0;
            TextDocument document = editor.Document;
            TextSegmentCollection<TextSegment> segments = new TextSegmentCollection<TextSegment>(document);

            if (!CaseSensitive)
            {
                word = word.ToLower();
                text = text.ToLower();
            }

            while (length < text.Length)
            {
                if ((index = text.IndexOf(word, length)) > -1)
                {
                    length = index + word.Length;
                    TextSegment seg = new TextSegment();
                    seg.StartOffset = index + offset;
                    seg.Length = word.Length;
                    segments.Add(seg);
                }
                else
                {
                    break;
                }
            }
            return segments;
        }

        public static void UpdateAttachedDataRenderer(TextEditor editor, TextSegmentCollection<AttachedData> attachedData)
        {
            try
            {
                AttachedDataHighlightRenderer rend = GetAttachedDataRenderer(editor);
                if (rend != null)
                {
                    List<AttachedData> segments = new List<AttachedData>();
                    List<AttachedData> toRemove = new List<AttachedData>();
                    // Zero-length entries are gathered first and removed after the loop, so the
                    // collection is not changed while it is being enumerated.
                    foreach (AttachedData data in attachedData)
                    {
                        if (data.Length == 0)
                        {
                            toRemove.Add(data);
                        }
                        else
                        {
                            segments.Add(data);
                        }
                    }

                    foreach (AttachedData data in toRemove)
                    {
                        attachedData.Remove(data);
                    }

                    // Old highlights are cleared before the remaining non-empty segments are
                    // handed over, so only current data is drawn; any exception in this method is
                    // caught and ignored.
                    rend.ClearHighlight();
                    rend.SetHighlight(segments);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With a non-negative SearchOffset, returns the first segment containing that offset.
        /// Otherwise it tries the selection's first character, then its last: a selection starting
        /// at 10 with length 5 checks 10 and then 14. A null editor or no hit gives null.
        /// </summary>
        private AttachedData LookingForAttachedData(TextEditor editor, TextSegmentCollection<AttachedData> attachedDataInfos, int SearchOffset)
        {
            if (editor == null)
            {
                return null;
            }

            int from = editor.SelectionStart;
            int to = editor.SelectionStart + editor.SelectionLength - 1;

            if (SearchOffset >= 0) // find on position
            {
                System.Collections.ObjectModel.ReadOnlyCollection<AttachedData> collection = attachedDataInfos.FindSegmentsContaining(SearchOffset);
                if (collection.Count > 0)
                {
                    return collection[0];
                }
                return null;
            }

            System.Collections.ObjectModel.ReadOnlyCollection<AttachedData> aCollection = attachedDataInfos.FindSegmentsContaining(from);
            System.Collections.ObjectModel.ReadOnlyCollection<AttachedData> bCollection = attachedDataInfos.FindSegmentsContaining(to);
            if (aCollection.Count > 0)
            {
                return aCollection[0];
            }
            if (bCollection.Count > 0)
            {
                return bCollection[0];
            }

            return null;
        }

        #endregion
    }

}
