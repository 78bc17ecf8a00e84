using System.IO.Ports;
using System;

namespace Solrilor.SGA2
{
    /// <summary>
    /// Logical channel class of a SGA Module.
    /// </summary>
    public interface ISgaChannel : IDisposable
    {
        /// <summary>
        /// Index of the channel in the module. Starting with 0.
        /// </summary>
        int ChannelIndex { get; }

        /// <summary>
        /// Module associated with this channel.
        /// </summary>
        ISgaModule Module { get; }

        /// <summary>
        /// Occurs when any kind of error happend while sending or receiving a command.
        /// </summary>
        event EventHandler ErrorHappened;

        /// <summary>
        /// Check if the reverse pin is activated.
        /// </summary>
        /// <returns>true if it is.</returns>
        bool ReversePinActivated();

        /// <summary>
        /// Sets the excitation Voltage.
        /// </summary>
        /// <param name="voltage">5 or 10</param>
        void SetExcitationVoltage(int voltage);
        /// <summary>
        /// Gets the set excitation Voltage.
        /// </summary>
        /// <returns>5 or 10</returns>
        int GetExcitationVoltage();
        /// <summary>
        /// Enables or disables the voltage sense.
        /// </summary>
        /// <param name="enable">true to enable</param>
        void SetVoltageSense(bool enable);
        /// <summary>
        /// Gets if the voltage sense is enabled.
        /// </summary>
        /// <returns>true if it is.</returns>
        bool GetVoltageSense();

        /// <summary>
        /// Sets the bridge mode.
        /// </summary>
        /// <param name="mode">the mode.</param>
        void SetBridgeMode(BridgeMode mode);
        /// <summary>
        /// Gets the set bridge mode.
        /// </summary>
        /// <returns>the mode</returns>
        BridgeMode GetBridgeMode();

        /// <summary>
        /// Sets the channels gain.
        /// </summary>
        /// <param name="gain">one of the availabele gain (1, 10, or 100)</param>
        void SetGain(int gain);
        /// <summary>
        /// Gets the set gain.
        /// </summary>
        /// <returns>one of the availabele gain (1, 10, or 100)</returns>
        int GetGain();

        /// <summary>
        /// Executes the auto offset function of the module. The channel value will be zero.
        /// </summary>
        void AutoOffset();

        /// <summary>
        /// Gets the current channel value.
        /// This function respects the busy-mode of the module during the wait-time.
        /// </summary>
        /// <returns>a double value in the range of -1.0 ... 1.0</returns>
        double GetValue();

        /// <summary>
        /// Suspends the execution of serial commands, so other functions can exeute multiple commands at once.
        /// It is necessary to call the ResumeSerial function after this function to proceed.
        /// </summary>
        void SuspendSerial();

        /// <summary>
        /// Continues the execution of serial commands, after SuspendSerial.
        /// </summary>
        void ResumeSerial();
    }
}
