/*
 * Finds the bracket that matches the one at a caret offset in formula text. Parse first asks
 * CheckBracketSymbol whether an opening bracket sits at the offset, which means a forward scan, or
 * a closing bracket sits just before it, which means a backward scan. That check also records the
 * bracket kind. The two Map methods turn the kind into the pair of token types to count.
 * ParseForward or ParseBackward then runs a Scanner from the offset, pushing brackets of that kind
 * on a stack and popping on their counterparts until the depth returns to zero. All of this state
 * lives in fields and is reset on each call, so one instance must not serve two Parse calls at
 * once.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class BracketParser : AbstractParser
    {
        /// <summary>
        /// The token types of the pair being matched. Both are syNoToken until one of the Map
        /// methods fills them.
        /// </summary>
        private TTokenType _OpeningBracket;
        private TTokenType _ClosingBracket;
        /// <summary>
        /// Pairs are laid out with the opening symbol at an even index and its closing symbol at
        /// the next index. The lookups with _CurrentBracketIndex + 1 depend on this layout.
        /// </summary>
        string[] _BracketSymbols = new string[]{"(", ")", "[", "]"};
        /// <summary>
        /// Holds the unmatched brackets of the current kind. Its count is the nesting depth, and a
        /// match is found when a pop brings it back to zero.
        /// </summary>
        Stack<TToken> ParenthesesStack = new Stack<TToken>();
        String _CurrentBracket = "";
        /// <summary>
        /// Index in _BracketSymbols of the opening symbol of the found pair, or -1 when no bracket
        /// has been found.
        /// </summary>
        int _CurrentBracketIndex = -1;


        #region public methods
        public BracketParser()
        {
        }
        /// <summary>
        /// Sets both token types when _CurrentBracket is an opening symbol. For a closing symbol it
        /// falls to the default case and leaves both as syNoToken, so MapClosingBracket is not
        /// skipped.
        /// </summary>
        private void MapOpeningBracket()
        {
            if ((_OpeningBracket != TTokenType.syNoToken) &&
                (_ClosingBracket != TTokenType.syNoToken)) return;
            
            switch (_CurrentBracket)
            {
                case ("("):
                    _OpeningBracket = TTokenType.syLeftPar;
                    _ClosingBracket = TTokenType.syRightPar;
                    break;
                case ("["):
                    _OpeningBracket = TTokenType.syLeftBrk;
                    _ClosingBracket = TTokenType.syRightBrk;
                    break;
                default:
                    _OpeningBracket = TTokenType.syNoToken;
                    _ClosingBracket = TTokenType.syNoToken;
                    break;
            }
        }
        /// <summary>
        /// Handles the closing symbols. It returns early when MapOpeningBracket has already set the
        /// pair, so Parse can call both methods and gets the pair for whichever symbol was found.
        /// </summary>
        private void MapClosingBracket()
        {
            if(_OpeningBracket != TTokenType.syNoToken && _ClosingBracket != TTokenType.syNoToken)
                return;

            switch (_CurrentBracket)
            {
                case (")"):
                    _OpeningBracket = TTokenType.syLeftPar;
                    _ClosingBracket = TTokenType.syRightPar;
                    break;
                case ("]"):
                    _OpeningBracket = TTokenType.syLeftBrk;
                    _ClosingBracket = TTokenType.syRightBrk;
                    break;
                default:
                    _OpeningBracket = TTokenType.syNoToken;
                    _ClosingBracket = TTokenType.syNoToken;
                    break;
            }
        }
        /// <summary>
        /// Resets everything a previous call left behind. The Map methods only assign the token
        /// types while they are syNoToken, so this reset must come first.
        /// </summary>
        private void ClearVariables()
        {
            ParenthesesStack.Clear();
            _CurrentBracket = null;
            _CurrentBracketIndex = -1;
            _OpeningBracket = TTokenType.syNoToken;
            _ClosingBracket = TTokenType.syNoToken;
        }
        //liefert offset der schließenden Klammer
        public BracketResult Parse(string txt, int offset)
        {
            ClearVariables();

            // The result is -1 when there is no bracket, 0 for a forward scan and 1 for a backward
            // scan.
            int dir = CheckBracketSymbol(txt, offset);
            // Returns null rather than an empty BracketResult, so callers must test for null
            // before reading HasMatch.
            if(dir == -1)
                return null;

            MapOpeningBracket();
            MapClosingBracket();

            BracketResult res = null;
            
            if(dir == 0)
                res = ParseForward(txt, offset);
            else
                res = ParseBackward(txt, offset);

            return res;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// BracketOpeningOffset is the offset itself. Example: in "a(b(c))" at offset 1, the
        /// bracket at 1 raises the depth to 1 and the one at 3 raises it to 2. The bracket at 5
        /// lowers it to 1 and the one at 6 lowers it to 0, so BracketClosingOffset becomes 6. If
        /// the depth never returns to zero, that offset stays -1 and HasMatch is false.
        /// </summary>
        private BracketResult ParseForward(string txt, int offset)
        {
            BracketResult res = null;
            if (res == null)
            {
                res = new BracketResult(_BracketSymbols[_CurrentBracketIndex], _BracketSymbols[_CurrentBracketIndex + 1], offset);
            }

            Scanner = new Scanner(txt, 0, 0);
            Scanner.DeactivateBrkString = true;
            Scanner.DeactivateCommentar = true;
            this.Scanner.SetScanPosition(offset);

            //Lookahead-Buffer aufbauen
            this.LookaheadBuffer = new TToken[this.LookaheadLength];
            // Calls NextSymbol once per lookahead slot before the loop first reads Token.
            for (int i = 0; i < this.LookaheadBuffer.Length; i++)
                NextSymbol();
            while (Token.Type != TTokenType.syEndOfFile)
            {
                // Opening brackets starting before offset - 1 are not counted. Only the current
                // pair's token types are compared, so brackets of the other kind never change the
                // depth.
                if (((offset - 1) <= Token.Start) && (Token.Type == _OpeningBracket))
                {
                    ParenthesesStack.Push(Token.Clone());
                } 
                else if (Token.Type == _ClosingBracket && ParenthesesStack.Count > 0)
                {
                    // This pop is reached only when the stack is non-empty, so a closing bracket
                    // met before any opening one is skipped.
                    ParenthesesStack.Pop();
                    if (ParenthesesStack.Count == 0)
                    {
                        // The expression reduces to Token.Start, the position of the matching
                        // closing bracket.
                        res.BracketClosingOffset = offset + (Token.Start - offset);
                        break;
                    }
                }
                NextSymbol();
            }
            return res;
        }
        /// <summary>
        /// Here BracketOpeningOffset holds offset - 1, which is the closing bracket's own position,
        /// and BracketClosingOffset receives the matching opening bracket's position. The names
        /// mean start and end of the search, not bracket kind. Example: in "a(b)c" at offset 4 the
        /// result has opening offset 3 and closing offset 1.
        /// </summary>
        private BracketResult ParseBackward(string txt, int offset)
        {
            BracketResult res = null;
            res = new BracketResult(_BracketSymbols[_CurrentBracketIndex], _BracketSymbols[_CurrentBracketIndex+1], offset - 1);
            // The scanner is built for right-to-left reading and placed at the offset, so each
            // NextSymbol moves toward the start of the text.
            Scanner = new Scanner(txt, 0, 0, true);
            Scanner.DeactivateBrkString = true;
            Scanner.DeactivateCommentar = true;
            Scanner.RightToLeft = true;
            this.Scanner.SetScanPosition(offset);
            
            //Lookahead-Buffer aufbauen
            this.LookaheadBuffer = new TToken[this.LookaheadLength];
            for (int i = 0; i < this.LookaheadBuffer.Length; i++)
                NextSymbol();
            while (Token.Type != TTokenType.syEndOfFile)
            {
                // Only closing brackets at or before offset - 1 start a nesting level or deepen
                // it.
                if ((Token.Start <= (offset - 1)) && (Token.Type == _ClosingBracket))
                {
                    ParenthesesStack.Push(Token.Clone());
                }
                else if (Token.Type == _OpeningBracket && ParenthesesStack.Count > 0)
                {
                    ParenthesesStack.Pop();
                    if (ParenthesesStack.Count == 0)
                    {
                        // The expression reduces to Token.Start, the position of the matching
                        // opening bracket.
                        res.BracketClosingOffset = offset - (offset - Token.Start);
                        break;
                    }
                }
                NextSymbol();
            }
            return res;
        }
        /// <summary>
        /// Tries the character at the offset first (i = 0), then the one before it (i = 1). An
        /// opening bracket at the offset wins: in ")(" with offset 1 the scan goes forward. A
        /// closing bracket at the offset or an opening one before it sets _CurrentBracket without
        /// returning. Offset 0, null or empty text and no bracket all give -1.
        /// </summary>
        private int CheckBracketSymbol(string txt, int offset)
        {
            if (offset == 0)
                return -1;

            if(string.IsNullOrEmpty(txt)) return -1;

            //prüfe ob ich mich auf einer öffnenden Klammer befinde, wenn nicht, dann ist es eine schließende Klammer
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < _BracketSymbols.Length; j++)
                {
                    String token = _BracketSymbols[j];
                    // This bound check keeps Substring inside txt. Every symbol is one character
                    // long, so a valid start index is enough.
                    if (offset - i >= 0 && ((offset - i) < txt.Length))
                    {
                        String cache = txt.Substring(offset - i, token.Length);
                        if (cache.Equals(token))
                        {
                            // 1. Schritt: Welche Klammer habe ich gefunden? - öffnend oder schließend?
                            int offsetToken = j % 2; //vermutliche öffnende Klammer, wenn offsetToken == 0
                            _CurrentBracket = token;
                            // Stores the opening index of the pair. For example, j = 3 for "]"
                            // stores 2, so index + 1 always names the closing symbol.
                            _CurrentBracketIndex = (offsetToken == 0) ? j : j - 1;
                            // 2. Schritt: Vorwärts oder rückwärts parsen?
                            // start position vor öffnender klammer + gefundene öffnende Klammer -> vorwärts parsen
                            // oder start position hinter schließender Klammer + gefundene schließende Klammer -> rückwärts parsen
                            if ((i == 0) && (offsetToken == 0))
                            {
                                return 0;
                            }
                            else if ((i == 1) && (offsetToken == 1))
                            {
                                return 1;
                            }

                        }
                    }
                }
            }

            return -1;
        }
        #endregion private methods

        /// <summary>
        /// Both offsets start at -1, and HasMatch becomes true only after a scan has set the second
        /// offset.
        /// </summary>
        public class BracketResult
        {
            int _bracketOpeningOffset;
            int _bracketClosingOffset;
            string _bracketMatchingOpeningSymbol = "";
            string _bracketMatchingClosingSymbol = "";

            public BracketResult()
            {
                BracketOpeningOffset = -1;
                BracketClosingOffset = -1;
            }
            /// <summary>
            /// ParseBackward passes the closing bracket's position for LeftParenthesesOffset.
            /// </summary>
            public BracketResult(String BracketMatchingOpeningSymbol, String BracketMatchingClosingSymbol, int LeftParenthesesOffset) : this()
            {
                BracketOpeningOffset = LeftParenthesesOffset;
                this.BracketMatchingOpeningSymbol = BracketMatchingOpeningSymbol;
                this.BracketMatchingClosingSymbol = BracketMatchingClosingSymbol;
            }
            public int BracketOpeningOffset { get { return _bracketOpeningOffset; } set { _bracketOpeningOffset = value; } }
            public int BracketClosingOffset { get { return _bracketClosingOffset; } set { _bracketClosingOffset = value; } }
            public string BracketMatchingOpeningSymbol { get { return _bracketMatchingOpeningSymbol; } set { _bracketMatchingOpeningSymbol = value; } }
            public string BracketMatchingClosingSymbol { get { return _bracketMatchingClosingSymbol; } set { _bracketMatchingClosingSymbol = value; } }
            public bool HasMatch { get { return (BracketOpeningOffset != -1 && BracketClosingOffset != -1); } }
        }
    }
}
