using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Symbol table of one scope of a formula (global, block, function). Names ignore case, as
    /// the formula language does. A symbol is found in this scope or the closest enclosing one, and
    /// assigning a symbol replaces it also where an enclosing scope holds it; a function scope is
    /// the border for both (see FunctionScope). Disposing a scope releases its Disposables and
    /// keeps its symbols, so a finished block can still hand them on (DefineSymbols).
    /// </summary>
    public abstract class BaseScope<TObj> : IScope<TObj>
    {
        private readonly ConcurrentDictionary<string, TObj> _symbols = new ConcurrentDictionary<string, TObj>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private readonly string _scopeName;
        private readonly IScope<TObj> _enclosingScope;

        protected BaseScope(string scopeName)
            : this(scopeName, null)
        {
        }

        protected BaseScope(string scopeName, IScope<TObj> enclosingScope)
        {
            _scopeName = scopeName;
            _enclosingScope = enclosingScope;
        }

        public string ScopeName
        {
            get { return _scopeName; }
        }

        public string FullScopeName
        {
            get { return IsRoot ? _scopeName : _enclosingScope.FullScopeName + @"\" + _scopeName; }
        }

        public IScope<TObj> EnclosingScope
        {
            get { return _enclosingScope; }
        }

        public bool IsRoot
        {
            get { return _enclosingScope == null; }
        }

        public IReadOnlyDictionary<string, TObj> Symbols
        {
            get { return _symbols; }
        }

        public IReadOnlyDictionary<string, TObj> AllSymbols
        {
            get
            {
                var all = new Dictionary<string, TObj>(_symbols, StringComparer.OrdinalIgnoreCase);
                if (VisibleEnclosingScope != null)
                {
                    foreach (var pair in VisibleEnclosingScope.AllSymbols.Where(item => !all.ContainsKey(item.Key)))
                        all.Add(pair.Key, pair.Value);
                }
                return all;
            }
        }

        public IList<IDisposable> Disposables
        {
            get { return _disposables; }
        }

        /// <summary>
        /// The enclosing scope whose symbols this scope sees; none beyond a function scope.
        /// </summary>
        protected virtual IScope<TObj> VisibleEnclosingScope
        {
            get { return _enclosingScope; }
        }

        public void DefineSymbol(string sym, TObj obj)
        {
            DefineSymbol(sym, obj, true);
        }

        public void DefineSymbol(string sym, TObj obj, bool useEnclosingScope)
        {
            _symbols[sym] = obj;
            // An enclosing scope that holds the symbol gets the new value too.
            for (var scope = useEnclosingScope ? VisibleEnclosingScope as BaseScope<TObj> : null; scope != null; scope = scope.VisibleEnclosingScope as BaseScope<TObj>)
            {
                if (scope._symbols.ContainsKey(sym))
                    scope._symbols[sym] = obj;
            }
        }

        public void DefineSymbols(IScope<TObj> scope)
        {
            foreach (var pair in scope.Symbols)
                _symbols[pair.Key] = pair.Value;
        }

        public TObj ResolveSymbol(string name)
        {
            TObj obj;
            if (_symbols.TryGetValue(name, out obj))
                return obj;
            return VisibleEnclosingScope != null ? VisibleEnclosingScope.ResolveSymbol(name) : default(TObj);
        }

        public TObj PopSymbol(string name)
        {
            TObj obj = ResolveSymbol(name);
            for (var scope = this; scope != null; scope = scope.VisibleEnclosingScope as BaseScope<TObj>)
            {
                TObj removed;
                scope._symbols.TryRemove(name, out removed);
            }
            return obj;
        }

        public bool HasSymbol(string name)
        {
            return ResolveSymbol(name) != null;
        }

        public void ClearSymbols()
        {
            _symbols.Clear();
        }

        /// <summary>
        /// Disposes the objects in Disposables and empties the list.
        /// </summary>
        public void Dispose()
        {
            lock (_disposables)
            {
                foreach (var disposable in _disposables)
                    disposable.Dispose();
                _disposables.Clear();
            }
        }

        public override string ToString()
        {
            return FullScopeName;
        }
    }
}
