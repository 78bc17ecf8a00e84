using System;
using System.Collections.Generic;

namespace Solrilor.FormulaInterface
{
    /// <summary>
    /// Hierarchical symbol table implementation for the eDAQlite's DLL based
    /// calculation engine.
    /// </summary>
    /// <typeparam name="TObj">Generic type of value objects injected into scopes.</typeparam>
    /// <remarks>
    /// <list type="bullet">
    /// <item>
    /// <description>Scopes are registered in a dependency list.</description>
    /// </item>
    /// <item>
    /// <description>Scopes also keep track of variables on calculation, so
    /// that object disposal and resource cleanup works after the
    /// calculation process (on stop or error conditions).</description>
    /// </item>
    /// </list>
    /// Scope <i>values</i> on the other hand are <i>generic</i> because there
    /// is no value class in the acquisition engine.
    /// <para>
    /// Value objects hold the following contents (for example):
    /// </para>
    /// <list type="bullet">
    /// <item>
    /// <description>Reference to a complex waveform data set.</description>
    /// </item>
    /// <item>
    /// <description>Separated reference to physical units.</description>
    /// </item>
    /// <item>
    /// <description>Internally used type and size attributes of the
    /// referenced waveform
    /// data.</description>
    /// </item>
    /// <item>
    /// <description>String variable (both unicode 16 bit and
    /// ansi (ANCI 7 bit + extension)).</description>
    /// </item>
    /// <item>
    /// <description>Other data.</description>
    /// </item>
    /// </list>
    /// </remarks>
    public interface IScope<TObj> : IDisposable
    {
        /// <summary>
        /// Name of the local scope instance
        /// </summary>
        String ScopeName { get; }

        /// <summary>
        /// Compiled name of the local scope (mostly used internally)
        /// </summary>
        string FullScopeName { get; }

        /// <summary>
        /// Outer scope according to
        /// </summary>
        IScope<TObj> EnclosingScope { get; }

        /// <summary>
        /// Is the local scope the root scope?
        /// </summary>
        bool IsRoot { get; }

        /// <summary>
        /// Collection of defined symbols within this scope
        /// </summary>
        IReadOnlyDictionary<String, TObj> Symbols { get; }

        /// <summary>
        /// Collection of defined symbols including symbols from
        /// enclosing scopes.
        /// </summary>
        IReadOnlyDictionary<String, TObj> AllSymbols { get; }

        /// <summary>
        /// Collection of other disposable objects (like for example
        /// IpEom / openJava VM actions and results).
        /// </summary>
        IList<IDisposable> Disposables { get; }

        /// <summary>
        /// Create or replace a symbol with a given value and
        /// name in this and all enclosing scopes.
        /// </summary>
        /// <param name="sym">Name of the symbol</param>
        /// <param name="obj">Value to map to this symbol</param>
        void DefineSymbol(String sym, TObj obj);

        /// <summary>
        /// Create or replace a symbol with a given value and name
        /// in this and optionally in all enclosing scopes: <br />
        /// </summary>
        /// <param name="sym">Name of the symbol</param>
        /// <param name="obj">Value to map to this symbol</param>
        /// <param name="useEnclosingScope">
        /// Register this symbol also in all enclosing scopes.
        /// </param>
        void DefineSymbol(String sym, TObj obj, Boolean useEnclosingScope);

        /// <summary>
        /// Injects all defined symbols from the given
        /// scope to the local scope object.
        /// </summary>
        /// <param name="scope"></param>
        void DefineSymbols(IScope<TObj> scope);

        /// <summary>
        /// Returns a value for a given name.
        /// </summary>
        /// <param name="name">Name of the symbol</param>
        /// <returns>Value within the local scope object or a value
        /// from the closest enclosing scope
        /// </returns>
        TObj ResolveSymbol(String name);

        /// <summary>
        /// Retrieves a value object (like ResolveSymbol)
        /// for the given symbol name 
        /// <b> and also removes the symbol from
        /// this and all enclosing scopes.</b>
        /// </summary>
        /// <param name="name"></param>
        /// <returns>Value object</returns>
        TObj PopSymbol(String name);

        /// <summary>
        /// Does this scope define a value with the given name after it is
        /// injected in the AST?
        /// </summary>
        /// <param name="name">Symbol name</param>
        bool HasSymbol(String name);

        /// <summary>
        /// Clear all symbols within the local scope object.
        /// Variables of disposable type are also disposed.
        /// </summary>
        void ClearSymbols();
    }
}
