using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// A read-eval-print loop: StartRepl reads inputs and hands each complete one to Interpreter
    /// until the interpreter returns true.
    /// </summary>
    public interface IReplEngine<T>
    {
        Func<T, bool> Interpreter { get; set; }

        void StartRepl();

        void WriteLine(string text);
    }
}
