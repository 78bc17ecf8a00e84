using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.UserInterface;
using Xunit;
using AdditionalSetting = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.AdditionalSetting;
using Device = Solrilor.TransPC.Devices.Api2.Device;
using DeviceInformation = Solrilor.NetworkTpcFinder.DeviceInformation;
using FinderEnvironment = Solrilor.NetworkTpcFinder.FinderEnvironment;
using Setting = Solrilor.NetworkTpcFinder.Setting;
using TpcSettings = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.TpcSettings;

namespace Solrilor.Tests
{
    /// <summary>
    /// 039's Api2 as the program joins it: a TransPCSystem held by TpcSystemHolder, connected by URL
    /// to the simulated recorders of bin/libTpcAccess.so (2 boards of 4 inputs; input n carries a
    /// sine of (n + 1) kHz and (n + 1) * 0.5 V). Each test uses a recorder port of its own.
    /// </summary>
    public class TransPCDevicesTests
    {
        internal static TransPCSystem Connect(params string[] urls)
        {
            var system = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = system;
            foreach (string url in urls)
                system.Urls.Add(url);
            return system;
        }

        /// <summary>
        /// Runs the action on the message loop thread that ControlsTests starts for the forms of all
        /// tests: Mono's WinForms takes the first thread that touches it for all posted completions,
        /// so every test form has to live on that one thread.
        /// </summary>
        internal static void OnUiThread(Action action)
        {
            try
            {
                typeof(ControlsTests).GetMethod("Ui", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { action });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Release(TransPCSystem system)
        {
            system.Dispose();
            TpcSystemHolder.TheTpcSystem = null;
        }

        [Fact]
        public void ConnectByUrl_ListsDevicesBoardsAndInputs()
        {
            TransPCSystem system = Connect("127.0.0.1:10030", "recorder.invalid:10010");
            try
            {
                Assert.Equal(2, system.Devices.Count);
                Device device = system.Find("127.0.0.1:10030").Single();
                Assert.Equal(("TPC-SIM-10030", true, DeviceCurrentState.OK), (device.Info.DeviceName, device.Info.IsSimulatedHardware, device.Status.DeviceCurrentState));
                Assert.Equal(new[] { 'A', 'B' }, device.Boards.Select(b => b.BoardAddress));
                Board board = device.Boards['B'];
                Assert.Equal((4, 20000000, 16), (board.Inputs.Count, board.Info.MaximumSampleRate, board.Inputs[3].Info.AdcResolutionInBits));
                Assert.Equal(8, system.GetAllInputs().Length);

                // A recorder not on this machine is listed with its error and without boards.
                Device lost = system.Find("recorder.invalid:10010").Single();
                Assert.Equal((DeviceCurrentState.Error, 0), (lost.Status.DeviceCurrentState, lost.Boards.Count));

                system.RemoveDevice(lost);
                Assert.Equal(new[] { "127.0.0.1:10030" }, system.Devices.Select(d => d.Url));
            }
            finally
            {
                Release(system);
            }
        }

        [Fact]
        public void SettingsAreWrittenAndReadBack_RefusedValueGivesTheApiError()
        {
            TransPCSystem system = Connect("127.0.0.1:10031");
            try
            {
                Board board = system.Devices[0].Boards['A'];
                board.TimeBaseSettings.TimeBaseMode = TimeBaseMode.Blocks;
                board.TimeBaseSettings.SamplingFrequency = 300e3;
                Input input = board.Inputs[2];
                input.AmplifierSettings.RangeVolt = 5;
                input.TriggerSettings.TriggerMode = TriggerMode.AbsolutLevelA;
                input.TriggerSettings.LevelA = 25;

                // The recorder takes the next rate it has (its 20 MHz clock divided by a whole number).
                Assert.Equal((TimeBaseMode.Blocks, 20e6 / 66), (board.TimeBaseSettings.TimeBaseMode, board.TimeBaseSettings.SamplingFrequency));
                Assert.Equal((5.0, TriggerMode.AbsolutLevelA, 25.0), (input.AmplifierSettings.RangeVolt, input.TriggerSettings.TriggerMode, input.TriggerSettings.LevelA));
                Assert.Equal(10.0, board.Inputs[3].AmplifierSettings.RangeVolt);

                var refused = Assert.Throws<TransPCException>(() => { input.AmplifierSettings.RangeVolt = 100; });
                Assert.Equal(ErrorCode.InvalidOperation, refused.ErrorCode);
                Assert.Equal(5.0, input.AmplifierSettings.RangeVolt);
            }
            finally
            {
                Release(system);
            }
        }

        [Fact]
        public void Recording_StatusCallbacksTriggerEndAndTheDataOfTwoInputs()
        {
            TransPCSystem system = Connect("127.0.0.1:10032");
            var armed = new ManualResetEventSlim();
            var stopped = new ManualResetEventSlim();
            int newMeasurements = 0;
            system.NewMeasurementStarted += (s, e) => newMeasurements++;
            system.RecordingStatusChanged += (s, e) =>
            {
                if (system.GetRecordingStatusOfCluster(1).RecordingState == RecordingState.Armed)
                    armed.Set();
            };
            EventHandler onStopped = (s, e) => stopped.Set();
            TpcSystemHolder.MeasurementStopped += onStopped;
            try
            {
                Device device = system.Devices[0];
                foreach (Board board in device.Boards)
                {
                    board.TimeBaseSettings.TimeBaseMode = TimeBaseMode.Blocks;
                    board.TimeBaseSettings.SamplingFrequency = 1e6;
                    board.TimeBaseSettings.BlkBlockLength = 2000;
                    board.TimeBaseSettings.BlkTriggerDelay = -25;
                }
                // As the control panel reads them: range 20 V with 25 % of it below zero is -5 .. 15 V.
                device.Boards['B'].Inputs[2].AmplifierSettings.RangeVolt = 20;
                device.Boards['B'].Inputs[2].AmplifierSettings.OffsetPercent = 25;

                system.StartMeasurement();
                Assert.True(armed.Wait(5000));
                Assert.True(system.IsRecording());
                Assert.True(system.SoftwareTrigger());
                Assert.True(stopped.Wait(5000));
                Assert.False(system.IsRecording());
                Assert.Equal(1, newMeasurements);

                foreach (var (board, inputNr, frequency, amplitude) in new[] { ('A', 1, 2000.0, 1.0), ('B', 2, 7000.0, 3.5) })
                {
                    Input input = device.Boards[board].Inputs[inputNr];
                    RecordedDataBlock block = input.RecordedBlocks.Single();
                    TMetaData time = block.TMetaData;
                    Assert.Equal((2000L, 500L, 1e6), (time.BlockLength, time.TriggerSample, time.SampleRateHertz));
                    double lsb = block.YMetaData.BinToVoltFactor;
                    AmplifierSettings settings = input.PreviousAmplifierSettings;
                    Assert.Equal((settings.RangeVolt / 65535, -settings.OffsetPercent / 100 * settings.RangeVolt), (lsb, block.YMetaData.BinToVoltConstant));

                    double[] data = block.GetData(DataType.Scaled);
                    Assert.Equal(2000, data.Length);
                    for (int k = 0; k < data.Length; k++)
                    {
                        double t = time.TriggerTimeSeconds + (k - time.TriggerSample) / time.SampleRateHertz;
                        Assert.InRange(data[k] - amplitude * Math.Sin(2 * Math.PI * frequency * t), -lsb, lsb);
                    }
                }
            }
            finally
            {
                TpcSystemHolder.MeasurementStopped -= onStopped;
                Release(system);
            }
        }

        [Fact]
        public void HardwareSettingsFile_SavedAndLoadedBack_RefusedValueLeavesTheDeviceAsItWas()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "hw.tps.xml");
            TransPCSystem system = Connect("127.0.0.1:10033");
            TpcSettings loaded = null;
            system.SettingsLoaded += s => loaded = s;
            try
            {
                Board board = system.Devices[0].Boards['A'];
                board.TimeBaseSettings.SamplingFrequency = 2e6;
                board.Inputs[1].AmplifierSettings.RangeVolt = 2;
                board.Inputs[1].Name = "Pressure";
                system.SaveConfiguration(path, system.GetConfiguration(new[] { new AdditionalSetting("TriggerLevelsPhysicalUnit", "True") }.ToList()));
                string xml = File.ReadAllText(path);
                Assert.Contains("Name=\"SamplingFrequency\" Value=\"2000000\"", xml);
                Assert.Contains("Name=\"Range\" Value=\"2\"", xml);
                Assert.Contains("Value=\"Pressure\"", xml);

                board.TimeBaseSettings.SamplingFrequency = 10e3;
                board.Inputs[1].AmplifierSettings.RangeVolt = 20;
                board.Inputs[1].Name = "Other";
                Assert.True(system.LoadConfiguration(path));
                Assert.Equal((2e6, 2.0, "Pressure"), (board.TimeBaseSettings.SamplingFrequency, board.Inputs[1].AmplifierSettings.RangeVolt, board.Inputs[1].Name));
                Assert.Equal("True", loaded.AdditionalSettings.Single().Value);

                // One refused value cancels the whole set.
                File.WriteAllText(path, xml.Replace("Name=\"Range\" Value=\"2\"", "Name=\"Range\" Value=\"99\"").Replace("Value=\"2000000\"", "Value=\"5000\""));
                Assert.Equal(ErrorCode.InvalidOperation, Assert.Throws<TransPCException>(() => system.LoadConfiguration(path)).ErrorCode);
                Assert.Equal(2e6, board.TimeBaseSettings.SamplingFrequency);
            }
            finally
            {
                Release(system);
            }
        }

