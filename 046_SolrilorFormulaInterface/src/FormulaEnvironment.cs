using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Diagnostics;

namespace Solrilor.FormulaInterface
{
    /// <summary>
    /// Properties for a formula execution
    /// </summary>
    public class FormulaEnvironment : MarshalByRefObject, IDisposable 
    {
        // #defines are used in functions
        #region #defines
        /// <summary>
        /// The formula implementation is using RAM
        /// </summary>
        /// <see cref="UseMemory"/>
        public const int UseMemoryID = 0x00;
        /// <summary>
        /// Files are closed after every operation.
        /// </summary>
        /// <see cref="AlwaysCloseFiles"/>
        public const int AlwaysCloseFilesID = 0x01;
        /// <summary>
        /// The RAM usage of the implementation is watched.
        /// </summary>
        /// <see cref="IsWatchingMemoryConsumption"/>
        public const int WatchMemoryConsumptionID = 0x02;
        /// <summary>
        /// The maximum RAM allowed to be used by the implementation.
        /// </summary>
        /// <see cref="MaxMemoryConsumption"/>
        public const int MaxMemoryConsumptionID = 0x03;
        /// <summary>
        /// Groups of function sort orders.
        /// This is not used by formula implementations but by the GUI.
        /// </summary>
        /// <see cref="GroupTypes"/>
        public const int GroupTypesID = 0x04;
        /// <summary>
        /// Traces will not be read from and saved to HDF5.
        /// </summary>
        /// <see cref="DontSaveHDF"/>
        public const int DontSaveHdfID = 0x05;
        /// <summary>
        /// Files will be read even when marked with the flag IsAvailable = 0.
        /// </summary>
        /// <see cref="IgnoreDataAvailability"/>
        public const int IgnoreDataAvailabilityID = 0x06;
        /// <summary>
        /// Changes to the variables inside the formula implementation are
        /// propagated to the GUI.
        /// </summary>
        /// <see cref="UpdateGui"/>
        public const int UpdateGUIID = 0x07;
        /// <summary>
        /// The formula is in debug mode.
        /// </summary>
        /// <see cref="IsDebug"/>
        public const int IsDebugID = 0x08;
        /// <summary>
        /// A formula abort will be ignored inside a try-catch block.
        /// </summary>
        /// <see cref="IgnoreAbortDuringTryCatch"/>
        public const int IgnoreAbortDuringTryCatchID = 0x09;
        /// <summary>
        /// Are the variables from a calculation presented inside a gui?
        /// </summary>
        /// <see cref="ShowVariables"/>
        public const int ShowVariablesID = 0x0A;
        #endregion

        #region Fields
        /// <summary>
        /// The fields below back the public properties. The constructor sets their defaults, so the
        /// initial values seen by callers are there, not here.
        /// </summary>
        private bool _useMemory;
        private bool _alwaysCloseFiles;
        private bool _watchMemoryConsumption;
        private double _maxMemoryConsumption;
        private bool _useWaveform;
        private bool _ignoreDataAvailability;
        private IIpContext _ipContext;

        /// <summary>
        /// How to group functions in the GUI (defined by each custom component)
        /// </summary>
        private List<string> _groupTypes = new List<string>();

        private bool _updateGui = true;

        /// <summary>
        /// Created together with the object, so it belongs to the dispatcher of the thread that
        /// builds the environment. Its Tick handler runs on that thread, not on the calculation
        /// thread.
        /// </summary>
        private DispatcherTimer _DelayTimer = new DispatcherTimer();
        #endregion

        #region Constructor

