using System.Linq;
using System.Text;

namespace Solrilor.Segy
{
    /// <summary>
    /// One 80-character line of the text header.
    /// </summary>
    public class TextualHeaderLine
    {
        #region Constant

        public const int NumberOfCharacters = 80;

        #endregion

        #region Constructor

        public TextualHeaderLine(int lineNr)
        {
            LineNr = lineNr;

            Text = "";
        }

        #endregion Constructor

        #region Properties

        public int LineNr
        {
            get;
            private set;
        }

        public string Text
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The prefix "Cnn " takes 4 characters, so text is cut to 76 and the line padded to 80. A
        /// LineNr of 100 or more gives a longer prefix and a line over 80.
        /// </summary>
        public string RenderLine()
        {
            string text = Text;
            if (text.Length > 76)
                text = text.Substring(0, 76);
            text = string.Format("C{0:00} ", LineNr) + text;

            StringBuilder sb = new StringBuilder(text);
            for (int i = text.Length; i < NumberOfCharacters; i++)
                sb.Append(' ');

            return sb.ToString();
        }

        public override string ToString()
        {
            return RenderLine();
        }

        #endregion Methods
    }
}
