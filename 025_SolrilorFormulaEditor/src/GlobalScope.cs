namespace Solrilor.FormulaEditor
{
    /// <summary>Globaler Scope für Formeln. Erbt von <see cref="BaseScope{TObj}"/></summary>
    /// <typeparam name="TObj"></typeparam>
    public class GlobalScope<TObj> : BaseScope<TObj>
    {
        /// <summary>
        /// Adds nothing to the base scope; the name is passed through unchanged.
        /// </summary>
        public GlobalScope(string scopeName)
            : base(scopeName)
        {}
    }
}
