using System;
using System.Linq;
using Solrilor.FormulaEditor;
using Solrilor.Utils.Services;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Provides a wrapper around 
    /// the sequence manager and 
    /// its sequence tasks.
    /// </summary>
    public class MFCCalculationSession : ICalculationSession, IDisposable
    {
        /// <summary>
        /// The session name
        /// </summary>
        public const string SessionName = "MFC";

        /// <summary>
        /// The sequence manager
        /// </summary>
        private SequenceManager _sequenceManager;

        /// <summary>
        /// The formula calculations
        /// </summary>
        public ListWithEvents<ICalculationUnit> FormulaCalculations { get; private set; } = new ListWithEvents<ICalculationUnit>();

        /// <summary>
        /// The services
        /// </summary>
        private ServiceDictionary _services;

        /// <summary>
        /// Initializes a new instance of the <see cref="MFCCalculationSession"/> class.
        /// </summary>
        /// <param name="sessionName">Name of the session.</param>
        /// <param name="sequenceManager">The sequence manager.</param>
        /// <param name="services">The services passed to the sequence tasks.</param>
        /// <param name="enableDebug">Enable debugging of interpreters</param>
        public MFCCalculationSession(string sessionName, SequenceManager sequenceManager, ServiceDictionary services, bool enableDebug)
        {
            Name = sessionName;
            FormulaCalculations.ListChanged += new EventHandler<ListChangedEventArgs<ICalculationUnit>>(FormulaCalculations_ListChanged);

            this._sequenceManager = sequenceManager;
            // These manager subscriptions are removed again in Dispose; without it the manager
            // keeps this session alive.
            this._sequenceManager.StartingCalculation += new EventHandler(_sequenceManager_StartingCalculation);
            this._sequenceManager.CalculationStopped += new EventHandler<SequenceStoppedEventArgs>(_sequenceManager_CalculationStopped);
            this._sequenceManager.ErrorHappened += new EventHandler<SequenceErrorEventArgs>(_sequenceManager_ErrorHappened);

            this._services = services;
            this.IsDebug = enableDebug;
        }

        /// <summary>
        /// Raises before a session is starting.
        /// </summary>
        public event EventHandler<CalculationSessionEventArgs> BeforeSessionStarting;

        /// <summary>
        /// Raises, when the session is starting.
        /// </summary>
        public event EventHandler<CalculationSessionEventArgs> SessionStarting;

        /// <summary>
        /// Raises when an error happened.
        /// </summary>
        public event EventHandler<InterpreterError> ErrorHappened;

        /// <summary>
        /// Raises when the session is finished.
        /// </summary>
        public event EventHandler<CalculationSessionEventArgs> SessionFinished;

        /// <summary>
        /// Event handler when calculation of tasks is starting.
        /// </summary>
        /// <param name="sender">The event sender object</param>
        /// <param name="e">The arguments</param>
        private void _sequenceManager_StartingCalculation(object sender, EventArgs e)
        {
            // BeforeSessionStarting is always raised before SessionStarting.
            if (this.BeforeSessionStarting != null)
                this.BeforeSessionStarting(this, new CalculationSessionEventArgs(this));

            if (SessionStarting != null)
                this.SessionStarting(this, new CalculationSessionEventArgs(this));
        }

        /// <summary>
        /// Event handler when calculation of sequence has an error.
        /// </summary>
        /// <param name="sender">The event sender object</param>
        /// <param name="e">The arguments</param>
        private void _sequenceManager_ErrorHappened(object sender, SequenceErrorEventArgs e)
        {
            EventHandler<InterpreterError> handler = this.ErrorHappened;
            // Only a cancellation with no message and no error display is forwarded, as a
            // Cancelled interpreter error; other sequence errors are not raised here.
            if (string.IsNullOrEmpty(e.ErrorMessage) && !e.ShowError && handler != null)
            {
                // create an InterpreterError instance.
                this._sequenceManager.GuiSyncContext.Send(
                    new System.Threading.SendOrPostCallback(
                        (item) => { handler(sender, new InterpreterError("", DateTime.Now, -1, -1, -1, Resource.Cancelled, "", "", true)); }), null);
            }
        }

        /// <summary>
        /// Event handle when sequence calculation is stopped.
        /// </summary>
        /// <param name="sender">The event sender object</param>
        /// <param name="e">The arguments</param>
        private void _sequenceManager_CalculationStopped(object sender, SequenceStoppedEventArgs e)
        {
            if (this.SessionFinished != null)
                this.SessionFinished(this, new CalculationSessionEventArgs(this));
        }

        /// <summary>
        /// Event handler which handles the new formula calculation object added.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The <see cref="Solrilor.Utils.Collections.ListChangedEventArgs"/> instance containing the event data.</param>
        private void FormulaCalculations_ListChanged(object sender, ListChangedEventArgs<ICalculationUnit> e)
        {
            switch (e.ChangeType)
            {
                // Inserted, set, moved and replaced items get a handler each time, so a unit
                // reported twice receives duplicate error events.
                case ChangeType.ItemAdded:
                case ChangeType.ItemInserted:
                case ChangeType.ChangedItem:
                case ChangeType.MoveLeft:
                case ChangeType.MoveRight:
                    foreach (var item in e.Items)
                    {
                        item.ErrorHappened += new EventHandler<InterpreterError>(this.Calc_ErrorHappened);
                    }
                    break;
                case ChangeType.ItemRemoved:
                case ChangeType.RemoveAll:
                case ChangeType.ClearItems:
                case ChangeType.RemoveItemRange:
                    foreach (var item in e.Items)
                    {
                        // Removing a freshly created delegate works because delegate equality
                        // compares target and method.
                        item.ErrorHappened -= new EventHandler<InterpreterError>(this.Calc_ErrorHappened);
                    }
                    break;
                // Any other change type throws, so a new ChangeType value must be added here.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Event handler which handles the error happened in a formula calculation object.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The <see cref="Solrilor.FormulaEditor.InterpreterError"/> instance containing the event data.</param>
        private void Calc_ErrorHappened(object sender, InterpreterError e)
        {
            EventHandler<InterpreterError> handler = this.ErrorHappened;
            // Only errors whose FormulaId is an empty string are forwarded; null or non-empty IDs
            // are dropped.
            if (e.FormulaId != null && e.FormulaId.Equals("") && handler != null)
            {
                this._sequenceManager.GuiSyncContext.Send(new System.Threading.SendOrPostCallback((item) => {
                    handler(sender, e);
                }), null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is calculating.
        /// </summary>
        /// <value><c>true</c> if this instance is calculating; otherwise, <c>false</c>.</value>
        public bool IsCalculating
        {
            get { return this._sequenceManager.IsCalculating; }
        }

        /// <summary>
        /// Gets a value indicating whether this session has debug enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is debug; otherwise, <c>false</c>.</value>
        public bool IsDebug { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [show results].
        /// </summary>
        /// <value><c>true</c> if [show results]; otherwise, <c>false</c>.</value>
        public bool ShowResults
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether [show traces].
        /// </summary>
        /// <value><c>true</c> if [show traces]; otherwise, <c>false</c>.</value>
        public bool ShowTraces
        {
            get { return false; }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposed this instance.
        /// </summary>
        public void Dispose()
        {
            // Handlers are removed before Clear, so clearing the list raises no events here and
            // the units' error handlers are detached explicitly first.
            foreach (var item in this.FormulaCalculations)
            {
                item.ErrorHappened -= new EventHandler<InterpreterError>(this.Calc_ErrorHappened);
            }
            this.FormulaCalculations.ListChanged -= new EventHandler<ListChangedEventArgs<ICalculationUnit>>(FormulaCalculations_ListChanged);
            this._sequenceManager.StartingCalculation -= new EventHandler(_sequenceManager_StartingCalculation);
            this._sequenceManager.CalculationStopped -= new EventHandler<SequenceStoppedEventArgs>(_sequenceManager_CalculationStopped);
            this._sequenceManager.ErrorHappened -= new EventHandler<SequenceErrorEventArgs>(_sequenceManager_ErrorHappened);
            this.FormulaCalculations.Clear();
        }

        #endregion IDisposable Members

        /// <summary>
        /// Determines whether this instance can calculate.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can calculate; otherwise, <c>false</c>.
        /// </returns>
        public bool CanCalculate()
        {
            return !this._sequenceManager.IsCalculating;
        }

        /// <summary>
        /// Determines whether this instance [can stop calculation].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can stop calculation]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanStopCalculation()
        {
            return this._sequenceManager.IsCalculating;
        }

        /// <summary>
        /// Determines whether this instance [can edit values].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can edit values]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanEditValues()
        {
            // Editing values is allowed only while a calculation is running.
            return this._sequenceManager.IsCalculating;
        }

        /// <summary>
        /// Starts the session.
        /// </summary>
        /// <returns></returns>
        public SessionStartResult StartSession()
        {
            // Always reports success; failures inside StartCalc are not reflected in the result.
            this._sequenceManager.StartCalc(this._services, this.IsDebug);
            return new SessionStartResult(true);
        }

        /// <summary>
        /// Aborts the session calculation.
        /// </summary>
        public void AbortSession()
        {
            this._sequenceManager.StopCalculation();
        }

        /// <summary>
        /// Joins the specified formula calculation into the session.
        /// </summary>
        /// <param name="formulaCalculation">
        /// The formula calculation.
        /// </param>
        public void Join(FormulaCalculation formulaCalculation)
        {
            // Keeps each calculation at most once, so its error handler is attached only once.
            if (!this.FormulaCalculations.Contains(formulaCalculation))
            {
                this.FormulaCalculations.Add(formulaCalculation);
            }
        }

        /// <summary>
        /// Returns the session name.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // For example a session named "Run1" prints as "Run1 (MFC)".
            return Name + " (" + CalculationUnitName + ")";
        }

        public string CalculationUnitName
        {
            get { return SessionName; }
        }

        public string Name { get; private set; }
    }
}
