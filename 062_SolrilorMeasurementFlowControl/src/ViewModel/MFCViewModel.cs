/*
 * Exposes start, debug and stop commands for the measurement flow engine. It listens to the
 * formula editor session manager: when a session starts, the commands' can-execute checks are
 * swapped for that session's own, and when it finishes the device-based defaults come back. Each
 * swap is followed by Update, which makes bound controls query the commands again. Dispose
 * unsubscribes from both session events and disposes the three commands.
 */
using System;
using Solrilor.Utils.Command;
using Solrilor.Utils;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.FormulaEditor;

namespace Solrilor.MeasurementFlowControl.ViewModel
{
    public class MFCViewModel : NotifyPropertyChangedBase, IDisposable
    {

        private SequenceManager _manager;

        private ICommand _startCalculationCommand;
        private ICommand _startDebuggingCommand;
        private ICommand _stopCalculationCommand;

        public MFCViewModel(SequenceManager manager)
        {
            _manager = manager;

            var sessionManager = _manager.MpcExternals.FormulaEditorManager.SessionManager;

            sessionManager.SessionStarting += SessionManager_SessionStarting;
            sessionManager.SessionFinished += SessionManager_SessionFinished;

            InitializeCommands();
        }

        public ICommand StartCalculationCommand
        {
            get { return _startCalculationCommand; }
        }


        public ICommand StopCalculationCommand
        {
            get { return _stopCalculationCommand; }
        }

        public ICommand StartDebuggingCommand
        {
            get { return _startDebuggingCommand; }
        }


        private void SessionManager_SessionStarting(object sender, CalculationSessionEventArgs e)
        {
            ViewModelChanged(e.Session);
        }

        private void SessionManager_SessionFinished(object sender, CalculationSessionEventArgs e)
        {
            ViewModelChanged(null);
        }

        public void Dispose()
        {
            var sessionManager = _manager.MpcExternals.FormulaEditorManager.SessionManager;

            sessionManager.SessionStarting -= SessionManager_SessionStarting;
            sessionManager.SessionFinished -= SessionManager_SessionFinished;

            if (_startCalculationCommand != null)
            {
                _startCalculationCommand.Dispose();
                _startCalculationCommand = null;
            }

            if (_stopCalculationCommand != null)
            {
                _stopCalculationCommand.Dispose();
                _stopCalculationCommand = null;
            }

            if (_startDebuggingCommand != null)
            {
                _startDebuggingCommand.Dispose();
                _startDebuggingCommand = null;
            }

        }

        /// <summary>
        /// A device counts as busy when it reports no error and its autosequence status is none of
        /// wait-for-start, start or idle. For example, one idle device plus one error-free device
        /// in any other status blocks starting. Starting is also blocked while the manager is
        /// calculating.
        /// </summary>
        private bool CanCalculate()
        {
            bool anyDeviceCalculating = false;

            var system = TpcSystemHolder.TheTpcSystem;
            if (system != null)
            {
                foreach (var device in system.Devices)
                {
                    anyDeviceCalculating |= device.Status.DeviceErrorCode == DeviceErrorCode.NoError &&
                                            device.Status.AutoSequenceStatus != Solrilor.TpcAccess.Enumerations.AutoseqStatus.ST_WAIT_FOR_START &&
                                            device.Status.AutoSequenceStatus != Solrilor.TpcAccess.Enumerations.AutoseqStatus.START &&
                                            device.Status.AutoSequenceStatus != Solrilor.TpcAccess.Enumerations.AutoseqStatus.IDLE;
                }
            }

            return !(_manager.IsCalculating || anyDeviceCalculating);
        }

        /// <summary>
        /// Stopping is enabled exactly when starting is not.
        /// </summary>
        private bool CanStopCalculation()
        {
            return !CanCalculate();
        }

        /// <summary>
        /// The manager is stopped first, and then the hardware autosequence and measurement.
        /// Exceptions from the hardware calls are discarded, so the stop command itself does not
        /// fail.
        /// </summary>
        private void StopMeasurementAndMfc()
        {
            _manager.StopCalculation(true, true, true);
           
            if (TpcSystemHolder.TheTpcSystem != null)
            {
                try
                {
                    TpcSystemHolder.TheTpcSystem.StopAutosequence();
                    TpcSystemHolder.TheTpcSystem.AbortMeasurement();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// The same execute and can-execute pairs are restored by ChangeFormulaCalculation when a
        /// session ends.
        /// </summary>
        private void InitializeCommands()
        {
            _startCalculationCommand = new RelayCommand(_manager.StartCalculation, CanCalculate);
            _stopCalculationCommand = new RelayCommand(StopMeasurementAndMfc, CanStopCalculation);
            _startDebuggingCommand = new RelayCommand(_manager.StartDebugging, CanCalculate);

        }




        private void ViewModelChanged(ICalculationSession session)
        {
            ChangeFormulaCalculation(session);
            Update();
        }


        /// <summary>
        /// With a session, stop is enabled only when the session can stop and is an
        /// MFCCalculationSession. Any other session type keeps stop disabled.
        /// </summary>
        public void ChangeFormulaCalculation(ICalculationSession session)
        {
            if (session == null)
            {
                ChangeFormulaCalculation(_startCalculationCommand, _manager.StartCalculation, CanCalculate);
                ChangeFormulaCalculation(_startDebuggingCommand, _manager.StartDebugging, CanCalculate);
                ChangeFormulaCalculation(_stopCalculationCommand, StopMeasurementAndMfc, CanStopCalculation);
            }
            else
            {

                ChangeFormulaCalculation(_startCalculationCommand, _manager.StartCalculation, session.CanCalculate);
                ChangeFormulaCalculation(_startDebuggingCommand, _manager.StartDebugging, session.CanCalculate);
                ChangeFormulaCalculation(_stopCalculationCommand, StopMeasurementAndMfc, () => session.CanStopCalculation() && session is MFCCalculationSession);
            }
            
        }

        /// <summary>
        /// Only RelayCommand instances have their delegates swapped. Any other ICommand
        /// implementation is left as it is.
        /// </summary>
        private void ChangeFormulaCalculation(ICommand command, Action execute, Func<bool> canExecute)
        {
            if (command is RelayCommand)
            {
                var rCommand = (RelayCommand)command;
                rCommand.ChangeExecute(execute);
                rCommand.ChangeCanExecute(canExecute);
            }
        }


        /// <summary>
        /// Dispose sets the commands to null, so this must not be called after Dispose.
        /// </summary>
        public void Update()
        {
            StartCalculationCommand.CanExecuteChanged();
            StopCalculationCommand.CanExecuteChanged();
            StartDebuggingCommand.CanExecuteChanged();
        }
    }
}
