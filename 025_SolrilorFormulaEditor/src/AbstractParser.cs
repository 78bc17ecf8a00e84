using System;
using Solrilor.FormulaEditor;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Basisimplementierung eines Parsers
    /// </summary>
    public abstract class AbstractParser
    {
        /// <summary>
        /// Standard Lookahead
        /// </summary>
        private const int _lookaheadLength = 4;  
        private string _SourcePath;

        /// <summary>
        /// Konstruktur
        /// </summary>
        public AbstractParser(int lookaheadLength)
        {
            LookaheadIndex = 0;
            // The buffer is used as a ring. A length of 0 makes the modulo in NextSymbol throw
            // DivideByZeroException.
            LookaheadBuffer = new TToken[lookaheadLength];
        }

        /// <summary>
        /// Konstruktur
        /// </summary>
        public AbstractParser() : this(_lookaheadLength)
        {            
        }

        /// <summary>
        /// Länge des Lookaheads
        /// </summary>
        protected int LookaheadLength
        {
            get { return LookaheadBuffer.Length; }
        }

        /// <summary>
        /// Index des aktuellen Elements im Lookahead
        /// </summary>
        protected int LookaheadIndex { get; set; }

        /// <summary>
        /// Lookaheadbuffer
        /// </summary>
        protected TToken[] LookaheadBuffer { get; set; }

        /// <summary>
        /// Der Scanner
        /// </summary>
        protected Scanner Scanner { get; set; }

        /// <summary>
        /// Token, welches als aktuelles Element im Lookahead steht 
        /// </summary>
        protected TToken Token { get; set; }

        /// <summary>
        /// Erhöht den LookaheadIndex um 1 nach LookaheadLength der Wert 0
        /// </summary>
        protected virtual void NextSymbol()
        {
            var tReturn = Scanner.Scan();  
            LookaheadBuffer[LookaheadIndex] = tReturn;
            // After this, LookaheadIndex points at the oldest slot, so Token is the token scanned
            // LookaheadLength calls ago. With 4 slots, the first three calls leave Token null and
            // the fourth makes it the first scanned token.
            LookaheadIndex = (LookaheadIndex + 1) % LookaheadBuffer.Length;
            Token = Lookahead(1);         
        }

        /// <summary>
        /// Gibt das Token zurück, welches vor dem aktuellen Element steht
        /// </summary>
        protected virtual TToken Lookahead(int index)
        {
            // index runs from 1 (oldest) to LookaheadLength (newest scanned). An index of 0 while
            // LookaheadIndex is 0 gives -1 and throws.
            return LookaheadBuffer[(LookaheadIndex + index - 1) % LookaheadBuffer.Length];
        }

        public string SourcePath
        {
            get
            {
                return _SourcePath;
            }
            set
            {
                _SourcePath = value;
            }
        }
    }
}
