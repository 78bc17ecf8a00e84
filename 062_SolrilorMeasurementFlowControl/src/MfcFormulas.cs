using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.FormulaInterface;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Implements additional formulas for MFC
    /// for formula interface.
    /// </summary>
    /// <example>
    /// The example shows how we can start and stop the event chain from formula interface.
    /// First, we want to use a ping test to check, if we have a stable connection (1 second intervall).
    /// Afterwards we process 3 measurements.
    /// <code>
    /// if mfcIsCalculating then mfcStopTask("Ping") endif
    /// mfcStart()
    /// dummy = 1
    /// repeat until dummy == 0
    ///   if mfcGetStatus("Measurement").hasError then
    ///     dummy = 0
    ///   endif
    ///   if not isnotainf(mfcGetStatus("Measurement").eventCurrentValue) then
    ///     if round(mfcGetStatus("Measurement").eventCurrentValue) > 3 then
    ///       dummy = 0
    ///     endif
    ///   endif
    /// endrepeat
    /// mfcStop(0, 1)
    /// </code>
    /// </example>
    public class MfcFormulas : AbstractMathFunction
    {
        public MfcFormulas()
        {
            // namen der funktionen
            const string stopTaskName = "MFCSTOPTASK";
            const string restartTaskName = "MFCRESTARTTASK";
            const string startName = "MFCSTART";
            const string stopName = "MFCSTOP";
            const string isCalculatingName = "MFCISCALCULATING";
            const string getSettingsName = "MFCGETSETTINGS";
            const string getStatusName = "MFCGETSTATUS";

            // formelbeschreibung stopTask
            TFuncRec stopTask = new TFuncRec(stopTaskName, "S", TDataType.dtNumber,
                new FuncDelegate(StopTask), "mfcStopTask(name)", "mfcStopTask(|)",
                "Measurement Flow Control", "mfcStopTask(name)", "*", "mfcStopTask(name)");
            Functions.Add(stopTask);

            // formelbeschreibung restartTask
            TFuncRec restartTask = new TFuncRec(restartTaskName, "S", TDataType.dtNumber,
                new FuncDelegate(RestartTask), "mfcRestartTask(name)", "mfcRestartTask(|)",
                "Measurement Flow Control", "mfcRestartTask(name)", "*", "mfcRestartTask(name)");
            Functions.Add(restartTask);

            // formelbeschreibung start
            TFuncRec start = new TFuncRec(startName, "", TDataType.dtNone,
                new FuncDelegate(StartMeasurementFlowControl), "mfcStart()", "mfcStart()|",
                "Measurement Flow Control", "mfcStart()", "*", "mfcStart()");
            Functions.Add(start);

            // formelbeschreibung stop
            TFuncRec stop = new TFuncRec(stopName, "NN", TDataType.dtNone,
                new FuncDelegate(StopMeasurementFlowControl), "mfcStop(stopImmediately, waitUntilStopped)", "mfcStop(|,)",
                "Measurement Flow Control", "mfcStop(stopImmediately, waitUntilStopped)", "*", "mfcStop(stopImmediately, waitUntilStopped)");
            Functions.Add(stop);

            // formelbeschreibung isCalculating
            TFuncRec isCalculating = new TFuncRec(isCalculatingName, "", TDataType.dtNumber,
                new FuncDelegate(IsCalculating), "mfcIsCalculating()", "mfcIsCalculating()|",
                "Measurement Flow Control", "mfcIsCalculating()", "*", "mfcIsCalculating()");
            Functions.Add(isCalculating);

            // formelbeschreibung getSettings
            TFuncRec getSettings = new TFuncRec(getSettingsName, "S", TDataType.dtDictionary,
                new FuncDelegate(GetSettings), "mfcGetSettings(name)", "mfcGetSettings(|)",
                "Measurement Flow Control", "mfcGetSettings(name)", "*", "mfcGetSettings(name)");
            Functions.Add(getSettings);

            // formelbeschreibung getStatus
            TFuncRec getStatus = new TFuncRec(getStatusName, "S", TDataType.dtDictionary,
                new FuncDelegate(GetStatus), "mfcGetStatus(name)", "mfcGetStatus(|)",
                "Measurement Flow Control", "mfcGetStatus(name)", "*", "mfcGetStatus(name)");
            Functions.Add(getStatus);

            // light edition
            LightEditionFunctions.Add(stopTask);
            LightEditionFunctions.Add(restartTask);
            LightEditionFunctions.Add(start);
            LightEditionFunctions.Add(stop);
            LightEditionFunctions.Add(isCalculating);
            LightEditionFunctions.Add(getSettings);
            LightEditionFunctions.Add(getStatus);
        }

        /// <summary>
        /// Stops the msqn task.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns>
        /// true if the wished task is running. false if not
        /// </returns>
        public static IpValue StopTask(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            string taskName = args[0].StringValue;
            // An unknown name throws instead of returning false, so scripts fail fast on misspelt
            // tasks.
            if (!mfc.TaskExists(taskName))
            {
                throw new ArgumentException(string.Format(Resource.TaskDoesNotExist, taskName));
            }

            bool success = false;
            // Runs on the main synchronization context and blocks until done, so success is set
            // before it is returned.
            ctx.MainSyncCtx.Send(new System.Threading.SendOrPostCallback((obj) => { success = mfc.StopTask(taskName); }), null);

            return (IpValue)success;
        }

        /// <summary>
        /// Restarts the MSQN task.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public static IpValue RestartTask(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            string taskName = args[0].StringValue;
            if (!mfc.TaskExists(taskName))
            {
                throw new ArgumentException(string.Format(Resource.TaskDoesNotExist, taskName));
            }

            bool success = false;
            ctx.MainSyncCtx.Send(new System.Threading.SendOrPostCallback((obj) => { success = mfc.RestartTask(taskName); }), null);

            return (IpValue)success;
        }

        /// <summary>
        /// Starts the measurement flow control.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public static IpValue StartMeasurementFlowControl(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            // The context is built inside the callback from the script's debug flag and session
            // name.
            ctx.MainSyncCtx.Send(new System.Threading.SendOrPostCallback((obj) => {
                MfcContext context = new MfcContext();
                context.EnableDebug = ctx.IsDebug;
                context.SessionName = ctx.SessionName;

                mfc.Start(context);
            }), null);

            return null;
        }

        /// <summary>
        /// Stops the measurement flow control.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public static IpValue StopMeasurementFlowControl(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            // Script numbers are read as booleans, so mfcStop(0, 1) means stop not immediately and
            // wait.
            bool stopImmediately = args[0].BoolValue;
            bool waitUntilStopped = args[1].BoolValue;

            // stop mfc and wait for stopping
            ctx.MainSyncCtx.Send(new System.Threading.SendOrPostCallback(
                (obj) =>
                {
                    mfc.Stop(stopImmediately);
                    // The wait polls every 5 ms inside the main-thread callback, so the main
                    // thread is blocked until IsCalculating turns false.
                    if (waitUntilStopped)
                    {
                        do
                        {
                            System.Threading.Thread.Sleep(5);
                        }
                        while (mfc.IsCalculating);
                    }

                }), null);

            return null;
        }

        /// <summary>
        /// Determines whether this instance is running.
        /// </summary>
        /// <param name="ctx">The CTX.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns>
        /// True if the MFC is calculating. False if not.
        /// </returns>
        public static IpValue IsCalculating(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            return (IpValue)mfc.IsCalculating;
        }

        /// <summary>
        /// Gets the settings of a called named measurement task.
        /// </summary>
        /// <param name="ctx">The current context.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns>
        /// A map with the settings.
        /// </returns>
        /// - mode = the counter mode
        /// - eventType = the type of the event
        /// - eventValue = the value of the event
        public static IpValue GetSettings(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            // Checked here so that an unknown name throws rather than returning an empty map.
            if (!mfc.TaskExists(name))
            {
                throw new ArgumentException(string.Format(Resource.TaskDoesNotExist, name));
            }

            Dictionary<string, object> settings = mfc.GetSettings(name);

            //converting values in DataTypes from FormulaInterface
            Dictionary<object, IpValue> result = new Dictionary<object, IpValue>();
            foreach (string key in settings.Keys)
            {
                object value = settings[key];
                // Keys are matched case-insensitively but stored with their original spelling.
                switch(key.ToLower())
                {
                    case "mode":
                        // The value is unboxed as int before widening, so Rule must be boxed as
                        // int or an enum with int base, otherwise the cast throws.
                        result.Add(key, new IpValue((int)value));
                        break;
                    case "eventtype":
                        result.Add(key, new IpValue((int)value));
                        break;
                    case "eventvalue":
                        // Unboxing needs a boxed double; IntervalValue of another numeric type
                        // would throw here.
                        result.Add(key, new IpValue((double)value));
                        break;
                }
            }

            return new IpValue(result);
        }

        /// <summary>
        /// Gets the status of a named measurement task.
        /// </summary>
        /// <param name="ctx">The current context.</param>
        /// <param name="AssingmentVar">The assingment variable.</param>
        /// <param name="args">The args.</param>
        /// <returns>
        /// A map of the status of a named measurement task.
        /// </returns>
        /// - eventCurrentValue = actual countdown value (seconds, rounds, cycles)
        /// - processingMeasurementNumber = the actual measurement number
        /// - hasError = true if a runtime error occured. otherwise false.
        public static IpValue GetStatus(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;
            IMeasurementFlowControl mfc = (IMeasurementFlowControl)ctx.ServiceProvider.GetService(typeof(IMeasurementFlowControl));
            if (!mfc.TaskExists(name))
            {
                throw new ArgumentException(string.Format(Resource.TaskDoesNotExist, name));
            }

            Dictionary<string, object> status = mfc.GetStatus(name);

            //converting values in DataTypes from FormulaInterface
            Dictionary<object, IpValue> result = new Dictionary<object, IpValue>();
            
            foreach (string key in status.Keys)
            {
                object value = status[key];
                switch (key.ToLower())
                {
                    case "eventcurrentvalue":
                        // The service always stores this value as a double, so this cast matches.
                        result.Add(key, new IpValue((double)value));
                        break;
                    case "processingmeasurementnumber":
                        // The measurement number is unboxed as int and exposed as a script number.
                        result.Add(key, new IpValue((int)value));
                        break;
                    case "haserror":
                        result.Add(key, new IpValue((bool)value));
                        break;
                }
            }

            return new IpValue(result);
        }
    }
}
