/*
 * Wraps an error message for a scalar function result, with shared instances for common failures
 * and a way to build one from an exception's message.
 */
using Solrilor.Mathematic;
namespace Solrilor.Mathematic
{
    public class ScalarFunctionError
    {
        private string _message;
        public ScalarFunctionError(string message)
        {
            _message = message;
        }
        public string Message
        {
            get
            {
                return _message;
            }
        }
        public override string ToString()
        {
            return _message;
        }
        /// <summary>
        /// Only the message is kept; the exception type and stack trace are dropped.
        /// </summary>
        public static ScalarFunctionError FromException(System.Exception exc)
        {
            return new ScalarFunctionError(exc.Message);
        }
        /// <summary>
        /// Each field is one shared instance, so comparing a reference with it is meaningful;
        /// FromException always builds a new instance, which never equals any of these.
        /// </summary>
        public static readonly ScalarFunctionError VariableNotDefined = new ScalarFunctionError("NotDefined");
        public static readonly ScalarFunctionError NotEnoughSamples = new ScalarFunctionError(Resource.NotEnoughSamples);
        public static readonly ScalarFunctionError NoPeriod = new ScalarFunctionError(Resource.NoPeriods);
        public static readonly ScalarFunctionError DigitalLevelsNotFound = new ScalarFunctionError(Resource.DigitalLevelsNotFound);
        public static readonly ScalarFunctionError DigitalNoPulse = new ScalarFunctionError(Resource.NotEnoughLevelTransitions);
        public static readonly ScalarFunctionError Disposed = new ScalarFunctionError("Disposed");
        public static readonly ScalarFunctionError GenericNoValue = new ScalarFunctionError("");
    }
}
