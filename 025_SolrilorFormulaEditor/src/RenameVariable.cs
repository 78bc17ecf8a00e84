/*
 * Dialog that renames every exact-word occurrence of a given word in an AvalonEdit editor to the
 * text the user types.
 */
using ICSharpCode.AvalonEdit;
using System;
using System.Windows.Forms;

namespace Solrilor.FormulaEditor
{
	public partial class RenameVariable : Form
	{
		private TextEditor _editor;
		private string _renameText;

		public RenameVariable(TextEditor document, string word)
		{
			InitializeComponent();

			_editor = document;
			_renameText = word;
			tbRename.Text = word;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// Matches are collected from the full text before any replacement.
			var references = TextEditorUtils.SearchExactWord(_editor.Document, _renameText, _editor.Text, false);

			// The replacements form one change group, and finally always closes the group even if
			// a replacement throws.
			_editor.BeginChange();
			try
			{
				foreach (var reference in references)
				{
					ReplaceWord(tbRename.Text, reference);
				}
			}
			finally
			{
				_editor.EndChange();
			}

			this.DialogResult = DialogResult.OK;
		}

		private void SelectWord(ICSharpCode.AvalonEdit.Document.TextSegment reference)
		{
			if (reference == null)
			{
				_editor.SelectionLength = 0;
				_editor.SelectionStart = 0;
				return;
			}
			else
			{
				_editor.SelectionLength = reference.Length;
				_editor.SelectionStart = reference.StartOffset;
			}
		}

		private void ReplaceWord(string word, ICSharpCode.AvalonEdit.Document.TextSegment reference)
		{
			if (reference == null)
			{
				return;
			}

			_editor.Document.Replace(reference, word);
			// Each replaced segment is selected.
			SelectWord(reference);
		}
	}
}
