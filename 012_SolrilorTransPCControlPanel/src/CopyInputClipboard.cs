/*
 * Snapshots one input's amplifier and trigger settings, plus its ChPhysUnitExt attribute, into
 * private fields when constructed, and exposes them through get-only properties. Nothing assigns
 * the fields after the constructor, so later changes to the Input do not show up here. A null
 * input leaves every field at its type's default.
 */
using System;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Instances hold no reference back to the Input they were copied from; only the copied values
    /// survive.
    /// </summary>
    public class CopyInputClipboard : Object
    {
        /// <summary>
        /// Reads each value once, in the order written; an exception from any getter except
        /// TimerT1Samples propagates out of the constructor and no object is created.
        /// </summary>
        public CopyInputClipboard(Input input)
        {
            // With null, numbers stay 0, bools false, ChPhysUnitExt null and enums at their zero
            // value.
            if (input != null)
            {
                // Fetched once; each amplifier field below is copied from this one instance
                // instead of re-reading input.AmplifierSettings per value.
                AmplifierSettings aSettings = input.AmplifierSettings;
                this._AveragingMode = aSettings.AveragingMode;
                this._FilterFrequency = aSettings.FilterFreq;
                this._FilterMode = aSettings.FilterMode;
                this._InputCoupling = aSettings.InputCoupling;
                this._InputMode = aSettings.InputMode;
                this._InvertMask = aSettings.InvertMask;
                this._OffsetPercent = aSettings.OffsetPercent;
                this._PhysicalConstant = aSettings.PhysConstant;
                this._PhysicalFactor = aSettings.PhysFactor;
                this._RangeVolt = aSettings.RangeVolt;
                // Looked up by attribute name rather than through a typed property, so the stored
                // string is whatever GetAttribute returns for that name.
                this._ChPhysUnitExt = input.GetAttribute("ChPhysUnitExt");
                // Trigger values are copied the same way from a single TriggerSettings instance.
                TriggerSettings tSettings = input.TriggerSettings;
                this._ComparatorMode = tSettings.ComparatorMode;
                this._InputMultiplier = tSettings.InputMultiplier;
                this._ShowProduct = tSettings.ShowProduct;
                this._LevelA = tSettings.LevelA;
                this._LevelB = tSettings.LevelB;
                this._MasterDisable = tSettings.MasterDisable;
                this._ANDLink = tSettings.ANDLink;
                this._SlewRateHysteresis = tSettings.SlewRateHysteresis;
                this._SlewRateDeltaTSamples = tSettings.SlewRateDeltaTSamples;
                this._SlewRateComparatorMode = tSettings.SlewRateComparatorMode;
                this._StopTriggerComparatorMode = tSettings.StopTriggerComparatorMode;
                this._StopTriggerLevelA = tSettings.StopTriggerLevelA;
                this._StopTriggerLevelB = tSettings.StopTriggerLevelB;
                this._TimerTSamples = tSettings.TimerTSamples;
                // Only this read is guarded: if TimerT1Samples throws, the snapshot still
                // completes and records 0 instead of failing the whole copy.
                try
                {
                    this._TimerT1Samples = tSettings.TimerT1Samples;
                }
                catch (Exception)
                {
                    this._TimerT1Samples = 0;
                }
                this._TriggerMode = tSettings.TriggerMode;
            }
        }

        //AmplifierSettings
        private Double _FilterFrequency;
        /// <summary>
        /// Copied from FilterFreq; some names here differ from the settings names (FilterFreq,
        /// PhysConstant, PhysFactor map to FilterFrequency, PhysicalConstant, PhysicalFactor).
        /// </summary>
        public Double FilterFrequency
        {
            get { return _FilterFrequency; }
        }

        private Double _OffsetPercent;
        public Double OffsetPercent
        {
            get { return _OffsetPercent; }
        }

        private Double _PhysicalConstant;
        public Double PhysicalConstant
        {
            get { return _PhysicalConstant; }
        }

        private Double _PhysicalFactor;
        public Double PhysicalFactor
        {
            get { return _PhysicalFactor; }
        }

        private Double _RangeVolt;
        public Double RangeVolt
        {
            get { return _RangeVolt; }
        }

        /// <summary>
        /// Null when built from a null input; otherwise the raw GetAttribute result.
        /// </summary>
        private String _ChPhysUnitExt;
        public String ChPhysUnitExt
        {
            get { return _ChPhysUnitExt; }
        }

        /// <summary>
        /// Enum settings are copied by value, so the snapshot keeps the mode even if the input's
        /// setting changes later.
        /// </summary>
        private AveragingMode _AveragingMode;
        public AveragingMode AveragingMode
        {
            get { return _AveragingMode; }
        }

        private FilterMode _FilterMode;
        public FilterMode FilterMode
        {
            get { return _FilterMode; }
        }

        private InputCoupling _InputCoupling;
        public InputCoupling InputCoupling
        {
            get { return _InputCoupling; }
        }

        private InputMode _InputMode;
        public InputMode InputMode
        {
            get { return _InputMode; }
        }

        private InvertMask _InvertMask;
        public InvertMask InvertMask
        {
            get { return _InvertMask; }
        }

        // TriggerSettings
        private bool _InputMultiplier;
        public bool InputMultiplier
        {
            get { return _InputMultiplier; }
        }

        private bool _ShowProduct;
        public bool ShowProduct
        {
            get { return _ShowProduct; }
        }

        /// <summary>
        /// Trigger levels and hysteresis are stored exactly as TriggerSettings returned them, with
        /// no unit conversion.
        /// </summary>
        private double _LevelA;
        public double LevelA
        {
            get { return _LevelA; }
        }

        private double _LevelB;
        public double LevelB
        {
            get { return _LevelB; }
        }

        private bool _MasterDisable;
        public bool MasterDisable
        {
            get { return _MasterDisable; }
        }

        private bool _ANDLink;
        public bool ANDLink
        {
            get { return _ANDLink; }
        }

        private double _SlewRateHysteresis;
        public double SlewRateHysteresis
        {
            get { return _SlewRateHysteresis; }
        }

        /// <summary>
        /// Sample counts for the slew-rate delta and the timers are kept as int, copied unchanged.
        /// </summary>
        private int _SlewRateDeltaTSamples;
        public int SlewRateDeltaTSamples
        {
            get { return _SlewRateDeltaTSamples; }
        }

        private double _StopTriggerLevelA;
        public double StopTriggerLevelA
        {
            get { return _StopTriggerLevelA; }
        }

        private double _StopTriggerLevelB;
        public double StopTriggerLevelB
        {
            get { return _StopTriggerLevelB; }
        }

        private int _TimerTSamples;
        public int TimerTSamples
        {
            get { return _TimerTSamples; }
        }

        /// <summary>
        /// Holds 0 both when the device reported 0 and when reading it threw, so callers cannot
        /// tell the two apart.
        /// </summary>
        private int _TimerT1Samples;
        public int TimerT1Samples
        {
            get { return _TimerT1Samples; }
        }

        /// <summary>
        /// Separate comparator modes for the main, slew-rate and stop-trigger comparisons, each
        /// copied from its own TriggerSettings property.
        /// </summary>
        private ComparatorMode _ComparatorMode;
        public ComparatorMode ComparatorMode
        {
            get { return _ComparatorMode; }
        }

        private ComparatorMode _SlewRateComparatorMode;
        public ComparatorMode SlewRateComparatorMode
        {
            get { return _SlewRateComparatorMode; }
        }

        private ComparatorMode _StopTriggerComparatorMode;
        public ComparatorMode StopTriggerComparatorMode
        {
            get { return _StopTriggerComparatorMode; }
        }

        private TriggerMode _TriggerMode;
        public TriggerMode TriggerMode
        {
            get { return _TriggerMode; }
        }

        public bool Equals(Input obj)
        {
            return false;
        }
    }
}
