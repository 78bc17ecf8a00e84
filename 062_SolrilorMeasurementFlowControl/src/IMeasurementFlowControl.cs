using System.Collections.Generic;


namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Defines what a Measurement Flow Controller should do.
    /// </summary>
    public interface IMeasurementFlowControl
    {
        /// <summary>
        /// True, if we are currently calculating.
        /// </summary>
        bool IsCalculating { get; }


        /// <summary>
        /// Starts the measurement flow control defined by the external settings.
        /// </summary>
        void Start();

        /// <summary>
        /// Starts the measurement flow control with a specific MFC context.
        /// </summary>
        /// <param name="context">The MFC context to use for starting.</param>
        void Start(MfcContext context);

        /// <summary>
        /// Stops the measurement flow control.
        /// </summary>
        /// <param name="stopImmediately">True to abort any current calculation, false to wait until calculation has finished.</param>
        void Stop(bool stopImmediately);

        /// <summary>
        /// Stops a task with a specific name.
        /// </summary>
        /// <param name="name">The name of the task.</param>
        /// <returns>True, if the task was found and stopped.</returns>
        bool StopTask(string name);

        /// <summary>
        /// Restarts a task with a specific name.
        /// </summary>
        /// <param name="name">The name of the task.</param>
        /// <returns>True, if the task was found and restarted.</returns>
        bool RestartTask(string name);

        /// <summary>
        /// Gets the complete known settings for a specific task.
        /// </summary>
        /// <param name="name">The name of the task.</param>
        /// <returns>A dictionary of settings.</returns>
        Dictionary<string, object> GetSettings(string name);

        /// <summary>
        /// Gets the current status for a specific task.
        /// </summary>
        /// <param name="name">The name of the task.</param>
        /// <returns>A dictionary of values describing the status.</returns>
        Dictionary<string, object> GetStatus(string name);

        /// <summary>
        /// Determines whether a specific task exists.
        /// </summary>
        /// <param name="name">The name of the task.</param>
        /// <returns>True, if the task exists in this Measurement Flow Controller.</returns>
        bool TaskExists(string name);
    }
}
