/*
 * Two small vote counters used to guess a file's layout: each pairs one candidate character, a
 * field separator or a decimal mark, with a counter that the importer raises per sampled line.
 * CompareTo orders instances by counter alone, so after a list is sorted the most-counted
 * candidate is last; the character plays no part in the ordering.
 */
using System;
using System.Text;

namespace Solrilor.FileImport.Ascii
{
    public class DecimalPoint : IComparable
    {
        private int _counter; // occurances of this decimalpoint in file
        private char _DecimalPoint; //DecimalPoint stored as a char

        /// <summary>
        /// The parameter holds the decimal-mark character; the counter starts at zero.
        /// </summary>
        public DecimalPoint(char separator)
        {
            _counter = 0;
            _DecimalPoint = separator;
        }

        public int Counter
        {
            get { return _counter; }
            set { _counter = value; }
        }

        public char DecimalPointSign
        {
            get { return _DecimalPoint; }
        }

        /// <summary>
        /// Returns 1, -1 or 0 as this counter is larger, smaller or equal; on a tie, List.Sort may
        /// leave either candidate last. Any argument that is not a DecimalPoint throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DecimalPoint)
            {
                DecimalPoint bounds = (DecimalPoint)obj;
                if (_counter > bounds.Counter)
                {
                    return 1;
                }
                else if (_counter < bounds.Counter)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else throw new ArgumentException("Not a Separator object!");
        }
    }

    /// <summary>
    /// Same counter and ordering as DecimalPoint, for a field separator.
    /// </summary>
    public class Separator: IComparable
    {
        private int _counter; // Anzahl der Vorkommen von separator
        private char _separator; //Trennzeichen (einzelnes Zeichen);

        public Separator(char separator)
        {
            _counter = 0;
            _separator = separator;
        }

        public int Counter
        {
            get { return _counter;  }
            set { _counter = value; }
        }

        public char SeparatorSign
        {
            get { return _separator; }
        }

        /// <summary>
        /// E.g. counters 3 against 2 give 1; an argument that is not a Separator throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Separator)
            {
                Separator bounds = (Separator)obj;
                if (_counter > bounds.Counter)
                {
                    return 1;
                }
                else if (_counter < bounds.Counter)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else throw new ArgumentException("Not a Separator object!");
        }
    }
}
