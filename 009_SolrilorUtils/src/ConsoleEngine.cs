/*
 * Runs an interactive read-eval loop on the system console. StartRepl reads keys one at a time and
 * edits the current line through a ConsoleWrapper. On Enter it hands the finished line, or a
 * joined multi-line block, to Interpreter, and it stops when that callback returns true or when
 * Ctrl+C is pressed. Tab cycles through candidates from AutoCompletion and puts DoAutoCompletion's
 * text in place of the word left of the cursor, while Up and Down recall up to 20 earlier lines.
 * WriteLine calls are discarded from the first key of a line until Enter. StartProgressBar and
 * StopProgressBar draw a timer-driven row of stars, swallow keys while it runs and hold back the
 * REPL's own prompt until Continue is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Solrilor.Utils
{
    public class ConsoleEngine : IReplEngine<string>, IDisposable
    {
        /// <summary>
        /// Holds the single copy of the edited line and its screen layout; every key edit and every
        /// write goes through it.
        /// </summary>
        private ConsoleWrapper _wrapper = new ConsoleWrapper();
        /// <summary>
        /// Set on the REPL thread after the first key of a line and cleared after Enter; while it
        /// is set, WriteLine discards its text instead of delaying it, so output from other threads
        /// cannot break into the line being typed.
        /// </summary>
        private bool _lockWrite = false;
        /// <summary>
        /// Guards _lockWrite together with the write it gates, so a check and the write that
        /// follows it cannot be split by the REPL thread.
        /// </summary>
        private readonly object _lockObj = new object();
        /// <summary>
        /// Serializes the timer callback with StartProgressBar, StopProgressBar and Dispose.
        /// </summary>
        private readonly object _lockProgressBar = new object();
        private System.Timers.Timer _progressTimer = new System.Timers.Timer();
        /// <summary>
        /// Stars drawn in the current sweep, from 0 to 15.
        /// </summary>
        private int _progressCount = 0;
        /// <summary>
        /// Whether Ctrl+C may abort the running progress bar; every stop resets it to false.
        /// </summary>
        private bool _canCancelProgress = false;
        /// <summary>
        /// Read by StartRepl on every key to decide whether the key is swallowed.
        /// </summary>
        private bool _isProgressRunning = false;
        /// <summary>
        /// While true, WriteBashPrefix draws nothing, so the REPL loop shows no prompt of its own;
        /// set by Wait and StartProgressBar, cleared by Continue.
        /// </summary>
        private bool _waitToContinue = false;

        /// <summary>
        /// Prompt for a fresh statement; its length becomes the wrapper's LockCursorPosition, so
        /// the editable text starts just after it.
        /// </summary>
        public string BashPrefix { get; set; } = " >> ";
        /// <summary>
        /// Prompt shown while a statement that ended in MultilineSign is still being collected.
        /// </summary>
        public string MultilineBashPrefix { get; set; } = "&>> ";
        /// <summary>
        /// A line ending in this text continues on the next line; null or empty turns multi-line
        /// input off.
        /// </summary>
        public string MultilineSign { get; set; } = "&";
        /// <summary>
        /// Non-empty submitted lines, oldest first, capped at 20 entries by dropping the oldest.
        /// </summary>
        public List<string> CommandsCache { get; private set; } = new List<string>();

        /// <summary>
        /// TreatControlCAsInput makes Ctrl+C arrive as an ordinary key, so StartRepl decides what
        /// it does instead of the process being interrupted; the 100 ms interval sets how fast
        /// stars appear.
        /// </summary>
        public ConsoleEngine(string title)
        {
            // The result of Go is ignored; if the console mode cannot be changed, Quick Edit stays
            // on and construction goes on.
            DisableConsoleQuickEdit.Go();
            Console.Title = title;
            Console.TreatControlCAsInput = true;

            _progressTimer.Interval = 100;
            _progressTimer.Elapsed += _progressTimer_Elapsed;
        }

        public bool CancelRead { get; set; }
        /// <summary>
        /// Receives each finished line or joined block; returning true ends StartRepl.
        /// </summary>
        public Func<string, bool> Interpreter { get; set; }
        /// <summary>
        /// Maps the word left of the cursor to candidate completions; called once for each run of
        /// consecutive Tab presses.
        /// </summary>
        public Func<string, List<string>> AutoCompletion { get; set; }
        /// <summary>
        /// Maps a chosen candidate to a result whose Item1 replaces the word on the line.
        /// </summary>
        public Func<string, Tuple<string, int>> DoAutoCompletion { get; set; }
        public event EventHandler Cancel;

        protected void RaiseCancelEvent()
        {
            Cancel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs on a timer thread every 100 ms: each tick draws one star until 15 are shown, then
        /// the next tick erases the row and the sweep starts over.
        /// </summary>
        private void _progressTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_lockProgressBar)
            {
                // Stop disables the timer under this same lock, so a tick that was already queued
                // when the bar stopped sees Enabled as false and draws nothing.
                if (_progressTimer.Enabled)
                {
                    if (_progressCount < 15)
                    {
                        _wrapper.Write('*');
                        _progressCount++;
                    }
                    else
                    {
                        _progressCount = 0;
                        // ClearEditing removes the stars from the wrapper's line as well as from
                        // the screen, so the wrapper's length stays in step.
                        _wrapper.ClearEditing();
                    }
                }
            }
        }

        /// <summary>
        /// Wipes the screen and the wrapper's counters, then draws a fresh prompt on the top row;
        /// any half-typed line is discarded.
        /// </summary>
        public void Clear()
        {
            _wrapper.ClearConsole();
            this.WriteBashPrefix(false, false);
        }

        /// <summary>
        /// Detaches and stops the timer under the progress lock, so a tick cannot interleave with
        /// the teardown.
        /// </summary>
        public void Dispose()
        {
            lock (_lockProgressBar)
            {
                _progressTimer.Elapsed -= _progressTimer_Elapsed;
                _progressTimer.Stop();
                _progressTimer.Dispose();
            }
        }

        /// <summary>
        /// Writes a whole line from column 0 and commits it. LockCursorPosition is reset to 0
        /// because no prompt stands in front of this text, so its wrapping is measured from column
        /// 0.
        /// </summary>
        public void WriteLine(string text)
        {
            lock (_lockObj)
            {
                if (!_lockWrite)
                {
                    _wrapper.LockCursorPosition = 0;
                    _wrapper.WriteLine(text);
                }
            }
        }

        /// <summary>
        /// The text goes through string.Format first, so literal braces in it must be written as {{
        /// and }}.
        /// </summary>
        public void WriteLine(string text, params object[] args)
        {
            text = string.Format(text, args);
            this.WriteLine(text);
        }

        /// <summary>
        /// Blocks the calling thread until Ctrl+C is pressed outside a progress bar or until
        /// Interpreter returns true.
        /// </summary>
        public void StartRepl()
        {
            // Collects the lines of an unfinished multi-line statement; null while no block is
            // open.
            StringBuilder multiline = null;
            // True while consecutive Tab presses cycle through one list of matches; any other key
            // clears it, so the next Tab looks the word up again.
            bool breakRelease = false;
            List<string> autoCompListMatches = null;
            // Index of the next match to apply; wraps to 0 once it passes the end of the list.
            int currentAutoCompIdx = 0;

            while (true)
            {
                bool exit = false; ;
                ConsoleKeyInfo cki;
                char key;
                bool doKeep = true;
                // History cursor for this line; it starts at the newest entry, so the first Up
                // recalls the last command.
                int cachPosition = this.CommandsCache.Count - 1;
                // Inclusive bounds of the word being completed, kept across Tab presses so that
                // each new candidate replaces the previous one.
                int startWordPos = -1;
                int endWordPos = -1;

                // Draws nothing while _waitToContinue is set, for example after StartProgressBar.
                WriteBashPrefix(multiline != null, _waitToContinue);

                do
                {
                    // Blocks until a key is available; keys are read without echo, so only what
                    // the wrapper draws shows on screen.
                    cki = _wrapper.ReadKey(ref exit);
                    key = cki.KeyChar;

                    // While a progress bar runs, every key is swallowed. The key is cleared before
                    // continue, so an Enter pressed here does not end the read.
                    if (_isProgressRunning)
                    {
                        key = '\0';
                        if (_canCancelProgress && cki.Modifiers == ConsoleModifiers.Control && cki.Key == ConsoleKey.C)
                        {
                            this.StopProgressBar();
                            this.RaiseCancelEvent();
                        }
                        continue;
                    }

                    // Ctrl+C outside a progress bar ends StartRepl itself and abandons the current
                    // line.
                    if (cki.Modifiers == ConsoleModifiers.Control && cki.Key == ConsoleKey.C) { exit = true; break; }
                    lock (_lockObj) { _lockWrite = true; }

                    // Example with matches alpha and alps: the first Tab looks the word up,
                    // applies alpha and leaves the index at 1; the second Tab applies alps; the
                    // third finds index 2 past the end, wraps to 0 and applies alpha again.
                    if (cki.KeyChar == '\t')
                    {
                        if (!breakRelease)
                        {
                            breakRelease = true;
                            // An empty word yields an empty match list, and so does a space just
                            // left of the cursor, because GetWord returns an empty string for it.
                            var tmpWord = GetWord(_wrapper.Line, _wrapper.CursorPosition, out startWordPos, out endWordPos);
                            if (!string.IsNullOrEmpty(tmpWord))
                            {
                                if (AutoCompletion != null)
                                {
                                    autoCompListMatches = AutoCompletion(tmpWord);
                                }
                                else
                                {
                                    autoCompListMatches = new List<string>();
                                }
                            }
                            else
                            {
                                autoCompListMatches = new List<string>();
                            }
                        }

                        if (currentAutoCompIdx >= autoCompListMatches.Count)
                        {
                            currentAutoCompIdx = 0;
                        }

                        bool doAutoComp = false;
                        if (currentAutoCompIdx < autoCompListMatches.Count)
                        {
                            string autoCompText = autoCompListMatches[currentAutoCompIdx];
                            if (DoAutoCompletion != null)
                            {
                                doAutoComp = true;
                                var resAutoComp = DoAutoCompletion(autoCompText);
                                var newText = resAutoComp.Item1;
                                var newCursorPos = resAutoComp.Item2;
                                // Removes the inclusive span from startWordPos to endWordPos and
                                // inserts the replacement there; endWordPos then moves to the
                                // replacement's last character, so the next Tab replaces exactly
                                // this text.
                                _wrapper.Remove(startWordPos, (endWordPos - startWordPos) + 1);
                                _wrapper.Insert(newText, startWordPos);
                                endWordPos = (startWordPos + newText.Length) - 1;
                            }
                        }

                        // With no match or no DoAutoCompletion the Tab changes nothing, and the
                        // lookup state is dropped so the next Tab starts a fresh lookup.
                        if (!doAutoComp)
                        {
                            breakRelease = false;
                            currentAutoCompIdx = 0;
                            autoCompListMatches = null;
                        }
                        currentAutoCompIdx++;

                    }
                    else
                    {
                        breakRelease = false;

                        // Keys in the first group are ignored so that their KeyChar is not
                        // inserted into the line.
                        switch (cki.Key)
                        {
                            case ConsoleKey.Clear:
                            case ConsoleKey.Pause:
                            case ConsoleKey.Escape:
                            case ConsoleKey.PageUp:
                            case ConsoleKey.PageDown:
                            case ConsoleKey.Select:
                            case ConsoleKey.Print:
                            case ConsoleKey.Execute:
                            case ConsoleKey.PrintScreen:
                            case ConsoleKey.Insert:
                            case ConsoleKey.Help:
                            case ConsoleKey.LeftWindows:
                            case ConsoleKey.RightWindows:
                            case ConsoleKey.Applications:
                            case ConsoleKey.Sleep:
                            case ConsoleKey.BrowserBack:
                            case ConsoleKey.BrowserForward:
                            case ConsoleKey.BrowserRefresh:
                            case ConsoleKey.BrowserStop:
                            case ConsoleKey.BrowserSearch:
                            case ConsoleKey.BrowserFavorites:
                            case ConsoleKey.BrowserHome:
                            case ConsoleKey.VolumeMute:
                            case ConsoleKey.VolumeDown:
                            case ConsoleKey.VolumeUp:
                            case ConsoleKey.LaunchMail:
                            case ConsoleKey.LaunchMediaSelect:
                            case ConsoleKey.LaunchApp1:
                            case ConsoleKey.LaunchApp2:
                            case ConsoleKey.Attention:
                            case ConsoleKey.CrSel:
                            case ConsoleKey.ExSel:
                                break;

                            // The wrapper ignores positions outside 0 to Length, so the arrows
                            // stop at either end of the line.
                            case ConsoleKey.LeftArrow:
                                {
                                    _wrapper.CursorPosition -= 1;
                                }
                                break;

                            case ConsoleKey.RightArrow:
                                {
                                    _wrapper.CursorPosition += 1;
                                }
                                break;

                            // Shows the entry at the history cursor, then steps one older and
                            // stops at the oldest. Example with history a, b, c: Up three times
                            // shows c, b, a, and a fourth Up shows a again.
                            case ConsoleKey.UpArrow:
                                {
                                    if (this.CommandsCache.Count > 0)
                                    {
                                        string tmpNewLine = this.CommandsCache[cachPosition];
                                        _wrapper.ClearEditing();
                                        _wrapper.Write(tmpNewLine);
                                        if (cachPosition > 0)
                                        {
                                            cachPosition--;
                                        }
                                    }
                                }
                                break;

                            // Shows the entry at the history cursor first and only then steps one
                            // newer, stopping at the newest; after Up showed c and b, the next
                            // Down shows a.
                            case ConsoleKey.DownArrow:
                                {
                                    if (this.CommandsCache.Count > 0)
                                    {
                                        string tmpNewLine = this.CommandsCache[cachPosition];
                                        _wrapper.ClearEditing();
                                        _wrapper.Write(tmpNewLine);
                                        if (cachPosition < (this.CommandsCache.Count - 1))
                                        {
                                            cachPosition++;
                                        }
                                    }
                                }
                                break;

                            // At position 0 the wrapper's bounds check makes this do nothing.
                            case ConsoleKey.Backspace:
                                _wrapper.Remove();
                                break;

                            case ConsoleKey.Home:
                                {
                                    _wrapper.CursorPosition = 0;
                                }
                                break;

                            case ConsoleKey.End:
                                {
                                    _wrapper.CursorPosition = _wrapper.Length;
                                }
                                break;

                            // At the end of the line there is no character to remove, so nothing
                            // changes.
                            case ConsoleKey.Delete:
                                _wrapper.Remove(_wrapper.CursorPosition, 1);
                                break;

                            // Enter also lands here: inserting '\r' makes the wrapper commit the
                            // line to LastLine and start a new row, and the loop condition then
                            // ends the read.
                            default:
                                _wrapper.Insert(key, _wrapper.CursorPosition);
                                break;
                        }
                    }
                }
                while (key != '\r');

                if (exit)
                {
                    break;
                }
                else
                {
                    // Writes from other threads are accepted again while the line is being
                    // interpreted.
                    lock (_lockObj) { _lockWrite = false; }
                    if (doKeep)
                    {
                        // LastLine already has '\r' stripped by the wrapper and holds the whole
                        // submitted line, even when Enter was pressed with the cursor mid-line.
                        string line = _wrapper.LastLine;
                        string lineWriteHistory = line.Replace("\r", "");
                        if (!string.IsNullOrEmpty(lineWriteHistory))
                        {
                            // Lines are recorded before any multi-line joining, so each physical
                            // line of a block becomes its own history entry.
                            this.CommandsCache.Add(lineWriteHistory);
                            if (this.CommandsCache.Count > 20)
                            {
                                this.CommandsCache.RemoveAt(0);
                            }
                        }

                        // A line ending with the sign opens or extends a block; the next line
                        // without it closes the block, and Interpreter gets the joined text, with
                        // each line followed by a new-line sequence, the last one included.
                        if (!string.IsNullOrEmpty(MultilineSign) && line.EndsWith(MultilineSign))
                        {
                            if (multiline == null)
                            {
                                multiline = new StringBuilder();
                            }
                            // TrimEnd treats the sign as a set of characters and strips every
                            // trailing character found in it; with the sign "&", "a&&" becomes
                            // "a".
                            line = line.TrimEnd(MultilineSign.ToArray());
                            multiline.AppendLine(line);
                        }
                        else
                        {
                            if (multiline != null)
                            {
                                multiline.AppendLine(line);
                                line = multiline.ToString();
                                multiline = null;
                            }
                        }

                        if (this.Interpreter != null)
                        {
                            // While a block is still open nothing is interpreted, and the next
                            // prompt uses MultilineBashPrefix.
                            if (multiline == null)
                            {
                                exit = this.Interpreter(line);
                                if (exit)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the prompt at column 0 of the current edit row and sets LockCursorPosition to its
        /// length, so the wrapper measures cursor positions and line wrapping from the end of the
        /// prompt.
        /// </summary>
        private void WriteBashPrefix(bool isMultiline, bool waitToContinue)
        {
            if (waitToContinue)
            {
                return;
            }

            if (!isMultiline)
            {
                _wrapper.WriteBashPrefix(this.BashPrefix);
                _wrapper.LockCursorPosition = this.BashPrefix.Length;
            }
            else
            {
                _wrapper.WriteBashPrefix(this.MultilineBashPrefix);
                _wrapper.LockCursorPosition = this.MultilineBashPrefix.Length;
            }
        }

        /// <summary>
        /// Prints two columns, with names left-aligned and padded to the longest name plus one;
        /// with help and exit the width is 5, giving "help : ..." and "exit : ...". It writes
        /// through the wrapper directly, so _lockWrite does not hold it back and the current
        /// LockCursorPosition is kept.
        /// </summary>
        public void PrintHelpCommands(List<Tuple<string, string>> commandsAndDescription)
        {
            int size = 0;
            foreach (var tmp in commandsAndDescription)
            {
                if (size < tmp.Item1.Length)
                {
                    size = tmp.Item1.Length;
                }
            }
            size = size + 1;

            foreach (var tmp in commandsAndDescription)
            {
                string line = string.Format("{0,-" + size.ToString() + "}: {1}", tmp.Item1, tmp.Item2);
                _wrapper.WriteLine(line);
            }
        }

        /// <summary>
        /// Draws a prompt, starts the star timer and calls Wait, so the REPL loop's next prompt is
        /// held back. From here on StartRepl swallows keys, and Ctrl+C stops the bar and raises
        /// Cancel only when canCancel is true.
        /// </summary>
        public void StartProgressBar(bool canCancel)
        {
            lock (_lockProgressBar)
            {
                this.WriteBashPrefix(false, false);
                _isProgressRunning = true;
                _canCancelProgress = canCancel;
                _progressTimer.Start();
                this.Wait();
            }
        }

        public void StopProgressBar()
        {
            this.StopProgressBar(null);
        }

        public void StopProgressBar(Func<string> writeResult)
        {
            this.StopProgressBar(writeResult, false);
        }

        /// <summary>
        /// Stops the timer, erases the stars, prints the text from writeResult on its own line when
        /// one is given, then draws a fresh prompt. Keys are accepted again once _isProgressRunning
        /// is cleared at the end. Unless continueRepl is true, _waitToContinue stays set, and
        /// StartRepl's prompts stay hidden until Continue is called.
        /// </summary>
        public void StopProgressBar(Func<string> writeResult, bool continueRepl)
        {
            lock (_lockProgressBar)
            {
                _canCancelProgress = false;
                _progressTimer.Stop();
                _progressCount = 0;
            }
            _wrapper.ClearEditing();

            if (writeResult != null)
            {
                string progressRes = writeResult();
                _wrapper.WriteLine(progressRes);
            }

            this.WriteBashPrefix(false, false);
            _isProgressRunning = false;

            if (continueRepl)
            {
                this.Continue();
            }
        }

        /// <summary>
        /// Returns the space-delimited word that holds the character just left of the cursor, with
        /// its inclusive bounds. Example: text "git sta" with cursor 7 looks at index 6, finds the
        /// space at 3 and returns "sta" with start 4 and end 6.
        /// </summary>
        private string GetWord(string text, int cursorPos, out int start, out int end)
        {
            start = -1;
            end = -1;
            // Moves to the character left of the cursor, the end of what was just typed.
            cursorPos--;

            try
            {
                for (int i = cursorPos; i >= 0; i--)
                {
                    if (text[i] == ' ')
                    {
                        start = i + 1;
                        break;
                    }
                    else if (i == 0)
                    {
                        start = 0;
                    }
                }

                for (int i = cursorPos; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        end = i - 1;
                        break;
                    }
                    else if (i == text.Length - 1)
                    {
                        end = text.Length - 1;
                    }
                }

                if (start >= 0 && end >= 0)
                {
                    return text.Substring(start, (end - start) + 1);
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Holds back the REPL's prompt until Continue.
        /// </summary>
        public void Wait()
        {
            _waitToContinue = true;
        }

        public void Continue()
        {
            _waitToContinue = false;
        }

        /// <summary>
        /// Turns off Quick Edit on the console input through the Windows console API, so mouse
        /// clicks in the window do not start a text selection.
        /// </summary>
        private static class DisableConsoleQuickEdit
        {

            /// <summary>
            /// The Quick Edit bit in the console input mode flags.
            /// </summary>
            const uint ENABLE_QUICK_EDIT = 0x0040;

            // STD_INPUT_HANDLE (DWORD): -10 is the standard input device.
            const int STD_INPUT_HANDLE = -10;

            [DllImport("kernel32.dll", SetLastError = true)]
            static extern IntPtr GetStdHandle(int nStdHandle);

            [DllImport("kernel32.dll")]
            static extern bool GetConsoleMode(IntPtr hConsoleHandle, out uint lpMode);

            [DllImport("kernel32.dll")]
            static extern bool SetConsoleMode(IntPtr hConsoleHandle, uint dwMode);

            /// <summary>
            /// Reads the input mode, clears that one bit and writes the mode back, leaving every
            /// other flag as it was; returns false if either call fails.
            /// </summary>
            internal static bool Go()
            {

                IntPtr consoleHandle = GetStdHandle(STD_INPUT_HANDLE);

                // get current console mode
                uint consoleMode;
                if (!GetConsoleMode(consoleHandle, out consoleMode))
                {
                    // ERROR: Unable to get console mode.
                    return false;
                }

                // Clear the quick edit bit in the mode flags
                consoleMode &= ~ENABLE_QUICK_EDIT;

                // set the new mode
                if (!SetConsoleMode(consoleHandle, consoleMode))
                {
                    // ERROR: Unable to set console mode
                    return false;
                }

                return true;
            }
        }
    }
}
