/*
 * A find-and-replace dialog over an AvalonEdit TextEditor. SearchWord looks for the search box
 * text from _searchOffset, then selects, highlights and scrolls to the match; when nothing further
 * is found it resets the offset to 0 so the next search starts from the top. Replace swaps the
 * current match and searches on from just after the inserted text. Replace All replaces each match
 * SearchWords returns inside one editor change group. Closing the form clears the search
 * highlight.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using System.ComponentModel;
using Solrilor.FormulaEditor.AvalonEdit.AddIn;
using System.Diagnostics.CodeAnalysis;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.FormulaEditor
{
    public class SearchReplace : Form
    {
        /// <summary>
        /// Offset in the editor text where the next search starts. It moves past each match and
        /// goes back to 0 when no further match is found.
        /// </summary>
        private int _searchOffset;
        /// <summary>
        /// The match last found by SearchWord, which the Replace button replaces; null when nothing
        /// was found, and right after a replace.
        /// </summary>
        private TextSegment _currentReference;
        TextEditor _editor;
        ExpressionHighlighter _selectionWordRenderer;
        ExpressionHighlighter _searchWordRenderer;


        public SearchReplace(TextEditor editor, ExpressionHighlighter SelectionWordRenderer, ExpressionHighlighter SearchWordRenderer, string word)
        {
            InitializeComponent();
            Editor = editor;
            _selectionWordRenderer = SelectionWordRenderer;
            _searchWordRenderer = SearchWordRenderer;
            _searchOffset = 0;
            // A non-empty initial word is put into the search box and searched at once from the
            // start of the text.
            if (!string.IsNullOrEmpty(word))
            {
                SearchWordText = word;
                SearchWord();
            }
        }

        public TextEditor Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        public string SearchWordText
        {
            set { tbSearch.Text = value; }
        }

        void btSearch_Click(object sender, System.EventArgs e)
        {
            SearchWord();
        }

        void btReplace_Click(object sender, System.EventArgs e)
        {
            // The next search offset is fixed before the replacement, from the match start plus
            // the replacement length. E.g. a match at 10 replaced by "abc" resumes the search at
            // 13. With no current match, ReplaceWord does nothing and the search continues from
            // the current offset.
            if (_currentReference != null)
                _searchOffset = _currentReference.StartOffset + tbReplace.Text.Length;
            ReplaceWord(_currentReference);
            _currentReference = null;
            SearchWord();
        }

        void btReplaceAll_Click(object sender, System.EventArgs e)
        {
            // All matches are collected from offset 0 before any text changes; the message then
            // reports how many were collected.
            var references = TextEditorUtils.SearchWords(Editor, tbSearch.Text, Editor.Text, 0, false);
            //hack: more entries, otherwise line renderer would modify the text
            Editor.BeginChange();
            // EndChange sits in finally so that the change group is closed even if a replacement
            // throws.
            try
            {
                foreach (var reference in references)
                {
                    ReplaceWord(reference);
                }
            }
            finally
            {
                Editor.EndChange();
            }
            MsgBox.Show(string.Format(FormulaEditor.ReplaceMessage, references.Count), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void SearchReplace_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the search highlight so that the last match does not stay marked in the
            // editor after the dialog closes.
            _searchWordRenderer.ClearHighlight();
            Dispose();
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components", Justification = "<Ausstehend>")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        void SearchWord()
        {
            var reference = TextEditorUtils.SearchWord(tbSearch.Text, Editor.Text, _searchOffset, false);
            _currentReference = reference;
            if (reference != null)
            {
                // The offset moves just past the match, so pressing Search again finds the next
                // occurrence instead of the same one.
                SelectWord(reference);
                _searchOffset = reference.StartOffset + reference.Length;
                var markers = new TextSegmentCollection<TextSegment>();
                markers.Add(reference);
                _searchWordRenderer.SetHighlight(markers);
                Editor.ScrollToLine(Editor.Document.GetLineByOffset(reference.StartOffset).LineNumber);
            }
            else
            {
                // With no match, the selection is collapsed at the start of the text.
                SelectWord(reference);
                _searchWordRenderer.ClearHighlight();
                _searchOffset = 0;
            }
        }

        void SelectWord(TextSegment reference)
        {
            if (reference == null)
            {
                Editor.SelectionStart = 0;
                Editor.SelectionLength = 0;
                return;
            }
            Editor.SelectionStart = reference.StartOffset;
            Editor.SelectionLength = reference.Length;
        }

        void ReplaceWord(TextSegment reference)
        {
            if (reference == null)
                return;

            // replace operation kept on the editor uses the undostack
            Editor.Document.Replace(reference, tbReplace.Text);
            // The highlight is cleared because it marked the text that was just replaced.
            _searchWordRenderer.ClearHighlight();
        }

        #region Vom Designer generierter Code

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private TextBox tbSearch;
        private TextBox tbReplace;
        private Panel panel1;
        private Button btReplaceAll;
        private Button btReplace;
        private Button btSearch;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchReplace));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbSearch = new System.Windows.Forms.TextBox();
            this.tbReplace = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btReplaceAll = new System.Windows.Forms.Button();
            this.btReplace = new System.Windows.Forms.Button();
            this.btSearch = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tbSearch, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tbReplace, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbSearch
            // 
            resources.ApplyResources(this.tbSearch, "tbSearch");
            this.tbSearch.Name = "tbSearch";
            // 
            // tbReplace
            // 
            resources.ApplyResources(this.tbReplace, "tbReplace");
            this.tbReplace.Name = "tbReplace";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.btReplaceAll);
            this.panel1.Controls.Add(this.btReplace);
            this.panel1.Controls.Add(this.btSearch);
            this.panel1.Name = "panel1";
            // 
            // btReplaceAll
            // 
            resources.ApplyResources(this.btReplaceAll, "btReplaceAll");
            this.btReplaceAll.Name = "btReplaceAll";
            this.btReplaceAll.UseVisualStyleBackColor = true;
            this.btReplaceAll.Click += new System.EventHandler(this.btReplaceAll_Click);
            // 
            // btReplace
            // 
            resources.ApplyResources(this.btReplace, "btReplace");
            this.btReplace.Name = "btReplace";
            this.btReplace.UseVisualStyleBackColor = true;
            this.btReplace.Click += new System.EventHandler(this.btReplace_Click);
            // 
            // btSearch
            // 
            resources.ApplyResources(this.btSearch, "btSearch");
            this.btSearch.Name = "btSearch";
            this.btSearch.UseVisualStyleBackColor = true;
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            // 
            // SearchReplace
            // 
            this.AcceptButton = this.btSearch;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SearchReplace";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SearchReplace_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
