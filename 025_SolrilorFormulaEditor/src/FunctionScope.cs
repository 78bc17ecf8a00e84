using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Scope of a user function: its parameters and variables. It sees no symbols of the scopes
    /// around the call and changes none of them. StartBlock and EndBlock are the text range of the
    /// function in the formula.
    /// </summary>
    public class FunctionScope<T> : BaseScope<T>
    {
        public FunctionScope(string scopeName, IScope<T> enclosingScope)
            : base(scopeName, enclosingScope)
        {
        }

        public int StartBlock { get; set; }

        public int EndBlock { get; set; }

        protected override IScope<T> VisibleEnclosingScope
        {
            get { return null; }
        }
    }
}
