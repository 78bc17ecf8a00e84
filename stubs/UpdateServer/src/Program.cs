// Stands in for the vendor's online update server (see UpdateServerHost).
using System;
using System.IO;
using System.Threading;

namespace Solrilor.Stubs.UpdateServer
{
    internal static class Program
    {
        /// <summary>
        /// UpdateServer.exe [port] [folder]: serves the update packages of folder (default: the
        /// "updates" folder of the working directory) on http://127.0.0.1:port/ (default 8085)
        /// until the process ends.
        /// </summary>
        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "updates");
            using (var host = new UpdateServerHost(port, folder))
            {
                host.Start();
                Console.WriteLine("Update server on {0} serving {1}", host.BaseUrl, folder);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
