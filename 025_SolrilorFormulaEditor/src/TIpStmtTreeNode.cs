/*
 * Statement node binding a name, a unit string and an expression node, together with either an
 * operator or a constant flag. The boolean constructor chains to the string one with "=" as the
 * operator and then sets IsConstant; the string constructor leaves IsConstant false. IsReference
 * depends only on the token type, and argument type checking is handed to the expression.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpStmtTreeNode : TIpTreeNode
    {
        private readonly string name;
        private readonly string unitStr;
        private readonly bool _IsConstant;
        private readonly TIpTreeNode expr;

        private string _expressionOperator = "=";

        public TIpStmtTreeNode(string SourcePath, TToken token, string name, string unitStr, TIpTreeNode expr, string expressionOperator)
            : base(SourcePath, token)
        {
            this.name = name;
            this.unitStr = unitStr;
            this.expr = expr;
            // Overwrites the "=" default, so passing null here leaves ExpressionOperator null.
            this.ExpressionOperator = expressionOperator;
        }

        public TIpStmtTreeNode(string SourcePath, TToken token, string name, string unitStr, TIpTreeNode expr, bool IsConstant)
            : this(SourcePath, token, name, unitStr, expr, "=")
        {
            _IsConstant = IsConstant;
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public string UnitStr
        {
            get
            {
                return unitStr;
            }
        }

        public TIpTreeNode Expr
        {
            get
            {
                return expr;
            }
        }

        public bool IsConstant
        {
            get
            {
                return _IsConstant;
            }
        }

        public bool IsReference
        {
            get { return Token.Type == TTokenType.syReference; }
        }
        public string ExpressionOperator
        {
            get
            {
                return _expressionOperator;
            }
            private set
            {
                _expressionOperator = value;
            }
        }

        public override void CheckArgumentTypes(IpContext context)
        {
            // Needs a non-null expression. The node adds no checks of its own, so any type error
            // comes from the expression tree.
            expr.CheckArgumentTypes(context);
        }
    }
}
