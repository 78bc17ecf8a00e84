using System;
using System.Collections.Generic;
using System.ComponentModel;

using Solrilor.Interfaces.Layout;

namespace Solrilor.FormulaInterface
{
    /// <summary>
    /// Interface for formula specific implementations. Custom components must
    /// inherit from this interface if they want to implement formulas.
    /// This class combines inputs with functions so the registration of the function
    /// and the function pointer are always consistent.
    /// </summary>
    public interface IMathFunction : ICustomerLayout, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// The function pointers existing in the implementation.
        /// </summary>
        /// <see cref="TFuncRec.Func"/>
        List<TFuncRec> Functions { get; }

        /// <summary>
        /// The list of functions in the light edition.
        /// </summary>
        /// <see cref="TFuncRec"/>
        List<TFuncRec> LightEditionFunctions { get; }

        /// <summary>
        /// Is this component enabled?
        /// </summary>
        Boolean Enabled { get; set; }

        /// <summary>
        /// The solrilor 3.x implementation uses "hardware" parameters to communicate with
        /// the device driver. Those parameters from add argument of type
        /// dtError (not as a new function parameter).
        /// This list contains the real function parameters to be used in the 32 bit runtimes.
        /// </summary>
        List<TEventRec> EventFunctions { get; }

        /// <summary>
        /// Called from the runtime before the calculation starts.
        /// </summary>
        void BeforeCalculation();

        /// <summary>
        /// Called when the calculation was sucessfully finished by the runtime.
        /// </summary>
        void AfterCalculation();

        /// <summary>
        /// Called from the runtime when the calculation was canceled.
        /// </summary>
        /// <param name="context">The calling context</param>
        void CalculationCanceled(IIpContext context);

        /// <summary>
        /// Monkey Patch for RuntimeV5: This component registers the functions
        /// that can be called by a runtime. This method receives messages to check 
        /// whether the closure of files is allowed and whether C# objects have to be disposed
        /// after a function call.
        /// </summary>
        List<String> RegisterFunctionCalls();

        /// <summary>
        /// Monkey Patch for RuntimeV5: This version of the function call is used
        /// by a runtime the notify about a function call. The C# function
        /// pointer from the given context and name is not called, because the registered
        /// runtime functions may take over the call and change it to use RuntimeV5 style
        /// passing of parameters ore execute RuntimeV2 based code,
        /// </summary>
        /// <param name="context">The calling context</param>
        /// <param name="functionName">The calling function</param>
        /// <param name="args">the function parameters</param>
        void FunctionCall(IIpContext context, string functionName, IpValue[] args);
    }
}
