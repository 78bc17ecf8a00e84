/*
 * Runs regasm through cmd to register an assembly with its type library, prints what it wrote,
 * then waits for Enter.
 */
namespace RegisterAssemblies
{
    using System.Diagnostics;
    using System.IO;

    internal class Program
    {
        private static void Main(string[] args)
        {
            Process process;
            // Timeout -1 with parallel false selects the branch that returns captured output.
            System.Console.WriteLine(CallBatch("cmd", "/C regasm Solrilor.TranAX.Remoting.dll /tlb:Solrilor.TranAX.Remoting.tlb /codebase", false, -1, false, false, out process));
            System.Console.WriteLine("Press any key...");
            System.Console.ReadLine();
        }

        /// <summary>
        /// Only the untimed, non-parallel case returns output; other cases return an empty string.
        /// </summary>
        private static string CallBatch(string command, string arguments, bool callProcessParallel, int timeout_ms, bool useShellExecute, bool showWindow, out Process process)
        {
            string fileName = command;
            string args = arguments;

            Process sqlUpdate = new Process();
            sqlUpdate.StartInfo.FileName = fileName;
            sqlUpdate.StartInfo.Arguments = args;
            sqlUpdate.StartInfo.WorkingDirectory = Path.GetDirectoryName(command);
            // Redirection requires UseShellExecute false, hence the negation.
            sqlUpdate.StartInfo.RedirectStandardOutput = !useShellExecute;
            sqlUpdate.StartInfo.UseShellExecute = useShellExecute;
            sqlUpdate.StartInfo.CreateNoWindow = !showWindow;
            sqlUpdate.EnableRaisingEvents = true;
            sqlUpdate.Start();
            process = sqlUpdate;

            if (timeout_ms >= 0)
            {
                // Waits at most timeout_ms and never reads the output.
                sqlUpdate.WaitForExit(timeout_ms);
            }
            else
            {
                if (!callProcessParallel)
                {
                    // Reading to the end before WaitForExit keeps a full output pipe from stalling
                    // the child.
                    string output = sqlUpdate.StandardOutput.ReadToEnd();
                    sqlUpdate.WaitForExit();
                    return output;
                }
            }

            return "";
        }
    }
}
