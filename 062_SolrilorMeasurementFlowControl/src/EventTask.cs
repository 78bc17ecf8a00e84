/*
 * Drives repeated runs of a task's sequences, either on a timer or as the recorder's data counters
 * advance. Run picks the mode from the task's IntervalType: Time starts a timer that calls
 * RunTaskSequences every IntervalValue seconds, while Samples and Blocks subscribe to
 * TpcSystemHolder events. In those two modes the first data event starts ExecuteEventLoop on a
 * background task. The loop and the data handler share a semaphore: each data event releases it,
 * and the loop waits on it whenever no full interval is pending. Both paths cancel Task.Worker
 * when RunTaskSequences returns true, and Dispose undoes what Run set up.
 */
using System;
using Solrilor.Utils;
using Solrilor.TransPC.Devices;
using System.Threading;
using Solrilor.TransPC.Devices.Api2;
using System.Threading.Tasks;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.MeasurementFlowControl
{
    class EventTask : IDisposable
    {
        TimerExtended _intervalTimer = null;
        /// <summary>
        /// Counter units already consumed for the measurement being processed; grows by
        /// IntervalValue per run and resets to 0 when a new measurement is taken up.
        /// </summary>
        long _intervalSum = 0;
        bool _isRunning = false;
        /// <summary>
        /// Measurement number whose data the loop is working through; -1 means not yet chosen.
        /// </summary>
        int _processingMeasurementNumber = -1;
        /// <summary>
        /// Starts at zero, so the loop blocks until a data event calls Release; each event adds one
        /// count, letting the loop recheck the counters once per event.
        /// </summary>
        SemaphoreSlim _waitForNewData = new SemaphoreSlim(0);

        public EventTask(SequenceTask task)
        {
            Task = task;
        }

        public SequenceTask Task
        {
            get;
            private set;
        }

        public IntervalType IntervalType
        {
            get { return Task.IntervalType; }
        }

        public double IntervalValue
        {
            get { return Task.IntervalValue; }
        }

        public long IntervalSum
        {
            get { return _intervalSum; }
        }

        public TimeSpan TimeIntervalElapsed
        {
            // Time left until the next timer tick. Before Run, after Dispose, or in Samples/Blocks
            // mode there is no timer, and the full interval of IntervalValue seconds is returned.
            get { return _intervalTimer != null ? _intervalTimer.TimeLeft : TimeSpan.FromSeconds(Task.IntervalValue); }
        }

        public int ProcessingMeasurementNumber
        {
            get { return _processingMeasurementNumber; }
        }

        void TpcSystemHolder_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
        }

        void TpcSystemHolder_NewDataAvailable(object sender, NewDataAvailableEventArgs e)
        {
            // Only the first data event starts the loop; later ones just wake it through the
            // semaphore below.
            if (!_isRunning)
            {
                _isRunning = true;
                int processingMeasurementNumber;
                GetMaxIntervalValue(IntervalType, out processingMeasurementNumber);
                _processingMeasurementNumber = processingMeasurementNumber;
                // Runs the loop on the thread pool with the worker's token, so a task whose token
                // is already cancelled never starts.
                System.Threading.Tasks.Task.Run(() => ExecuteEventLoop(), Task.Worker.TokenSource.Token);
                
            }
            _waitForNewData.Release();
        }

        void intervalTimer_Elapsed(object sender, EventArgs e)
        {
            TimerExtended t = (TimerExtended)sender;
            // Runs on each timer tick. When the sequences ask to quit, the worker is cancelled and
            // this timer is stopped so no further ticks run them.
            var quitFlowControl = Task.RunTaskSequences();
            if (quitFlowControl)
            {
                Task.Worker.CancelAsync();
                t.Stop();
            }
        }

        public void Dispose()
        {
            // Reads IntervalType again, so it undoes Run's setup only while the task's interval
            // type is unchanged.
            switch (IntervalType)
            {
                case IntervalType.Time:
                    if (_intervalTimer != null)
                    {
                        _intervalTimer.Stop();
                        _intervalTimer.Elapsed -= intervalTimer_Elapsed;
                        _intervalTimer.Dispose();
                        _intervalTimer = null;
                    }
                    break;

                case IntervalType.Samples:
                case IntervalType.Blocks:
                    TpcSystemHolder.NewMeasurementStarted -= TpcSystemHolder_NewMeasurementStarted;
                    TpcSystemHolder.NewDataAvailable -= TpcSystemHolder_NewDataAvailable;
                    break;
            }
        }

        public void Run()
        {
            switch (IntervalType)
            {
                case IntervalType.Time:
                    _intervalTimer = new TimerExtended();
                    _intervalTimer.Elapsed += intervalTimer_Elapsed;
                    _intervalTimer.Interval = TimeSpan.FromSeconds(IntervalValue);
                    _intervalTimer.Start();
                    break;

                case IntervalType.Samples:
                case IntervalType.Blocks:
                    TpcSystemHolder.NewMeasurementStarted += TpcSystemHolder_NewMeasurementStarted;
                    TpcSystemHolder.NewDataAvailable += TpcSystemHolder_NewDataAvailable;
                    break;
            }
        }

        private void ExecuteEventLoop()
        {
            var worker = Task.Worker;
            // Reset so that the first pass adopts whatever measurement is current when the loop
            // starts.
            _processingMeasurementNumber = -1;
            int currentMeasurementNumber;
            // The loop counts in the unit given by the task's IntervalType.
            IntervalType intervalType = IntervalType;
            do
            {
                long maxIntervalValue = GetMaxIntervalValue(intervalType, out currentMeasurementNumber);
                if (_processingMeasurementNumber < 0)
                {
                    _processingMeasurementNumber = currentMeasurementNumber;
                }     
           
                // A new measurement has begun since the one being processed. The end value for the
                // old measurement is then taken from the first input's parameters and the
                // time-base mode, not from the live counters, so intervals up to that value can
                // still run before the reset below.
                if (currentMeasurementNumber != _processingMeasurementNumber)
                {
                    TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                    TimeBaseMode timeBase = system.GetCurrentTimeBaseMode();
                    // Only the first input of the first board of the first device is read.
                    Input input = system.Devices[0].Boards[0].Inputs[0];
                    if (intervalType == IntervalType.Blocks)
                    {
                        // Blocks: the timer-divider and trigger-once modes set the end value to 1,
                        // frame synchronization uses BlockOutPeriod, and the external-trigger
                        // modes use BlockTrigPeriod. Any other mode throws.
                        switch (timeBase)
                        {
                            case TimeBaseMode.TimerFrequencyDivider_Stop:
                            case TimeBaseMode.TimerFrequencyDivider_ContinueIfTriggered:
                                maxIntervalValue = 1;
                                break;
                            case TimeBaseMode.FrameSynchronization_Stop:
                                maxIntervalValue = (long)input.GetParameter(TpcAccess.Enumerations.Parameter.BlockOutPeriod);
                                break;
                            case TimeBaseMode.TriggerOnce_Stop:
                                maxIntervalValue = 1;
                                break;
                            case TimeBaseMode.ExternalTriggerAlways_ContinuouslyWaiting:
                            case TimeBaseMode.ExternalTriggerAlways_Restarting:
                            case TimeBaseMode.ExternalTriggerAlways_Stop:
                            case TimeBaseMode.ExternalTriggerAlways_WaitingForExternalTrigger:
                                maxIntervalValue = (long)input.GetParameter(TpcAccess.Enumerations.Parameter.BlockTrigPeriod);
                                break;
                            default:
                                throw new NotImplementedException("TimeBaseMode not implemented yet");
                        }
                    }
                    else if (intervalType == IntervalType.Samples)
                    {
                        // Samples: the timer-divider and trigger-once modes use MaxSampleLenInput.
                        // Frame synchronization and the external-trigger modes set 0, so no
                        // further runs happen for the old measurement and the loop moves straight
                        // to the new one.
                        switch (timeBase)
                        {
                            case TimeBaseMode.TimerFrequencyDivider_Stop:
                            case TimeBaseMode.TimerFrequencyDivider_ContinueIfTriggered:
                                maxIntervalValue = (long)input.GetParameter(TpcAccess.Enumerations.Parameter.MaxSampleLenInput);
                                break;
                            case TimeBaseMode.FrameSynchronization_Stop:
                                maxIntervalValue = 0;
                                break;
                            case TimeBaseMode.TriggerOnce_Stop:
                                maxIntervalValue = (long)input.GetParameter(TpcAccess.Enumerations.Parameter.MaxSampleLenInput);
                                break;
                            case TimeBaseMode.ExternalTriggerAlways_ContinuouslyWaiting:
                            case TimeBaseMode.ExternalTriggerAlways_Restarting:
                            case TimeBaseMode.ExternalTriggerAlways_Stop:
                            case TimeBaseMode.ExternalTriggerAlways_WaitingForExternalTrigger:
                                maxIntervalValue = 0;
                                break;
                            default:
                                throw new NotImplementedException("TimeBaseMode not implemented yet");
                        }
                    }
                    else
                    {
                        // Reached for the Time type, which Run serves with the timer and never
                        // subscribes to data events for.
                        throw new NotImplementedException("This interval type is not supported yet");
                    }
                }

                // Counts how many whole intervals are pending. Example with IntervalValue 1000 and
                // a counter at 2500: 2.5 gives one run and a sum of 1000. Then 1.5 gives another
                // run and a sum of 2000. Then 0.5 makes the loop wait, with 500 units carried
                // over.
                var diff = maxIntervalValue - _intervalSum;
                var answ = diff / IntervalValue;
                if (answ >= 1)
                {
                    // Advances by exactly one interval per pass, so a backlog of several intervals
                    // produces several consecutive runs.
                    _intervalSum += (int)IntervalValue;
                    var quitFlowControl = Task.RunTaskSequences();
                    if (quitFlowControl)
                    {
                        worker.CancelAsync();
                        return;
                    }
                }
                else
                {
                    if (currentMeasurementNumber == _processingMeasurementNumber)
                    {
                        // Blocks until the next data event; cancelling the worker's token throws
                        // OperationCanceledException out of the loop.
                        _waitForNewData.Wait(worker.TokenSource.Token);
                    }
                    else
                    {
                        // Switches to the new measurement only after the old one has no whole
                        // interval left. Example: an old end value of 3000 with a sum of 2000
                        // first gives one more run, and only then the reset to 0.
                        _processingMeasurementNumber = currentMeasurementNumber;
                        _intervalSum = 0;
                    }
                }
            } while (!worker.IsCancellationRequested);
        }

        /// <summary>
        /// Returns the largest DataCounter (Samples) or BlockCounter (Blocks) over all clusters in
        /// use. It returns 0 for any other type or when no cluster is in use, and reads the current
        /// measurement number from the system status in the same call.
        /// </summary>
        private long GetMaxIntervalValue(IntervalType intervalType, out int measurementNumber)
        {
            var system = TpcSystemHolder.TheTpcSystem;
            var clusters = system.GetClusterNrsInUse();
            long maxDataCounter = 0;
            int maxBlockCounter = 0;
            measurementNumber = system.Status.MeasurementNumber;
            foreach (var clusterNr in clusters)
            {
                var recordingStatus = system.GetRecordingStatusOfCluster(clusterNr);
                if (recordingStatus.DataCounter > maxDataCounter)
                    maxDataCounter = recordingStatus.DataCounter;
                if (recordingStatus.BlockCounter > maxBlockCounter)
                    maxBlockCounter = recordingStatus.BlockCounter;
            }

            if (intervalType == IntervalType.Samples)
                return maxDataCounter;
            if (intervalType == IntervalType.Blocks)
                return maxBlockCounter;
            return 0;
        }
    }
}
