/*
 * Expression node holding a Condition node and two expression nodes, Expression1 and Expression2,
 * stored in the order the constructor receives them. All three are fixed at construction through
 * private setters, and no other member changes them. Name returns the token's text.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpIfTernaryOperator : TIpTreeNode
    {
        private TIpTreeNode _condition;
        private TIpTreeNode _expression1;
        private TIpTreeNode _expression2;

        public TIpIfTernaryOperator(string sourcePath, TToken token, TIpTreeNode condition, TIpTreeNode expression1, TIpTreeNode expression2) : base(sourcePath, token)
        {
            Condition = condition;
            Expression1 = expression1;
            Expression2 = expression2;
        }

        public override string Name
        {
            get { return Token.Text; }
        }

        public TIpTreeNode Condition
        {
            get { return _condition; }
            private set { _condition = value; }
        }

        public TIpTreeNode Expression1
        {
            get { return _expression1; }
            private set { _expression1 = value; }
        }

        public TIpTreeNode Expression2
        {
            get { return _expression2;}
            private set { _expression2 = value; }
        }
    }
}
