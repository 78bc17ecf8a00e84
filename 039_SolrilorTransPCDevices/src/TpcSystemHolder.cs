using System;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.Devices
{
    /// <summary>
    /// Holds the TransPC system the program works with and passes on the events of whichever
    /// system is current, so parts can subscribe once for the life of the program.
    /// </summary>
    public static class TpcSystemHolder
    {
        private static TransPCSystem _theTpcSystem;

        /// <summary>
        /// Raised before and after <see cref="TheTpcSystem"/> is replaced.
        /// </summary>
        public static event EventHandler TpcSystemChanging;
        public static event EventHandler TpcSystemChanged;

        public static event EventHandler<NewDataAvailableEventArgs> NewDataAvailable;
        public static event EventHandler<ErrorStatusChangedEventArgs> ErrorStatusChanged;
        public static event EventHandler<NewMeasurementStartedEventArgs> NewMeasurementStarted;
        public static event EventHandler<InstalledHardwareChangedEventArgs> InstalledHardwareChanged;
        public static event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;
        public static event EventHandler<ConfigurationChangedEventArgs> DeviceConnected;
        public static event EventHandler NewBlock;
        public static event EventHandler<DevicesEventArgs> DevicesDisconnected;
        public static event EventHandler ViewerModeChanged;
        public static event EventHandler<RecordingStatusChangedEventArgs> RecordingStatusChanged;
        public static event EventHandler MeasurementStopped;
        public static event EventHandler<ConfigurationChangedEventArgs> ExternalASStatusChanged;

        public static TransPCSystem TheTpcSystem
        {
            get { return _theTpcSystem; }
            set
            {
                if (_theTpcSystem == value)
                    return;
                TpcSystemChanging?.Invoke(null, EventArgs.Empty);
                if (_theTpcSystem != null)
                    Unsubscribe(_theTpcSystem);
                _theTpcSystem = value;
                if (_theTpcSystem != null)
                    Subscribe(_theTpcSystem);
                TpcSystemChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        private static void Subscribe(TransPCSystem system)
        {
            system.NewDataAvailable += System_NewDataAvailable;
            system.ErrorStatusChanged += System_ErrorStatusChanged;
            system.NewMeasurementStarted += System_NewMeasurementStarted;
            system.InstalledHardwareChanged += System_InstalledHardwareChanged;
            system.ConfigurationChanged += System_ConfigurationChanged;
            system.DeviceConnected += System_DeviceConnected;
            system.NewBlock += System_NewBlock;
            system.DevicesDisconnected += System_DevicesDisconnected;
            system.ViewerModeChanged += System_ViewerModeChanged;
            system.RecordingStatusChanged += System_RecordingStatusChanged;
            system.MeasurementStopped += System_MeasurementStopped;
            system.ExternalASStatusChanged += System_ExternalASStatusChanged;
        }

        private static void Unsubscribe(TransPCSystem system)
        {
            system.NewDataAvailable -= System_NewDataAvailable;
            system.ErrorStatusChanged -= System_ErrorStatusChanged;
            system.NewMeasurementStarted -= System_NewMeasurementStarted;
            system.InstalledHardwareChanged -= System_InstalledHardwareChanged;
            system.ConfigurationChanged -= System_ConfigurationChanged;
            system.DeviceConnected -= System_DeviceConnected;
            system.NewBlock -= System_NewBlock;
            system.DevicesDisconnected -= System_DevicesDisconnected;
            system.ViewerModeChanged -= System_ViewerModeChanged;
            system.RecordingStatusChanged -= System_RecordingStatusChanged;
            system.MeasurementStopped -= System_MeasurementStopped;
            system.ExternalASStatusChanged -= System_ExternalASStatusChanged;
        }

        private static void System_NewDataAvailable(object sender, NewDataAvailableEventArgs e) => NewDataAvailable?.Invoke(sender, e);
        private static void System_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e) => ErrorStatusChanged?.Invoke(sender, e);
        private static void System_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e) => NewMeasurementStarted?.Invoke(sender, e);
        private static void System_InstalledHardwareChanged(object sender, InstalledHardwareChangedEventArgs e) => InstalledHardwareChanged?.Invoke(sender, e);
        private static void System_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e) => ConfigurationChanged?.Invoke(sender, e);
        private static void System_DeviceConnected(object sender, ConfigurationChangedEventArgs e) => DeviceConnected?.Invoke(sender, e);
        private static void System_NewBlock(object sender, EventArgs e) => NewBlock?.Invoke(sender, e);
        private static void System_DevicesDisconnected(object sender, DevicesEventArgs e) => DevicesDisconnected?.Invoke(sender, e);
        private static void System_ViewerModeChanged(object sender, EventArgs e) => ViewerModeChanged?.Invoke(sender, e);
        private static void System_RecordingStatusChanged(object sender, RecordingStatusChangedEventArgs e) => RecordingStatusChanged?.Invoke(sender, e);
        private static void System_MeasurementStopped(object sender, EventArgs e) => MeasurementStopped?.Invoke(sender, e);
        private static void System_ExternalASStatusChanged(object sender, ConfigurationChangedEventArgs e) => ExternalASStatusChanged?.Invoke(sender, e);
    }
}
