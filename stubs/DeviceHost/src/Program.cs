// Stands in for the host program (not in the project) that ships device plug-ins beside it and
// starts the generic device layer: it loads the finder plug-ins from its own folder, lets each
// search, and prints the device tree each finder reports.
using System;
using System.Linq;
using Solrilor.Devices.Finder;

namespace Solrilor.Stubs.DeviceHost
{
    internal static class Program
    {
        /// <summary>
        /// DeviceHost.exe [pattern]: the finders of the exe/dll files matching pattern (default
        /// all) in this folder and its subfolders, each with its connections, boards and inputs.
        /// </summary>
        private static int Main(string[] args)
        {
            PluginDeviceFinders.InitList(args.Length > 0 ? args[0] : null);
            foreach (IDeviceFinder finder in PluginDeviceFinders.Finders)
            {
                Console.WriteLine(finder.GetType().FullName);
                foreach (ConnectionInfo connection in finder.Search().Result.Connections)
                {
                    DeviceInfo device = finder.GetDeviceInfo(connection);
                    Console.WriteLine("  {0} {1} at {2}", connection.Identifier, device.Id, device.Connection);
                    foreach (BoardInfo board in device.Boards)
                        Console.WriteLine("    board {0}: inputs {1}", board.Index, string.Join(" ", board.Inputs.Select(input => input.Index)));
                }
            }
            return 0;
        }
    }
}