        [Fact]
        public void DeviceFinderDialog_SearchesLoopback_ListsTheRecorderAndConnects()
        {
            string configHome = TestPaths.NewTempDirectory();
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Process responder = Process.Start(new ProcessStartInfo(Path.Combine(TestPaths.BinDirectory, "tpcaccess-responder"), "10034") { UseShellExecute = false });
            TransPCSystem system = Connect();
            try
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                // An address the search's socket cannot send to (as the limited broadcast on Linux) is skipped.
                File.WriteAllText(Path.Combine(Solrilor.Utils.ApplicationInfo.ApplicationDataPath, FinderEnvironment.SettingFile),
                    "<TpcFinderSetting><SearchAddress><string>::1</string><string>127.0.0.1</string></SearchAddress></TpcFinderSetting>");
                Setting.LoadSetting();
                OnUiThread(() =>
                {
                    using (var dialog = new DeviceFinderDialog())
                    {
                        dialog.Show();
                        var finder = dialog.Controls.OfType<FinderUserControl>().Single();
                        Node node = null;
                        for (int i = 0; i < 500 && node == null; i++)
                        {
                            Application.DoEvents();
                            Thread.Sleep(20);
                            node = finder.Table.Nodes.Cast<Node>().FirstOrDefault(n => (n.BindableModelValue as DeviceInformation)?.DeviceAddress == "127.0.0.1:10034");
                        }
                        Assert.NotNull(node);
                        Assert.Equal("TPC-SIM-10034", ((DeviceInformation)node.BindableModelValue).DeviceName);

                        finder.Table.SelectedNodes.Add(node);
                        ((Button)typeof(FinderUserControl).GetField("btConnect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(finder)).PerformClick();
                        Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    }
                });
                Assert.Equal("TPC-SIM-10034", system.Devices.Single().Info.DeviceName);
            }
            finally
            {
                if (!responder.HasExited)
                    responder.Kill();
                responder.WaitForExit();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Setting.Settings = new Setting.TpcFinderSetting();
                Release(system);
            }
        }
    }
}
