using System.Collections.Generic;
using TpcParameter = Solrilor.TpcAccess.Enumerations.Parameter;

namespace Solrilor.TransPC.Devices.Api2.Internal.SettingFiles
{
    /// <summary>
    /// The names under which the parameters stand in the hardware settings file, in the order they
    /// are written back (the operation mode first).
    /// </summary>
    public static class SettingNames
    {
        public static readonly IDictionary<TpcParameter, string> Timebase = new Dictionary<TpcParameter, string>
        {
            { TpcParameter.tbTimeBaseMode, "OperationMode" },
            { TpcParameter.tbTimeBaseSource, "TimebaseSource" },
            { TpcParameter.tbExternalClockDiv, "ExternalClockDivisor" },
            { TpcParameter.tbSamplingFrequency, "SamplingFrequency" },
            { TpcParameter.tbExternalClockFrequency, "ExternalClockSamplingFrequency" },
            { TpcParameter.tbExternalTimebaseOutFrequency, "ExternalTimebaseOutFrequency" },
            { TpcParameter.tbExternalTriggerMode, "ExternalTriggerMode" },
            { TpcParameter.tbBlockLength, "BlkBlockLength" },
            { TpcParameter.tbTriggerDelay, "BlkTriggerDelay" },
            { TpcParameter.tbNrOfBlocks, "BlkNumberOfBlocks" },
            { TpcParameter.tbMuxMode, "MultiplexerMode" },
            { TpcParameter.tbScopeBlockLength, "ScopeBlockLength" },
            { TpcParameter.tbScopeTriggerDelay, "ScopeTriggerDelay" },
            { TpcParameter.tbScopeAutotrigger, "ScopeAutoTrigger" },
            { TpcParameter.tbScopeSingleShot, "ScopeSingleShot" },
            { TpcParameter.tbCntEnableRecLengthLimit, "ContEnableRecLengthLimit" },
            { TpcParameter.tbCntRecLengthLimit, "ContMaximumDataLength" },
            { TpcParameter.tbCntEnableStopTrigger, "ContEnableStopTrigger" },
            { TpcParameter.tbCntStopTrailer, "ContStopTrailer" },
            { TpcParameter.tbEcrDualMode, "EcrDualMode" },
            { TpcParameter.tbEcrPreTriggerSamples, "EcrPreTriggerSamples" },
            { TpcParameter.tbEcrPostTriggerSamples, "EcrPostTriggerSamples" },
            { TpcParameter.tbEcrNumberOfBlocksLimit, "EcrMaximumNumberOfBlocks" },
            { TpcParameter.tbEcrEnableHoldoff, "EcrEnableHoldOff" },
            { TpcParameter.tbEcrHoldoffTime, "EcrHoldOffTime" },
            { TpcParameter.tbEcrEnableRetrigger, "EcrEnableRetrigger" },
            { TpcParameter.tbEcrMaxRetriggertime, "EcrRetriggerTime" },
            { TpcParameter.tbEcrMaximumBlockLength, "EcrMaximumBlockLength" },
            { TpcParameter.tbEcrDualSemicyclesNumDivider, "EcrDualClockDivisor" },
            { TpcParameter.tbEcrDualEnableRecLengthLimit, "EcrDualEnableRecLengthLimit" },
            { TpcParameter.tbEcrDualMaxRecLength, "EcrDualMaxRecLength" },
            { TpcParameter.tbEcrDualEnableStopTrigger, "EcrDualEnableStopAfterAllBlocksRecorded" },
            { TpcParameter.tbEcrDualStopTrailerSamples, "EcrDualTrailer" },
        };

        public static readonly IDictionary<TpcParameter, string> Input = new Dictionary<TpcParameter, string>
        {
            { TpcParameter.InputMode, "InputMode" },
            { TpcParameter.InputCoupling, "InputCoupling" },
            { TpcParameter.RangeVolt, "Range" },
            { TpcParameter.OffsetPercent, "Offset" },
            { TpcParameter.IcpCurrent, "IcpCurrent" },
            { TpcParameter.FilterMode, "FilterMode" },
            { TpcParameter.FilterFreq, "FilterFreq" },
            { TpcParameter.AveragingMode, "AveragingMode" },
            { TpcParameter.InvertMask, "Invert" },
            { TpcParameter.PhysFactor, "PhysFactor" },
            { TpcParameter.PhysConstant, "PhysConstant" },
            { TpcParameter.TriggerOnly, "TriggerOnly" },
            { TpcParameter.InputTriggerMode, "TrgMode" },
            { TpcParameter.TriggerComparatorMode0, "TrgComparatorMode" },
            { TpcParameter.TriggerComparatorMode1, "DualModeStopTrgComparatorMode" },
            { TpcParameter.SlewrateTriggerComparatorMode, "TrgSlewRateComparatorMode" },
            { TpcParameter.TriggerLevelA, "TrgLevelA" },
            { TpcParameter.TriggerLevelB, "TrgLevelB" },
            { TpcParameter.StopTriggerLevelA, "DualModeStopTrgLevelA" },
            { TpcParameter.StopTriggerLevelB, "DualModeStopTrgLevelB" },
            { TpcParameter.SlewratetriggerHysteresis, "TrgSlewRateHysteresis" },
            { TpcParameter.SlewrateTriggerShowProduct, "TrgSlewRateShowProduct" },
            { TpcParameter.SlewratetriggerDeltaTSamples, "TrgSlewRateDTSamples" },
            { TpcParameter.TimerTriggerTSamples, "TrgTimerTSamples" },
            { TpcParameter.TimerTriggerT1Samples, "TrgPostTimerTSamples" },
        };
    }
}
