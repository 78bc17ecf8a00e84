using System.Globalization;
using System.IO;
using System.Text;

namespace Solrilor.Utils
{
    public partial class IniParser
    {
        /// <summary>
        /// Kinds of INI tokens.
        /// </summary>
        public enum TTokenType
        {
            syEndOfFile,
            syError,
            syEndStmt,
            syLeftBrk,
            syRightBrk,
            syAssignment,
            syPlus,
            syMinus,
            syIdent,
            syNumber,
            syString,
        }

        /// <summary>
        /// One token; Text is a string's content without its quotes.
        /// </summary>
        public class TToken
        {
            public TToken(TTokenType type, string text, int line)
            {
                Type = type;
                Text = text;
                Line = line;
            }

            public TTokenType Type { get; private set; }

            public string Text { get; private set; }

            public int Line { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Splits INI text into tokens. Blanks are skipped, a line break ends a statement, and ';'
        /// or '#' starts a comment up to the end of the line. "[", "]", "=", "+" and "-" stand
        /// alone; "..." is a string; any other run of characters is a number when it reads as one
        /// and an identifier otherwise, e.g. "a.b", "C:\data\x.lay".
        /// </summary>
        public class Tokenizer
        {
            private readonly string _text;
            private int _pos;
            private int _line = 1;

            public Tokenizer(string text)
            {
                _text = text ?? "";
            }

            /// <summary>
            /// Reads the whole stream at once.
            /// </summary>
            public Tokenizer(TextReader reader)
                : this(reader.ReadToEnd())
            {
            }

            public TToken NextSymbol()
            {
                while (_pos < _text.Length)
                {
                    char c = _text[_pos];
                    if (c == ';' || c == '#')
                    {
                        while (_pos < _text.Length && _text[_pos] != '\n' && _text[_pos] != '\r')
                            _pos++;
                    }
                    else if (c == ' ' || c == '\t' || c == '\f' || c == '\v')
                    {
                        _pos++;
                    }
                    else
                    {
                        break;
                    }
                }

                if (_pos >= _text.Length)
                    return new TToken(TTokenType.syEndOfFile, "", _line);

                char current = _text[_pos];
                switch (current)
                {
                    case '\r':
                    case '\n':
                        _pos++;
                        if (current == '\r' && _pos < _text.Length && _text[_pos] == '\n')
                            _pos++;
                        return new TToken(TTokenType.syEndStmt, "\n", _line++);
                    case '[':
                        _pos++;
                        return new TToken(TTokenType.syLeftBrk, "[", _line);
                    case ']':
                        _pos++;
                        return new TToken(TTokenType.syRightBrk, "]", _line);
                    case '=':
                        _pos++;
                        return new TToken(TTokenType.syAssignment, "=", _line);
                    case '+':
                        _pos++;
                        return new TToken(TTokenType.syPlus, "+", _line);
                    case '-':
                        _pos++;
                        return new TToken(TTokenType.syMinus, "-", _line);
                    case '"':
                        return ReadString();
                }

                int start = _pos;
                while (_pos < _text.Length && "[]=\"\r\n \t;#".IndexOf(_text[_pos]) < 0)
                    _pos++;
                string word = _text.Substring(start, _pos - start);
                double number;
                TTokenType type = double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                    ? TTokenType.syNumber
                    : TTokenType.syIdent;
                return new TToken(type, word, _line);
            }

            /// <summary>
            /// A string ends at the next quote; one missing its end is an error token.
            /// </summary>
            private TToken ReadString()
            {
                int end = _text.IndexOf('"', _pos + 1);
                int newline = _text.IndexOfAny(new[] { '\r', '\n' }, _pos + 1);
                if (end < 0 || (newline >= 0 && newline < end))
                {
                    _pos = _text.Length;
                    return new TToken(TTokenType.syError, "", _line);
                }
                string text = _text.Substring(_pos + 1, end - _pos - 1);
                _pos = end + 1;
                return new TToken(TTokenType.syString, text, _line);
            }
        }
    }
}
