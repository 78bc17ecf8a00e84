/*
 * Normalises the spacing within one line. It tokenises a copy of the line text and edits the
 * document gap by gap between each token and the next. Token positions are relative to the
 * unedited line, so offset carries the net shift from earlier edits and is added to every edit
 * position. Gaps are removed before brackets, parentheses and commas, after opening brackets,
 * inside paired angle and assignment tokens, and after signs; every other gap becomes exactly one
 * space.
 */
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.FormulaEditor.Parsers
{
    public class SpacingRule : IFormattingRule
    {
        public void Apply(TextDocument document, CodeLine line)
        {
            var documentLine = line.DocumentLine;
            string text = document.GetText(documentLine);
            LookaheadScanner scanner = new LookaheadScanner(text, true, false);

            TToken token;
            TToken previous = null;
            // The net count of characters inserted minus removed so far on this line.
            int offset = 0;
            while ((token = scanner.Token).Type != TTokenType.syEndOfFile)
            {
                TTokenType type = token.Type;

                TToken next = scanner.Lookahead(2);
                TTokenType nextType = next.Type;

                TToken nextNext = scanner.Lookahead(3);
                TTokenType nextNextType = nextNext.Type;

                // First token
                if (previous == null && token.Start > 0)
                {
                    int removed = RemoveSpaceRange(document, documentLine, offset, token, null);
                    offset -= removed;
                }

                // CMP2[..] = ...
                if (type == TTokenType.syIdent && nextType == TTokenType.syString
                    && nextNextType == TTokenType.syAssignment)
                {
                    int removed = RemoveSpaceRange(document, documentLine, offset, token, next);
                    offset -= removed;
                }

                else if ((nextType == TTokenType.syLeftBrk || nextType == TTokenType.syRightBrk
                    || nextType == TTokenType.syLeftPar || nextType == TTokenType.syRightPar
                    || nextType == TTokenType.syComma)
                    && (type != TTokenType.syAndStmt && type != TTokenType.syOrStmt && type != TTokenType.syNotStmt))
                {
                    int removed = RemoveSpaceRange(document, documentLine, offset, token, next);
                    offset -= removed;
                }

                // (x ||| ([t]
                else if (type == TTokenType.syLeftPar || type == TTokenType.syLeftBrk)
                {
                    int removed = RemoveSpaceRange(document, documentLine, offset, token, next);
                    offset -= removed;
                }

                else
                {
                    // + = -1
                    // (-
                    // [-
                    // //   <,-3 5> forbidden, but (-3, 5, <)
                    if (previous != null)
                    {
                        if (previous.Type == TTokenType.syEqual || previous.Type == TTokenType.syLeftPar || previous.Type == TTokenType.syLeftBrk)
                        {
                            if (type == TTokenType.syMinus)
                            {
                                int removed = RemoveSpaceRange(document, documentLine, offset, token, next);
                                offset -= removed;
                                previous = token;
                                scanner.NextToken();
                                continue;
                            }
                        }
                    }

                    // Remove whitespace if no '< >'
                    if ((type == TTokenType.syLeftAngleBrk && nextType == TTokenType.syRightAngleBrk)
                        || (type == TTokenType.syLeftAngleBrk && nextType == TTokenType.syAssignment)
                        || (type == TTokenType.syRightAngleBrk && nextType == TTokenType.syAssignment))
                    {
                        int removed = RemoveSpaceRange(document, documentLine, offset, token, next);
                        offset -= removed;
                    }
                    else
                    {
                        // - -5
                        // +5
                        if (type == TTokenType.syPlus || type == TTokenType.syMinus)
                        {
                            if (previous != null && IsOperator(previous.Type))
                            {
                                int removed = RemoveSpaceRange(document, documentLine, offset, token, next);
                                offset -= removed;
                                previous = token;
                                scanner.NextToken();
                                continue;
                            }
                        }

                        // The default case collapses the gap to the next token into one space. For
                        // example, "a   +b" becomes "a + b", and offset goes from 0 to -2 after
                        // the first token.
                        int removedSpaces = RemoveSpaceRange(document, documentLine, offset, token, next);

                        // At the line end the gap is only removed, so no trailing space is added.
                        if (nextType != TTokenType.syEndOfFile)
                        {
                            document.Insert(documentLine.Offset + token.End + offset, " ");
                            offset -= removedSpaces;
                            offset++;
                        }
                        else
                        {
                            offset -= removedSpaces;
                        }
                    }
                }

                previous = token;
                scanner.NextToken();
            }
        }

        /// <summary>
        /// Deletes the gap between two tokens, or, when nextToken is null, the text before the
        /// first token. It returns the number of characters removed so the caller can adjust
        /// offset.
        /// </summary>
        private int RemoveSpaceRange(TextDocument document, DocumentLine documentLine, int offset, TToken currentToken, TToken nextToken)
        {
            int removeCount;
            if (nextToken != null)
            {
                removeCount = nextToken.Start - currentToken.End;
                document.Remove(documentLine.Offset + currentToken.End + offset, removeCount);
            }
            else
            {
                removeCount = currentToken.Start;
                document.Remove(documentLine.Offset + offset, removeCount);
            }
            return removeCount;
        }

        /// <summary>
        /// Operators after which a + or - counts as a sign.
        /// </summary>
        private static bool IsOperator(TTokenType type)
        {
            return type == TTokenType.syPlus || type == TTokenType.syMinus || type == TTokenType.syDiv
                || type == TTokenType.syMul || type == TTokenType.syPower
                || type == TTokenType.syLesserOrEqual || type == TTokenType.syGreaterOrEqual;
        }
    }
}
