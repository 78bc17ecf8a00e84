/*
 * Data contracts exchanged with the VHM layer: configuration, board and device info, status,
 * attributes, and deferred data requests and results. VhmDeferredDataPacket bridges to native
 * memory. LockData allocates and pins a data array and a one-element error array and hands out
 * their addresses. The native side fills them, and UnlockData unpins them and publishes the result
 * as RawData or Data together with Error. VhmHelper supplies XML-based deep copies and a fallback
 * for enum values that are not defined.
 */
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    /* Helper class for using VHM communication with C++ memory
     * 
     * Whenever a complex object type (class or  list) is involved, we need to use the XmlSerializer for deep-copies 
     * of object, because otherwise both objects use the same memory references, shallow copies are not allowed.
     */

    #region VhmArrayData
    [DataContract]
    public class VhmArrayData
    {
        /// <summary>
        /// Error code returned with the samples. RawData holds integer samples and Data holds
        /// double samples.
        /// </summary>
        [DataMember]
        public int Error;
        [DataMember]
        public int[] RawData;
        [DataMember]
        public double[] Data;
    }
    #endregion

    #region VhmAssociatedChannel

    [DataContract]
    public class VhmAssociatedChannel
    {
        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs to create instances during
        /// the deep copies described above.
        /// </summary>
        public VhmAssociatedChannel()
        {
        }

        public VhmAssociatedChannel(char boardAddr, int inputNumber)
        {
            BoardAddress = boardAddr;
            InputNumber = inputNumber;
        }

        /// <summary>
        /// The board address is kept as a char, unlike the int BoardAddress of VhmAttribute.
        /// </summary>
        private char _boardAddress;
        [DataMember]
        public char BoardAddress
        {
            get { return _boardAddress; }
            set { _boardAddress = value; }
        }
        private int _inputNumber;
        [DataMember]
        public int InputNumber
        {
            get { return _inputNumber; }
            set { _inputNumber = value; }
        }
    }

    #endregion

    #region VhmAttribute
    [DataContract]
    public class VhmAttribute
    {
        public VhmAttribute() { }
        /// <summary>
        /// Parameter names differ from the fields: inputAddr goes to InputNumber and key goes to
        /// Name.
        /// </summary>
        public VhmAttribute(int boardAddr, int inputAddr, string key, string value)
        {

            BoardAddress = boardAddr;
            InputNumber = inputAddr;
            Name = key;
            Value = value;
        }

        /// <summary>
        /// One-line text form of all four fields.
        /// </summary>
        public override string ToString()
        {

            return string.Format("BoardAddress: {0}, InputNumber: {1}, Name: {2}, Value: {3}", BoardAddress, InputNumber, Name, Value);
        }
        [DataMember]
        public int BoardAddress;
        [DataMember]
        public int InputNumber;
        [DataMember]
        public string Name;
        [DataMember]
        public string Value;
    }
    #endregion

    #region VhmBoardConfigurationInfo
    [DataContract]
    public class VhmBoardConfigurationInfo
    {
        /// <summary>
        /// The lists start empty so callers can add to them at once. DataContractSerializer does
        /// not run constructors, so a deserialized instance has only the lists present in the data.
        /// </summary>
        public VhmBoardConfigurationInfo()
        {
            SampleRates = new List<double>();
            MemorySizes = new List<int>();
            TriggerOptions = new List<VhmTriggerExtensionOptions>();
            OperationModes = new List<VhmOperationModeOptions>();
        }
        [DataMember]
        public string HardwareDescription { get; set; }
        [DataMember]
        public string BoardDescription { get; set; }
        [DataMember]
        public List<double> SampleRates { get; set; }
        [DataMember]
        public List<int> MemorySizes { get; set; }
        [DataMember]
        public List<VhmTriggerExtensionOptions> TriggerOptions { get; set; }
        [DataMember]
        public List<VhmOperationModeOptions> OperationModes { get; set; }
    }
    #endregion

    #region VhmBoardConfig
    [DataContract]
    public class VhmBoardConfig
    {
        [DataMember]
        public string HardwareDescription;

        [DataMember]
        public int NrOfInputs;

        /// <summary>
        /// Starts as an empty collection when the object is created with new.
        /// </summary>
        [DataMember]
        public SerializableDictionary<string, string> Parameters = new SerializableDictionary<string, string>();
        [DataMember]
        public List<VhmBoardLink> BoardLinks = new List<VhmBoardLink>();
    }

    #endregion

    #region VhmBoardLink
    [DataContract]
    public class VhmBoardLink
    {
        [DataMember]
        public string BoardIdentifier;
        [DataMember]
        public string Url;
        [DataMember]
        public string HardwareDescription;
        [DataMember]
        public int StartInput;
        [DataMember]
        public int NrOfInputs;
        [DataMember]
        public VhmHardwareStatus Status;
        [DataMember]
        public bool IsSimulated;

        /// <summary>
        /// Last input number covered by the link, computed and not serialized. StartInput 8 with
        /// NrOfInputs 4 gives 11; with NrOfInputs 0 it gives StartInput - 1.
        /// </summary>
        public int EndInput { get { return StartInput + NrOfInputs - 1; } }
        [DataMember]
        public SerializableDictionary<string, string> Information = new SerializableDictionary<string, string>();
    }
    #endregion

    #region VhmDeferredDataPacket
    [DataContract]
    public class VhmDeferredDataPacket
    {

        public VhmDeferredDataPacket()
        {

        }

        /// <summary>
        /// The first argument is stored as SessionId. The data arrays are not created until
        /// LockData.
        /// </summary>
        public VhmDeferredDataPacket(string hardwareDescription, bool isRawData, bool isEnvelope)
        {
            _sessionId = hardwareDescription;
            _isRawData = isRawData;
            _isEnvelope = isEnvelope;
        }

        private string _sessionId;
        [DataMember]
        public string SessionId
        {
            get { return _sessionId; }
            // Private setter: SessionId is set only by the constructor or by the serializer.
            private set { _sessionId = value; }
        }

        /// <summary>
        /// These handles and arrays live between LockData and UnlockData. The two flags record
        /// which handles are still allocated, so each one is freed once.
        /// </summary>
        private GCHandle _gcHandleData;
        private GCHandle _gcHandleError;
        private Array _dataArray;
        private int[] _errArray;
        private bool _dataIsLocked;
        private bool _errorIsLocked;

        private int _error;
        private bool _isRawData;
        [DataMember]
        public bool IsRawData
        {
            get { return _isRawData; }
            set { _isRawData = value; }
        }

        private bool _isEnvelope;
        [DataMember]
        public bool IsEnvelope
        {
            get { return _isEnvelope; }
            set { _isEnvelope = value; }
        }

        [DataMember]
        public int Error
        {
            get { return _error; }
            set { _error = value; }
        }
        [DataMember]
        public int[] RawData
        {
            get; set;
        }
        [DataMember]
        public double[] Data
        {
            get; set;
        }

        /// <summary>
        /// Call before the native side writes. It allocates dataLength ints when IsRawData is set,
        /// otherwise dataLength doubles, plus a one-element error array preset to 0. Both arrays
        /// are pinned so the garbage collector cannot move them while native code holds the
        /// addresses. Each call replaces the arrays, so pair every call with UnlockData.
        /// </summary>
        public void LockData(int dataLength, out IntPtr dataPtr, out IntPtr errPtr)
        {
            int length = dataLength;
            _errArray = new int[1];
            _errArray[0] = 0;

            if (IsRawData)
            {
                _dataArray = new int[length];
            }
            else
            {
                _dataArray = new double[length];
            }

            // Pinning is allowed because int[] and double[] are blittable. AddrOfPinnedObject
            // gives the address of the first element.
            _gcHandleData = GCHandle.Alloc(_dataArray, System.Runtime.InteropServices.GCHandleType.Pinned);
            dataPtr = _gcHandleData.AddrOfPinnedObject();
            _dataIsLocked = true;

            _gcHandleError = GCHandle.Alloc(_errArray, System.Runtime.InteropServices.GCHandleType.Pinned);
            errPtr = _gcHandleError.AddrOfPinnedObject();
            _errorIsLocked = true;
        }

        /// <summary>
        /// Expects a prior LockData; without it _errArray is null and reading the error throws.
        /// IsRawData must not change between the two calls, or the cast below throws
        /// InvalidCastException.
        /// </summary>
        public void UnlockData()
        {
            // After Free the array may move again, so only managed code reads it from here on.
            if (_dataIsLocked)
            {
                _gcHandleData.Free();
                _dataIsLocked = false;
            }

            if (IsRawData)
            {
                RawData = (int[])_dataArray;
            }
            else
            {
                Data = (double[])_dataArray;
            }

            if (_errorIsLocked)
            {
                _gcHandleError.Free();
                _errorIsLocked = false;
            }
            // Holds whatever the native side wrote, or 0 if it left the preset untouched.
            _error = _errArray[0];

            // On a failure code the packet drops its internal reference to the array. RawData or
            // Data, assigned above, still refers to it.
            if (_error != (int)VhmDataProcessingError.VHM_DATAP_ERR_OK)
            {
                _dataArray = null;
            }
        }
    }

    #endregion

    #region VhmDeferredDataRequest  
    [DataContract]
    public class VhmDeferredRequest
    {

        [DataMember]
        public int DeviceIndex;
        [DataMember]
        public int BoardIndex;
        [DataMember]
        public int InputIndex;
        [DataMember]
        public int BlockNumber;
        /// <summary>
        /// Start and length are unsigned 64-bit, so positions beyond the int range can be
        /// requested.
        /// </summary>
        [DataMember]
        public UInt64 DataStart;
        [DataMember]
        public UInt64 DataLength;
        [DataMember]
        public int ResultLength;
        [DataMember]
        public bool IsRaw;
        [DataMember]
        public bool IsEnvelope;

        public VhmDeferredRequest()
        {

        }
        /// <summary>
        /// ResultLength stays 0 with this overload. The next overload chains here and then sets it.
        /// </summary>
        public VhmDeferredRequest(int deviceIndex, int boardIndex, int inputIndex, int blockNumber, UInt64 dataStart, UInt64 dataLength, bool isRaw, bool isEnvelope)
        {
            DeviceIndex = deviceIndex;
            BoardIndex = boardIndex;
            InputIndex = inputIndex;
            BlockNumber = blockNumber;
            DataStart = dataStart;
            DataLength = dataLength;

            IsRaw = isRaw;
            IsEnvelope = isEnvelope;

        }

        public VhmDeferredRequest(int deviceIndex, int boardIndex, int inputIndex, int blockNumber, UInt64 dataStart, UInt64 dataLength, int resultLength, bool isRaw, bool isEnvelope)
            : this(deviceIndex, boardIndex, inputIndex, blockNumber, dataStart, dataLength, isRaw, isEnvelope)
        {
            ResultLength = resultLength;
        }
    }

    #endregion

    #region VhmHelper
    public static class VhmHelper
    {
        /// <summary>
        /// Deep copy through XML serialization, so the copy shares no references with obj. T must
        /// be serializable that way.
        /// </summary>
        public static T Clone<T>(T obj)
        {
            return ObjectHelper.DeepCopyXml(obj);
        }

        /// <summary>
        /// Returns value cast to T when T defines it. Otherwise it returns the first value of T in
        /// Enum.GetValues order, which sorts by underlying number, or default(T) for an enum
        /// without members. For an enum with members 0 and 1, value 5 gives member 0 and value 1
        /// gives member 1. A flag combination such as 3 is not a defined member either, so it also
        /// falls back. T must be an enum, and value must be of T or its underlying type; otherwise
        /// Enum.IsDefined throws ArgumentException, or ArgumentNullException for null.
        /// </summary>
        public static T CheckEnumValue<T>(object value)
        {
            T retval;

            if (!Enum.IsDefined(typeof(T), value))
            {
                Array arr = Enum.GetValues(typeof(T));

                if (arr.Length > 0)
                {
                    retval = (T)arr.GetValue(0);
                }
                else
                {
                    retval = default(T);
                }
            }
            else
            {
                retval = (T)value;
            }

            return retval;
        }
    }
    #endregion

    #region VhmBoardInfo
    [DataContract]
    public class VhmBoardInfo
    {
        [DataMember]
        public int BoardClass;
        [DataMember]
        public int HardwareVersion;
        [DataMember]
        public int SerialNr;
        [DataMember]
        public int DriverVersion;
        [DataMember]
        public int FirmwareVersion;
        [DataMember]
        public int NumberOfInputs;
        [DataMember]
        public int MaxMemory;
        [DataMember]
        public double MaxSpeed;
        [DataMember]
        public VhmOperationModeOptions OperationModeOptions;
        [DataMember]
        public VhmAveragingOptions AverageOptions;
        [DataMember]
        public VhmTriggerExtensionOptions TriggerOptions;
        [DataMember]
        public VhmDateTime LastFactoryCalibration;
        [DataMember]
        public VhmDateTime LastUserCalibration;
        [DataMember]
        public List<VhmInputInfo> Inputs = new List<VhmInputInfo>();
    }
    #endregion

    #region VhmBoardStatus
    [DataContract]
    public class VhmBoardStatus
    {

        [DataMember]
        public VhmRecordingState RecordingState;
        [DataMember]
        public VhmTriggerState TriggerState;
        [DataMember]
        public int BlockCounter;
        /// <summary>
        /// DataCounter is 64-bit, while the block and loss counters are 32-bit.
        /// </summary>
        [DataMember]
        public Int64 DataCounter;
        [DataMember]
        public int DataLostCounter;
        [DataMember]
        public int BlockLostCounter;
        [DataMember]
        public int NrOfInputs;
        [DataMember]
        public VhmOperationModeBits OperationMode;
        [DataMember]
        public int ClusterNumber;

        [DataMember]
        public List<VhmInputStatus> Inputs = new List<VhmInputStatus>();
    }
    #endregion

    #region VhmDateTime
    [DataContract]
    public class VhmDateTime : IComparable<VhmDateTime>
    {
        /// <summary>
        /// Defaults to day 1 of month 1 of year 1 at midnight, the smallest date DateTime accepts,
        /// so CompareTo can build a DateTime from a fresh instance.
        /// </summary>
        public VhmDateTime()
        {
            Year = 1;
            Month = 1;
            Day = 1;
            Hour = 0;
            Minute = 0;
            Second = 0;
            MilliSecond = 0;
        }

        public VhmDateTime(DateTime dateTime)
        {
            Year = dateTime.Year;
            Month = dateTime.Month;
            Day = dateTime.Day;
            Hour = dateTime.Hour;
            Minute = dateTime.Minute;
            Second = dateTime.Second;
            MilliSecond = dateTime.Millisecond;
        }

        [DataMember]
        public int Year = 1;
        [DataMember]
        public int Month = 1;
        [DataMember]
        public int Day = 1;
        [DataMember]
        public int Hour;
        [DataMember]
        public int Minute;
        [DataMember]
        public int Second;
        [DataMember]
        public int MilliSecond;

        /// <summary>
        /// A null other counts as earlier, so any instance compares greater than null. Both sides
        /// become DateTime values of unspecified kind and are compared by ticks. A field out of
        /// range, such as Month 0 or MilliSecond 1000, makes the DateTime constructor throw
        /// ArgumentOutOfRangeException. For example, Year 5 Month 3 against Year 5 Month 2 gives a
        /// positive result.
        /// </summary>
        public int CompareTo(VhmDateTime other)
        {
            if (other == null)
            {
                return 1;
            }

            DateTime dt1 = new DateTime(Year, Month, Day, Hour, Minute, Second, MilliSecond);
            DateTime dt2 = new DateTime(other.Year, other.Month, other.Day, other.Hour, other.Minute, other.Second, other.MilliSecond);

            return dt1.CompareTo(dt2);
        }
    }
    #endregion


    #region VhmDeviceInfo
    [DataContract]
    public class VhmDeviceInfo
    {
        /// <summary>
        /// DeviceId is unsigned 64-bit, and the MAC address is carried in a signed 64-bit field.
        /// </summary>
        [DataMember]
        public UInt64 DeviceId;
        [DataMember]
        public Int32 ServerSoftwareVersion;
        [DataMember]
        public bool SimulatedHardware;
        [DataMember]
        public int InstalledBoards;
        [DataMember]
        public string DeviceName;
        [DataMember]
        public string DeviceDescription;
        [DataMember]
        public Int64 DeviceMACAddress;
        [DataMember]
        public bool UseLocalTime;
        [DataMember]
        public bool AutoStartMeasurement;
        [DataMember]
        public bool AutoStartAutoSequence;
        [DataMember]
        public Int32 ServerPort1;
        [DataMember]
        public Int32 ServerPort2;
        [DataMember]
        public Int32 TargetPort;
        [DataMember]
        public bool TwoinOneEnabled;
        [DataMember]
        public string TwoInOnepassword;
        [DataMember]
        public string DataFileName;
        [DataMember]
        public Int32 NumberOfBackupFiles;
        [DataMember]
        public Int32 HdFlushInterval;
        [DataMember]
        public bool WriteTroughCache;
        [DataMember]
        public Int32 ModelType;
        [DataMember]
        public Int32 SyncLinkDetected;

        /// <summary>
        /// Board entries of the device. The list starts empty when the object is created with new.
        /// </summary>
        [DataMember]
        public List<VhmBoardInfo> Boards = new List<VhmBoardInfo>();

    }
    #endregion
}
