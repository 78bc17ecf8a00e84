using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Solrilor.Utils
{
    /// <summary>
    /// Process level helpers: DPI awareness, bitness, opening documents and links, running batch
    /// files and the message beep.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Sounds of MessageBeep.
        /// </summary>
        public enum BeepType : uint
        {
            /// <summary>The simple beep of the speaker.</summary>
            SimpleBeep = 0xFFFFFFFF,
        }

        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        private static extern bool User32MessageBeep(uint type);

        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// Tells Windows that the program scales itself, so its windows are not stretched. Other
        /// systems have no such setting.
        /// </summary>
        public static void SetDPIAware()
        {
            if (IsWindows)
                SetProcessDPIAware();
        }

        public static bool Is64BitProcess()
        {
            return Environment.Is64BitProcess;
        }

        /// <summary>
        /// Opens a file, folder or web address with the program the system has for it.
        /// </summary>
        public static void Open(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Shows the folder in the file manager.
        /// </summary>
        public static void OpenExplorer(string path)
        {
            Open(path);
        }

        /// <summary>
        /// Plays the beep; where user32 is missing the console bell stands in.
        /// </summary>
        public static void MessageBeep(BeepType type)
        {
            if (IsWindows)
                User32MessageBeep((uint)type);
            else
                Console.Beep();
        }

        /// <summary>
        /// Starts the batch file or document with the program the system has for it and does not
        /// wait for it.
        /// </summary>
        public static string CallBatch(string command, string arguments)
        {
            Process process;
            bool error;
            return CallBatch(command, arguments, true, -1, true, false, out process, out error);
        }

        /// <summary>
        /// Runs command with arguments in its own folder. With a timeout (ms, -1 for none) it
        /// waits at most that long; without one and not parallel it waits for the end and returns
        /// what the command wrote to standard output (which needs useShellExecute false).
        /// Otherwise it returns "". error is true when the command could not be started; the text
        /// returned then is the reason.
        /// </summary>
        public static string CallBatch(string command, string arguments, bool callProcessParallel, int timeout_ms, bool useShellExecute, bool showWindow, out Process process, out bool error)
        {
            process = new Process();
            process.StartInfo.FileName = command;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(command);
            process.StartInfo.RedirectStandardOutput = !useShellExecute;
            process.StartInfo.UseShellExecute = useShellExecute;
            process.StartInfo.CreateNoWindow = !showWindow;
            process.EnableRaisingEvents = true;
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                error = true;
                return ex.Message;
            }
            error = false;

            if (timeout_ms >= 0)
            {
                process.WaitForExit(timeout_ms);
            }
            else if (!callProcessParallel)
            {
                string output = useShellExecute ? "" : process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
            return "";
        }
    }
}
