using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Solrilor.Tests
{
    public class RegisterAssembliesTests
    {
        static string Run(string exe)
        {
            string stubs = Path.Combine(TestPaths.BinDirectory, "..", "stubs");
            return TestPaths.RunProgram(exe, "", info =>
            {
                info.WorkingDirectory = TestPaths.BinDirectory;
                info.EnvironmentVariables["PATH"] = Path.Combine(stubs, "cmd") + ":" + Path.Combine(stubs, "regasm") + ":" + info.EnvironmentVariables["PATH"];
            });
        }

        [Fact]
        public void RegisterThenUnregisterTheRemotingClient()
        {
            const string clsid = @"CLSID\{75A0969F-F9C2-4E50-83B8-07231E312A0A}";

            string output = Run("RegisterAssemblies.exe");
            Assert.Contains("Registered Solrilor.TranAX.Remoting.TranAXRemoting", output);
            using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(clsid + @"\InprocServer32"))
                Assert.EndsWith("/Solrilor.TranAX.Remoting.dll", (string)server.GetValue("CodeBase"));

            output = Run("UnregisterAssemblies.exe");
            Assert.Contains("Types un-registered successfully", output);
            Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid));
        }
    }
}
