/*
 * Describes one request for a block of recorded samples: the constructor checks and stores where
 * the data comes from, and the arrays and pins that let native code fill in samples and an error
 * code. The expected order is AllocateDataArray, then LockData, then the native call writes
 * through the two pointers, then UnlockData. UnlockData frees the pins and reads the error code
 * back. A result other than OK drops the data array, so readers never see a partly filled buffer
 * after a failure. SetData and SetError let the same outcome be set directly from managed code.
 */
using System;
using System.Runtime.InteropServices;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2
{
    public abstract class AbstractDataRequest
    {
        /// <summary>
        /// Buffers shared with native code: dataArray gets the samples and errArray holds a single
        /// error code in slot 0.
        /// </summary>
        internal Array dataArray = null;
        internal Int32[] errArray = null;

        Int32 _DeviceIndex;
        Int32 _BoardAddress;
        Int32 _InputNumber;
        Int32 _BlockNumber;
        Int32 _ResultLength;
        Boolean _MinMax;
        Object _UserData = null;

        /// <summary>
        /// Tracks which GCHandles are held, so UnlockData frees each one only once and skips a
        /// handle that was never taken.
        /// </summary>
        Boolean _DataIsLocked;
        Boolean _ErrorIsLocked;

        Int64 _DataStart;
        Int64 _DataLength;
        
        GCHandle _GcHandleData;
        GCHandle _GcHandleError;

        ErrorCode _error;

        public AbstractDataRequest(Int32 deviceIx, Int32 boardAddress, Int32 inputNumber, Int32 blockNumber, Int64 dataStart, Int64 dataLength, Int32 resultLength, Boolean minMax)
        {
            // In min/max mode the result length is rounded down to an even count. For example,
            // 1001 becomes 1000; then 1000 / 2 = 500 must not exceed dataLength, so a dataLength
            // of 400 throws.
            if (minMax)
            {
                resultLength &= ~1;
                if (resultLength / 2 > dataLength)
                    throw new ArgumentException(ResApi2.ResultLengthCannotBeGreaterThanSourceDataLength, "resultLength");
            }
            _DeviceIndex = deviceIx;
            _BoardAddress = boardAddress;
            _InputNumber = inputNumber;
            _BlockNumber = blockNumber;
            _DataStart = dataStart;
            _DataLength = dataLength;
            _ResultLength = resultLength;
            _MinMax = minMax;
            _DataIsLocked = false;
            _ErrorIsLocked = false;
            _error = ErrorCode.DidNotRun;
        }

        public Int32 DeviceIx
        {
            get
            {
                return _DeviceIndex;
            }
        }

        public Int32 BoardAddress
        {
            get
            {
                return _BoardAddress;
            }
        }

        public Int32 InputNumber
        {
            get
            {
                return _InputNumber;
            }
        }

        public Int32 BlockNumber
        {
            get
            {
                return _BlockNumber;
            }
        }

        public Int64 DataStart
        {
            get
            {
                return _DataStart;
            }
        }

        public Int64 DataLength
        {
            get
            {
                return _DataLength;
            }
        }

        public ErrorCode Error
        {
            get
            {
                return _error;
            }
        }

        public Boolean MinMax
        {
            get
            {
                return _MinMax;
            }
        }

        public Object UserData
        {
            get
            {
                return _UserData;
            }
            set
            {
                _UserData = value;
            }
        }

        /// <summary>
        /// Any code other than OK discards the data array, which keeps the rule that data is only
        /// kept on success.
        /// </summary>
        internal void SetError(ErrorCode error)
        {
            _error = error;
            if (error != ErrorCode.OK)
            {
                dataArray = null;
            }
        }

        /// <summary>
        /// Seeds the error slot with DidNotRun, so if native code never writes it, UnlockData
        /// reports DidNotRun rather than OK.
        /// </summary>
        internal virtual void AllocateDataArray()
        {
            errArray = new Int32[1];
            errArray[0] = (Int32)ErrorCode.DidNotRun;
        }

        internal Int32 ResultLength
        {
            get
            {
                return _ResultLength;
            }
        }

        /// <summary>
        /// Stores managed results directly, keeping errArray in step with _error so a later
        /// UnlockData reads the same code.
        /// </summary>
        internal void SetData(Array data, ErrorCode error)
        {
            errArray = new Int32[1];
            errArray[0] = (Int32)error;

            this.dataArray = data;
            this._error = error;
        }

        /// <summary>
        /// Both arrays must already exist. The data handle is taken and flagged before the error
        /// handle, so if pinning the second fails, UnlockData still frees the first.
        /// </summary>
        internal void LockData(out IntPtr dataPtr, out IntPtr errPtr)
        {
            _GcHandleData = GCHandle.Alloc(dataArray, GCHandleType.Pinned);
            dataPtr = _GcHandleData.AddrOfPinnedObject();
            _DataIsLocked = true;
            _GcHandleError = GCHandle.Alloc(errArray, GCHandleType.Pinned);
            errPtr = _GcHandleError.AddrOfPinnedObject();
            _ErrorIsLocked = true;
        }

        internal void UnlockData()
        {
            if (_DataIsLocked)
            {
                _GcHandleData.Free();
                _DataIsLocked = false;
            }
            if (_ErrorIsLocked)
            {
                _GcHandleError.Free();
                _ErrorIsLocked = false;
            }
            // The error code comes from errArray after unpinning, so a value written there by
            // native code replaces any earlier _error.
            _error = (ErrorCode)errArray[0];
            if (_error != ErrorCode.OK)
            {
                dataArray = null;
            }
        }
    }
}
