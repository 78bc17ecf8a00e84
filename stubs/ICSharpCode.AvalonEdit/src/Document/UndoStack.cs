// Stand-in for ICSharpCode.AvalonEdit.Document.UndoStack (AvalonEdit is not served): records the
// changes of a document, one step per outermost update, and takes them back or redoes them.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>Undo and redo of document changes.</summary>
    public sealed class UndoStack
    {
        private readonly TextDocument _document;
        private readonly List<List<DocumentChangeEventArgs>> _undo = new List<List<DocumentChangeEventArgs>>();
        private readonly List<List<DocumentChangeEventArgs>> _redo = new List<List<DocumentChangeEventArgs>>();
        private List<DocumentChangeEventArgs> _group;
        private bool _replaying;

        internal UndoStack(TextDocument document)
        {
            _document = document;
        }

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        public void Undo()
        {
            if (!CanUndo)
                return;
            var step = _undo[_undo.Count - 1];
            _undo.RemoveAt(_undo.Count - 1);
            Replay(step, true);
            _redo.Add(step);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            var step = _redo[_redo.Count - 1];
            _redo.RemoveAt(_redo.Count - 1);
            Replay(step, false);
            _undo.Add(step);
        }

        public void ClearAll()
        {
            _undo.Clear();
            _redo.Clear();
        }

        internal void StartGroup()
        {
            if (!_replaying)
                _group = new List<DocumentChangeEventArgs>();
        }

        internal void Push(DocumentChangeEventArgs change)
        {
            if (!_replaying)
                _group?.Add(change);
        }

        internal void EndGroup()
        {
            if (_replaying || _group == null)
                return;
            if (_group.Count > 0)
            {
                _undo.Add(_group);
                _redo.Clear();
            }
            _group = null;
        }

        private void Replay(List<DocumentChangeEventArgs> step, bool backwards)
        {
            _replaying = true;
            try
            {
                _document.BeginUpdate();
                if (backwards)
                {
                    for (int i = step.Count - 1; i >= 0; i--)
                        _document.Replace(step[i].Offset, step[i].InsertionLength, step[i].RemovedText);
                }
                else
                {
                    foreach (var change in step)
                        _document.Replace(change.Offset, change.RemovalLength, change.InsertedText);
                }
                _document.EndUpdate();
            }
            finally
            {
                _replaying = false;
            }
        }
    }
}
