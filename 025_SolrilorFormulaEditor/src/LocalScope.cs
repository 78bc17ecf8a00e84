/*
 * Passes a scope name and its enclosing scope straight to BaseScope, adding nothing.
 */
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    public class LocalScope<T> : BaseScope<T>
    {
         public LocalScope(string scopeName, IScope<T> enclosingScope) : base(scopeName, enclosingScope)
         {
         }
    }
}
