// Stands in for the host program (not in the project) that ships device plug-ins beside it and
// starts the generic device layer: it loads the finder plug-ins from its own folder, lets each
// search, and prints the device tree each finder reports; or it connects one device through the
// device system and runs a measurement on it.
using System;
using System.Linq;
using System.Threading;
using Solrilor.Devices;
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
            if (args.Length > 2 && args[0] == "connect")
                return Connect(args);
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

        /// <summary>
        /// DeviceHost.exe connect identifier deviceId [board parameter=value ...]: adds the connection
        /// to the device system's Urls, prints its devices, boards and inputs, sets each parameter on
        /// every board and prints it read back, starts a scope measurement, triggers, waits for the
        /// first recorded block (10 s at most), stops and prints that block of every input.
        /// </summary>
        private static int Connect(string[] args)
        {
            var system = Solrilor.Devices.System.Instance;
            system.Status.MeasurementSettings.Mode = MeasurementMode.Scope;
            system.Urls.Add(new ConnectionInfo(args[1], args[2]));
            foreach (Device device in system.Devices)
            {
                Console.WriteLine("device {0} at {1}", device.Communicator.Identifier, device.Connection.DeviceId);
                foreach (Board board in device.Boards)
                    Console.WriteLine("  board {0}: inputs {1}", board.Index, string.Join(" ", board.Inputs.Select(input => input.Index)));
                foreach (string setting in args.Skip(3))
                {
                    string[] parts = setting.Split('=');
                    foreach (Board board in device.Boards)
                        Console.WriteLine("  board {0} {1}: set {2}, reads {3}", board.Index, parts[0], board.SetParameter(parts[0], parts[1]), board.GetParameter(parts[0]));
                }
            }

            Console.WriteLine("start: {0}", system.ExecuteCommand(CommandDefinitions.StartMeasurement));
            Console.WriteLine("trigger: {0}", system.ExecuteCommand(CommandDefinitions.ManualTrigger));
            var inputs = system.Devices.SelectMany(device => device.Boards).SelectMany(board => board.Inputs).ToList();
            for (int wait = 0; wait < 100 && inputs.Any(input => input.Blocks.Count == 0); wait++)
                Thread.Sleep(100);
            Console.WriteLine("stop: {0}", system.ExecuteCommand(CommandDefinitions.StopMeasurement));
            foreach (Input input in inputs.Where(input => input.Blocks.Count > 0))
            {
                RecordedBlock block = input.Blocks[0];
                double[] data = block.GetData(0, (int)block.Length);
                Console.WriteLine("  board {0} input {1} block 0: {2} samples at {3} Hz, min {4:0.000} max {5:0.000}", input.Board.Index, input.Index,
                    data.Length, block.TimeMetaData.SampleRate, data.DefaultIfEmpty().Min(), data.DefaultIfEmpty().Max());
            }
            system.Urls.RemoveAll(connection => true);
            return 0;
        }
    }
}
