/*
 * Holds the 40 lines of the 3200-byte textual file header and converts them to and from IBM037
 * (EBCDIC) bytes. RenderHeader joins each line's 80-character rendering and GetBytes encodes that
 * text. FromBytes decodes bytes, cuts them into 80-character lines and strips each line's Cnn
 * label, so rendering adds it back just once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solrilor.Utils.Collections;
using System.Collections.ObjectModel;

namespace Solrilor.Segy
{
    public class TextualHeader
    {
        #region Members

        public const int HeaderSizeInBytes = 3200;

        #endregion

        #region Fields

        /// <summary>
        /// Index i holds line i + 1; only the constructor adds lines, so the list always has 40.
        /// </summary>
        private List<TextualHeaderLine> _lines = new List<TextualHeaderLine>();

        #endregion

        #region Properties

        public TextualHeaderLine this[int index]
        {
            get { return _lines[index]; }
        }

        public IReadOnlyCollection<TextualHeaderLine> Lines
        {
            get
            {
                // Wraps the live list on each call, so callers see later text changes but cannot
                // add or remove lines.
                return new ReadOnlyCollection<TextualHeaderLine>(_lines);
            }
        }

        #endregion Properties

        #region Constructor

        public TextualHeader()
        {
            for (int i = 0; i < 38; i++)
                _lines.Add(new TextualHeaderLine(i + 1));

            _lines.Add(new TextualHeaderLine(39) { Text = "SEG Y REV1" });
            _lines.Add(new TextualHeaderLine(40) { Text = "END EBCDIC" });
        }

        #endregion Constructor

        #region Methods

        public string RenderHeader()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < _lines.Count; i++)
            {
                TextualHeaderLine headerLine = _lines[i];
                string line = headerLine.RenderLine();
                sb.Append(line);
            }

            return sb.ToString();
        }

        public byte[] GetBytes()
        {
            // IBM037 is a single-byte code page and each line renders to 80 characters, so the
            // result is HeaderSizeInBytes bytes.
            Encoding encoding = Encoding.GetEncoding("IBM037");
            return encoding.GetBytes(RenderHeader());
        }

        public static TextualHeader FromBytes(byte[] data)
        {
            TextualHeader header = new TextualHeader();
            Encoding encoding = Encoding.GetEncoding("IBM037");
            string allData = encoding.GetString(data);

            StringBuilder sb = new StringBuilder();
            int lineNr = 0;
            for (int i = 0; i < allData.Length; i++)
            {
                sb.Append(allData[i]);

                if (sb.Length == 80)
                {
                    // Chunks past the list's range, as from input longer than 3200 bytes, are
                    // skipped; a trailing chunk under 80 characters is never applied.
                    if (header._lines.WithinRange(lineNr))
                    {
                        string line = sb.ToString();
                        string sqlNumber = string.Format("C{0:00}", lineNr + 1);
                        // Replace removes every occurrence of the label, not only the prefix: with
                        // lineNr 2, "C03 ABC" becomes "ABC" after trimming.
                        string val = line.Replace(sqlNumber, "");
                        val = val.Trim();
                        header._lines[lineNr].Text = val;
                    }

                    sb.Clear();
                    lineNr++;
                }   
            }

            return header;
        }

        public override string ToString()
        {
            return RenderHeader();
        }

        #endregion
    }
}
