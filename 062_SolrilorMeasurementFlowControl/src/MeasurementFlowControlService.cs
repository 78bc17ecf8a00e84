using System;
using System.Collections.Generic;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Implements the IMeasurementFlowControl interface.
    /// Provides MFC operations that are used by the formula interface.
    /// </summary>
    public class MeasurementFlowControlService : IMeasurementFlowControl
    {
        /// <summary>
        /// The sequence manager containing the MFC tasks.
        /// </summary>
        private SequenceManager _manager;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementFlowControlService"/> class.
        /// </summary>
        /// <param name="manager">The sequence manager containing the tasks.</param>
        public MeasurementFlowControlService(SequenceManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Gets a value indicating whether MFC is running.
        /// </summary>
        /// <value><c>true</c> if this instance is calculating; otherwise, <c>false</c>.</value>
        public bool IsCalculating
        {
            get { return _manager.IsCalculating; }
        }

        /// <summary>
        /// Starts MFC.
        /// </summary>
        public void Start()
        {
            _manager.StartCalculation();
        }

        public void Start(MfcContext context)
        {
            // Forwards the caller's services, debug flag and session name instead of the manager's
            // defaults.
            _manager.StartCalculation(context.Services, context.EnableDebug, context.SessionName);
        }

        /// <summary>
        /// Stops MFC.
        /// </summary>
        /// <param name="stopImmediately">
        /// if set to <c>true</c> [stop immediately].
        /// </param>
        public void Stop(bool stopImmediately)
        {
            // The first argument is inverted: stopImmediately true passes false, false passes
            // true; the other two flags are always true.
            _manager.StopCalculation(!stopImmediately, true, true);
        }

        /// <summary>
        /// Stops the name task.
        /// </summary>
        /// <param name="name">
        /// The name of the task.
        /// </param>
        /// <returns>
        /// true if the task exists, false if not.
        /// </returns>
        public bool StopTask(string name)
        {
            // find the task by its name
            SequenceTask task = _manager.Tasks.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (task != null)
            {
                // stop calculation
                task.StopCalculation();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restarts the name task.
        /// </summary>
        /// <param name="name">
        /// The name of the task.
        /// </param>
        /// <returns>
        /// true if the task exists and timed intervall is active, false if not.
        /// </returns>
        public bool RestartTask(string name)
        {
            // find the task by its name
            SequenceTask task = _manager.Tasks.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (task != null)
            {
                // Returns the task's own result, so an existing task can still yield false.
                return task.RestartCalculation();
            }

            return false;
        }

        /// <summary>
        /// Gets the settings of a measurement task.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// A dictionary with the settings.
        /// </returns>
        public Dictionary<string, object> GetSettings(string name)
        {
            // find the task by its name
            SequenceTask task = _manager.Tasks.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (task != null)
            {
                // copy values
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("mode", task.Rule);
                d.Add("eventType", task.IntervalType);
                d.Add("eventValue", task.IntervalValue);

                return d;
            }

            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the status of a named measurement task.
        /// </summary>
        /// <param name="name">
        /// The name of the measurement task.
        /// </param>
        /// <returns>
        /// A dictionary which contains the status values.
        /// The contained values of the measurement task is
        /// - eventCurrentValue = the actual elapsed value of the countdown
        /// - processingMeasurementNumber = the measurement number cycle
        /// - hasError = boolean field if is an runtime error occured
        /// </returns>
        public Dictionary<string, object> GetStatus(string name)
        {
            // find the task by its name
            SequenceTask task = _manager.Tasks.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (task != null)
            {
                // copy values
                Dictionary<string, object> d = new Dictionary<string, object>();

                // current elapsed value
                double val = 0;
                // Time intervals report elapsed seconds, samples and blocks report the summed
                // count; any other type reports 0.
                switch (task.IntervalType)
                {
                    case IntervalType.Time:
                        val = task.TimeIntervalElapsed.TotalSeconds;
                        break;
                    case IntervalType.Samples:
                    case IntervalType.Blocks:
                        val = task.IntervalSum;
                        break;
                }

                // Stored as double for every interval type, so readers can cast it to double.
                d.Add("eventCurrentValue", val); // add it as double
                d.Add("processingMeasurementNumber", task.ProcessingMeasurementNumber);
                d.Add("hasError", task.HasError);

                return d;
            }

            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Tasks the exists.
        /// </summary>
        /// <param name="name">
        /// The name of the task. This is case insensitive.
        /// </param>
        /// <returns>
        /// True if a task with this name exists. False if not.
        /// </returns>
        public bool TaskExists(string name)
        {
            SequenceTask task = _manager.Tasks.Find(item => item.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            return task != null;
        }
    }
}
