using System;
using System.IO;
using System.Threading;
using Solrilor.GlobalRecordingLogs;
using Solrilor.HdfFiles;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// 020: the user's recording log for the current measurement, kept in the application data
    /// folder and started anew (after a backup) when the recorder starts a new measurement.
    /// </summary>
    public class GlobalRecordingLogsTests
    {
        [Fact]
        public void RecordingLog_SavedThenBackedUpAndClearedOnNewMeasurement()
        {
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestPaths.NewTempDirectory());
            TransPCSystem system = TransPCDevicesTests.Connect("127.0.0.1:10040");
            var cleared = new ManualResetEventSlim();
            EventHandler onChanged = (s, e) => { if (GlobalRecordingLogHolder.RecordingLogEntries.Count == 0) cleared.Set(); };
            try
            {
                string folder = ApplicationInfo.ApplicationDataPath;
                GlobalRecordingLogHolder.RecordingLogEntries.Add(new RecordingLogEntry(new DateTime(2024, 5, 2, 10, 0, 0), "Valve V3 opened"));
                GlobalRecordingLogHolder.SaveLog();
                Assert.Contains("Valve V3 opened", File.ReadAllText(Path.Combine(folder, "RecordingLog.xml")));
                Assert.Contains("Valve V3 opened", File.ReadAllText(Path.Combine(folder, "heap_.xml")));

                // Kept: the saved log is read back while no newer measurement exists.
                GlobalRecordingLogHolder.RestoreLog();
                Assert.Equal("Valve V3 opened", Assert.Single(GlobalRecordingLogHolder.RecordingLogEntries).Text);

                GlobalRecordingLogHolder.LogChanged += onChanged;
                system.StartMeasurement();
                Assert.True(cleared.Wait(5000));
                system.AbortMeasurement();

                Assert.Empty(GlobalRecordingLogHolder.TheLog.RecordingLogEntries);
                Assert.Contains("Valve V3 opened", File.ReadAllText(Path.Combine(folder, "heap_0.xml")));
                Assert.DoesNotContain("Valve V3 opened", File.ReadAllText(Path.Combine(folder, "RecordingLog.xml")));
                Assert.Equal(system.Status.MeasurementStartTime, GlobalRecordingLogHolder.MeasurementStartTime);
            }
            finally
            {
                GlobalRecordingLogHolder.LogChanged -= onChanged;
                TransPCDevicesTests.Release(system);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            }
        }
    }
}
