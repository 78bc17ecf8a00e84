namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Operation mode of a board (parameter tbTimeBaseMode). The values are the operation mode bits
    /// of the device status: basic mode in the low nibble (0 scope, 1 blocks, 2 continuous, 3 event
    /// controlled recording, 4 single block), 0x40 dual (ECR with a continuous block 0), 0x80 multi
    /// channel (all inputs share the ECR blocks; without it each input has its own blocks).
    /// The callers name the modes in several vocabularies; each alias block below says whose.
    /// </summary>
    public enum TimeBaseMode
    {
        Scope = 0x00,
        Blocks = 0x01,
        Continuous = 0x02,
        /// <summary>Single channel event controlled recording.</summary>
        EcrExtended = 0x03,
        SingleBlock = 0x04,
        /// <summary>Single channel event controlled recording with continuous block 0.</summary>
        EcrDualExtended = 0x43,
        /// <summary>Multi channel event controlled recording.</summary>
        Ecr = 0x83,
        /// <summary>Multi channel event controlled recording with continuous block 0.</summary>
        EcrDual = 0xC3,

        // 039 Board, ClusterRecordingState, MetaDataList
        EventRecorder = EcrExtended,
        TriggeredBlockModeWithSweeps = EcrExtended,
        TriggeredBlockModeWithSweepsAndAuto = EcrDualExtended,
        GPSEventRecorder = Continuous,
        ZBSegmentationScope = Blocks,
        ZBSegmentationEventRecorder = Ecr,
        ZBSegmentationGPSEventRecorder = EcrDual,
        ZBSegmentationGPSScope = EcrDualExtended,

        // 012 MainTab
        MultiBlock = Blocks,
        EcrMultiCh = Ecr,
        EcrMultiChDual = EcrDual,
        EcrSingleChAffine = EcrExtended,
        EcrMultiChAffine = EcrDualExtended,

        // 012 ControlPanel
        TBM_Scope = Scope,
        TBM_Block_Multi = Blocks,
        TBM_Continous_Recording = Continuous,
        TBM_ECR_Multi = Ecr,
        TBM_ECR_Multi_DualClk = EcrDual,
        TBM_ECR_Single = EcrExtended,
        TBM_ECR_Single_DualClk = EcrDualExtended,

        // 012 OperationModeControl, NumberOfBlocksControl, BlkBlockSizeControl, MultipleInputControlBase
        FIFO = Continuous,
        PCI = Blocks,
        ECRMultiCh = Ecr,
        ECRExtMultiCh = EcrDual,
        ECRSingleCh = EcrExtended,
        ECRExtSingleCh = EcrDualExtended,
        BLOCK_STORE = Blocks,
        MULTIPLE_ACQ = Scope,
        SCOPEMODE = Scope,
        UseClockGen = Scope,

        // 012 TimeBaseControl.IsECRMode
        ImsHighSpeed = Ecr,
        ImsHighSpeedRokubun = EcrDual,
        ImsUltraSpeed = EcrExtended,
        ImsUltraSpeedRokubun = EcrDualExtended,

        // 017 DraggableTrigger.IsECRMode, ScopeMainNavigationStrip
        NormalECR = Ecr,
        AutoECR = EcrDual,
        SoftECR = EcrExtended,
        SingleShotECR = EcrDualExtended,
        CLK_SRC_SCOPE = Scope,

        // 022 TransAsPlot (auto scroll)
        SampleClock = Scope,
        RecMode1 = Continuous,
        CtcInternalRecMode3 = EcrDual,
        SampleClockFixedUpdateRateRecMode20 = EcrDualExtended,

        // 033 TpcAveragingDataSource, TpcInputDataCache
        RecorderMode = Scope,
        SW_PATTERN = Scope,

        // 062 EventTask
        TimerFrequencyDivider_Stop = Scope,
        TimerFrequencyDivider_ContinueIfTriggered = Continuous,
        TriggerOnce_Stop = SingleBlock,
        FrameSynchronization_Stop = Blocks,
        ExternalTriggerAlways_Stop = Ecr,
        ExternalTriggerAlways_Restarting = EcrExtended,
        ExternalTriggerAlways_ContinuouslyWaiting = EcrDual,
        ExternalTriggerAlways_WaitingForExternalTrigger = EcrDualExtended,
    }
}
