using System;
using System.Collections.Generic;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess;
using Solrilor.Utils.Collections;
using Solrilor.VirtualSystem.Interfaces;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// The TimeBaseSettings class contains the parameters used for setting up the time basis and trigger for the board.
    /// </summary>
    public class TimeBaseSettings
    {
        /// <summary>
        /// Settings object bound to one board; every get and set goes to parameter 0 of that board
        /// through GetParameter/SetParameter below.
        /// </summary>
        private Board board;
        /// <summary>
        /// Stored settings read and write the live parameters; any other type reads the block
        /// metadata parameters kept from the measurement start and refuses every write.
        /// </summary>
        private SettingsType settingsType;
        /// <summary>
        /// Separate from the parameter dictionaries because IsEcr reads the mode up to four times
        /// per call; null means "ask the board next time".
        /// </summary>
        private TimeBaseMode? _cachedTimeBaseMode;

        /// <summary>
        /// The used operation mode on the board (continuous recording, blocks recording or ecr)
        /// </summary>
        public TimeBaseMode TimeBaseMode
        {
            get
            {
                // The cached mode is kept until a setter or one of the TpcSystemHolder events
                // clears it, so a mode changed on the board by other means is not seen until then.
                if (!_cachedTimeBaseMode.HasValue)
                {
                    // The board returns every parameter as a double, so it is cast to int first
                    // and then to the enum.
                    _cachedTimeBaseMode = (TimeBaseMode)(int)GetParameter(Parameter.tbTimeBaseMode);
                }
                return _cachedTimeBaseMode.Value;
            }
            set
            {
                TimeBaseMode newTimeBaseMode;
                // Whitelisting each member rejects integers cast to TimeBaseMode that are not
                // named here, which a range check would miss if the enum has gaps.
                switch (value)
                {
                    case TimeBaseMode.Continuous:
                    case TimeBaseMode.Blocks:
                    case TimeBaseMode.Scope:
                    //experimental modes:
                    case TimeBaseMode.Ecr:
                    case TimeBaseMode.EcrExtended:
                    case TimeBaseMode.EcrDual:
                    case TimeBaseMode.EcrDualExtended:
                        newTimeBaseMode = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForOperationMode);
                }
                // Cleared before the write so that, even if SetParameter throws, the next read
                // goes back to the board rather than returning a stale value.
                _cachedTimeBaseMode = null;
                SetParameter(Parameter.tbTimeBaseMode, (int)newTimeBaseMode);
            }
        }

        /// <summary>
        /// Indicates if the current mode is one of the Ecr modes
        /// </summary>
        public bool IsEcr
        {
            get
            {
                // Each comparison reads the property again; after the first the value comes from
                // _cachedTimeBaseMode.
                return TimeBaseMode == TimeBaseMode.Ecr
                    || TimeBaseMode == TimeBaseMode.EcrDual
                    || TimeBaseMode == TimeBaseMode.EcrExtended
                    || TimeBaseMode == TimeBaseMode.EcrDualExtended;
            }
        }

        /// <summary>
        /// The current time basis source
        /// </summary>
        public TimeBaseSource TimeBaseSource
        {
            get
            {
                return (TimeBaseSource)(int)GetParameter(Parameter.tbTimeBaseSource);
            }
            set
            {
                // Range check relies on the enum members lying in order between Internal and
                // ExternalDiv; a member added outside that range would be rejected.
                if ((int)value < (int)TimeBaseSource.Internal ||
                    (int)value > (int)TimeBaseSource.ExternalDiv)
                {
                    throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForTimeBaseSource);
                }

                SetParameter(Parameter.tbTimeBaseSource, (int)value);
            }
        }

        /// <summary>
        /// The internal sampling frequency in Hertz
        /// </summary>
        public double SamplingFrequency
        {
            get
            {
                return GetParameter(Parameter.tbSamplingFrequency);
            }
            set
            {
                SetParameter(Parameter.tbSamplingFrequency, value);
            }
        }

        /// <summary>
        /// The divisor used with divided external time basis
        /// </summary>
        public int ExternalClockDivisor
        {
            get
            {
                return (int)GetParameter(Parameter.tbExternalClockDiv);
            }
            set
            {
                SetParameter(Parameter.tbExternalClockDiv, value);
            }
        }

        /// <summary>
        /// The external sampling freqency in Hertz
        /// </summary>
        public double ExternalClockSamplingFrequency
        {
            get
            {
                return GetParameter(Parameter.tbExternalClockFrequency);
            }
            set
            {
                SetParameter(Parameter.tbExternalClockFrequency, value);
            }
        }

        /// <summary>
        /// Gets or sets the external time base output frequency.
        /// </summary>
        public double ExternalTimebaseOutFrequency
        {
            get
            {
                return GetParameter(Parameter.tbExternalTimebaseOutFrequency);
            }
            set
            {
                SetParameter(Parameter.tbExternalTimebaseOutFrequency, value);
            }
        }

        /// <summary>
        /// The actual sampling frequency in Hertz (= ExternalClockSamplingFrequency / ExternalClockDivisor)
        /// </summary>
        public double ActualSamplingFrequency
        {
            get
            {
                // Any non-internal source is treated as a divided external clock. Example: 10 MHz
                // external clock with divisor 4 gives 2.5 MHz. A divisor of 0 yields infinity, not
                // an exception, since this is double division.
                if (TimeBaseSource != TimeBaseSource.Internal)
                {
                    return ExternalClockSamplingFrequency / ExternalClockDivisor;
                }
                else
                {
                    return SamplingFrequency;
                }
            }
        }

        /// <summary>
        /// External time basis mode with specified NrTrg impulses ---> Nr records and duration
        /// </summary>
        public ExternalTriggerMode ExternalTriggerMode
        {
            get
            {
                return (ExternalTriggerMode)(int)GetParameter(Parameter.tbExternalTriggerMode);
            }
            set
            {
                // Accepts only the integer values 0 to 2.
                if ((int)value < 0 || (int)value > 2)
                {
                    throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForTimeBaseSource);
                }
                SetParameter(Parameter.tbExternalTriggerMode, (int)value);
            }
        }

        /// <summary>
        /// Configures the mux module (when mux mode is set to custom)
        /// </summary>
        public int MultiplexerMode
        {
            get
            {
                return (int)GetParameter(Parameter.tbMuxMode);
            }
            set
            {
                SetParameter(Parameter.tbMuxMode, value);
            }
        }


        // BLOCK LENGTH using for Scope mode
        public int ScopeBlockLength
        {
            get
            {
                return (int)GetParameter(Parameter.tbScopeBlockLength);
            }
            set
            {
                SetParameter(Parameter.tbScopeBlockLength, value);
            }
        }

        /// <summary>
        /// Allows you to set a trigger delay in Scope mode.
        /// </summary>
        public double ScopeTriggerDelay
        {
            get
            {
                return GetParameter(Parameter.tbScopeTriggerDelay);
            }
            set
            {
                SetParameter(Parameter.tbScopeTriggerDelay, value);
            }
        }

        /// <summary>
        /// Starts a new measurement in Scope mode when the current one is completed without stopping the board.
        /// </summary>
        public bool ScopeAutoTrigger
        {
            get
            {
                return GetParameter(Parameter.tbScopeAutotrigger) != 0;
            }
            set
            {
                SetParameter(Parameter.tbScopeAutotrigger, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Configurates the measurement of the board to be performed once in Scope mode.
        /// </summary>
        public bool ScopeSingleShot
        {
            get
            {
                return GetParameter(Parameter.tbScopeSingleShot) != 0;
            }
            set
            {
                SetParameter(Parameter.tbScopeSingleShot, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The number of blocks that are to be recorded in blocks mode (for other modes use propper mode specific funciton for setting no of blocks)
        /// </summary>
        public int BlkNumberOfBlocks
        {
            get
            {
                return (int)GetParameter(Parameter.tbNrOfBlocks);
            }
            set
            {
                SetParameter(Parameter.tbNrOfBlocks, value);
            }
        }

        /// <summary>
        /// The length of the blocks to be recorded in blocks mode (for other modes use propper mode specific functions for setting block length).
        /// </summary>
        public int BlkBlockLength
        {
            get
            {
                return (int)GetParameter(Parameter.tbBlockLength);
            }
            set
            {
                SetParameter(Parameter.tbBlockLength, value);
            }
        }

        /// <summary>
        /// The (time) delay between the start of the blocks and the internal trigger signal used in blocks mode
        /// (for other modes use propper mode specific funciton for setting trigger delay).
        /// </summary>
        public double BlkTriggerDelay
        {
            get
            {
                return GetParameter(Parameter.tbTriggerDelay);
            }
            set
            {
                SetParameter(Parameter.tbTriggerDelay, value);
            }
        }

        /// <summary>
        /// Enables or disables a limit on the data length in continuous mode.
        /// </summary>
        public bool ContEnableRecLengthLimit
        {
            get
            {
                return GetParameter(Parameter.tbCntEnableRecLengthLimit) != 0;
            }
            set
            {
                SetParameter(Parameter.tbCntEnableRecLengthLimit, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The maximum data length when measuring in continuous mode if the tbCntEnableRecLengthLimit is set to 1.
        /// </summary>
        public long ContMaximumDataLength
        {
            get
            {
                // Parameters are held as doubles, so values beyond 2^53 lose precision before this
                // cast.
                return (long)GetParameter(Parameter.tbCntRecLengthLimit);
            }
            set
            {
                SetParameter(Parameter.tbCntRecLengthLimit, value);
            }
        }

        /// <summary>
        /// If this is disabled while recording in continuous mode, the board will continue to stream data until the user stops the measurement manually.
        /// </summary>
        public bool ContEnableStopTrigger
        {
            get
            {
                return GetParameter(Parameter.tbCntEnableStopTrigger) != 0;
            }
            set
            {
                SetParameter(Parameter.tbCntEnableStopTrigger, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The amount of samples that are attached after the external signal is received in continuous measurements.
        /// </summary>
        public long ContStopTrailer
        {
            get
            {
                return (long)GetParameter(Parameter.tbCntStopTrailer);
            }
            set
            {
                SetParameter(Parameter.tbCntStopTrailer, value);
            }
        }



        /// <summary>
        /// Selects the receive channel for dual recording mode. Measurements are performed on both semicycles of the clock signal, i.e. two measurements per clock signal, if the parameter is selected as 1.
        /// </summary>
        public bool EcrDualMode
        {
            get
            {
                return GetParameter(Parameter.tbEcrDualMode) != 0;
            }
            set
            {
                SetParameter(Parameter.tbEcrDualMode, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Define the length of a pre measurement (samples that are recorded before the external trigger).
        /// </summary>
        public int EcrPreTriggerSamples
        {
            get
            {
                return (int)GetParameter(Parameter.tbEcrPreTriggerSamples);
            }
            set
            {
                SetParameter(Parameter.tbEcrPreTriggerSamples, value);
            }
        }

        /// <summary>
        /// Define the length of a post measurement (samples that are recorded after the external trigger)
        /// </summary>
        public long EcrPostTriggerSamples
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrPostTriggerSamples);
            }
            set
            {
                SetParameter(Parameter.tbEcrPostTriggerSamples, value);
            }
        }

        /// <summary>
        /// Sets up the total number of blocks to be recorded in Ecr mode.
        /// </summary>
        public long EcrMaximumNumberOfBlocks
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrNumberOfBlocksLimit);
            }
            set
            {
                SetParameter(Parameter.tbEcrNumberOfBlocksLimit, value);
            }
        }

        /// <summary>
        /// Indicates if the holdoff is to be used in Ecr mode.
        /// </summary>
        public bool EcrEnableHoldOff
        {
            get
            {
                return GetParameter(Parameter.tbEcrEnableHoldoff) != 0;
            }
            set
            {
                SetParameter(Parameter.tbEcrEnableHoldoff, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets the holdoff time during Ecr mode.
        /// </summary>
        public long EcrHoldOffTime
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrHoldoffTime);
            }
            set
            {
                SetParameter(Parameter.tbEcrHoldoffTime, value);
            }
        }

        /// <summary>
        /// Indicates if retriggering is to be used in Ecr mode.
        /// </summary>
        public bool EcrEnableRetrigger
        {
            get
            {
                return GetParameter(Parameter.tbEcrEnableRetrigger) != 0;
            }
            set
            {
                SetParameter(Parameter.tbEcrEnableRetrigger, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets the retrigger time in Ecr mode. This is the maximum time in which the next trigger signal must be obtained.
        /// If no signal is recorded within the defined time, the measurement is stopped.
        /// </summary>
        public long EcrRetriggerTime
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrMaxRetriggertime);
            }
            set
            {
                SetParameter(Parameter.tbEcrMaxRetriggertime, value);
            }
        }

        /// <summary>
        /// Sets the maximum block length of a measurement in Ecr mode in milliseconds.
        /// </summary>
        public long EcrMaximumBlockLength
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrMaximumBlockLength);
            }
            set
            {
                SetParameter(Parameter.tbEcrMaximumBlockLength, value);
            }
        }

        /// <summary>
        /// Sets the divisor for special function Ecr extended.
        /// </summary>
        public long EcrDualClockDivisor
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrDualSemicyclesNumDivider);
            }
            set
            {
                SetParameter(Parameter.tbEcrDualSemicyclesNumDivider, value);
            }
        }

        /// <summary>
        /// Enables (1) or disables (0) the limit of the total length in the tbEcrDualMaxRecLength parameter.
        /// </summary>
        public bool EcrDualEnableRecLengthLimit
        {
            get
            {
                return GetParameter(Parameter.tbEcrDualEnableRecLengthLimit) != 0;
            }
            set
            {
                SetParameter(Parameter.tbEcrDualEnableRecLengthLimit, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets up the total data length if setting the tbEcrDualEnableRecLengthLimit to 1.
        /// </summary>
        public long EcrDualMaxRecLength
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrDualMaxRecLength);
            }
            set
            {
                SetParameter(Parameter.tbEcrDualMaxRecLength, value);
            }
        }

        /// <summary>
        /// Enables (1) or disables (0) stopping the measurement after all the desired blocks are recorded.
        /// </summary>
        public bool EcrDualEnableStopAfterAllBlocksRecorded
        {
            get
            {
                return GetParameter(Parameter.tbEcrDualEnableStopTrigger) != 0;
            }
            set
            {
                SetParameter(Parameter.tbEcrDualEnableStopTrigger, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The amount of samples attached after the external trigger is received when stop trigger for Ecr extended is enabled.
        /// </summary>
        public long EcrDualTrailer
        {
            get
            {
                return (long)GetParameter(Parameter.tbEcrDualStopTrailerSamples);
            }
            set
            {
                SetParameter(Parameter.tbEcrDualStopTrailerSamples, value);
            }
        }




        /// <summary>
        /// Checks if the installed devices supports ecr extensions 
        /// </summary>
        public bool SupportsEcrExtensions
        {
            get
            {
                // Reads the cluster info fresh on every call; nothing here is cached.
                return GetClusterInfo().SupportsEcrExtensions;
            }
        }

        /// <summary>
        /// Gets the max block length (samples)
        /// </summary>
        /// <returns></returns>
        public int GetMaximumBlockLength()
        {
            return GetClusterInfo().MaximumBlockLength;
        }

        /// <summary>
        /// Gets the maximum sample rate (hertz) based on the number of activated inputs 
        /// </summary>
        /// <returns></returns>
        public double GetMaximumSampleFrequency()
        {
            return GetClusterInfo().MaximumSampleRate;
        }

        /// <summary>
        /// Gets the cluster info for the module this setting is created for.
        /// </summary>
        /// <returns></returns>
        public ClusterInfo GetClusterInfo()
        {
            // The cluster is looked up by the board's ClusterNumber, so settings of boards in one
            // cluster share the same answer.
            return board.TransPCSystem.GetClusterInfo(board.ClusterNumber);
        }

        /// <summary>
        /// Caches read values for Stored settings; the next dictionary does the same for the
        /// metadata set. Both are emptied by ClearCaches.
        /// </summary>
        Dictionary<Parameter, double> _currentCachedParameters = new Dictionary<Parameter, double>();
        Dictionary<Parameter, double> _previousCachedParameters = new Dictionary<Parameter, double>();
        /// <summary>
        /// Serialises reads and writes so a set cannot interleave with a cache fill of the same
        /// parameter.
        /// </summary>
        private object _syncRoot = new object();

        internal TimeBaseSettings(Board board, SettingsType settingsType)
        {
            this.board = board;
            this.settingsType = settingsType;

            // These static event subscriptions are never removed here, so the holder keeps every
            // TimeBaseSettings instance alive and each one clears its caches on every event.
            TpcSystemHolder.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_ConfigurationChanged);
            TpcSystemHolder.NewMeasurementStarted += new EventHandler<NewMeasurementStartedEventArgs>(TpcSystemHolder_NewMeasurementStarted);
            TpcSystemHolder.InstalledHardwareChanged += new EventHandler<InstalledHardwareChangedEventArgs>(TpcSystemHolder_InstalledHardwareChanged);
            TpcSystemHolder.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_ErrorStatusChanged);
            TpcSystemHolder.TpcSystemChanged += new EventHandler(TpcSystemHolder_TpcSystemChanged); 
        }

        private void TpcSystemHolder_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
            ClearCaches();
        }

        private void TpcSystemHolder_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ClearCaches();
        }

        private void TpcSystemHolder_InstalledHardwareChanged(object sender, InstalledHardwareChangedEventArgs e)
        {
            ClearCaches();
        }

        private void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
        {
            ClearCaches();
        }

        private void TpcSystemHolder_TpcSystemChanged(object sender, EventArgs e)
        {
            ClearCaches();
        }

        /// <summary>
        /// Called from event handlers; takes _syncRoot so a clear cannot run while
        /// GetParameter is filling a dictionary on another thread.
        /// </summary>
        private void ClearCaches()
        {
            lock (_syncRoot)
            {
                _currentCachedParameters.Clear();
                _previousCachedParameters.Clear();
                _cachedTimeBaseMode = null;
            }
        }

        private void SetParameter(Parameter parameter, double value)
        {
            lock (_syncRoot)
            {
                // Only Stored settings can be written; the other set describes a measurement
                // already running.
                if (settingsType == SettingsType.Current)
                {
                    // The cache entry is dropped rather than updated, so the next read fetches
                    // whatever value the board actually accepted, which may differ from the one
                    // requested.
                    if (_currentCachedParameters.ContainsKey(parameter))
                        _currentCachedParameters.Remove(parameter);

                    if (_previousCachedParameters.ContainsKey(parameter))
                        _previousCachedParameters.Remove(parameter);

                    board.SetParameter(0, parameter, value);
                }
                else
                {
                    throw new NotSupportedException(ResApi2.YouCannotChangeAValueOfTheParameterSetThatWasUsedAtTheStartOfTheCurrentMeasurement);
                }
            }
        }

        private double GetParameter(Parameter parameter)
        {
            lock (_syncRoot)
            {
                if (settingsType == SettingsType.Current)
                {
                    double value = double.NaN;
                    lock (_currentCachedParameters)
                    {
                        // While the board is in free run the cache is bypassed and every read goes
                        // to the board, since values may change without any event.
                        if (_currentCachedParameters.ContainsKey(parameter) && !board.IsFreeRun())
                        {
                            value = _currentCachedParameters[parameter];
                        }
                        else
                        {
                            value = board.GetParameter(0, parameter);
                            // NaN from the board is never cached and is reported as 0.0, so
                            // callers cannot tell a missing value from a real zero.
                            if (!double.IsNaN(value))
                                _currentCachedParameters.CreateOrUpdate(parameter, value);
                            else
                                value = 0.0;
                        }
                    }
                    return value;
                }
                else
                {
                    double value = double.NaN;
                    lock (_previousCachedParameters)
                    {
                        if (_previousCachedParameters.ContainsKey(parameter) && !board.IsFreeRun())
                        {
                            value = _previousCachedParameters[parameter];
                        }
                        else
                        {
                            // Reads from the metadata recorded at measurement start, not from the
                            // live settings.
                            value = board.GetMetaDataParameter(0, parameter);
                            if (!double.IsNaN(value))
                                _previousCachedParameters.CreateOrUpdate(parameter, value);
                            else
                                value = 0.0;
                        }
                    }
                    return value;
                }
            }
        }
    }
}
