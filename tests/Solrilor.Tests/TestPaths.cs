using System;
using System.Diagnostics;
using System.IO;

namespace Solrilor.Tests
{
    /// <summary>
    /// Where the installed programs are (bin/, where the parts are loaded from), a fresh temp
    /// folder, and a program started the way a user starts it.
    /// </summary>
    internal static class TestPaths
    {
        public static string BinDirectory => Path.GetDirectoryName(typeof(Solrilor.Utils.ApplicationInfo).Assembly.Location);

        public static string NewTempDirectory()
        {
            string path = Path.Combine(Path.GetTempPath(), "solrilor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Runs bin/exeName under mono and returns its standard output.</summary>
        public static string RunProgram(string exeName, string arguments, Action<ProcessStartInfo> setup = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDirectory, exeName) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            setup?.Invoke(info);
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit(60000);
                return output;
            }
        }
    }
}
