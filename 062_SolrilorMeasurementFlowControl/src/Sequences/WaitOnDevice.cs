/*
 * Waits until the TransPC system has at least one device, every device's URL resolves over the
 * network helper's ports, and the system status reports all devices OK. Any exception during a
 * check counts as not connected. Each pass checks for cancellation and sleeps 50 ms.
 */
using System;

using Solrilor.NetworkTpcFinder;
using Solrilor.TransPC.Devices;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class WaitOnDevice : AbstractSequence
    {
        public WaitOnDevice()
            : base("waitOnDevice", Resource.WaitOnDevice)
        {
            
        }

        public override void Execute(TaskContext context)
        {
            if (TpcSystemHolder.TheTpcSystem != null)
            {
                bool allConnected;
                do
                {
                    try
                    {
                        // An empty device list starts false and stays false, so the step keeps
                        // waiting until a device appears.
                        allConnected = TpcSystemHolder.TheTpcSystem.Devices.Count > 0;
                        foreach (TransPC.Devices.Api2.Device d in TpcSystemHolder.TheTpcSystem.Devices)
                        {
                            DeviceInformation resolvedDevice =
                                NetworkHelper.ResolveIPConnectivity(NetworkHelper.ClientPort, NetworkHelper.ServerPorts, d.Url);
                            allConnected &= resolvedDevice != null;
                            allConnected &= TpcSystemHolder.TheTpcSystem.Status.AreAllDevicesOk;
                        }
                    }
                    catch (Exception)
                    {
                        allConnected = false;
                    }
                    context.CheckForCancellation();
                    context.Sleep50ms();
                }
                while (allConnected == false);
            }
        }
    }

}
