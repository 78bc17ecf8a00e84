namespace Solrilor.FormulaEditor {

    /// <summary>
    /// Variable symbol for error checker
    /// </summary>
    public class VariableSymbol : Symbol
    {

        /// <summary>
        /// Adds nothing to Symbol; the separate type lets the error checker tell variables apart.
        /// </summary>
        public VariableSymbol(string name, SymType type) : base(name, type)
        {
        }

    }
}
