/*
 * Symbol subtype, also a SymType, that passes its name to Symbol.
 */
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    
    public class BuiltInTypesSymbol : Symbol, SymType {

      public BuiltInTypesSymbol(string name) : base(name) {
      }
    }
}
