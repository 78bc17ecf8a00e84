using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Solrilor.FormulaInterface
{
    /// <summary>
    /// Base for function libraries; every lifecycle and call hook is an empty virtual, so a derived
    /// library overrides only what it needs.
    /// </summary>
    public abstract class AbstractMathFunction : IMathFunction
    {
        #region Fields

        private readonly List<TFuncRec> _functions = new List<TFuncRec>();

        private readonly List<TFuncRec> _lightEditionFunctions = new List<TFuncRec>();

        private readonly List<TEventRec> _eventRecs = new List<TEventRec>();

        #endregion Fields

        #region Properties

        public List<TFuncRec> Functions
        {
            get { return _functions; }
        }

        /// <summary>
        /// Light editions only have access to certain functions of the library.
        /// </summary>
        public List<TFuncRec> LightEditionFunctions
        {
            get { return _lightEditionFunctions; }
        }

        private bool _enabled = true;
        /// <summary>
        /// Enables or disables all Functions
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                // Setting the same value returns early, so no loop over the functions and no
                // PropertyChanged event happen.
                if(_enabled == value)
                {
                    return;
                }
                _enabled = value;
                //Enable/Disable all TFuncRecs 
                foreach (var func in Functions)
                {
                    // Only Functions are switched; LightEditionFunctions and EventFunctions keep
                    // their own IsEnabled state.
                    func.IsEnabled = _enabled;
                }

                // Raised after every function is updated, so a listener sees the new state on all
                // of them.
                RaisePropertyChangedEvent("Enabled");
            }
        }

        public List<TEventRec> EventFunctions
        {
            get { return _eventRecs; }
        }

        #endregion Properties

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Events

        #region ctor

        protected AbstractMathFunction()
        {
        }

        #endregion ctor

        #region Methods

        /// <summary>
        /// raise a change of a property to, update data bindings in GUI
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            // Equal values leave the field untouched, raise nothing and return false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChangedEvent(propertyName);
            return true;
        }
        /// <summary>
        /// raise a change of a property to, update data bindings in GUI
        /// </summary>
        protected bool SetPropertyWithSource<T, K>(T source, K value, string sourcePropertyName)
        {
            // Looks the property up by name on the runtime type; a wrong name gives null and the
            // next line throws.
            var prop =
                source.GetType()
                    .GetProperty(sourcePropertyName);
            // The cast throws if the property's type cannot be cast to K.
            var field = (K)prop.GetValue(source, null);
            if (EqualityComparer<K>.Default.Equals(field, value)) return false;
            prop.SetValue(source, value, null);
            // The event carries the source property's name, not a property of this class.
            RaisePropertyChangedEvent(sourcePropertyName);
            return true;
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Function is called previous to any calculation 
        /// </summary>
        public virtual void BeforeCalculation()
        {
        }

        /// <summary>
        /// Function is called after the calculation is done. 
        /// </summary>
        public virtual void AfterCalculation()
        {
        }

        /// <summary>
        /// Function is called when the user has stopped the calculation. 
        /// </summary>
        /// <param name="context">In here you can find information about which variables can be modified</param>
        public virtual void CalculationCanceled(IIpContext context)
        {
        }

        /// <summary>
        /// Register additional function calls
        /// </summary>
        /// <returns>A List of functions to register</returns>
        public virtual List<string> RegisterFunctionCalls()
        {
            // The base version returns null rather than an empty list, so callers must handle
            // null.
            return null;
        }

        public virtual void FunctionCall(IIpContext context, string functionName, IpValue[] args)
        {
        }

        public virtual string GetXmlLayout(string filepath, bool saveAs)
        {
            return null;
        }

        public virtual void SetXmlLayout(string filepath, string xmlLayout)
        {
        }

        public virtual void Dispose()
        {
        }
        #endregion Methods
    }
}
