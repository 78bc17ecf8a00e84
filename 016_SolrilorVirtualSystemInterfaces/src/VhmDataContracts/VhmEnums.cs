/*
 * Enumerations shared between the hardware service and its clients. The plain state enums number
 * their members from 0 in declaration order, and the [Flags] enums are combined bitwise.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using Solrilor.Utils.Collections;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    /// <summary>
    /// No explicit values, so No_Sequence is 0 and Stopped is 8. Inserting or reordering members
    /// changes the number that any stored or transmitted value maps to.
    /// </summary>
    public enum VhmAutoseqStatus
    {
        No_Sequence,
        Loaded,
        Running_LoadSettings,
        Running_Measurement,
        Running_WEOR,
        Running_Delay,
        Running_Calibration,
        Running_Save,
        Stopped
    }

    [Flags]
    public enum VhmInputCouplingOptions
    {
        None = 0,
        IcpSource = 1,
        Imp50Ohm = 2
    }

    [Flags]
    public enum VhmOffsetOptions
    {
        None = 0,
        OffsetFullRange = 1
    }

    [Flags]
    public enum VhmFilterOptions
    {
        None = 0,
        FilterModule1 = 1,
        /// <summary>
        /// FilterModule2 is 3, which contains bit 1, so a HasFlag(FilterModule1) test also matches
        /// a FilterModule2 value.
        /// </summary>
        FilterModule2 = 3
    }

    [Flags]
    public enum VhmTriggerExtensionOptions
    {
        None = 0,
        SlewRate = 1,
        Power = 4
    }

    [Flags]
    public enum VhmAveragingOptions
    {
        None = 0,
        Avg16 = 1
    }

    [Flags]
    public enum VhmOperationModeOptions
    {
        None = 0,
        EcrExtensions = 1
    }

    [Flags]
    public enum VhmDifferentialInputOptions
    {
        None = 0,
        DiffModule1 = 1
    }

    [Flags]
    public enum VhmOperationModeBits 
    {
        /// <summary>
        /// The low four bits hold one basic mode as a number, not as separate flags, so compare
        /// (value &amp; BasicModeMask) against Scope through SingleBlock. For example, 0x41 &amp;
        /// 0x0f is 0x01, meaning Block with the Dual bit set. Because Scope is 0, HasFlag(Scope) is
        /// true for every value.
        /// </summary>
        BasicModeMask = 0x0f, 
        Scope = 0x00, 
        Block = 0x01, 
        Continuous = 0x2,
        EventRecorder = 0x03, 
        SingleBlock = 0x04, 
        Dual = 0x40,
        MultiChannel = 0x80
    }
    
    public enum VhmTriggerState
    {
        Disarmed,
        Armed,
        Triggered
    }

    public enum VhmExternStartState
    {
        Disarmed, 
        Armed        
    }

    /// <summary>
    /// Aborted is 0, so an unset field of this type reads as Aborted.
    /// </summary>
    public enum VhmRecordingState
    {
        Aborted,
        Starting,
        Recording,
        Stopped,
        StartError
    }
    
    [Flags]
    public enum VhmAdcOverloadState
    {
        None = 0,
        Positive = 1,
        Negative = 2
    }                       

    /// <summary>
    /// All flags fit in the low byte, from 0x01 up to 0x80.
    /// </summary>
    [Flags]
    public enum VhmEasyTriggerFlags
    {
        tpc_etrgNone = 0x00,
        tpc_etrgANDGroup1 = 0x01,
        tpc_etrgANDGroup2 = 0x02,
        tpc_etrgANDGroup3 = 0x04,
        tpc_etrgANDGroup4 = 0x08,
        tpc_etrgInputMultiplier = 0x10,
        tpc_etrgShowMultipliedSignal = 0x20,
        tpc_etrgSetMasterDisable = 0x40,
        tpc_etrgIgnoreLevelAndTime = 0x80
    }

    public enum VhmEasyTriggerComperatorMode
    {
        None,
        tpc_etrgCompPositive,
        tpc_etrgCompNegative,
        tpc_etrgCompBoth
    }            

    /// <summary>
    /// Easy-trigger mode, mirroring TPC_EasyTriggerMode for the mapping in VHMConnector.
    /// </summary>
    public enum VhmEasyTriggerMode
    {
        TEM_Off = 0
    }

    /// <summary>
    /// Error code a deferred data request hands back; 0 means the data are valid.
    /// </summary>
    public enum VhmDataProcessingError
    {
        /// <summary>
        /// Being 0, OK is also the default value, so an unset error field reads as OK.
        /// </summary>
        VHM_DATAP_ERR_OK = 0
    }
}
