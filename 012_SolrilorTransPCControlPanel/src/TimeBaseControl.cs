using System;
using System.Diagnostics;
using System.Windows.Forms;

using Solrilor.Controls;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.VirtualSystem.Interfaces;

namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Base class for time base related controls
    /// </summary>
    public class TimeBaseControl : UserControl
    {
        /// <summary>
        /// Gets a value indicating whether the specified mode is ECR( External Clock Rate ) mode.
        /// </summary>
        public static bool IsECRMode(TimeBaseMode timeBaseMode)
        {
            // Only these four time-base modes count as external clock rate modes. Every other mode
            // returns false.
            switch (timeBaseMode)
            {
                case TimeBaseMode.ImsHighSpeed:
                case TimeBaseMode.ImsHighSpeedRokubun:
                case TimeBaseMode.ImsUltraSpeed:
                case TimeBaseMode.ImsUltraSpeedRokubun:
                    return true;
            }
            return false;
        }

        #region Events

        /// <summary>
        /// This event is fired when something was changed by the user and not programmatically by the code
        /// </summary>
        public event EventHandler ChangedByUser;
        
        /// <summary>
        /// This event is fired when a TpcException has been thrown.
        /// </summary>
        public event EventHandler<TpcExceptionEventArgs> TpcExceptionOccurred;

        #endregion Events

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this control is enabled.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool Enabled
        {
            // This property hides UserControl.Enabled. Code that goes through a Control reference
            // uses the base property instead.
            get
            {
                return isEnabled;
            }
            set
            {
                SetEnabled(value);
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Assign a TransPCSystem object.
        /// </summary>
        /// <param name="system">The system on which properties will be read and written</param>
        /// <param name="clusterNr">The number of the cluster which is used for property read/write</param>
        public void AssignTransPCSystem(TransPCSystem system, int clusterNr)
        {
            // The cluster number must be set before reloading, because GetTbSettings looks up
            // boards by ClusterNumber.
            ClusterNumber = clusterNr;
            AssignTransPCSystem(system);
            ReloadValues();
        }

        /// <summary>
        /// Assign a Virtual Tpc System object.
        /// </summary>
        public void AssignVirtualSystem()
        {  
            ReloadVirtualValues();
        }

        private void ReloadVirtualValues()
        {
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Reloads all values from TPC.
        /// </summary>
        protected virtual void ReloadValues()
        {
            TimeBaseSettings tb = GetTbSettings();
            // With no system, no board in the cluster, or a failed lookup, the controls stay
            // disabled.
            if (tb == null)
            {
                EnableControls(false);
                return;
            }
            try
            {
                // Any failure while loading leaves the controls disabled instead of passing the
                // exception on.
                ReloadValues(tb);
                EnableControls(isEnabled);
            }
            catch (Exception)
            {
                EnableControls(false);
            }
        }

        /// <summary>
        /// Raises the TPCException event
        /// </summary>
        /// <param name="ea">The data for the event</param>
        protected void RaiseTpcExceptionEvent(TpcExceptionEventArgs ea)
        {
            // The handler list is read twice, so a handler removed between the check and the call
            // is a race on other threads.
            if (TpcExceptionOccurred != null)
                TpcExceptionOccurred(this, ea);
        }

        /// <summary>
        /// Helper for property setting buttons.
        /// </summary>
        protected bool HandleSetParamError(TransPCException e)
        {
            TpcExceptionEventArgs exceptionArgs = new TpcExceptionEventArgs(e);
            RaiseTpcExceptionEvent(exceptionArgs);

            // A subscriber that sets Handled downgrades the trace to a warning, and the caller
            // gets true.
            if (exceptionArgs.Handled)
            {
                TpcControlsTracer.Tracer.TraceException(TraceEventType.Warning, ResTpcControls.ErrorSettingProperty, e);
                return true;
            }
            else
            {
                TpcControlsTracer.Tracer.TraceException(TraceEventType.Error, ResTpcControls.ErrorSettingProperty, e);
                return false;
            }
        }

        #endregion Protected Methods

        #region Protected Properties

        /// <summary>
        /// Gets the TransPCSystem object this control is assigned to
        /// </summary>
        protected TransPCSystem TpcSystem { get { return _system; } }

        /// <summary>
        /// Gets or sets the cluster number this control is assigned to
        /// </summary>
        public int ClusterNumber
        {
            get
            {
                return _clusterNumber;
            }
            private set
            {
                _clusterNumber = value;
            }
        }

        #endregion Protected Properties

        #region Private Methods

        /// <summary>
        /// Assigns the TPC system this control shall work upon.
        /// </summary>
        /// <param name="system">The TPC system to work on.</param>
        protected void AssignTransPCSystem(TransPCSystem system)
        {
            // Assigning the same system again returns early, so the handlers are not subscribed
            // twice.
            if (system == _system)
                return;

            if (_system != null)
            {
                // Unsubscribe from the previous system so that it no longer reloads this control.
                _system.ConfigurationChanged -= TransPCSystem_ConfigurationChanged;
                _system.ErrorStatusChanged -= TransPCSystem_ErrorStatusChanged;
            }

            _system = system;

            if (_system != null)
            {
                _system.ConfigurationChanged += TransPCSystem_ConfigurationChanged;
                _system.ErrorStatusChanged += TransPCSystem_ErrorStatusChanged;
            }
        }

        /// <summary>
        /// Handles the ErrorStatusChanged event of the assigned TransPCSystem
        /// </summary>
        private void TransPCSystem_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
        {
            ReloadValues();
        }

        /// <summary>
        /// Handles the ConfigurationChanged event of the assigned TransPCSystem
        /// </summary>
        private void TransPCSystem_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ReloadValues();
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Gets the Tb settings for the attached cluster nr.
        /// </summary>
        protected TimeBaseSettings GetTbSettings()
        {
            TimeBaseSettings tb = null;
            if (_system != null)
            {
                try
                {
                    // Only the first board of the cluster supplies the settings. Any exception
                    // during the lookup yields null.
                    var boards = _system.GetBoardsWithClusterNr(ClusterNumber);
                    if (boards.Count > 0)
                        tb = boards[0].TimeBaseSettings;
                }
                catch (Exception)
                {
                    //Do nothing
                }
            }
            return tb;
        }

        /// <summary>
        /// Forwardss the changed by user event, if not programmatically changed.
        /// </summary>
        protected void OnChangedByUser()
        {
            // While derived classes write values programmatically, they raise ignoreChangeEvents
            // to suppress this event.
            if (ignoreChangeEvents != 0)
                return;

            if (ChangedByUser != null)
            {
                ChangedByUser(this, EventArgs.Empty);
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Sets whether this control is enabled. Disabled controls cannot be changed by the user.
        /// </summary>
        /// <param name="enabled"></param>
        public void SetEnabled(bool enabled)
        {
            // Setting the current value again does nothing. Enabling reloads the values first, so
            // the controls show current settings when they become editable.
            if (isEnabled != enabled)
            {
                isEnabled = enabled;
                if (enabled)
                {
                    ReloadValues();
                    EnableControls(enabled);
                }
                else
                {
                    EnableControls(enabled);
                }
            }
        }

        /// <summary>
        /// Loads all relevant values from the timebase settings
        /// </summary>
        /// <param name="tb">The timebase settings to take the values from</param>
        protected virtual void ReloadValues(TimeBaseSettings tb)
        {

        }

        /// <summary>
        /// Enables or disables all controls that can be read and changed by the user
        /// </summary>
        /// <param name="enabled">Indicates whether the controls are enabled</param>
        protected virtual void EnableControls(bool enabled)
        {

        }

        /// <summary>
        /// Fills in the settings value
        /// </summary>
        protected virtual void SetValuesToControls()
        {

        }

        #endregion Private Methods

        #region Overrides

        /// <summary>
        /// Releases all resources used by this control
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Detach from the system on dispose, so its events stop calling into a disposed
                // control.
                this.AssignTransPCSystem(null);
            }
        }

        #endregion Overrides

        #region Private fields

        /// <summary>
        /// -1 until AssignTransPCSystem sets a cluster.
        /// </summary>
        private int _clusterNumber = -1;
        private TransPCSystem _system;
        protected bool isEnabled = true;
        protected int ignoreChangeEvents = 0;

        #endregion Private fields
    }
}
