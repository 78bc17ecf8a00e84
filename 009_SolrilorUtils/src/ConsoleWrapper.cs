/*
 * Keeps an in-memory copy of the line being edited and redraws it on the console so that screen
 * and copy stay in step. The cursor is an index into that copy. It becomes a screen column and row
 * by adding LockCursorPosition, the prompt width, dividing by the window width and offsetting by
 * the rows already committed. Insert and Remove cut off the text after the edit point, change the
 * copy and rewrite the tail, blanking leftover cells with spaces. A '\r' commits the line to
 * LastLine and starts a new row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Solrilor.Utils
{
    public class ConsoleWrapper
    {
        /// <summary>
        /// Index into _line, from 0 to _line.Length.
        /// </summary>
        private int _cursorPosition = 0;
        /// <summary>
        /// Screen rows used by committed lines above the edit block; lowered when the buffer
        /// scrolls.
        /// </summary>
        private int _nrOfLinesWritten = 0;
        private StringBuilder _line = new StringBuilder();
        /// <summary>
        /// Rows taken by the prompt plus the current line.
        /// </summary>
        private int _nrOfLinesEditing = 1;

        public string LastLine { get; private set; } = "";

        public ConsoleWrapper()
        {
        }

        /// <summary>
        /// Out-of-range values are silently ignored rather than clamped; a valid value also moves
        /// the console cursor.
        /// </summary>
        public int CursorPosition
        {
            get
            {
                return _cursorPosition;
            }
            set
            {
                if (value >= 0 && value <= _line.Length)
                {
                    _cursorPosition = value;
                    SetConsolePosition(_cursorPosition);
                }
            }
        }

        /// <summary>
        /// Width of the prompt in front of the line; added to the cursor index before it is mapped
        /// to screen coordinates.
        /// </summary>
        public int LockCursorPosition { get; set; } = 0;

        public string Line { get { return _line.ToString(); } }
        public int NrOfLines { get { return _nrOfLinesEditing + _nrOfLinesWritten; } }
        public int Length { get { return _line.Length; } }
        public bool CancelRead { get; set; } = false;

        public void WriteBashPrefix(string prefix)
        {
            // Row NrOfLines - 1 is the last row of the current edit block; for an empty line that
            // is the first free row.
            Console.SetCursorPosition(0, this.NrOfLines - 1);
            Console.Write(prefix);
            Console.Out.Flush();
        }

        public void ClearConsole()
        {
            Console.Clear();
            Console.Out.Flush();
            _line.Clear();
            _nrOfLinesEditing = 1;
            _nrOfLinesWritten = 0;
            this.LastLine = "";
            this.CursorPosition = 0;
        }

        public void ClearEditing()
        {
            this.RemoveFromToEnd(0);
        }

        public void Write(char character)
        {
            this.Write(character.ToString());
        }

        public void Write(string text, params string[] args)
        {
            text = string.Format(text, args);
            this.Write(text);
        }

        /// <summary>
        /// Appends at the console's current position, so the cursor must already be at the end of
        /// the line; Insert arranges this by removing the tail first.
        /// </summary>
        public void Write(string text)
        {
            Console.Write(text);
            _line.Append(text);
            this.EvaluateNrOfLines();
            this.CursorPosition = this.CursorPosition + text.Length;
            Console.Out.Flush();
        }

        public void WriteLine(string text)
        {
            // Column 0 makes the text overwrite the start of the current row, including any prompt
            // drawn there.
            Console.CursorLeft = 0;
            this.Write(text);
            this.NewLine();
        }

        public void Insert(string text, int start, params string[] args)
        {
            text = string.Format(text, args);
            this.Insert(text, start);
        }

        public void Insert(char text, int start)
        {
            this.Insert(text.ToString(), start);
        }

        /// <summary>
        /// Example: with line "abd", Insert("c", 2) cuts off the tail "d", writes "cd" to get
        /// "abcd", then moves the cursor back to 3, just after the inserted text.
        /// </summary>
        public void Insert(string text, int start)
        {
            this.CursorPosition = start;
            string tailEnd = _line.ToString(this.CursorPosition, _line.Length - this.CursorPosition);
            _line.Remove(this.CursorPosition, _line.Length - this.CursorPosition);
            this.Write(string.Format("{0}{1}", text, tailEnd));
            if (!string.IsNullOrEmpty(tailEnd))
            {
                this.CursorPosition = start + text.Length;
            }

            // A '\r' anywhere in the text commits the whole line.
            if (text.Contains('\r'))
            {
                this.NewLine();
            }
        }

        public void Remove()
        {
            this.Remove(this.CursorPosition - 1, 1);
        }

        /// <summary>
        /// Example: with "abcdef", Remove(2, 2) saves the tail "ef", blanks from index 2 on, writes
        /// "ef" back and leaves "abef" with the cursor at 2. A start outside the line does nothing,
        /// and length is clamped to the end.
        /// </summary>
        public void Remove(int cursor, int length)
        {
            if ((cursor >= 0) && (cursor < _line.Length))
            {
                if ((cursor + length) >= _line.Length)
                {
                    length = _line.Length - cursor;
                }

                string tmpTail = null;
                if ((cursor + length) < _line.Length)
                {
                    int start = cursor + length;
                    tmpTail = _line.ToString(start, _line.Length - start);
                }
                this.RemoveFromToEnd(cursor);
                if (tmpTail != null)
                {
                    Console.Write(tmpTail);
                    _line.Append(tmpTail);
                }

                this.EvaluateNrOfLines();
                this.CursorPosition = cursor;
                Console.Out.Flush();
            }
        }

        private void RemoveFromToEnd(int cursor)
        {
            if (cursor < _line.Length)
            {
                int length = _line.Length - cursor;
                _line.Remove(cursor, length);
                this.EvaluateNrOfLines();
                // The first set puts the console cursor where the blanking starts.
                this.CursorPosition = cursor;
                // The spaces overwrite removed characters on screen but are not added to _line;
                // the cursor is set again because writing them advanced the console cursor.
                Console.Write(new string(' ', length));
                Console.Out.Flush();
                this.CursorPosition = cursor;
            }
        }

        public void PressAnyKeyToContinue()
        {
            Console.Write("\nPress any key to continue...");
            Console.ReadKey(true);
        }

        /// <summary>
        /// Polls every millisecond so that CancelRead can end the wait; keys are read without echo.
        /// On cancel it sets exit and returns a made-up E key.
        /// </summary>
        public ConsoleKeyInfo ReadKey(ref bool exit)
        {
            while (!this.CancelRead)
            {
                if (Console.KeyAvailable)
                {
                    return Console.ReadKey(true);
                }

                System.Threading.Thread.Sleep(1);
            }
            exit = true;
            return new ConsoleKeyInfo('e', ConsoleKey.E, false, false, false);
        }

        private void SetConsolePosition(int cursorPosition)
        {
            if (cursorPosition <= _line.Length)
            {
                int left;
                int top;
                // Example: window width 80, prompt width 4 and index 78 give 82, so column 2 on
                // the second row of the edit block.
                var tmpCursorPos = cursorPosition + this.LockCursorPosition;
                GetLeftTopFromCursorPos(tmpCursorPos, out left, out top);
                top = _nrOfLinesWritten + top;
                if (top >= Console.BufferHeight)
                {
                    // Scrolls the buffer so the row exists, and shifts the committed rows up with it.
                    int overflow = top - Console.BufferHeight + 1;
                    Console.SetCursorPosition(0, Console.BufferHeight - 1);
                    Console.Write(new string('\n', overflow));
                    _nrOfLinesWritten = _nrOfLinesWritten - overflow;
                    top = top - overflow;
                }

                if (Console.CursorTop != top || Console.CursorLeft != left)
                {
                    Console.SetCursorPosition(left, top);
                }

            }
        }

        private void GetLeftTopFromCursorPos(int cursor, out int left, out int top)
        {
            left = cursor % Console.WindowWidth;
            top = cursor / Console.WindowWidth;
        }

        /// <summary>
        /// Commits the line: stores it in LastLine without '\r', adds its rows to the committed
        /// count and starts an empty one-row line.
        /// </summary>
        private void NewLine()
        {
            this.EvaluateNrOfLines();

            string tmp = _line.ToString();
            tmp = tmp.Replace("\r", "");
            this.LastLine = tmp;
            _line.Clear();
            _nrOfLinesWritten = _nrOfLinesWritten + _nrOfLinesEditing;
            _nrOfLinesEditing = 1;
            this.CursorPosition = 0;
        }

        private void EvaluateNrOfLines()
        {
            // Example: width 80, prompt 4 and 76 characters give 80 / 80 + 1 = 2 rows, because the
            // cursor after the last character wraps onto a new row.
            _nrOfLinesEditing = ((_line.Length + LockCursorPosition) / Console.WindowWidth) + 1;
        }
    }
}
