/*
 * Searches the network for devices on a background worker, lists them in a bound table and
 * connects the shared TransPC system to the ones the user picks. Loading the control or pressing
 * search clears the bound list and starts the worker, whose completion handler adds the results on
 * the UI thread. Zeroconf resolution events from the static NetworkHelper fill in or blank the DNS
 * and web page addresses of matching rows. Each device row the table adds gets a website-click
 * handler. Connecting disconnects the system held by TpcSystemHolder, adds each chosen address to
 * its Urls, then raises Connect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;
using System.Threading;
using Solrilor.Utils.Collections;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.NetworkTpcFinder;
using Solrilor.Utils;
using Solrilor.TransPC.Devices.UserInterface.Nodes;
using static Solrilor.NetworkTpcFinder.Setting;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.Devices.UserInterface
{
    public partial class FinderUserControl : System.Windows.Forms.UserControl
    {
        public FinderUserControl()
        {
            InitializeComponent();

            // The subscription is to a static list that outlives this control, so Dispose removes
            // it again.
            NetworkHelper.ResolvedServices.SuspendableListChanged += new EventHandler<ListChangedEventArgs<ResolvedZeroConfService>>(ResolvedServices_ListChanged);
            tcDevices.Nodes.SuspendableListChanged += new EventHandler<ListChangedEventArgs<Node>>(Nodes_ListChanged);

            // The table reads _devices through a BindingSource, so adding to or clearing _devices
            // updates the rows.
            BindingSource bs = new BindingSource();
            bs.DataSource = _devices;
            tcDevices.DataSource = bs;

            // Shows the address last saved by the manual connect button.
            ipAddress1.Address = Settings.ManualAddress;

            // Returns true when the candidate device's IsVhm differs from that of any already
            // selected device; pairs where either node carries no DeviceInformation are skipped.
            // Example: one normal device selected and a VHM device added gives true, while two
            // normal devices give false.
            tcDevices.SelectedNodes.CheckIfSameObjectDelegate = (nodeToAdd, nodeSource) =>
            {
                DeviceInformation deviceInformationAdd = nodeToAdd.BindableModelValue as DeviceInformation;

                for(int i = 0; i < tcDevices.SelectedNodes.Count; i++)
                {
                    DeviceInformation deviceInformationSelected = tcDevices.SelectedNodes[i].BindableModelValue as DeviceInformation;

                    if(deviceInformationAdd != null && deviceInformationSelected != null)
                    {
                        if ((deviceInformationAdd.IsVhm && !deviceInformationSelected.IsVhm) || (!deviceInformationAdd.IsVhm && deviceInformationSelected.IsVhm))
                            return true;
                    }
                }

                return false;
            };

            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
        }

        public bool IsConnectingToDevices { get; set; } = true;

        public TableControl Table { get { return tcDevices; } }

        /// <summary>
        /// Builds a new list on each read from the current selection, skipping selected nodes that
        /// are not DeviceInfoNode.
        /// </summary>
        public List<DeviceInformation> Devices
        {
            get
            {
                List<DeviceInformation> result = new List<DeviceInformation>();

                foreach (Node node in tcDevices.SelectedNodes)
                {
                    if (node is DeviceInfoNode)
                    {
                        DeviceInfoNode t = (DeviceInfoNode)node;
                        DeviceInformation m = t.DeviceInformation;
                        result.Add(m);
                    }
                }

                return result;
            }
        }

        public event EventHandler<DeviceEventArgs> Connect;

        /// <summary>
        /// devices may be null, as the manual connect path passes null.
        /// </summary>
        private void RaiseConnectEvent( List<DeviceInformation> devices)
        {
            if (Connect != null)
                Connect(this, new DeviceEventArgs(devices));
        }

        private void btConnect_Click(object sender, EventArgs e)
        {
            // When false, only the selection is handed to Connect handlers and the system's
            // connections are left as they are.
            if(IsConnectingToDevices)
            {
                ConnectToDevices();
            }
            else
            {
                List<DeviceInformation> devicesResult = Devices;
                RaiseConnectEvent(devicesResult);
            }
        }

        private void btSearchDevices_Click(object sender, EventArgs e)
        {
            LookingForDevices();
        }

        private void btConnectManually_Click(object sender, EventArgs e)
        {
            // Saved before connecting, so the next control built starts with this address.
            Settings.ManualAddress = ipAddress1.Address;

            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;

            if (sys != null)
            {
                sys.Disconnect(false);
            }

            ConnectToDevice(ipAddress1.Address);

            RaiseConnectEvent(null);
        }

        private void tcDevices_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ConnectToDevices();
        }

        /// <summary>
        /// Example: two normal devices enable the button, one VHM device alone enables it, while
        /// one VHM plus one normal, or two VHM devices, disable it. The non-empty check counts
        /// every selected node, including ones that are not DeviceInfoNode.
        /// </summary>
        private void tcDevices_SelectionChanged(object sender, EventArgs e)
        {
            int nbNormalDevices = 0;
            int nbVhmDevices = 0;

            foreach (Node node in tcDevices.SelectedNodes)
            {
                if (node is DeviceInfoNode)
                {
                    DeviceInfoNode t = (DeviceInfoNode)node;
                    DeviceInformation d = t.DeviceInformation;

                    if (d.IsVhm)
                        ++nbVhmDevices;
                    else
                        ++nbNormalDevices;
                }
            }

            btConnect.Enabled = tcDevices.SelectedNodes.Count > 0 && ((nbVhmDevices == 1 && nbNormalDevices == 0) || nbVhmDevices == 0);
        }

        private void Nodes_ListChanged(object sender, ListChangedEventArgs<Node> e)
        {
            // Only additions and other non-removing changes need handling, because they are the
            // cases that bring new rows to hook.
            switch (e.ChangeType)
            {
                case ChangeType.Clear:
                case ChangeType.Remove:
                    break;
                default:
                    {
                        // A single Item takes priority; Items is read only when Item is null.
                        // Nodes that are not DeviceInfoNode turn into null and are ignored by
                        // ConnectDeviceInfoNode.
                        if(e.Item != null)
                        { 
                            ConnectDeviceInfoNode(e.Item as DeviceInfoNode);
                        }
                        else if (e.Items != null)
                        {
                            foreach (Node node in e.Items)
                            {
                                ConnectDeviceInfoNode(node as DeviceInfoNode);
                            }
                        }
                        break;
                    }
            }
        }

        private void BtWebsite_Click(object sender, EventArgs e)
        {
            // The cast requires the event to be raised with the node itself as sender, as
            // WebsiteClicked is subscribed in ConnectDeviceInfoNode.
            DeviceInfoNode node = (DeviceInfoNode)sender;
            DeviceInformation info = node.BindableModelValue as DeviceInformation;

            // VHM devices never open a web page.
            if (info != null && !info.IsVhm)
            {
                ApplicationHelper.Open(info.WebPageAddress);
            }
        }

        private void FinderUserControl_Load(object sender, EventArgs e)
        {
            LookingForDevices();
        }

        private void ResolvedServices_ListChanged(object sender, ListChangedEventArgs<ResolvedZeroConfService> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Changed:
                case ChangeType.Add:
                case ChangeType.AddItemRange:
                    {
                        for (int i = 0; i < e.Items.Length; i++)
                        {
                            ResolvedZeroConfService resolved = e.Items[i];

                            // A device matches when any address of the resolved host, as text,
                            // equals its DeviceIP; Find returns only the first match, so one
                            // resolved service updates at most one row.
                            DeviceInformation deviceInfo = _devices.Find(item =>
                            {
                                foreach (var ip in resolved.HostEntry.AddressList)
                                {
                                    if (ip.ToString().Equals(item.DeviceIP))
                                        return true;
                                }

                                return false;
                            });

                            if (deviceInfo != null)
                            {
                                deviceInfo.LocalDNSAddress = resolved.LocalDNSAddress;
                                deviceInfo.WebPageAddress = resolved.WebsiteAddress;
                            }
                        }

                        break;
                    }
                case ChangeType.Clear:
                case ChangeType.Remove:
                    {
                        for (int i = 0; i < e.Items.Length; i++)
                        {
                            ResolvedZeroConfService resolved = e.Items[i];

                            DeviceInformation deviceInfo = _devices.Find(item =>
                            {
                                foreach (var ip in resolved.HostEntry.AddressList)
                                {
                                    if (ip.ToString().Equals(item.DeviceIP))
                                        return true;
                                }

                                return false;
                            });

                            // Removal or clearing blanks both addresses to empty strings rather
                            // than removing the device row.
                            if (deviceInfo != null)
                            {
                                deviceInfo.LocalDNSAddress = "";
                                deviceInfo.WebPageAddress = "";
                            }
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread, so it touches no controls and hands its list back through
        /// e.Result.
        /// </summary>
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var array = NetworkHelper.SearchAllDevices(10021, new int[] { 10020, 10025 });

            int nbAttempts = 0;

            // Repeats the search while it finds nothing, sleeping one second after each retry, for
            // at most ten retries: eleven searches and about ten seconds in the worst case.
            while (array.Count == 0 && nbAttempts != 10)
            {
                array = NetworkHelper.SearchAllDevices(10021, new int[] { 10020, 10025 });
                ++nbAttempts;
                Thread.Sleep(1000);
            }

            e.Result = array;
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork, where the result list can be merged into the bound list.
            var array = (IList<DeviceInformation>)e.Result;

            foreach (DeviceInformation device in array)
            {
                // A device already listed with the same MAC and port is kept and the new copy is
                // dropped, so duplicates within one search result appear once.
                DeviceInformation result = _devices.Find(deviceItem =>
                {
                    return deviceItem.DeviceMac.Equals(device.DeviceMac) && deviceItem.DevicePort == device.DevicePort;
                });

                if (result == null)
                {
                    _devices.Add(device);
                }
            }

            // Replaces the searching text set by LookingForDevices when nothing was found.
            if (_devices.Count == 0)
                tcDevices.TextForNoData = ResTransPC.NoDevicesFound;
        }

        private void ConnectDeviceInfoNode(DeviceInfoNode node)
        {
            if (node == null)
                return;

            node.WebsiteClicked += BtWebsite_Click;
        }

        private void ConnectToDevices()
        {
            List<DeviceInformation> devices = new List<DeviceInformation>();

            foreach (Node node in tcDevices.SelectedNodes)
            {
                if (node is DeviceInfoNode)
                {
                    DeviceInfoNode t = (DeviceInfoNode)node;
                    DeviceInformation m = t.DeviceInformation;

                    devices.Add(m);
                }
            }

            ConnectToDevices(devices);

            RaiseConnectEvent(devices);
        }

        /// <summary>
        /// Disconnecting first means the system ends up with exactly the selected addresses added,
        /// instead of growing on top of an earlier connection.
        /// </summary>
        private void ConnectToDevices( List<DeviceInformation> devices)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;

            if (sys != null)
            {
                sys.Disconnect(false);
            }

            foreach (DeviceInformation device in devices)
            {
                string url = device.DeviceAddress;

                ConnectToDevice(url);
            }
        }

        /// <summary>
        /// Adds url only if the system's Urls does not already hold an equal string, so repeated
        /// connects do not duplicate entries. Any exception, including the one thrown when no
        /// system is held, is caught and the call then does nothing.
        /// </summary>
        private void ConnectToDevice(string url)
        {
            try
            {
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;

                if (system.Urls.Find(item => { return item.Equals(url); }) == null)
                    system.Urls.Add(url);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The IsBusy check ignores new requests while a search runs, so the list is not cleared
        /// under a running search.
        /// </summary>
        public void LookingForDevices()
        {
            if (!_worker.IsBusy)
            {
                tcDevices.TextForNoData = ResTransPC.SearchDevices;
                _devices.Clear();
                _worker.StartAsync();
            }
        }
    }
}
