/*
 * Scans one formula text with the inherited scanner and lookahead buffer and builds
 * TokenGroupIdentification trees for calls, meaning an identifier whose Lookahead(2) is a left
 * parenthesis. Parse walks the whole text and returns the innermost call still open at its end,
 * together with its comma count. ParseAll instead returns every top-level call, with each group's
 * ParameterList filled with nested groups and merged token runs. Both share the current group, a
 * stack for parentheses that do not open a call, a pending token buffer and a flag, all reset by
 * ClearVariables at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Der InsightWindowParser ist eine Erweiterung des FormulaParser. D.h. alles was im Formelparser annahmefähig
    /// ist, ist auch im InsightWindowParser annahmefähig.
    /// Als Erweiterung wurde eine TokenGruppe eingeführt. Eine TokenGruppe besitzt einen Funktionsnamen und besitzt die Parameterlist
    /// der Funktion. Zusätzlich zu den TokenGruppe's die jede Funktion abbilden sind auch äußere Elemente notwendig.
    /// Deshalb gibt es OuterGroup für die äußersten Klammern und 
    /// Identification (eine Hilfsvariable die immer nur zur innersten geöffneten Klammer zeigt).
    /// </summary>
    public class InsightWindowParser : AbstractParser
    {
        #region TokenGroupIdentification class
        /// <summary>
        /// One call found in the text: its name, where its identifier and opening parenthesis
        /// start, its arguments so far and a link to the enclosing call.
        /// </summary>
        public class TokenGroupIdentification
        {
            protected TokenGroupIdentification()
            {
                ParameterList = new List<object>();
                CurrentParameterIndex = 0;
            }

            public TokenGroupIdentification(string txt, int parenthesesStart, int lineNr, string functionName)
                : this()
            {
                Text = txt;
                ParenthesesStart = parenthesesStart;
                LineNr = lineNr;
                FunctionName = functionName;
            }

            public TokenGroupIdentification ParentGroup { get; set; }

            /// <summary>
            /// Follows ParentGroup links to the top; a group without a parent is its own root.
            /// </summary>
            public TokenGroupIdentification RootGroup
            {
                get
                {
                    TokenGroupIdentification parent = this;

                    if (ParentGroup != null)
                    {
                        parent = ParentGroup;
                        while (parent.ParentGroup != null)
                        {
                            parent = parent.ParentGroup;
                        }
                    }

                    return parent;
                }
            }

            /// <summary>
            /// Start of the function identifier token, set by ParseFunctionName.
            /// </summary>
            public int TokenStart { get; set; }

            /// <summary>
            /// End of the closing parenthesis token; only ParseAll sets it, so it stays 0 for calls
            /// left open and for groups built by Parse.
            /// </summary>
            public int TokenEnd { get; set; }

            /// <summary>
            /// Start of the token that follows the identifier, which is the opening parenthesis.
            /// </summary>
            public int ParenthesesStart { get; set; }

            public string Text { get; set; }

            public string FunctionName { get; set; }

            public string FunctionDescription { get; set; }

            public int LineNr { get; set; }

            /// <summary>
            /// Zero-based argument index at this nesting level, raised by each comma directly
            /// inside the call.
            /// </summary>
            public int CurrentParameterIndex { get; set; }

            public TToken CurrentComma { get; set; }

            /// <summary>
            /// Liste der Parameter: TokenGroupIdentification (ein Parameter = verschachtelte Funktion),
            /// <see cref="MergedTokens"/> (alle Token eines Parameters zusammengefasst) oder einzelne Token.
            /// </summary>
            public List<object> ParameterList { get; private set; }
        }
        #endregion

        /// <summary>
        /// Innermost call whose closing parenthesis has not yet been reached; null outside any
        /// call.
        /// </summary>
        private TokenGroupIdentification _identification;
        /// <summary>
        /// Tokens of the argument ParseAll is currently reading; null when none were collected
        /// since the last stored entry.
        /// </summary>
        private MergedTokens _concatenatedParameter;
        /// <summary>
        /// Set when a nested call has just closed, so the following comma does not store an extra
        /// entry for an argument the nested group already represents.
        /// </summary>
        private bool _parameterHeldByGroup;
        /// <summary>
        /// Only parentheses that do not open a call are pushed here, because ParseFunctionName and
        /// the following NextSymbol step over the call's own parenthesis; a right parenthesis with
        /// an empty stack therefore closes the current group.
        /// </summary>
        private Stack<TToken> _parenthesesStack = new Stack<TToken>();

        public InsightWindowParser()
        {
        }

        public bool LookForMethod { get; set; }

        /// <summary>
        /// Outermost ancestor of Identification, null when no call is open; after Parse it is the
        /// top-level call that encloses the end of the text.
        /// </summary>
        public TokenGroupIdentification OuterGroup
        {
            get
            {
                TokenGroupIdentification parent = null;

                if (Identification != null)
                {
                    parent = Identification;

                    while (parent.ParentGroup != null)
                    {
                        parent = parent.ParentGroup;
                    }
                }

                return parent;
            }
        }

        public TokenGroupIdentification Identification
        {
            get { return _identification; }
            set { _identification = value; }
        }

        private void ClearVariables()
        {
            _parenthesesStack.Clear();

            _identification = null;
            _concatenatedParameter = null;
            _parameterHeldByGroup = false;
        }

        /// <summary>
        /// Example: for "f(a, g(1" the result is group g with parent f; f has CurrentParameterIndex
        /// 1 and g's list holds the token 1, while a text whose calls are all closed gives null.
        /// The loop checks for a new call before advancing, so a nested call's name is also added
        /// to the enclosing group's list as a plain token.
        /// </summary>
        public TokenGroupIdentification Parse(string txt, int cursorPos, int lineNr)
        {
            ClearVariables();

            Scanner = new Scanner(txt, 0, 0);
            // Fills the lookahead buffer by advancing LookaheadLength times before the first token
            // is examined.
            LookaheadBuffer = new TToken[LookaheadLength];
            for (int i = 0; i < LookaheadBuffer.Length; i++)
                NextSymbol();

            while (Token.Type != TTokenType.syEndOfFile)
            {
                TokenGroupIdentification functionIdentification = ParseFunctionName(txt, lineNr);
                if (functionIdentification != null)
                {
                    // Nests the new call under the one currently open; Parse does not add the
                    // group itself to the parent's ParameterList.
                    if (_identification != null)
                    {
                        functionIdentification.ParentGroup = _identification;
                    }

                    _identification = functionIdentification;
                }
                
                NextSymbol();

                if (Token.Type == TTokenType.syLeftPar)
                {
                    _parenthesesStack.Push(Token.Clone());
                }
                else if (Token.Type == TTokenType.syRightPar && _parenthesesStack.Count > 0)
                {
                    _parenthesesStack.Pop();
                }
                else if (_identification != null)
                {
                    // Closes the innermost call and returns to its parent, or to no open call at
                    // the outermost level.
                    if (Token.Type == TTokenType.syRightPar && _parenthesesStack.Count == 0)
                    {
                        if (_identification.ParentGroup != null)
                        {
                            _identification = _identification.ParentGroup;
                        }
                        else
                        {
                            _identification = null;
                        }
                    }
                    else if (Token.Type == TTokenType.syComma)
                    {
                        Identification.CurrentParameterIndex++;
                        Identification.CurrentComma = Token.Clone();
                    }
                    else if (Token.Type == TTokenType.syIdent)
                    {
                        // Parse records identifiers, numbers and strings one by one; operators and
                        // other tokens are not kept.
                        Identification.ParameterList.Add(Token.Clone());
                    }
                    else if (Token.Type == TTokenType.syNumber)
                    {
                        Identification.ParameterList.Add(Token.Clone());
                    }
                    else if (Token.Type == TTokenType.syString)
                    {
                        Identification.ParameterList.Add(Token.Clone());
                    }
                }
            }

            return Identification;
        }

        /// <summary>
        /// Example: "f(1 + g(2), 3)" yields one group f whose ParameterList is [merged 1 +, group
        /// g, merged 3], with g holding [merged 2]; a text with two top-level calls yields two
        /// groups.
        /// </summary>
        public List<TokenGroupIdentification> ParseAll(string txt, int lineNr)
        {
            List<TokenGroupIdentification> allIdentifications = new List<TokenGroupIdentification>();

            ClearVariables();

            Scanner = new Scanner(txt, 0, 0);
            LookaheadBuffer = new TToken[LookaheadLength];
            for (int i = 0; i < LookaheadBuffer.Length; i++)
                NextSymbol();

            while (Token.Type != TTokenType.syEndOfFile)
            {
                // Only a call reached outside any open group starts a new top-level entry; other
                // tokens at this level are simply passed over by the advance below.
                _identification = ParseFunctionName(txt, lineNr);

                NextSymbol();

                if (_identification != null)
                {
                    allIdentifications.Add(_identification);
                }

                // Runs until the top-level call closes (break) or the text ends; at the end of the
                // text a pending buffer is not stored and TokenEnd stays 0.
                while (_identification != null && Token.Type != TTokenType.syEndOfFile)
                {
                    TokenGroupIdentification TokenGroupIdentChild = null;

                    // Inner parentheses only change the stack and never enter the argument's
                    // buffer, so "f((1))" stores just the token 1.
                    if (Token.Type == TTokenType.syLeftPar)
                    {
                        _parenthesesStack.Push(Token.Clone());
                    }
                    else if (Token.Type == TTokenType.syRightPar && _parenthesesStack.Count > 0)
                    {
                        _parenthesesStack.Pop();
                    }
                    else if (_identification != null)
                    {
                        if (Token.Type == TTokenType.syRightPar && _parenthesesStack.Count == 0)
                        {
                            // Stores the last argument; for "f()" this adds a single null entry.
                            AddToParameterList();

                            _identification.TokenEnd = Token.End;

                            if (_identification.ParentGroup != null)
                            {
                                _identification = _identification.ParentGroup;
                                // The nested group is already in the parent's list, so the flag
                                // suppresses an extra entry at the next comma.
                                _parameterHeldByGroup = true;
                            }
                            else
                            {
                                // Moving to _identification.RootGroup had been considered, 
                                // but this would cause, for instance, to cut off functions with several function parameters in the form of
                                // Trace("A"), Trace("B")
                                break;
                            }
                        }
                        else if (Token.Type == TTokenType.syComma)
                        {
                            // Example "f(g(1), 2)": after g closes, the buffer is null and the
                            // flag is set, so the comma stores nothing and f ends as [g, merged
                            // 2]; an empty argument, as in "f(,x)", stores null.
                            if (_concatenatedParameter != null || !_parameterHeldByGroup)
                            {
                                AddToParameterList();
                            }
                            _parameterHeldByGroup = false;
                            Identification.CurrentParameterIndex++;
                            Identification.CurrentComma = Token.Clone();
                        }
                        else if ((TokenGroupIdentChild = ParseFunctionName(txt, lineNr)) != null)
                        {
                            // Tokens that come before a nested call in the same argument become
                            // their own entry, so one argument can span several list entries.
                            if (_concatenatedParameter != null)
                            {
                                AddToParameterList();
                            }
                            _identification.ParameterList.Add(TokenGroupIdentChild);
                            TokenGroupIdentChild.ParentGroup = _identification;
                            // The child becomes the current group; ParseFunctionName left Token on
                            // the child's opening parenthesis, which the advance below steps over.
                            _identification = TokenGroupIdentChild;
                        }
                        else
                        {
                            // Any other token, operators included, joins the current argument's
                            // buffer.
                            if (_concatenatedParameter == null)
                            {
                                _concatenatedParameter = new MergedTokens();
                            }
                            _concatenatedParameter.AddToken(Token.Clone());
                        }
                    }

                    NextSymbol();
                }
            }

            return allIdentifications;
        }

        /// <summary>
        /// The current buffer is stored as is, which is null if no token was collected since the
        /// last parameter was stored.
        /// </summary>
        private void AddToParameterList()
        {
            MergedTokens mergedTokens = _concatenatedParameter;
            Identification.ParameterList.Add(mergedTokens);
            _concatenatedParameter = null;
            _parameterHeldByGroup = false;
        }

        /// <summary>Holt sich den Funktionsnamen:
        /// Wenn die Funktion ein Identifer ist und danach linke Klammer käme dann 
        /// TokenGroupIdentification und Funktion sind erst mal erkannt 
        /// Das wird beim ersten Aufruf gleich nach der Klammer zugewiesen: Token.Type == TTokenType.syIdent && Lookahead(2).Type == TTokenType.syLeftPar
        /// </summary>
        private TokenGroupIdentification ParseFunctionName(string txt, int lineNr)
        {
            if (Token.Type == TTokenType.syIdent && Lookahead(2).Type == TTokenType.syLeftPar)
            {
                TToken identif = Token.Clone();
                string identifier = identif.Text;

                NextSymbol();

                TokenGroupIdentification item = new TokenGroupIdentification(txt, Token.Start, lineNr, identifier);
                item.TokenStart = identif.Start;

                return item;
            }
            else
            {
                return null;
            }
        }
    }
}
