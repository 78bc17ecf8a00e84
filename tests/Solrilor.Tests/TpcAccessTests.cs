using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess.Structs;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// The TpcAccess C API called as 039's Connectors/TpcAccess does, against the simulated recorders of
    /// bin/libTpcAccess.so. Each test uses its own recorder port, since a recorder keeps its settings.
    /// </summary>
    public class TpcAccessTests
    {
        static int Connect(string url, out int device, out ErrorCode connected)
        {
            Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_NewSystem(out int system));
            NativeMethods.TPC_BeginSystemDefinitionSystem(system);
            Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_AddDeviceSystemEx(system, url, 5000, 5000, out device));
            connected = NativeMethods.TPC_EndSystemDefinitionSystem(system, 5000);
            return system;
        }

        static ErrorCode Set(int device, int board, int input, Parameter parameter, double value) =>
            NativeMethods.TPC_SetParameter(device, board, input, parameter, value);

        static double Get(int device, int board, int input, Parameter parameter)
        {
            Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetParameter(device, board, input, parameter, out double value));
            return value;
        }

        static TPC_DeviceStatus Status(int device)
        {
            int size = Marshal.SizeOf(typeof(TPC_DeviceStatus));
            IntPtr ptr = Marshal.AllocCoTaskMem(size);
            try
            {
                Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetDeviceStatus(device, ptr, size));
                return (TPC_DeviceStatus)Marshal.PtrToStructure(ptr, typeof(TPC_DeviceStatus));
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }
        }

        [Fact]
        public void SystemWithOneRecorderListsItsBoardsAndInputs()
        {
            int system = Connect("127.0.0.1:10010", out int device, out ErrorCode connected);
            IntPtr ptr = Marshal.AllocCoTaskMem(288);
            try
            {
                Assert.Equal(ErrorCode.NOERROR, connected);
                NativeMethods.TPC_NumDevicesSystem(system, out int count);
                var url = new StringBuilder(200);
                NativeMethods.TPC_GetDeviceUrlSystem(system, 0, url, url.Capacity);
                Assert.Equal((1, "127.0.0.1:10010"), (count, url.ToString()));

                Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetDeviceInfo(device, ptr, 288));
                var info = (TPC_DeviceInfo)Marshal.PtrToStructure(ptr, typeof(TPC_DeviceInfo));
                Assert.Equal(("TPC-SIM-10010", 0x3, 10010), (info.deviceName, info.installedBoards, info.serverPort1));

                var board = new TPC_BoardInfo();
                Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetBoardInfo(device, 1, ref board, Marshal.SizeOf(typeof(TPC_BoardInfo))));
                Assert.Equal((4, 20e6, 2024), (board.numberOfInputs, board.maxSpeed, board.lastUserCalibration.year));
                var input = new TPC_InputInfo();
                Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetInputInfo(device, 1, 3, ref input, Marshal.SizeOf(typeof(TPC_InputInfo))));
                Assert.Equal(16, input.adcResolution);
                Assert.Contains(10.0, input.inputRanges);
                Assert.Equal(ErrorCode.InvalidOperation, NativeMethods.TPC_GetBoardInfo(device, 2, ref board, Marshal.SizeOf(typeof(TPC_BoardInfo))));
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
                NativeMethods.TPC_DeleteSystem(system);
            }
        }

        [Fact]
        public void RecorderNotOnThisMachineIsNotReached()
        {
            int system = Connect("recorder.invalid:10010", out int device, out ErrorCode connected);
            Assert.Equal(ErrorCode.RemoteDeviceNotAvailable, connected);
            Assert.Equal(ErrorCode.CommunicationsError, NativeMethods.TPC_GetParameter(device, 0, 0, Parameter.RangeVolt, out _));
            NativeMethods.TPC_DeleteSystem(system);
        }

        [Fact]
        public void ParametersFollowTheirRules()
        {
            int system = Connect("127.0.0.1:10011", out int device, out _);
            try
            {
                // An input range belongs to its input, the time base to the whole board.
                Assert.Equal(ErrorCode.NOERROR, Set(device, 0, 2, Parameter.RangeVolt, 5));
                Assert.Equal((5.0, 10.0), (Get(device, 0, 2, Parameter.RangeVolt), Get(device, 0, 3, Parameter.RangeVolt)));
                // Rates are the 20 MHz clock divided by a whole number, the next one at or above.
                Assert.Equal(ErrorCode.NOERROR, Set(device, 0, 0, Parameter.tbSamplingFrequency, 300e3));
                Assert.Equal(20e6 / 66, Get(device, 0, 3, Parameter.Frequency));

                Assert.Equal(ErrorCode.InvalidOperation, Set(device, 0, 2, Parameter.RangeVolt, 100));
                Assert.Equal(ErrorCode.InvalidOperation, Set(device, 0, 0, Parameter.tbTimeBaseMode, 5));
                Assert.Equal(ErrorCode.InvalidOperation, Set(device, 0, 0, Parameter.tbTriggerDelay, -150));
                Assert.Equal(ErrorCode.UnsupportedParameter, Set(device, 0, 0, (Parameter)999, 1));
                Assert.Equal(5.0, Get(device, 0, 2, Parameter.RangeVolt));
            }
            finally
            {
                NativeMethods.TPC_DeleteSystem(system);
            }
        }

        [Fact]
        public void TriggeredBlockHoldsTheSineOfEachInput()
        {
            int system = Connect("127.0.0.1:10012", out int device, out _);
            var stopped = new ManualResetEventSlim();
            var states = new List<RecordingState>();
            TPC_StatusCallbackFunc callback = (userData, deviceIndex, nativeStatus) =>
            {
                var status = (TPC_DeviceStatus)Marshal.PtrToStructure(nativeStatus, typeof(TPC_DeviceStatus));
                lock (states)
                    states.Add(status.boards[0].recordingState);
                if (deviceIndex == device && status.boards[0].recordingState == RecordingState.Stopped)
                    stopped.Set();
            };
            try
            {
                for (int board = 0; board < 2; board++)
                {
                    Set(device, board, 0, Parameter.tbTimeBaseMode, (int)TimeBaseMode.Blocks);
                    Set(device, board, 0, Parameter.tbSamplingFrequency, 1e6);
                    Set(device, board, 0, Parameter.tbBlockLength, 2000);
                    Set(device, board, 0, Parameter.tbTriggerDelay, -25);
                }
                Set(device, 1, 2, Parameter.RangeVolt, 20);
                NativeMethods.TPC_SetStatusCallbackSystem(system, callback, IntPtr.Zero);

                Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_ExecuteSystemCommandSystem(system, TPC_SystemCommand.StartMeasurement));
                Assert.Equal(ErrorCode.InvalidOperation, Set(device, 0, 0, Parameter.tbBlockLength, 1000));
                Thread.Sleep(100);
                Assert.Equal(RecordingState.Armed, Status(device).boards[0].recordingState);
                Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_ExecuteSystemCommandSystem(system, TPC_SystemCommand.SoftwareTrigger));
                Assert.True(stopped.Wait(5000));
                lock (states)
                    Assert.Contains(RecordingState.Armed, states);

                int measurement = Status(device).measurementNumber;
                // Input n (board * 4 + input) carries (n + 1) kHz at (n + 1) * 0.5 V.
                foreach (var (board, input, frequency, amplitude, range) in new[] { (0, 1, 2000.0, 1.0, 10.0), (1, 2, 7000.0, 3.5, 20.0) })
                {
                    var time = new TPC_TMetaData();
                    Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetTMetaData(device, board, 0, measurement, ref time, Marshal.SizeOf(typeof(TPC_TMetaData))));
                    Assert.Equal((2000L, 500L, 1e6), (time.blockLength, time.triggerSample, time.sampleRate));
                    var amplitudeMeta = new TPC_YMetaData();
                    Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetYMetaData(device, board, input, measurement, ref amplitudeMeta, Marshal.SizeOf(typeof(TPC_YMetaData))));
                    double lsb = amplitudeMeta.binToVoltFactor;
                    Assert.Equal(range / 65535, lsb, 12);

                    var data = new double[2000];
                    GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    try
                    {
                        Assert.Equal(ErrorCode.NOERROR, NativeMethods.TPC_GetData(device, board, input, 0, measurement, 0, data.Length, handle.AddrOfPinnedObject()));
                    }
                    finally
                    {
                        handle.Free();
                    }
                    for (int k = 0; k < data.Length; k++)
                    {
                        double t = time.triggerTime * 1e-12 + (k - time.triggerSample) / time.sampleRate;
                        Assert.InRange(data[k] - amplitude * Math.Sin(2 * Math.PI * frequency * t), -lsb, lsb);
                    }
                }
            }
            finally
            {
                NativeMethods.TPC_SetStatusCallbackSystem(system, null, IntPtr.Zero);
                NativeMethods.TPC_DeleteSystem(system);
                GC.KeepAlive(callback);
            }
        }
    }
}
