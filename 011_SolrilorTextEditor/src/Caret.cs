/*
 * Tracks and draws the text cursor of a TextArea, and turns navigation and editing commands into
 * selection changes and document removals. Movement methods work out a target offset from visual
 * lines and pass it to Selection.SetOffsetAndLength. Selection_SelectionChanged then derives
 * Position from the selection. The Position setter validates that position, recomputes its visual
 * column and redraws the caret. Shift key events record an anchor offset that the Shift* methods
 * extend the selection from, and a flag set by vertical moves keeps the remembered visual column
 * across consecutive Up/Down presses. On Windows the User32 system caret is used; elsewhere a
 * black child panel is drawn instead.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.TextEditor
{
    public class Caret : IDisposable
    {
        /// <summary>
        /// Caret width in pixels, passed to CreateCaret or used as the drawn panel's width.
        /// </summary>
        private int _width = 1;
        /// <summary>
        /// Document offset of the selection end that stays fixed while Shift is held; -1 means no
        /// anchor is recorded.
        /// </summary>
        private int _visualShiftPosOffset = -1;
        /// <summary>
        /// Visual column remembered for vertical moves, so passing through a shorter line and back
        /// restores the original column.
        /// </summary>
        private int _visualColumnMoveUpDown;
        /// <summary>
        /// Set by vertical moves so that the next selection change keeps _visualColumnMoveUpDown
        /// instead of recomputing it.
        /// </summary>
        private bool _moveUpOrDown;
        private TextArea _textArea;
        private TextViewPosition _position;
        /// <summary>
        /// User32 with its system caret exists on Windows only; elsewhere _drawnCaret, a panel of
        /// the caret's size, stands in for it.
        /// </summary>
        private static readonly bool SystemCaret = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private Panel _drawnCaret;

        [DllImport("User32.dll")]
        private static extern bool CreateCaret(
            IntPtr hWnd,
            int hBitmap,
            int nWidth,
            int nHeight);

        [DllImport("User32.dll")]
        private static extern bool SetCaretPos(
            int x,
            int y);

        [DllImport("User32.dll")]
        private static extern bool DestroyCaret();

        [DllImport("User32.dll")]
        private static extern bool ShowCaret(
            IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern bool HideCaret(
            IntPtr hWnd);

        public Caret(TextArea textArea)
        {
            _textArea = textArea;

            this.Selection.SelectionChanged += new EventHandler
                <SelectionArgs>(Selection_SelectionChanged);
            _textArea.GotFocus += new EventHandler(_editor_GotFocus);
            _textArea.LostFocus += new EventHandler(_editor_LostFocus);
            _textArea.KeyDown += new EventHandler<KeyEventArgs>(_textArea_KeyDown);
            _textArea.KeyUp += new EventHandler<KeyEventArgs>(_textArea_KeyUp);

            _position = new TextViewPosition(1, 0);
        }

        public TextDocument Document { get { return _textArea.Document; } }
        public Selection Selection { get { return _textArea.Selection; } }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public TextViewPosition Position
        {
            get
            {
                if (_position.LineNr < 1)
                {
                    _position.LineNr = 1;
                    _position.Column = 0;
                }
                return _position;
            }

            set
            {
                // An equal position returns early, skipping validation, visual column
                // recalculation and redrawing.
                if (_position != null && _position.Equals(value))
                {
                    return;
                }
                _position = value;
                // Order matters: the column is clamped before the visual column is derived from
                // it, and Show needs that visual column to place the caret.
                ValidatePosition();
                UpdateVisualColumn();
                Show();
            }
        }

        public int CursorOffset
        {
            // Converts the caret's line and column into a document offset; for a forward selection
            // this is the selection's end, not Selection.Offset.
            get { return this.Document.GetOffset(Position.LineNr, Position.Column); }
        }

        public DocumentLine StartDocumentLine
        {
            get { return this.Document.GetLineByOffset(this.Selection.Offset); }
        }

        public DocumentLine EndDocumentLine
        {
            get { return this.Document.GetLineByOffset(this.Selection.EndOffset); }
        }

        private void Selection_SelectionChanged(
            object sender,
            SelectionArgs e)
        {
            DocumentLine line, startLine = this.StartDocumentLine, endLine = this.EndDocumentLine;
            int column;

            /* set new position */
            if (e.Forward)
            {
                // A forward selection puts the caret at its end; the column is the distance from
                // that line's start, e.g. EndOffset 20 on a line starting at offset 15 gives
                // column 5.
                column = this.Selection.EndOffset - endLine.Offset;
                line = endLine;
            }
            else
            {
                // A backward selection puts the caret at its start, measured the same way from the
                // start line.
                column = this.Selection.Offset - startLine.Offset;
                line = startLine;
            }

            /* if its the first time or caret cleared update visual column */
            if (!_moveUpOrDown)
            {
                // Outside a vertical move the remembered column is reset from the selection start;
                // after Up/Down the flag is cleared once, so the old column survives this one
                // change.
                VisualDocumentLine visualLine;
                _textArea.GetVisualPosition(Selection.Offset, this.Document, out visualLine);
                _visualColumnMoveUpDown = visualLine.GetVisualColumn(Selection.Offset);
            }
            else
            {
                _moveUpOrDown = false;
            }

            // Assigning Position runs its setter, which validates the position and redraws the
            // caret.
            this.Position = new TextViewPosition(line.LineNumber, column);
        }

        private void _editor_GotFocus(object sender, EventArgs e)
        {
            this.Show();
        }

        private void _editor_LostFocus(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void _textArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Key repeat raises KeyDown many times while Shift is held; the -1 check keeps the
            // anchor from the first press.
            if (e.KeyCode == Keys.ShiftKey && _visualShiftPosOffset == -1)
            {
                var offset = this.Document.GetOffset(
                    this.Position.LineNr,
                    this.Position.Column);

                // The anchor is the selection end away from the caret: if the caret sits at
                // Selection.Offset, EndOffset stays fixed, otherwise Offset does.
                _visualShiftPosOffset = this.Selection.Offset == offset ?
                    this.Selection.EndOffset :
                    this.Selection.Offset;
            }
        }

        private void _textArea_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                // Releasing Shift clears the anchor so the next press records a fresh one.
                _visualShiftPosOffset = -1;
            }
        }

        public void Dispose()
        {
            // Each new delegate compares equal to the one subscribed in the constructor, because
            // delegate equality uses target and method, so these removals detach the handlers.
            this.Selection.SelectionChanged -= new EventHandler
                <SelectionArgs>(Selection_SelectionChanged);
            _textArea.GotFocus -= new EventHandler(_editor_GotFocus);
            _textArea.LostFocus -= new EventHandler(_editor_LostFocus);
            _textArea.KeyDown -= new EventHandler<KeyEventArgs>(_textArea_KeyDown);
            _textArea.KeyUp -= new EventHandler<KeyEventArgs>(_textArea_KeyUp);

            // The system caret is hidden and destroyed; otherwise the drawn panel is disposed and
            // the field cleared.
            if (SystemCaret)
            {
                HideCaret(_textArea.Handle);
                DestroyCaret();
            }
            else if (_drawnCaret != null)
            {
                _drawnCaret.Dispose();
                _drawnCaret = null;
            }
        }

        public void Hide()
        {
            // On Windows the text area window's system caret is hidden; otherwise the panel, if it
            // was ever created, is made invisible.
            if (SystemCaret)
                HideCaret(_textArea.Handle);
            else if (_drawnCaret != null)
                _drawnCaret.Visible = false;
        }

        public void Show()
        {
            // The pixel location and height come from the visual line at the caret's visual
            // column, then are scaled by ZoomFactor and shifted by AutoScrollPosition, which is
            // negative when scrolled. For example, Y 60 at zoom 1.5 becomes 90, and a scroll of
            // -30 places it at 60.
            DocumentLine line = this.Document.GetLineByNumber(this.Position.LineNr);
            VisualDocumentLine visualLine = _textArea.GetOrBuildVisualLine(line, true);

            PointF coords = visualLine.GetVisualPositionFromVisualColumn(this.Position.VisualColumn);
            float height = visualLine.GetVisualHeightFromVisualColumn(this.Position.VisualColumn);

            float zoom = _textArea.ZoomFactor;
            height *= zoom;
            coords = new PointF(coords.X * zoom, coords.Y * zoom);

            if (SystemCaret)
            {
                // A caret is created on every call with the current Width and scaled height; an
                // hBitmap of 0 requests a solid caret.
                CreateCaret(_textArea.Handle, 0, Width, (int)height);
                SetCaretPos(
                    (int)coords.X + _textArea.AutoScrollPosition.X,
                    (int)coords.Y + _textArea.AutoScrollPosition.Y);

                ShowCaret(_textArea.Handle);
                return;
            }
            // The panel is created on the first Show and added to the text area's controls, so it
            // is drawn inside the text area.
            if (_drawnCaret == null)
            {
                _drawnCaret = new Panel { BackColor = Color.Black, Enabled = false };
                _textArea.Controls.Add(_drawnCaret);
            }
            _drawnCaret.Bounds = new Rectangle((int)coords.X + _textArea.AutoScrollPosition.X,
                (int)coords.Y + _textArea.AutoScrollPosition.Y, Width, (int)height);
            _drawnCaret.Visible = true;
        }

        /// <summary>
        /// Moves one caret stop backward and collapses the selection. At a visual line's start (-1)
        /// it goes to the end of the previous visual line, or stays at column 0 on the first line.
        /// Only the selection is changed here.
        /// </summary>
        public void Left()
        {
            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(this.Selection, this.Document, out visLine);

            /* Start Calc offset */
            int visColumn = visLine.GetNextCaretPosition(this.Position.VisualColumn, MovementDirection.Backward);
            if (visColumn < 0)
            {
                if (visLine.PreviousVisualDocumentLine != null)
                {
                    visLine = visLine.PreviousVisualDocumentLine;
                    visColumn = visLine.VisualLength;
                }
                else
                {
                    visColumn = 0;
                }
            }

            int offset = visLine.GetOffset(visColumn);
            this.Selection.SetOffsetAndLength(offset, 0);
        }

        /// <summary>
        /// Mirror of Left: past a visual line's end it goes to column 0 of the next visual line,
        /// and on the last line it stays at VisualLength.
        /// </summary>
        public void Right()
        {
            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(this.Selection, this.Document, out visLine);

            /* Start Calc offset */
            int visColumn = visLine.GetNextCaretPosition(this.Position.VisualColumn, MovementDirection.Forward);
            if (visColumn < 0)
            {
                if (visLine.NextVisualDocumentLine != null)
                {
                    visLine = visLine.NextVisualDocumentLine;
                    visColumn = 0;
                }
                else
                {
                    visColumn = visLine.VisualLength;
                }
            }

            int offset = visLine.GetOffset(visColumn);
            this.Selection.SetOffsetAndLength(offset, 0);
        }

        public void Up()
        {
            // The flag is set before the selection changes so that Selection_SelectionChanged
            // keeps the remembered column.
            _moveUpOrDown = true;

            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(this.CursorOffset, this.Document, out visLine);

            VisualDocumentLine visPrevLine = visLine.PreviousVisualDocumentLine;

            // On the first visual line there is nowhere to move, and the selection is left
            // unchanged.
            if (visPrevLine == null)
            {
                return;
            }

            int visCol = _visualColumnMoveUpDown;
            // The remembered column is clamped to the target line's length, e.g. column 10 on a
            // line of length 4 becomes 4, while the remembered value stays 10.
            if (visCol > visPrevLine.VisualLength)
            {
                visCol = visPrevLine.VisualLength;
            }

            int offset = visPrevLine.GetOffset(visCol);
            this.Selection.SetOffsetAndLength(offset, 0);
        }

        /// <summary>
        /// Same as Up but toward NextVisualDocumentLine, which is held in the variable visPrevLine.
        /// </summary>
        public void Down()
        {
            _moveUpOrDown = true;

            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(this.CursorOffset, this.Document, out visLine);

            VisualDocumentLine visPrevLine = visLine.NextVisualDocumentLine;
            if (visPrevLine == null)
            {
                return;
            }

            int visCol = _visualColumnMoveUpDown;
            if (visCol > visPrevLine.VisualLength)
            {
                visCol = visPrevLine.VisualLength;
            }

            int offset = visPrevLine.GetOffset(visCol);
            this.Selection.SetOffsetAndLength(offset, 0);
        }

        /// <summary>
        /// Extends the selection from the Shift anchor to the remembered column on the previous
        /// visual line; it relies on _textArea_KeyDown having stored the anchor.
        /// </summary>
        public void ShiftUp()
        {
            _moveUpOrDown = true;

            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(this.CursorOffset, this.Document, out visLine);

            /* Start Calc offset */
            VisualDocumentLine visPrevLine = visLine.PreviousVisualDocumentLine;
            if (visPrevLine == null)
            {
                return;
            }

            int visCol = _visualColumnMoveUpDown;
            if (visCol > visPrevLine.VisualLength)
            {
                visCol = visPrevLine.VisualLength;
            }

            VisualDocumentLine visShiftPosLine;
            var visShiftPosCoords = _textArea.GetVisualPosition(
                _visualShiftPosOffset,
                this.Document,
                out visShiftPosLine);
            // The stored anchor is already a document offset.
            int shiftPosOff = _visualShiftPosOffset;

            int newOffset = visPrevLine.GetOffset(visCol);
            // The selection spans the anchor and the new offset in either order, e.g. anchor 50
            // and new offset 30 give offset 30, length 20.
            int finalOffset = shiftPosOff < newOffset ? shiftPosOff : newOffset;
            int finalLength = Math.Abs(newOffset - shiftPosOff);
            this.Selection.SetOffsetAndLength(finalOffset, finalLength);
        }

        /// <summary>
        /// Same as ShiftUp toward the next visual line; on the last line nothing changes.
        /// </summary>
        public void ShiftDown()
        {
            _moveUpOrDown = true;

            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(this.CursorOffset, this.Document, out visLine);

            /* Start Calc offset */
            VisualDocumentLine visPrevLine = visLine.NextVisualDocumentLine;
            if (visPrevLine == null)
            {
                return;
            }

            int visCol = _visualColumnMoveUpDown;
            if (visCol > visPrevLine.VisualLength)
            {
                visCol = visPrevLine.VisualLength;
            }

            VisualDocumentLine visShiftPosLine;
            var visShiftPosCoords = _textArea.GetVisualPosition(
                _visualShiftPosOffset,
                this.Document,
                out visShiftPosLine);
            int shiftPosOff = _visualShiftPosOffset;

            int newOffset = visPrevLine.GetOffset(visCol);
            int finalOffset = shiftPosOff < newOffset ? shiftPosOff : newOffset;
            int finalLength = Math.Abs(newOffset - shiftPosOff);
            this.Selection.SetOffsetAndLength(finalOffset, finalLength);
        }

        /// <summary>
        /// Backspace: finds where the caret lands, collapses the selection there, then removes the
        /// text from that point up to the old selection end.
        /// </summary>
        public void Back()
        {
            VisualDocumentLine visLine = null;
            var currentEndOffset = this.Selection.EndOffset;
            int newVisColumn = 0;
            // With a selection, the target is the selection start's column. If the selection
            // starts on or after the caret's line at or beyond its visual column, the caret's own
            // line and column are used instead.
            if (this.Selection.Length > 0)
            {
                DocumentLine startLine = this.Document.GetLineByOffset(this.Selection.Offset);

                var visCoords =
                _textArea.GetVisualPosition(this.Selection.Offset, this.Document, out visLine);
                newVisColumn = visLine.GetVisualColumn(this.Selection.Offset);
                if (startLine.LineNumber >= this.Position.LineNr
                    && newVisColumn >= this.Position.VisualColumn)
                {
                    newVisColumn = this.Position.VisualColumn;
                    visLine = _textArea.GetOrBuildVisualLine(this.Position.LineNr);
                }
            }
            else
            {
                /* Start Calc offset */
                var visCoords = _textArea.GetVisualPosition(this.Selection, this.Document, out visLine);
                newVisColumn = visLine.GetNextCaretPosition(this.Position.VisualColumn, MovementDirection.Backward);
            }

            // At a line start the caret moves to the end of the previous visual line, so the
            // removal takes the line break; at the document start it stays at 0.
            if (newVisColumn < 0)
            {
                if (visLine.PreviousVisualDocumentLine != null)
                {
                    visLine = visLine.PreviousVisualDocumentLine;
                    newVisColumn = visLine.VisualLength;
                }
                else
                {
                    newVisColumn = 0;
                }
            }

            int offset = visLine.GetOffset(newVisColumn);
            /* End Calc offset */

            this.Selection.SetOffsetAndLength(offset, 0);

            // For example, a caret at offset 10 with no selection steps back to 9 and removes the
            // range (9, 1).
            int totalLength = currentEndOffset - offset;
            // Removal is skipped unless the offset lies before the document's end and the whole
            // range fits inside the text.
            if (offset >= 0 && offset < Document.TextLength &&
                totalLength >= 0 && (offset + totalLength) <= Document.TextLength)
            {
                this.Document.Remove(offset, totalLength);
            }

            // Repaints the text area after the document change.
            _textArea.Refresh();
        }

        /// <summary>
        /// Forward delete: removes the selection, or the text from the caret to the next caret
        /// stop, and collapses the selection at the removal start.
        /// </summary>
        public void Delete()
        {
            VisualDocumentLine visLine = null;
            var currentEndOffset = this.Selection.EndOffset;
            int newVisColumn = 0;

            if (this.Selection.Length > 0)
            {
                DocumentLine startLine = this.Document.GetLineByOffset(this.Selection.Offset);

                var visCoords =
                _textArea.GetVisualPosition(this.Selection.Offset, this.Document, out visLine);
                newVisColumn = visLine.GetVisualColumn(this.Selection.Offset);
                if (startLine.LineNumber >= this.Position.LineNr
                    && newVisColumn >= this.Position.VisualColumn)
                {
                    newVisColumn = this.Position.VisualColumn;
                    visLine = _textArea.GetOrBuildVisualLine(this.Position.LineNr);
                }
            }
            else
            {
                // Without a selection, the removal starts at the caret and ends at the next caret
                // stop.
                newVisColumn = this.Position.VisualColumn;

                /* Start Calc offset */
                var visCoords = _textArea.GetVisualPosition(this.Selection, this.Document, out visLine);
                int visColumn = visLine.GetNextCaretPosition(this.Position.VisualColumn, MovementDirection.Forward);
                // At a line end the removal reaches offset 0 of the next visual line, taking the
                // line break; at the document end Delete returns without any change.
                if (visColumn < 0)
                {
                    if (visLine.NextVisualDocumentLine != null)
                    {
                        currentEndOffset = visLine.NextVisualDocumentLine.GetOffset(0);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    currentEndOffset = visLine.GetOffset(visColumn);
                }
            }

            int offset = visLine.GetOffset(newVisColumn);
            this.Selection.SetOffsetAndLength(offset, 0);

            int totalLength = currentEndOffset - offset;
            this.Document.Remove(offset, totalLength);

            _textArea.Refresh();
        }

        /// <summary>
        /// Moves the moving end of the selection one caret stop backward from the caret, measured
        /// against the Shift anchor; at the document start nothing changes.
        /// </summary>
        public void ShiftLeft()
        {
            int offset = this.Document.GetOffset(this.Position.LineNr, this.Position.Column);
            int finalOffset, finalLength;
            VisualDocumentLine visLine;
            var visCoords = _textArea.GetVisualPosition(offset, this.Document, out visLine);
            int visColumn = visLine.GetNextCaretPosition(this.Position.VisualColumn, MovementDirection.Backward);
            if (visColumn < 0)
            {
                if (visLine.PreviousVisualDocumentLine != null)
                { visLine = visLine.PreviousVisualDocumentLine; visColumn = visLine.VisualLength; }
                else
                { return; }
            }

            int newOffset = visLine.GetOffset(visColumn);
            // Both branches give offset min(anchor, new) and length |new − anchor|. For example,
            // anchor 20 with new offset 18 gives (18, 2), and anchor 20 with new offset 22 gives
            // (20, 2).
            finalOffset = _visualShiftPosOffset < newOffset ? _visualShiftPosOffset : newOffset;
            finalLength = newOffset < _visualShiftPosOffset ?
                  Math.Abs(finalOffset - _visualShiftPosOffset) :
                  Math.Abs(finalOffset - newOffset);

            this.Selection.SetOffsetAndLength(finalOffset, finalLength);
        }

        /// <summary>
        /// Mirror of ShiftLeft one stop forward; at the document end nothing changes.
        /// </summary>
        public void ShiftRight()
        {
            int offset = this.Document.GetOffset(this.Position.LineNr, this.Position.Column);
            int finalOffset, finalLength;
            VisualDocumentLine visLine;

            var visCoords = _textArea.GetVisualPosition(offset, this.Document, out visLine);
            int visColumn = visLine.GetNextCaretPosition(this.Position.VisualColumn, MovementDirection.Forward);

            if (visColumn < 0)
            {
                if (visLine.NextVisualDocumentLine != null)
                { visLine = visLine.NextVisualDocumentLine; visColumn = 0; }
                else
                { return; }
            }

            int newOffset = visLine.GetOffset(visColumn);
            finalOffset = _visualShiftPosOffset < newOffset ? _visualShiftPosOffset : newOffset;
            finalLength = newOffset > _visualShiftPosOffset ?
                  Math.Abs(finalOffset - newOffset) :
                  Math.Abs(_visualShiftPosOffset - finalOffset);

            this.Selection.SetOffsetAndLength(finalOffset, finalLength);
        }

        /// <summary>
        /// Collapses the selection at the start of the caret's document line, not its visual line.
        /// </summary>
        public void Home()
        {
            DocumentLine line = this.Document.GetLineByNumber(this.Position.LineNr);
            this.Selection.SetOffsetAndLength(line.Offset, 0);
        }

        /// <summary>
        /// Collapses the selection at the line's EndOffset, which in AvalonEdit excludes the line
        /// delimiter.
        /// </summary>
        public void End()
        {
            DocumentLine line = this.Document.GetLineByNumber(Position.LineNr);
            this.Selection.SetOffsetAndLength(line.EndOffset, 0);
        }

        /// <summary>
        /// Clamps a negative column to 0; a line number below 1 is handled by the Position getter.
        /// </summary>
        private void ValidatePosition()
        {
            if (Position.Column < 0)
            {
                Position.Column = 0;
            }
        }

        /// <summary>
        /// Rebuilds the visual column from the document line and column; Show and the movement
        /// methods read it.
        /// </summary>
        private void UpdateVisualColumn()
        {
            DocumentLine line = Document.GetLineByNumber(this.Position.LineNr);
            VisualDocumentLine visLine = _textArea.GetOrBuildVisualLine(line);
            this.Position.VisualColumn = visLine.ValidateVisualColumn(this.Position);
        }
    }
}
