using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Stubs.UpdateServer;
using Xunit;

namespace Solrilor.Tests
{
    public class UpdateInstallerTests
    {
        const string Exe = "Solrilor.UpdateInstaller.exe";

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void DownloadsThePackageAndInstallsItsFiles()
        {
            string serverFolder = TestPaths.NewTempDirectory();
            using (ZipArchive zip = ZipFile.Open(Path.Combine(serverFolder, "App.zip"), ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("lib/readme.txt").Open()))
                    writer.Write("version 2");
            string applicationPath = TestPaths.NewTempDirectory();
            File.WriteAllText(Path.Combine(applicationPath, "old.txt"), "kept");

            using (var server = new UpdateServerHost(FreePort(), serverFolder))
            {
                server.Start();
                TestPaths.RunProgram(Exe, "version=2.0.0.0 updateType=mandatory \"description=New things\" downloadUrl=" + server.BaseUrl +
                    "files/App.zip applicationPath=" + applicationPath + " applicationExecutable=");
            }

            Assert.Equal("version 2", File.ReadAllText(Path.Combine(applicationPath, "lib", "readme.txt")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(applicationPath, "old.txt")));
        }

        [Fact]
        public void ReadConfigThenUpdateConfigMovesTheValuesToTheOtherConfig()
        {
            const string config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections><section name=""applicationSettings"" type=""Solrilor.Utils.ApplicationSettingsSection, Solrilor.Utils"" /></configSections>
  <applicationSettings><website url=""SITE"" /><updateServer url=""URL"" /></applicationSettings>
</configuration>";
            string oldExe = Path.Combine(TestPaths.NewTempDirectory(), "App.exe"), newExe = Path.Combine(TestPaths.NewTempDirectory(), "App.exe");
            foreach (string exe in new[] { oldExe, newExe })
                File.WriteAllBytes(exe, new byte[0]);
            File.WriteAllText(oldExe + ".config", config.Replace("URL", "http://127.0.0.1:9191/").Replace("SITE", "http://old.test"));
            File.WriteAllText(newExe + ".config", config.Replace("URL", "http://127.0.0.1:8085/").Replace("SITE", "http://new.test"));

            TestPaths.RunProgram(Exe, "readConfig=" + oldExe);
            TestPaths.RunProgram(Exe, "updateConfig=" + newExe);

            Assert.Contains("http://127.0.0.1:9191/", File.ReadAllText(newExe + ".config"));
            // The website is not carried over (Override(false)): New keeps its own.
            Assert.Contains("http://new.test", File.ReadAllText(newExe + ".config"));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "UpdateInstaller_ReadConfig.xml")));
        }

        [Fact]
        public void UnknownUpdateTypeShowsTheExceptionInAMessageBox()
        {
            MethodInfo main = Assembly.LoadFrom(Path.Combine(TestPaths.BinDirectory, Exe))
                .GetType("Solrilor.UpdateInstaller.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var thread = new Thread(() => main.Invoke(null, new object[] { new[] { "updateType=weekly" } }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Form box = null;
            for (int i = 0; i < 100 && box == null; i++)
            {
                Thread.Sleep(100);
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            }
            Assert.NotNull(box);
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke(box.Close);
            Assert.True(thread.Join(10000));
            Assert.Contains("ArgumentException", text);
            Assert.Contains("weekly", text);
        }
    }
}
