/*
 * Extends Scanner with a four-slot circular buffer of upcoming tokens, so callers can peek ahead;
 * Token always equals Lookahead(1). The constructor scans four tokens straight away to fill the
 * buffer.
 */
namespace Solrilor.FormulaEditor.Parsers
{
    public class LookaheadScanner : Scanner
    {
        private const int _lookaheadLength = 4;

        public LookaheadScanner(string text, bool includeComment, bool includeWhiteSpace = false)
            : base(text, 0, 0)
        {
            this.IncludeComment = includeComment;
            this.IncludeWhiteSpace = includeWhiteSpace;

            this.LookaheadIndex = 0;
            this.LookaheadBuffer = new TToken[_lookaheadLength];

            // Fill the lookahead buffer
            for (int i = 0; i < this.LookaheadBuffer.Length; i++)
            {
                this.NextToken();
            }
        }

        protected int LookaheadIndex { get; set; }
        protected TToken[] LookaheadBuffer { get; set; }
        public TToken Token { get; private set; }

        public TToken NextToken()
        {
            TToken curLookaheadToken = Scan();
            this.LookaheadBuffer[this.LookaheadIndex] = curLookaheadToken;

            // LookaheadIndex always points at the oldest slot, which holds the current token.
            this.LookaheadIndex = (this.LookaheadIndex + 1) % this.LookaheadBuffer.Length;
            this.Token = this.Lookahead(1);
            return Token;
        }

        public virtual TToken Lookahead(int index)
        {
            // Reads index - 1 slots past the current one, so index must be between 1 and 4. For
            // example, with LookaheadIndex at 1, Lookahead(1) reads slot 1 and Lookahead(4) reads
            // slot 0, the token just scanned.
            return this.LookaheadBuffer[(this.LookaheadIndex + index - 1) % this.LookaheadBuffer.Length];
        }
    }
}
