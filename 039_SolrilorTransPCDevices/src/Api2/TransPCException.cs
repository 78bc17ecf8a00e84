using System;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Exception object thrown by API2
    /// </summary>
    public class TransPCException : Exception
    {
        private ErrorCode errorCode;
        /// <summary>
        /// Error code which matches the transpc.dll err_unknown... exception
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return errorCode; }
        }

        /// <summary>
        /// Exception object thrown by API2
        /// </summary>
        /// <param name="errorCode">Error code</param>
        public TransPCException(ErrorCode errorCode)
            : base(TpcSystemHolder.TheTpcSystem != null ? TpcSystemHolder.TheTpcSystem.Connector.ErrorToString(errorCode) : errorCode.ToString())
        {
            this.errorCode = errorCode;
        }
    }
}