        /// <summary>
        /// Create an environment object.
        /// </summary>
        /// <param name="context">An IIpContext object</param>
        public FormulaEnvironment(IIpContext context)
        {
            // Defaults: RAM is not used, files are closed after each operation, availability flags
            // are ignored, the limit is 600 MB and memory is not watched.
            UseMemory = false;
            AlwaysCloseFiles = true;
            IgnoreDataAvailability = true;
            MaxMemoryConsumption = 600.0; // MB
            IsWatchingMemoryConsumption = false;
            // The GroupTypes setter puts an empty entry first, so a new environment starts with a
            // list holding one "" entry.
            GroupTypes = new List<string>();
            _useWaveform = false;
            _updateGui = true;
            _ipContext = context;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Are the variables from a calculation presented inside a gui?
        /// </summary>
        /// <remarks>
        /// Default is true.
        /// </remarks>
        public bool ShowVariables { get; set; } = true;

        /// <summary>
        /// Data is read from RAM
        /// (saved to disk when the formula is finished)
        /// </summary>
        public bool UseMemory
        {
            get { return _useMemory; }
            set { _useMemory = value; }
        }

        /// <summary>
        /// When set, FormulaRuntime will close and flush all files after a read or
        /// write operation.
        /// </summary>
        public bool AlwaysCloseFiles
        {
            get {  return _alwaysCloseFiles; }
            set { _alwaysCloseFiles = value; }
        }

        /// <summary>
        /// Disable/Enable hdf reading/saving.
        /// </summary>
        public bool DontSaveHDF
        {
            get { return _useWaveform; }
            set 
            {
                // One switch changes two settings. Turning HDF saving off (true) also turns
                // AlwaysCloseFiles off, and turning it on (false) sets AlwaysCloseFiles back to
                // true. Any earlier AlwaysCloseFiles value is overwritten.
                _useWaveform = value;
                _alwaysCloseFiles = !value;
            }
        }

        /// <summary>
        /// When set the memory usage of the process is watched. 
        /// If the process is using more than MaxMemoryConsumption,
        /// the garbage collector is run to reduce
        /// memory usage.
        /// </summary>
        public bool IsWatchingMemoryConsumption
        {
            get { return _watchMemoryConsumption; }
            set 
            {
                _watchMemoryConsumption = value; 
                // Each true subscribes the handler and starts a 200 ms timer. Each false stops the
                // timer and removes one subscription. Removing a new EventHandler works because
                // delegates to the same target and method compare equal.
                if( value == true )
                {
                    _DelayTimer.Interval = TimeSpan.FromMilliseconds(200);
                    _DelayTimer.Tick += new EventHandler(_DelayTimer_Tick);
                    _DelayTimer.Start();
                }
                else
                {
                    _DelayTimer.Stop();
                    _DelayTimer.Tick -= new EventHandler(_DelayTimer_Tick);
                }       
            }
        }

        /// <summary>
        /// The maximum RAM usage by the process before the garbage collector of
        /// the calling thread is triggered.
        /// </summary>
        public double MaxMemoryConsumption
        {
            get {  return _maxMemoryConsumption; }
            set { _maxMemoryConsumption = value; }
        }        

        /// <summary>
        /// Data on drives marked with isAvailable = 0 are read anyway.
        /// </summary>
        public bool IgnoreDataAvailability
        {
            get { return _ignoreDataAvailability; }
            set { _ignoreDataAvailability = value;}
        }

        /// <summary>
        /// Allow updates in the GUI to the local variables of the running calculation.
        /// </summary>
        public bool UpdateGui
        {
            get { return _updateGui; }
            set { 
                // The event fires only on a real change, so setting the current value again does
                // not notify listeners.
                if( _updateGui != value)
                {
                    _updateGui = value;
                    RaiseUpdateGuiChangedEvent();
                }
            }
        }

        /// <summary>
        /// Ordering for the function list inside the property page.
        /// </summary>
        public List<string> GroupTypes
        {
            get { return _groupTypes; }
            set 
            {
                // The caller's list is used itself, not a copy, and gets "" inserted at index 0.
                // Setting null throws NullReferenceException on the Insert.
                _groupTypes = value;
                _groupTypes.Insert(0, "");
            }
        }

        /// <summary>
        /// True when the formula implementation is in debug mode.
        /// </summary>
        /// <remarks>
        /// Default is false.
        /// </remarks>
        public bool IsDebug
        {
            get { return _ipContext.IsDebug; }
            set 
            {
                // The debug mode always comes from the context. Any assignment throws, even one
                // that passes the current value.
                throw new ArgumentException("Can not change debug mode");
            }
        }

        /// <summary>
        /// Ignore a formula abort inside a try catch block.
        /// </summary>
        /// <remarks>
        /// Default is false
        /// </remarks>
        public bool IgnoreAbortDuringTryCatch
        {
            get;
            set;
        }

        /// <summary>
        /// When set to false: The gui is not informed about changes to the
        /// internal variables of the calculation. The current values of the variable
        /// are shown when the calculation is finished.
        /// When set to true: Values of the current variables are updated in the
        /// GUI a few times per second.
        /// </summary>
        /// <remarks>
        /// IpContextbase is listening to this variable getting changed.
        /// </remarks>
        public event EventHandler UpdateGuiChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Event raised when the value of Update Gui is sett.
        /// </summary>
        protected void RaiseUpdateGuiChangedEvent()
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = UpdateGuiChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void _DelayTimer_Tick(object sender, EventArgs e)
        {
            Process proc = Process.GetCurrentProcess();
            long memorySize64 = proc.WorkingSet64;

            // Bytes are turned into MB using 1024 * 1024. For example, 629145600 bytes is exactly
            // 600.0 MB, which already meets the default limit.
            double usedMB = memorySize64 / (1024.0 * 1024.0);

            // Uses the working set of the whole process, not the memory used by this calculation.
            // Collection repeats every tick for as long as usage stays at or above the limit.
            if (usedMB >= _maxMemoryConsumption)
            {
                GC.Collect();
            }
        }

        #endregion

        /// <summary>
        /// Dispose implementation
        /// </summary>
        public void Dispose()
        {
            // Stops the timer and removes the tick handler, so the timer no longer holds this
            // object through its Tick subscription.
            IsWatchingMemoryConsumption = false;
        }
    }
}
