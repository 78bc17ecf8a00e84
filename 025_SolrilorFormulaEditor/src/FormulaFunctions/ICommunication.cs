/*
 * Declares a disposable message channel that writes strings and reads values back within an
 * IIpContext.
 */
using Solrilor.FormulaInterface;
using System;
namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public interface ICommunication : IDisposable
    {
        bool ValidConnection { get; }
        IIpContext Context { get; set; }
        void Write(string message);
        string ReadValue();
    }
}
