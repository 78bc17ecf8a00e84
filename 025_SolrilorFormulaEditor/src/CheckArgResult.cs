/*
 * Result of a function argument check. It holds either the matched TFuncRec or the index of the
 * argument that failed, and ErrParam -1 means no failing argument. FuncList collects further
 * function records through AddFunc.
 */
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using System;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    // TreeWalkerResults
    /// <summary>
    /// This class contains the result of a check for correct function argument number.
    /// </summary>
    public class CheckArgResult : MarshalByRefObject {
        readonly TFuncRec _func;
        readonly int _errParam;
        /// <summary>
        /// Created empty for every constructor, so FuncList is never null.
        /// </summary>
        List<TFuncRec> _listFuncs = new List<TFuncRec>();
        public CheckArgResult() {
            _errParam = -1;
        }
        public CheckArgResult(TFuncRec func) {
            _func = func;
            _errParam = -1;
        }
        public CheckArgResult(int errParam) {
            _errParam = errParam;
            _func = null;
        }
        public TFuncRec Func { get { return _func; } }
        public List<TFuncRec> FuncList { get { return _listFuncs; } }
        public int ErrParam { get { return _errParam; } }
        public void AddFunc(TFuncRec rec) {
            _listFuncs.Add(rec);
        }
    }
}
