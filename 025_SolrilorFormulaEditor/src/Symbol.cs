/*
 * Holds a symbol's name plus an optional type and scope, and renders the symbol as text for
 * display.
 */
using Solrilor.FormulaInterface;

// Description: Die Klasse Symbol kapselt den Namen eines Symbols.

namespace Solrilor.FormulaEditor
{
    public class Symbol
    {
        string _name;
        SymType _type;
        IScope<IpValue> _scope;

        public Symbol(string name)
        {
            _name = name;
        }

        public Symbol(string name, SymType type) : this(name)
        {
            _type = type;
        }

        /// <summary>
        /// Symbol name
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Variantensichtbarkeit
        /// </summary>
        public void SetScope(IScope<IpValue> scope)
        {
            _scope = scope;
        }

        /// <summary>
        /// With a type set, the name and the type's own text are wrapped in angle brackets, so name
        /// x with a type that prints as T gives &lt;x:T&gt;; without a type only the name is
        /// returned.
        /// </summary>
        public override string ToString()
        {
            if (_type != null)
            {
                return "<" + Name + ":" + _type?.ToString() + ">";
            }
            else
            {
                return Name;
            }
        }
    }
}
