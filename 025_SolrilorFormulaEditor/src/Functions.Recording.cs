/*
 * Script-callable functions that query, start, watch and stop measurements on the shared system
 * object in TpcSystemHolder.TheTpcSystem. The methods taking (IIpContext, String, IpValue[])
 * unpack script arguments, then either answer directly or pass the values to a typed overload or
 * private helper. StartRecording sets the static RecordingStarted flag once the system's
 * measurement number changes, and WaitOnEOR waits only while that flag is set, polling until the
 * system stops recording. The waiting loops sleep briefly and call ctx.CheckForCancellation on
 * each pass, and several report progress through ctx.SetStatus, clearing it with null afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Microsoft.CSharp.RuntimeBinder;
using Enums = Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess;
using System.Threading;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Helper class that exposes methods implemented in C# that shall be usable in
    /// Ironpython scripts.
    /// </summary>
    public static partial class Functions
    {
        /// <summary>
        /// Reads one info field picked by the case-insensitive key in args[0], at a level chosen by
        /// the argument count: two arguments give device info, three give board info and four give
        /// input info. The device and board indices are used as given, but the input index is
        /// one-based, so ("hasIcp", 0, 1, 1) reads Devices[0].Boards[1].Inputs[0]. Each returned
        /// property becomes an IpValue through an implicit conversion. Any unknown key, missing
        /// system or failing lookup yields NaN.
        /// </summary>
        public static IpValue GetInfo(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            String Arg1 = args[0].StringValue;
            int DeviceIdx = args[1].IntValue;
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            // With no system there is nothing to query, so the script gets NaN rather than an
            // exception.
            if (sys == null) return new IpValue(double.NaN);
            try
            {
                if (args.Length == 2)
                {
                    DeviceInfo dInfo = sys.Devices[DeviceIdx].Info;
                    if (Arg1.Equals("url", StringComparison.OrdinalIgnoreCase)) return dInfo.Url;
                    if (Arg1.Equals("devicename", StringComparison.OrdinalIgnoreCase)) return dInfo.DeviceName;
                    if (Arg1.Equals("deviceId", StringComparison.OrdinalIgnoreCase)) return dInfo.DeviceId;
                    if (Arg1.Equals("isSimulated", StringComparison.OrdinalIgnoreCase)) return dInfo.IsSimulatedHardware;
                    if (Arg1.Equals("deviceDescription", StringComparison.OrdinalIgnoreCase)) return dInfo.DeviceDescription;
                    if (Arg1.Equals("deviceMacAddress", StringComparison.OrdinalIgnoreCase)) return dInfo.DeviceMACAddress;
                    if (Arg1.Equals("useLocalTime", StringComparison.OrdinalIgnoreCase)) return dInfo.UseLocalTime;
                    if (Arg1.Equals("autoStartMeasurement", StringComparison.OrdinalIgnoreCase)) return dInfo.AutoStartMeasurement;
                    if (Arg1.Equals("autoStartAutoSequence", StringComparison.OrdinalIgnoreCase)) return dInfo.AutoStartAutoSequence;
                    if (Arg1.Equals("serverPort1", StringComparison.OrdinalIgnoreCase)) return dInfo.ServerPort1;
                    if (Arg1.Equals("serverPort2", StringComparison.OrdinalIgnoreCase)) return dInfo.ServerPort2;
                    if (Arg1.Equals("hasTwoInOne", StringComparison.OrdinalIgnoreCase)) return dInfo.TwoinOneEnabled;
                    if (Arg1.Equals("hasTwoInOnePW", StringComparison.OrdinalIgnoreCase)) return dInfo.TwoInOnepassword;
                    if (Arg1.Equals("dataFilename", StringComparison.OrdinalIgnoreCase)) return dInfo.DataFileName;
                    if (Arg1.Equals("nrOfBackupFiles", StringComparison.OrdinalIgnoreCase)) return dInfo.NumberOfBackupFiles;
                    if (Arg1.Equals("hdFlushInterval", StringComparison.OrdinalIgnoreCase)) return dInfo.HdFlushInterval;
                    if (Arg1.Equals("writeThroughCache", StringComparison.OrdinalIgnoreCase)) return dInfo.WriteTroughCache;
                    if (Arg1.Equals("modelType", StringComparison.OrdinalIgnoreCase)) return dInfo.ModelType;
                    if (Arg1.Equals("freeDiskSpace", StringComparison.OrdinalIgnoreCase)) return dInfo.FreeDiskSpace;
                    if (Arg1.Equals("totalDiskSpace", StringComparison.OrdinalIgnoreCase)) return dInfo.TotalDiskSpace;
                    return new IpValue(double.NaN);
                }
                else if (args.Length == 3)
                {
                    int BoardIdx = args[2].IntValue;
                    BoardInfo bInfo = sys.Devices[DeviceIdx].Boards[BoardIdx].Info;
                    if (Arg1.Equals("hasecr", StringComparison.OrdinalIgnoreCase)) return bInfo.SupportsEcrExtensions;
                    if (Arg1.Equals("hasAdvancedTriggers", StringComparison.OrdinalIgnoreCase)) return bInfo.SupportsPowerTrigger;
                    if (Arg1.Equals("maxBlockLength", StringComparison.OrdinalIgnoreCase)) return bInfo.MaximumBlockLength;
                    if (Arg1.Equals("maxSampleRate", StringComparison.OrdinalIgnoreCase)) return bInfo.MaximumSampleRate;
                    if (Arg1.Equals("nrOfInputs", StringComparison.OrdinalIgnoreCase)) return bInfo.NumberOfInputs;
                    if (Arg1.Equals("has16Bit", StringComparison.OrdinalIgnoreCase)) return bInfo.Supports16BitAveraging;
                    if (Arg1.Equals("hasSlewRateTrigger", StringComparison.OrdinalIgnoreCase)) return bInfo.SupportsSlewRateTrigger;
                    if (Arg1.Equals("serialNr", StringComparison.OrdinalIgnoreCase)) return bInfo.SerialNr;
                    if (Arg1.Equals("boardClass", StringComparison.OrdinalIgnoreCase)) return bInfo.BoardClass;
                    return new IpValue(double.NaN);
                }
                else if (args.Length == 4)
                {
                    int BoardIdx = args[2].IntValue;
                    int InputIdx = args[3].IntValue;
                    // InputIdx - 1 turns the script's one-based input number into the collection's
                    // zero-based index. An input number of 0 gives -1, and the resulting exception
                    // is turned into NaN by the catch below.
                    InputInfo iInfo = sys.Devices[DeviceIdx].Boards[BoardIdx].Inputs[InputIdx - 1].Info;
                    if (Arg1.Equals("hasIcp", StringComparison.OrdinalIgnoreCase)) return iInfo.SupportsIcp;
                    if (Arg1.Equals("hasFilterModule", StringComparison.OrdinalIgnoreCase)) return iInfo.HasFilterModuleType1;
                    if (Arg1.Equals("adcResolution", StringComparison.OrdinalIgnoreCase)) return iInfo.AdcResolutionInBits;
                    if (Arg1.Equals("maxMarkerMask", StringComparison.OrdinalIgnoreCase)) return iInfo.MaxMarkerMask;
                    if (Arg1.Equals("maxAdcSpeed", StringComparison.OrdinalIgnoreCase)) return iInfo.MaximumAdcSpeed;
                    if (Arg1.Equals("hasFullRange", StringComparison.OrdinalIgnoreCase)) return iInfo.SupportsOffsetFullRange;
                    if (Arg1.Equals("hasDiffModule", StringComparison.OrdinalIgnoreCase)) return iInfo.HasDifferentialModuleType1;
                    if (Arg1.Equals("has50Ohm", StringComparison.OrdinalIgnoreCase)) return iInfo.Supports50Ohm;
                    if (Arg1.Equals("inputClass", StringComparison.OrdinalIgnoreCase)) return iInfo.InputClass;
                    if (Arg1.Equals("isSimulated", StringComparison.OrdinalIgnoreCase)) return iInfo.IsSimulatedInput;
                    return new IpValue(double.NaN);
                }
                else throw new NotImplementedException("GetInfo does not have more parameters");
            }
            catch (Exception)
            {
                // Out-of-range indices and failed property reads all land here. For any of these
                // the script gets NaN instead of an error.
                return new IpValue(double.NaN);
            }
        }

        /// <summary>
        /// Converts the script arguments to ints by truncating the doubles. A missing device or
        /// board index becomes -1, so the typed overload returns an empty string for versions that
        /// need that index. For example, a call with only the id and a device index reads
        /// ServerVersion normally, but returns "" for a board version.
        /// </summary>
        public static IpValue GetVersion(IIpContext ctx,String AssingmentVar, IpValue[] args)
        {
            int id = (int)args[0].DoubleValue;
            int DeviceIdx = args.Length >= 2 ? (int)args[1].DoubleValue : -1;
            int BoardIdx = args.Length >= 3 ? (int)args[2].DoubleValue : -1;
            String res = GetVersion((VersionEnum)id, DeviceIdx, BoardIdx);
            return new Solrilor.FormulaInterface.IpValue(res);
        }

        /// <summary>
        /// Returns a version string for the requested kind. ProgramVersion ignores the indices.
        /// Every other kind returns "" for negative indices or a missing system, and throws
        /// ArgumentException with a localized message when an index is past the end of its
        /// collection.
        /// </summary>
        public static String GetVersion(VersionEnum id, int deviceIdx, int boardIdx)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            Board b = null;
            switch (id)
            {
                case VersionEnum.ProgramVersion:
                    {
                        // Reads the file version of the running assembly from its location on
                        // disk, not the assembly's own version attribute.
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        FileVersionInfo fv = FileVersionInfo.GetVersionInfo(assembly.Location);
                        return fv.FileVersion.ToString();
                    }
                case VersionEnum.ServerVersion:
                    if (deviceIdx < 0) return "";
                    if (sys == null) return "";
                    if (deviceIdx >= sys.Devices.Count) throw new ArgumentException(FormulaEditor.DeviceNotFound);
                    Device d = sys.Devices[deviceIdx];
                    return d.Info.ServerSoftwareVersion.ToString();
                case VersionEnum.BoardHardwareVersion:
                    if (deviceIdx < 0) return "";
                    if (boardIdx < 0) return "";
                    if (sys == null) return "";
                    if (deviceIdx >= sys.Devices.Count) throw new ArgumentException(FormulaEditor.DeviceNotFound);
                    if (boardIdx >= sys.Devices[deviceIdx].Boards.Count) throw new ArgumentException(FormulaEditor.BoardNotFound);
                    b = sys.Devices[deviceIdx].Boards[boardIdx];
                    return b.Info.HardwareVersion.ToString();
                case VersionEnum.BoardFirmwareVersion:
                    if (deviceIdx < 0) return "";
                    if (boardIdx < 0) return "";
                    if (sys == null) return "";
                    if (deviceIdx >= sys.Devices.Count) throw new ArgumentException(FormulaEditor.DeviceNotFound);
                    if (boardIdx >= sys.Devices[deviceIdx].Boards.Count) throw new ArgumentException(FormulaEditor.BoardNotFound);
                    b = sys.Devices[deviceIdx].Boards[boardIdx];
                    return b.Info.FirmwareVersion.ToString();
                case VersionEnum.BoardDriverVersion:
                    if (deviceIdx < 0) return "";
                    if (boardIdx < 0) return "";
                    if (sys == null) return "";
                    if (deviceIdx >= sys.Devices.Count) throw new ArgumentException(FormulaEditor.DeviceNotFound);
                    if (boardIdx >= sys.Devices[deviceIdx].Boards.Count) throw new ArgumentException(FormulaEditor.BoardNotFound);
                    b = sys.Devices[deviceIdx].Boards[boardIdx];
                    return b.Info.DriverVersion.ToString();
                case VersionEnum.InputHardwareVersion:
                    if (deviceIdx < 0) return "";
                    if (boardIdx < 0) return "";
                    if (sys == null) return "";
                    if (deviceIdx >= sys.Devices.Count) throw new ArgumentException(FormulaEditor.DeviceNotFound);
                    if (boardIdx >= sys.Devices[deviceIdx].Boards.Count) throw new ArgumentException(FormulaEditor.BoardNotFound);
                    // The board index is checked, but no input index is taken, so this always
                    // reports the board's first input.
                    Input i = sys.Devices[deviceIdx].Boards[boardIdx].Inputs[0];
                    return i.Info.HardwareVersion.ToString();
                default:
                    return "";
            }
        }
        /// <summary>
        /// Becomes true once StartRecording sees a new measurement number. It becomes false when a
        /// device reports not OK or any exception escapes StartRecording. WaitOnEOR returns at once
        /// while it is false.
        /// </summary>
        public static bool RecordingStarted { get; set; }
        /// <summary>
        /// Starts a measurement and blocks until the system reports a different measurement number,
        /// then returns RecordingStarted as the script result. With no system it returns the flag's
        /// existing value unchanged.
        /// </summary>
        public static IpValue StartRecording(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            try
            {
                TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
                if (sys != null)
                {
                    SystemStatus status = sys.Status;
                    // The number is saved before StartMeasurement so that any later change proves
                    // the new measurement was registered. The saved number also stays in the
                    // shared static field for use elsewhere in the class.
                    _MeasurementNr = status.MeasurementNumber;
                    sys.StartMeasurement();
                    _StartingTime = DateTime.Now;
                    RecordingStarted = true;
                    int MeasurementNr = _MeasurementNr;
                    // Polls every 50 ms on the same status object, re-reading MeasurementNumber
                    // until it differs from the saved value. The loop can also end through an
                    // unhealthy device or an exception from the cancellation check.
                    while (_MeasurementNr == MeasurementNr)
                    {
                        Thread.Sleep(50);
                        ctx.CheckForCancellation();
                        MeasurementNr = status.MeasurementNumber;
                        // An unhealthy device ends the wait with the flag cleared, so the update
                        // below is skipped and WaitOnEOR later returns at once.
                        if (!status.AreAllDevicesOk)
                        {
                            RecordingStarted = false;
                            break;
                        }
                    }
                    // The system sets the new number before it has worked off the rest of that
                    // status (the recording state last), so a status is worked off here: a
                    // following IsRecording or WaitOnEOR reads the recording that was started.
                    if (RecordingStarted)
                        sys.UpdateStatusManually();
                }
                return RecordingStarted;
            }
            catch (Exception)
            {
                // Clears the flag before rethrowing, so a failed or cancelled start never leaves
                // WaitOnEOR waiting on a recording that was not confirmed.
                RecordingStarted = false;
                throw;
            }
        }

        public static IpValue IsRecording(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            if (TpcSystemHolder.TheTpcSystem == null) throw new ArgumentException(FormulaEditor.NoDeviceConnected);
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            // Turns the system's recording state into 1.0 or 0.0 for the script. With no system
            // connected it throws instead of returning a value.
            return new IpValue(sys.IsRecording() ? 1.0 : 0.0);
        }
        /// <summary>
        /// The optional argument sets the wait in seconds. A positive value waits up to that long,
        /// zero checks once without waiting, and a negative value or no argument waits until data
        /// appears or the script is cancelled. The result is 1.0 when any input holds a recorded
        /// block, otherwise 0.0.
        /// </summary>
        public static IpValue WaitForData(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            double arg1 = 0;
            if (args.Length == 1) arg1 = args[0].DoubleValue;
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            if (sys == null) throw new ArgumentException(FormulaEditor.NoDeviceConnected);
            Stopwatch sw = new Stopwatch();
            if (arg1 > 0)
            {
                sw.Start();
            }
            else if (arg1 < 0 || args.Length == 0)
            {
                // The stopwatch is never started on this path, so ElapsedMilliseconds stays 0.
                // Because 0 is always below 1 * 1000, the loop below runs until data arrives or
                // cancellation ends it.
                arg1 = 1;
            }
            else
            {
                return new IpValue(CheckForData(sys) ? 1.0 : 0.0);
            }
            // The status text shows the localized "infinite" wording for the unbounded case,
            // otherwise the number of seconds. Both checks read the raw argument because arg1 has
            // already been replaced by 1.
            ctx.SetStatus(string.Format(FormulaEditor.WaitForData, (args.Length == 0 || args[0].DoubleValue <0)? FormulaEditor.Infinite : arg1.ToString()));
            // For WaitForData(2.5) the bound is 2500 ms. Data is checked every 10 ms, and the
            // status is cleared on both the success and the timeout exit.
            while (sw.ElapsedMilliseconds < arg1 * 1000)
            {
                ctx.CheckForCancellation();
                if (CheckForData(sys)) {
                    ctx.SetStatus(null);
                    return new IpValue(1.0);
                }
                System.Threading.Thread.Sleep(10);
            }
            sw.Stop();
            ctx.SetStatus(null);
            return new IpValue(0.0);
        }

        /// <summary>
        /// Walks every device, board and input and stops at the first input whose RecordedBlocks is
        /// non-empty. A system with no devices, boards or inputs gives false.
        /// </summary>
        private static bool CheckForData(TransPCSystem system)
        {
            foreach (Device device in system.Devices)
                foreach (Board board in device.Boards)
                    foreach (Input input in board.Inputs)
                        if (input.RecordedBlocks.Count > 0) return true;
            return false;
        }
        public static IpValue StopRecording(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            // Aborts the running measurement if a system exists, and does nothing otherwise. The
            // script gets a null result.
            if (TpcSystemHolder.TheTpcSystem != null) TpcSystemHolder.TheTpcSystem.AbortMeasurement();
            return null;
        }
        public static IpValue WaitOnEOR(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
           WaitOnEOR(ctx);
           return null;
        }

        /// <summary>
        /// Indicates if waiting on the end of recording is in progress
        /// </summary>
        public static bool IsWaitingOnEOR { get; set; }

        /// <summary>
        /// Requires a system to be present. When the system reports that it is no longer recording,
        /// HasEachClusterANewBlock is reset to false, so the end of a recording also clears that
        /// per-cluster state.
        /// </summary>
        private static bool IsRecording()
        {
            bool bRes = false;
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            if (sys.IsRecording())
            {
                bRes = true;
            }
            else
            {
                sys.HasEachClusterANewBlock = false;
                bRes = false;
            }
            return bRes;
        }

        private static void WaitOnEOR(IIpContext ctx)
        {
            // Without a confirmed start from StartRecording there is no recording to wait for, so
            // the call returns immediately.
            if (RecordingStarted == false) return;
            bool blRecord = false;
            IsWaitingOnEOR = true;
            ctx.SetStatus(FormulaEditor.WaitOnEOR);
            // Checks the recording state before any sleep, so a recording that has already ended
            // returns after one pass. While recording, each pass sleeps 10 ms and then checks for
            // cancellation.
            do
            {
                blRecord = IsRecording();
                if (blRecord) Thread.Sleep(10);
                ctx.CheckForCancellation();
            } while (blRecord == true);
            ctx.SetStatus(null);
            IsWaitingOnEOR = false;
        }

        /// <summary>
        /// Fires the system's software trigger and hands its result back through the implicit
        /// conversion to IpValue. Without a system the result is false.
        /// </summary>
        public static IpValue Trigger(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            if (sys != null)
            {
                return sys.SoftwareTrigger();
            }
            return new IpValue(false);
        }

        /// <summary>
        /// Starts calibration on every device, then checks once per second until no device reports
        /// the Calibrating state. The first check comes only after a full second.
        /// </summary>
        public static void AutoCalibration()
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            if (sys != null)
            {
                if (sys.Devices.Count <= 0) return;
                try
                {
                    foreach (Device d in sys.Devices)
                    {
                        d.StartCalibration();
                        DeviceCurrentState s = d.Status.DeviceCurrentState;
                    }
                    bool isCalibrating = false;
                    do
                    {
                        System.Threading.Thread.Sleep(1000);
                        // Breaking on the first calibrating device keeps isCalibrating true for
                        // that pass. It ends up false only when every device has been checked and
                        // none is calibrating.
                        foreach (Device d in sys.Devices)
                        {
                            if (d.Status.DeviceCurrentState == DeviceCurrentState.Calibrating)
                            {
                                isCalibrating = true;
                                break;
                            }
                            else isCalibrating = false;
                        }
                    } while (isCalibrating);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        public static IpValue AutoCalibration(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            AutoCalibration();
            return null;
        }

        /// <summary>
        /// Arms external start on the system, then busy-waits without sleeping until the first
        /// device reports ExternalStartArmed. Only device 0 is checked. A system must be present.
        /// </summary>
        public static void EnableExternalStart()
        {
            try
            {
                TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
                sys.ExtStart();
                int start = Environment.TickCount;
                while (!sys.Devices[0].Status.ExternalStartArmed)
                {
                    // Subtracting TickCount values gives the elapsed milliseconds even when the
                    // counter wraps around. Once 5000 ms have passed, a localized timeout
                    // exception is raised.
                    if (Environment.TickCount - start > 5000)
                        throw new Exception(FormulaEditor.TimeoutExternalStartCouldNotBeSet);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static IpValue EnableExternalStart(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            EnableExternalStart();
            return null;
        }

        public static void DisableExternalStart()
        {
            // With no system connected there is nothing to disarm, so the call quietly returns.
            if (TpcSystemHolder.TheTpcSystem == null) return;
            try
            {
                TpcSystemHolder.TheTpcSystem.ExtStop();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static IpValue DisableExternalStart(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            DisableExternalStart();
            return null;
        }

        public static IpValue Beep(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Solrilor.Mathematic.Formulas.Beep();
            return null;
        }

        /// <summary>
        /// Runs a batch file with the arguments in args[1]. The optional third argument is a
        /// timeout in seconds, so 30 becomes 30000 ms; when it is absent, -1 is passed. The date
        /// flag defaults to true and the window flag to false. On failure the script gets the
        /// returned text, and on success it gets NaN.
        /// </summary>
        public static IpValue CallBatch(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            string fileName = args[0].StringValue;
            string args2 = args[1].StringValue;

            int timeOut = args.Length >= 3 ? 1000 * (int)args[2].DoubleValue : -1;
            bool date = args.Length >= 4 ? args[3].BoolValue : true; 
            bool displayWindow = args.Length >= 5 ? args[4].BoolValue : false;
            bool success;
            String res = Formulas.CallBatch(fileName, args2, displayWindow , timeOut, date, out success);
            if (success == false) return new IpValue(res);
            return new IpValue(double.NaN);
        }

        /// <summary>
        /// Quits the TransPC application
        /// </summary>
        public static void QuitApplication(IIpContext ctx)
        {
            // Resolves the editor service from the context's service provider and casts it
            // directly to IExternFormulaEditor.
            IExternFormulaEditor editService = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
            editService.QuitApplication();
        }

        public static IpValue QuitApplication(IIpContext ctx,String AssingmentVar, IpValue[] args)
        {
            Functions.QuitApplication(ctx);
            return null;
        }

        public static IpValue GetTriggerStatus(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            // With no argument, the result combines every cluster in use. With one argument, it
            // reports only the cluster with that number.
            if (args.Length == 0)
            {
                return GetAnyTriggerStatus();
            }
            else
            {
                int arg1 = args[0].IntValue;
                return GetTriggerStatusOfCluster(arg1);
            }
        }

        /// <summary>
        /// Counts the trigger states of clusters that are waiting on a trigger and skips the rest.
        /// The result is 2 when failures strictly outnumber both other counts and 1 when fired
        /// triggers do, otherwise 0 if any cluster is still waiting, otherwise NaN.
        /// </summary>
        private static IpValue GetAnyTriggerStatus()
        {
            int nrWaiting = 0;
            int nrOK = 0;
            int nrNOTOK = 0;
            IList<int> clNrs = TpcSystemHolder.TheTpcSystem.GetClusterNrsInUse();
            foreach (int clNr in clNrs)
            {
                RecordingStatus rStatus = TpcSystemHolder.TheTpcSystem.GetRecordingStatusOfCluster(clNr);
                if (rStatus == null) continue;
                if (rStatus.RecordingState != Enums.RecordingState.WaitingOnTrigger) continue;
                switch (rStatus.TriggerState)
                {
                    case Enums.TriggerState.NotFired: nrWaiting++ ; break;
                    case Enums.TriggerState.Fired: nrOK++ ; break;
                    case Enums.TriggerState.Failed: nrNOTOK++ ; break;
                    default: break;
                }
            }
            // Ties fall through. For example, with 2 failed, 2 fired and 0 waiting, neither strict
            // comparison holds and no cluster is waiting, so the result is NaN. With 1 fired and 1
            // waiting, the result is 0.
            if (nrNOTOK > 0 && nrNOTOK > nrOK && nrNOTOK > nrWaiting) return new IpValue(2.0);
            if (nrOK > 0 && nrOK > nrNOTOK && nrOK > nrWaiting) return new IpValue(1.0);
            if (nrWaiting > 0) return new IpValue(0.0);
            return new IpValue(double.NaN);
        }

        private static IpValue GetTriggerStatusOfCluster(int clNr)
        {
            // Only the first board assigned to the cluster is read, and it stands for the whole
            // cluster.
            IList<Board> boards = TpcSystemHolder.TheTpcSystem.GetBoardsWithClusterNr(clNr);
            if (boards.Count > 0)
            {
                Board b = boards[0];
                Enums.TriggerState tState = b.RecordingStatus.TriggerState;
                if (b.RecordingStatus.RecordingState != Enums.RecordingState.WaitingOnTrigger) return new IpValue(double.NaN);
                // Returns the numeric value of the TriggerState enum member, and only while the
                // board is waiting on a trigger. Any other recording state gives NaN.
                return new IpValue((double)tState);
            }
            return new IpValue(double.NaN);
        }

        /// <summary>
        /// Builds a dictionary with the health flag, whether any data has been recorded, and the
        /// measurement number and start time, then converts it to an IpValue. With no system or no
        /// status, an empty dictionary is returned.
        /// </summary>
        public static IpValue GetSystemStatus(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            Dictionary<Object, IpValue> res = new Dictionary<Object, IpValue>();
            if (sys == null) return (IpValue)res;
            SystemStatus status = sys.Status;
            if (status == null) return (IpValue)res;
            res.Add("allDevicesHealthy", (IpValue)status.AreAllDevicesOk);
            // Reuses the same scan of recorded blocks that WaitForData uses, so this key reads
            // true once any input holds a block.
            res.Add("hasMeasurement", (IpValue)CheckForData(sys));
            res.Add("measurementNumber", (IpValue)status.MeasurementNumber);
            res.Add("measurementStartTime", (IpValue)status.MeasurementStartTime);
            return (IpValue)res;
            }
       }
}
