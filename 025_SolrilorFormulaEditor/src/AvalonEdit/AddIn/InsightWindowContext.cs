/*
 * Pairs an insight window with the token group it was opened for, so a later token group can be
 * tested for belonging to the same call.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class InsightWindowContext
    {
        public InsightWindow Context { get; set; }

        public InsightWindowParser.TokenGroupIdentification Token { get; set; }

        public bool CompareToken(InsightWindowParser.TokenGroupIdentification token)
        {
            if (Token == null || token == null)
            {
                return false;
            }

            // Groups match on line number and opening parenthesis position alone, and a null on
            // either side never matches.
            return Token.LineNr == token.LineNr && Token.ParenthesesStart == token.ParenthesesStart;
        }
    }
}
