using System;
using System.Diagnostics;
using System.IO;

namespace UnregisterAssemblies {
    class Program {
        static void Main(string[] args) {
            Process process;
            // "/C" makes cmd run regasm and then exit. With a negative timeout and
            // callProcessParallel false, this call waits for the exit and prints whatever regasm
            // wrote to standard output.
            Console.WriteLine(CallBatch("cmd", "/C regasm /u Solrilor.TranAX.Remoting.dll ", false, -1, false, false, out process));
            Console.WriteLine("Press any key...");
            Console.ReadLine();
        }

        /// <summary>
        /// Execute a command and optionally wait for exit.
        /// The command may be any file with extension mapped to a Windows tool in registry.
        /// The working directory is set automatically to the executable's directory.
        /// </summary>
        /// <param name="command">path and filename. filename may be just a filename if its in the search path directories.</param>
        /// <param name="arguments">arguments for commad. Arguments containing spaces must be quoted.</param>
        /// <param name="callProcessParallel">true, Don't wait for command exit, false, wait for command exit and return standart output.</param>
        /// <param name="timeout_ms">
        /// If not negative, the method waits at most timeout_ms milliseconds for the command to exit and returns an empty string.</param>
        /// <param name="useShellExecute">true: Exec cmd via DOS shell.</param>
        /// <param name="showWindow">
        /// true: Show DOS window.
        /// </param>
        /// <param name="process">The started process.</param>
		/// <returns>if callProcessParallel is false and timeout_ms is negative the output of the called command else a empty string</returns>
        private static string CallBatch(string command, string arguments, bool callProcessParallel, int timeout_ms, bool useShellExecute, bool showWindow, out Process process) {
            string FullCommandPath = command;
            string FullArguments = arguments;

            process = new Process();
            process.StartInfo.FileName = FullCommandPath;
            process.StartInfo.Arguments = FullArguments;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(command);

            // Do not redirect streams with UseShellExecute, otherwise you get a exception: Thrown: "Cannot redirect the standard input of a process when UseShellExecute is true"
            process.StartInfo.RedirectStandardOutput = ! useShellExecute;

            // Batch or program?
            process.StartInfo.UseShellExecute = useShellExecute;

            // Show a DOS window?
            process.StartInfo.CreateNoWindow = !showWindow;

            // event Exited can only execute if parameter EnableRaisingEvents is setted to true!
            process.EnableRaisingEvents = true;

            // Start throws if the command cannot be found or launched, and no exception is caught
            // here.
            process.Start();


            // Wait for cmd process exit and return its output.
            if (timeout_ms >= 0 ) {
                // With a timeout the output is never read, so the caller gets an empty string
                // whether or not the command exited within timeout_ms.
                process.WaitForExit(timeout_ms);                        // Let the current thread wait timeout_ms ms
            } else if (! callProcessParallel) {                         // Default
                // This read is only valid when RedirectStandardOutput is true, so this branch
                // expects useShellExecute to be false.
                string output = process.StandardOutput.ReadToEnd();     // read string of DOS output
                process.WaitForExit();                                  // Let the current thread wait till the executed command exits
                return output;                                          // return string of DOS output
            }

            // Reached when the command runs in parallel or under a timeout. The process is still
            // returned through the out parameter, so the caller can wait on it or inspect it.
            return "";
        }
    }
}
