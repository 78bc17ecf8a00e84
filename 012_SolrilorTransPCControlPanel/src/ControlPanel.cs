/*
 * Windows Forms user control that lists the connected measuring devices in a table and passes the
 * selected inputs to tab pages for amplifier, trigger, marker, physical unit and description
 * settings. The table is either grouped per device or per cluster of boards. Connect, disconnect,
 * hardware and configuration events from the shared TpcSystemHolder rebuild or patch the node
 * lists _clusters, _boards and _devices, which must stay in step with the table's nodes. In
 * virtual mode no hardware is driven: settings files, or trace, spectrum and page files carrying
 * embedded settings, are deserialized for display, and the start, stop, trigger and info buttons
 * are hidden. Hardware calls go through TpcTryBlock, which traces TransPCException and turns it
 * into a false result. A timer polls device temperatures, and Dispose saves the connected device
 * addresses and the physical unit list for the next session.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.Controls;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.NetworkTpcFinder;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.ClusterConfiguration;
using Solrilor.TransPC.ControlPanel.Nodes;
using Solrilor.TransPC.ControlPanel.Properties;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Connectors;
using Solrilor.TransPC.Devices.UserInterface.Nodes;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.VirtualSystem.Interfaces;
using SettingFiles = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Device = Solrilor.TransPC.Devices.Api2.Device;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class ControlPanel : UserControl
    {
        Settings mysettings = new Settings();

        private List<int> lastClusterNumbers = new List<int>();
        /// <summary>
        /// Forms timer, so its Tick runs on the UI thread; the constructor sets it to fire every
        /// 5000 ms to check device temperatures.
        /// </summary>
        System.Windows.Forms.Timer _checkTemperatureTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Time since the last temperature warning; it stays at zero while nothing is too hot, so
        /// the first warning appears at once and repeats come at most about once a minute.
        /// </summary>
        System.Diagnostics.Stopwatch _temperatureWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Backing field of ShowDualDiv.
        /// </summary>
        private bool dualDivisorVisible = true;

        private TabControl tabControlUnusedTabs;
        private bool _isVirtual;
        /// <summary>
        /// System whose events this control handles and which the buttons act on;
        /// AssignTransPCSystem and SetSystemAndClusterNumber set it, and it can be null.
        /// </summary>
        private TransPCSystem system;
        /// <summary>
        /// Cluster whose time base drives the controls; SetSelectedChannels sets it to -1 when the
        /// selection covers no cluster or more than one.
        /// </summary>
        private int currentCluster;
        /// <summary>
        /// Counter rather than flag, so nested calls of SetValuesToControls keep it above zero
        /// until the outermost call ends.
        /// </summary>
        private int ignoreChangeEvents;
        private StartCmdRedirectHandler startRedirect;
        /// <summary>
        /// Passed to FormDeviceInfo when the info dialog opens, and pushed to the dialog later by
        /// SetAutoSequenceRunning.
        /// </summary>
        private bool _isAutoSequenceRunning;
        /// <summary>
        /// Last info dialog opened, kept so SetAutoSequenceRunning can update it.
        /// </summary>
        private FormDeviceInfo formDeviceDlg;
        /// <summary>
        /// Path of the file passed to the last successful LoadVirtualHardware, not the temporary
        /// file extracted from it.
        /// </summary>
        private string _VirtualFilePath;
        /// <summary>
        /// While true, UpdateClusters returns at once, so nodes being built do not write cluster
        /// numbers back to the devices halfway through.
        /// </summary>
        private bool _suspendUpdateCluster;
        /// <summary>
        /// Backing field of TpcSystem; set once in the constructor to the shared system and used
        /// for URLs, device lookup and building the tree, separate from the system field.
        /// </summary>
        private TransPCSystem _system;
        /// <summary>
        /// Snapshot taken by Ctrl+C from the first selected input and applied to every selected
        /// input on Ctrl+V.
        /// </summary>
        private CopyInputClipboard _ClipboarInput;
        /// <summary>
        /// True when the table groups boards under cluster nodes, false when inputs are listed
        /// under device nodes.
        /// </summary>
        private bool _isClusterView;

        /// <summary>
        /// Mirror of the cluster nodes in the table; cleared together with the table by
        /// ClearClusterView.
        /// </summary>
        private List<ClusterNode> _clusters = new List<ClusterNode>();
        /// <summary>
        /// Board nodes of the cluster view; UpdateClusters reads their parent clusters to write
        /// cluster numbers back to the devices.
        /// </summary>
        private List<BoardNode> _boards = new List<BoardNode>();
        /// <summary>
        /// Device nodes of the device view.
        /// </summary>
        private List<DeviceNode> _devices = new List<DeviceNode>();

        /// <summary>
        /// Static, so every instance shares it; it starts as the desktop folder and after each
        /// export holds the full name of the saved file.
        /// </summary>
        private static string lastSavedSettingsDialogPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// Filter index of the last export dialog, also shared by all instances.
        /// </summary>
        private static int lastSavedSettingsFilter = 0;

        /// <summary>
        /// Signature of the optional replacement action for the start button.
        /// </summary>
        public delegate void StartCmdRedirectHandler();
        /// <summary>
        /// Parameterless block run by TpcTryBlock.
        /// </summary>
        private delegate void TpcTryBlockDelegate();

        public bool IsVirtual
        {
            get { return _isVirtual; }
        }

        public Solrilor.Controls.Containers.Expander DeviceExpander
        {
            get { return expanderDevices; }
        }

        /// <summary>
        /// Host object; the temperature timer only shows warnings when this is set and its
        /// ShowTemperatureDialog is true.
        /// </summary>
        public IExternControlPanel ExternControlPanel { get; set; }

        public Solrilor.Controls.Table.TableColumnWidths GetColumnSizes()
        {
            // Column widths are read from and written to the cluster table so a host can store and
            // restore them.
            return tcClusterTable.GetColumnSizes();
        }

        public void SetColumnSizes(Solrilor.Controls.Table.TableColumnWidths columnHeaderSizes)
        {
            tcClusterTable.SetColumnSizes(columnHeaderSizes);
        }

        /// <summary>
        /// Lädt Hardwareeinstellungen
        /// </summary>
        public bool OpenHardwareSettings(string filePath)
        {
            // Accepts the same files as the virtual load button: .tps.xml directly, or .tpc5,
            // .tps5 and .tdp with embedded settings; returns false for other names, missing files
            // or files without settings.
            return LoadVirtualHardware(filePath);
        }

        [System.ComponentModel.DefaultValue(0)]
        public int CurrentClusterNumber
        {
            get
            {
                return currentCluster;
            }
            set
            {
                // An unchanged number returns early, so the tab pages are not reassigned when the
                // selection stays in the same cluster.
                if (currentCluster == value)
                    return;

                // Re-passes the current system field, so only the cluster number changes and
                // mainTab1 plus the description box are refreshed.
                SetSystemAndClusterNumber(system, value);
            }
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowDualDiv
        {
            get
            {
                return dualDivisorVisible;
            }
            set
            {
                dualDivisorVisible = value;
                // Refreshes the controls at once so a changed flag takes effect without waiting
                // for a new selection.
                SetValuesToControls();
            }
        }

        /// <summary>
        /// When set, the start button calls this handler instead of starting a measurement itself.
        /// </summary>
        public StartCmdRedirectHandler StartRedirect
        {
            get { return startRedirect; }
            set { startRedirect = value; }
        }

        public ChannelListAdv ChannelList
        {
            get { return tcClusterTable; }
        }

        public Solrilor.Controls.ButtonDpi StopButton
        {
            get { return btStopMeasurement; }
        }

        public string VirtualFilePath
        {
            get { return _VirtualFilePath; }
        }

        /// <summary>
        /// Shared by the load and save buttons, so either dialog opens with the file name last used
        /// by the other.
        /// </summary>
        private string lastFilename = "";
        /// <summary>
        /// Starts true to match tab pages that begin enabled, so a first EnableControls(true)
        /// changes nothing.
        /// </summary>
        private bool lastEnableControls = true;


        public ControlPanel(bool IsVirtual, IExternControlPanel externControlPanel)
        {
            // Designer controls must exist before any of the wiring below touches them.
            InitializeComponent();

            this.ExternControlPanel = externControlPanel;
            this.mainTab1.ControlPanel = this;

            _isVirtual = IsVirtual;
            // These are static or singleton events; Dispose removes the same handlers so the
            // shared objects do not keep this control alive.
            ExperimentHandle.ExperimentChanged += ExperimentHandle_ExperimentChanged;
            ColorPickerEngine.Instance.ColorChanged += Instance_GlobalColorChanged;
            ColorPickerEngine.Instance.ColorInputsEnabled += Instance_ColorInputsEnabled;
            // Lock changes on the shared system re-run CheckViewerMode so the lock buttons and
            // editable tabs follow the lock state.
            TransPCSystem a = TpcSystemHolder.TheTpcSystem;
            a.LockChanged += Connector_LockChanged;
            // Sets the initial enabled state of the tabs and buttons from the current viewer mode
            // before any device is shown.
            CheckViewerMode();

            if (!IsVirtual)
            {
                // Only with real hardware do child controls report TpcExceptions here;
                // TpcExceptionHandler marks each one handled.
                inputAmplifierControl1.TpcExceptionOccurred += TpcExceptionHandler;
                markerControl1.TpcExceptionOccurred += TpcExceptionHandler;
                triggerModeControl.TpcExceptionOccurred += TpcExceptionHandler;
                physUnitControl1.TpcExceptionOccurred += TpcExceptionHandler;
                mainTab1.TpcExceptionOccurred += TpcExceptionHandler;
            }
            else
            {
                // Virtual mode only displays loaded settings, so the controls are told they are
                // virtual and the hardware buttons are hidden.
                triggerModeControl.IsVirtual = IsVirtual;
                inputAmplifierControl1.IsVirtual = IsVirtual;
                btStartMeasurement.Visible = false;
                btDeviceInfo.Visible = false;
                btSoftwareTrigger.Visible = false;
                btStopMeasurement.Visible = false;

                int selectedFilter;
                // CombineFileFilters builds one filter string from the four entries and returns
                // through selectedFilter the index the dialog should preselect.
                openFileDialog1.Filter = ExperimentHandle.CombineFileFilters(true, out selectedFilter, new string[]
                {
                    "Hardware Settings (*.tps.xml) | *.tps.xml",
                    "Trace File (*.tpc5)|*.tpc5",
                    "Spectrum File (*.tps5)|*.tps5",
                    "Page File (*.tdp)|*.tdp"
                });
                openFileDialog1.FilterIndex = selectedFilter;
            }
            // Hidden tab control created at run time and added to Controls.
            tabControlUnusedTabs = new TabControl();
            tabControlUnusedTabs.Visible = false;
            this.Controls.Add(tabControlUnusedTabs);

            // Copies the trigger page's physical unit flag to the amplifier page so both show
            // levels in the same unit from the start.
            inputAmplifierControl1.TriggerLevelsPhysicalUnit = triggerModeControl.TriggerLevelsPhysicalUnit;

            if (!IsVirtual)
            {
                // Restores physical units saved by an earlier session into the unit combo box;
                // virtual panels do not load them.
                LoadConfigSettings();
            }

            // Only TpcSystem is set here; the system field that the buttons use stays null until
            // AssignTransPCSystem or SetSystemAndClusterNumber sets it.
            TpcSystem = TpcSystemHolder.TheTpcSystem;
            TpcSystemHolder.ConfigurationChanged += TheTpcSystem_ConfigurationChanged;
            TpcSystemHolder.DeviceConnected += TpcSystemHolder_DeviceConnected;
            TpcSystemHolder.DevicesDisconnected += TpcSystemHolder_DeviceDisconnected;
            TpcSystemHolder.ErrorStatusChanged += TpcSystemHolder_ErrorStatusChanged;
            TpcSystemHolder.InstalledHardwareChanged += TpcSystemHolder_InstalledHardwareChanged;
            TpcSystemHolder.ViewerModeChanged += TpcSystemHolder_ViewerModeChanged;
            // Keyboard shortcuts, context menu entries and drag rules of the table are all handled
            // in this class.
            tcClusterTable.KeyDown += tcClusterTable_KeyDown;
            tcClusterTable.ContextMenuOpening += tcClusterTable_ContextMenuOpening;
            tcClusterTable.StartReordering += tcClusterTable_StartReordering;
            // Shows or hides the color column from the current color picker setting.
            UpdateInputColorTrace();

            // Selects the device view; since _isClusterView already starts false, the
            // IsClusterView setter returns early if the change handler runs, and no rebuild
            // happens here.
            cbView.SelectedIndex = 0;

            // fuer die Anzeige der Ch.Description ist es wichtig, dass beim drag.und drop Vorgang nichts umgeschrieben wird
            tcClusterTable.SelectOnlyThisType.Add(typeof(Nodes.InputNode));


            // Checks temperatures every 5000 ms; the tick handler turns the timer off while it
            // works and on again when it ends.
            _checkTemperatureTimer.Tick += _checkTemperatureTimer_Tick;
            _checkTemperatureTimer.Interval = 5000;
            _checkTemperatureTimer.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup only happens on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                // Unsubscribes every handler added in the constructor from the shared singletons.
                ExperimentHandle.ExperimentChanged -= ExperimentHandle_ExperimentChanged;
                ColorPickerEngine.Instance.ColorChanged -= Instance_GlobalColorChanged;
                ColorPickerEngine.Instance.ColorInputsEnabled -= Instance_ColorInputsEnabled;
                TpcSystemHolder.ConfigurationChanged -= TheTpcSystem_ConfigurationChanged;
                TpcSystemHolder.DeviceConnected -= TpcSystemHolder_DeviceConnected;
                TpcSystemHolder.DevicesDisconnected -= TpcSystemHolder_DeviceDisconnected;
                TpcSystemHolder.ErrorStatusChanged -= TpcSystemHolder_ErrorStatusChanged;
                TpcSystemHolder.InstalledHardwareChanged -= TpcSystemHolder_InstalledHardwareChanged;
                TpcSystemHolder.ViewerModeChanged -= TpcSystemHolder_ViewerModeChanged;

                // The timer is stopped before disposal so no tick arrives on a half-disposed
                // control.
                _checkTemperatureTimer.Tick -= _checkTemperatureTimer_Tick;
                _checkTemperatureTimer.Enabled = false;
                _checkTemperatureTimer.Dispose();

                // Rebuilds the saved address list from the current connections: each URL with at
                // least one found device, except one hard-coded local endpoint, is stored with the
                // name and MAC of its first device.
                Setting.Settings.IpName.Clear();
                foreach (string url in TpcSystem.Urls)
                {
                    List<Device> devices = TpcSystem.Find(url);
                    if (!url.Equals("127.0.0.1:10030", StringComparison.OrdinalIgnoreCase) && devices.Count > 0)
                    {
                        Setting.IPNamePair pair = new Setting.IPNamePair();
                        pair.DeviceAddress = url;
                        pair.DeviceName = devices[0].Info.DeviceName;
                        pair.DeviceMac = devices[0].Info.DeviceMACAddress.ToString();
                        Setting.Settings.IpName.Add(pair);
                    }
                }
                // Persists the list so ConnectToDeviceFromSettings can reconnect to the same
                // devices next time.
                Setting.SaveSetting();

                // Passing null removes all event handlers from the current system through
                // AssignTransPCSystem.
                AssignTransPCSystem(null);
                // Writes the current physical unit list for LoadConfigSettings to restore.
                SaveConfigSettings();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        void _checkTemperatureTimer_Tick(object sender, EventArgs e)
        {
            // Disabled while running because MsgBox is modal and pumps messages; otherwise later
            // ticks could open more warnings before the first is closed.
            _checkTemperatureTimer.Enabled = false;
            try
            {
                // Without a host, or with its temperature dialog turned off, no check is done; the
                // finally block still re-enables the timer.
                if (ExternControlPanel == null || !ExternControlPanel.ShowTemperatureDialog)
                    return;

                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                if (system == null)
                    return;

                Device cpuDevice = null;
                double cpuTemp = 0;
                Board boardTempDevice = null;
                double boardTemp = 0;


                // Scans only devices without an error code and records the first device with a hot
                // CPU and the first hot board across all devices.
                for (int deviceIndex = 0; deviceIndex < system.Devices.Count; deviceIndex++)
                {
                    Device device = system.Devices[deviceIndex];
                    if (device.Status.DeviceErrorCode == DeviceErrorCode.NoError)
                    {
                        TemperatureStatus tempStatus = device.Status.TemperatureStatus;
                        if (tempStatus == null)
                            continue;

                        // Raw readings are divided by 1000, for example 81234 becomes 81.234,
                        // which reaches the threshold of 80 and flags the device.
                        double temp = tempStatus.CPUTemp / 1000.0;
                        if (cpuDevice == null && temp >= 80)
                        {
                            cpuTemp = temp;
                            cpuDevice = device;
                        }

                        // Each entry of BoardTemp is indexed by i and looked up in the list of all
                        // boards of the system; an index outside that list is skipped, and break
                        // ends the board loop once one board is recorded.
                        for (int i = 0; i < tempStatus.BoardTemp.Length; i++)
                        {
                            temp = tempStatus.BoardTemp[i] / 1000.0;
                            if (boardTempDevice == null && temp >= 80)
                            {
                                List<Board> boards = system.GetAllBoards();
                                if (CollectionHelper.WithinRange(boards, i))
                                {
                                    boardTemp = temp;
                                    boardTempDevice = boards[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                // A warning is shown when the stopwatch reads zero, meaning it was never started
                // or was reset, or more than 60000 ms after the last warning; with a CPU staying
                // hot on 5 s ticks, the first tick warns and the next warning comes about a minute
                // later.
                if (_temperatureWatch.ElapsedMilliseconds == 0 ||
                    _temperatureWatch.ElapsedMilliseconds > 60000) // wartezeit für warnung
                {
                    if (cpuDevice != null)
                    {
                        string cpuTemp2 = StringUtils.NumberToString(cpuTemp, Solrilor.Utils.NumberFormattingMode.Normal, 1, "NoUnit");
                        MsgBox.Show(string.Format(ResTpcControls.CpuTemperatureToHigh, cpuDevice.Info.DeviceName, cpuTemp2), ResTpcControls.Warning,
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        // Restart starts a new waiting period from this warning.
                        _temperatureWatch.Restart();
                    }
                    if (boardTempDevice != null)
                    {
                        string boardTemp2 = StringUtils.NumberToString(boardTemp, Solrilor.Utils.NumberFormattingMode.Normal, 1, "NoUnit");
                        MsgBox.Show(string.Format(ResTpcControls.BoardTemperatureToHigh, string.Format("{0}{1}", boardTempDevice.Device.DeviceIndex, boardTempDevice.BoardAddress), boardTemp2),
                                    ResTpcControls.Warning, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        _temperatureWatch.Restart();
                    }
                }
                // Once nothing is too hot the wait is cleared, so a later overheat warns on the
                // next tick instead of waiting out the minute.
                if (cpuDevice == null && boardTempDevice == null)
                    _temperatureWatch.Reset();
            }
            catch (Exception)
            {
            }
            finally
            {
            	// Runs on every exit path, including the early returns and swallowed exceptions,
            	// so temperature polling never stops by itself.
            	_checkTemperatureTimer.Enabled = true;
            }
        }

        private void CheckViewerMode()
        {
            // Viewer mode makes the control read-only: every settings tab, the description box and
            // the four measurement buttons follow the system's ViewerMode flag.
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            bool viewer = system.ViewerMode;
            tabPageOperationMode.Enabled = !viewer;
            tabPageInputAmplifier.Enabled = !viewer;
            tabPageMarker.Enabled = !viewer;
            tabPageTrigger.Enabled = !viewer;
            tabPagePhysicalUnit.Enabled = !viewer;
            tabPageDescription.Enabled = !viewer;
            textBoxChannelDescription.Enabled = !viewer;
            btStartMeasurement.Enabled = !viewer;
            btDeviceInfo.Enabled = !viewer;
            btSoftwareTrigger.Enabled = !viewer;
            btStopMeasurement.Enabled = !viewer;
            ServiceConnector connector = system.Connector;
            // Lock buttons only matter for VHM connectors; unlock is enabled only when lock info
            // exists and reports a lock.
            btUnlockVHM.Visible = connector.IsVHM;
            // The unlock button's image shows write protection while viewer mode is on and a write
            // symbol otherwise.
            btUnlockVHM.BackgroundImage = viewer ? ResTpcControls.WriteProtection2_16x16 : ResTpcControls.Write_16x16;
            btUnlockVHM.Enabled = connector.IsVHM && system.LockInfo != null && system.LockInfo.IsLocked;
            btLockVHM.Visible = connector.IsVHM;
        }

        private void Connector_LockChanged(object sender, Devices.Connectors.LockEventArgs e)
        {
            CheckViewerMode();
        }

        private void Instance_ColorInputsEnabled(object sender, EventArgs e)
        {
            UpdateInputColorTrace();
        }

        private void Instance_GlobalColorChanged(object sender, EventArgs e)
        {
            UpdateInputColorTrace();
        }

        private void UpdateInputColorTrace()
        {
            // Column 1 of the first associated column group shows input colors and is visible only
            // while input colors are enabled in the color picker.
            tcClusterTable.AssociatedColumns[0].Columns[1].Visible = ColorPickerEngine.Instance.EnableInputColor;
            // Refresh redraws the table so the changed column visibility shows at once.
            tcClusterTable.Refresh();
        }

        public void ConnectToDeviceFromSettings(List<string> urls)
        {
            try
            {
                // A non-empty list replaces the current connections: the system is disconnected
                // first, then each URL is added.
                if (urls.Count > 0)
                {
                    if (TpcSystem != null)
                        TpcSystem.Disconnect(false);

                    foreach (string url in urls)
                    {
                        ConnectToDevice(url);
                    }
                    return;
                }

                // Virtual panels never reconnect to saved devices.
                if (IsVirtual)
                    return;

                // With no URLs given, the addresses saved by Dispose are loaded and each is
                // connected in stored order.
                Setting.LoadSetting();

                for (int i = 0; i < Setting.Settings.IpName.Count; i++)
                {
                    Setting.IPNamePair item = Setting.Settings.IpName[i];
                    ConnectToDevice(item.DeviceAddress);
                }
            }
            catch (Exception)
            {
            }
        }

        private void TpcSystemHolder_DeviceConnected(object sender, ConfigurationChangedEventArgs e)
        {
            // Keeps the saved settings current on every new connection.
            Device device = e.Device;
            Setting.SaveSetting();
            // In cluster view each board of the device goes under the cluster node for its cluster
            // number; a missing cluster node is created expanded, and a board already shown is not
            // added again.
            if (IsClusterView)
            {
                foreach (Board board in e.Device.Boards)
                {
                    ClusterNode clusterNode = _clusters.Find(item => item.ClusterNr == board.ClusterNumber);
                    if (clusterNode == null)
                    {
                        clusterNode = CreateCluster(board.ClusterNumber);
                        clusterNode.IsExpanded = true;
                    }
                    // Children of a cluster node are board nodes only, so the cast holds; Equals
                    // compares the board behind each node.
                    if (clusterNode.Children.Find(item => ((BoardNode) item).Board.Equals(board)) == null)
                        CreateBoard(clusterNode, board);
                }
            }
            else
            {
                // In device view a node is added only if no node for this device exists yet, so
                // repeated connect events do not duplicate it.
                if (_devices.Find(item => item.Device.Equals(e.Device)) == null)
                {
                    DeviceNode deviceNode = CreateDevice(e.Device);
                    deviceNode.IsExpanded = true;
                }
            }
            // New devices can change VHM and lock state, so the button states are recomputed.
            CheckViewerMode();
        }


        private void TpcSystemHolder_DeviceDisconnected(object sender, DevicesEventArgs e)
        {
            // For each disconnected device the saved address entry is removed; if none matches,
            // Find returns null and Remove simply returns false.
            foreach (Device device in e.Devices)
            {
                string url = device.Info.Url;
                Setting.IPNamePair ipname = Setting.Settings.IpName.Find(item => item.DeviceAddress.Equals(url));
                Setting.Settings.IpName.Remove(ipname);
                // In cluster view only the device's board nodes are removed from their clusters
                // and from _boards; cluster nodes stay even when they become empty.
                if (IsClusterView)
                {
                    foreach (Board board in device.Boards)
                    {
                        ClusterNode cluster = _clusters.Find(item => item.ClusterNr == board.ClusterNumber);
                        if (cluster != null)
                        {
                            BoardNode boardNode = (BoardNode) cluster.Children.Find(item => ((BoardNode) item).Board.Equals(board));
                            if (boardNode != null)
                            {
                                _boards.Remove(boardNode);
                                cluster.Children.Remove(boardNode);
                            }
                        }
                    }
                    // Skips the device-view removal below, which only applies when the table lists
                    // device nodes.
                    continue;
                }

                // In device view the device's node is removed from the table.
                DeviceNode deviceNode = _devices.Find(item => item.Device.Equals(device));
                if (deviceNode != null)
                    tcClusterTable.Nodes.Remove(deviceNode);

            }
            CheckViewerMode();
        }

        private void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
        {
            // Status events raised while the system checks itself are ignored so the tree is not
            // rebuilt many times during the check.
            if (TpcSystemHolder.TheTpcSystem.IsCheckingSystem)
                return;

            DeviceCurrentState state = e.Device.Status.DeviceCurrentState;
            // A valid calibration result can change what the device reports, so the whole tree is
            // rebuilt for the current view.
            if (state == DeviceCurrentState.ValidCalibrationResult)
            {
                ChangeView();
            }
            CheckViewerMode();
        }

        private void TpcSystemHolder_InstalledHardwareChanged(object sender, InstalledHardwareChangedEventArgs e)
        {
            // Same guard as above; outside a system check a hardware change rebuilds the tree and
            // refreshes the button states.
            if (TpcSystemHolder.TheTpcSystem.IsCheckingSystem)
                return;
            ChangeView();
            CheckViewerMode();
        }

        private void TpcSystemHolder_ViewerModeChanged(object sender, EventArgs e)
        {
            CheckViewerMode();
        }

        private void ExperimentHandle_ExperimentChanged(object sender, ExperimentHandle.ExpChgdEventArgs e)
        {
            // New experiments move both file dialogs to the experiment folder.
            if (this.saveFileDialog1 != null)
                this.saveFileDialog1.InitialDirectory = e.ExperimentPath;

            if (openFileDialog1 != null)
                this.openFileDialog1.InitialDirectory = e.ExperimentPath;
        }

        /// <summary>
        /// True only when both lists have the same length and equal numbers at each position; for
        /// example [0, 1] and [1, 0] compare unequal.
        /// </summary>
        private bool CompareClusterNumbers(List<int> l1, List<int> l2)
        {
            if (l1.Count != l2.Count)
                return false;

            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                    return false;
            }
            return true;
        }

        private void TransPCSystem_Changed(object sender, System.EventArgs e)
        {
            SetValuesToControls();
        }

        public void AssignTransPCSystem(TransPCSystem system)
        {
            try
            {
                // Assigning the same instance again does nothing, so handlers are never added
                // twice.
                if (this.system != system)
                {
                    // Detaches from the old system before switching, so its events no longer reach
                    // this control.
                    if (this.system != null)
                    {
                        this.system.ConfigurationChanged -= TransPCSystem_Changed;
                        this.system.ErrorStatusChanged -= TransPCSystem_Changed;
                        this.system.InstalledHardwareChanged -= TransPCSystem_Changed;
                        this.system.RecordingStatusChanged -= System_OnRecordingStatusChanged;
                        this.system.SettingsLoaded -= System_OnSettingsLoaded;
                        this.system.BeforeHardwareSettingsLoad -= system_BeforeHardwareSettingsLoad;
                    }

                    this.system = system;

                    if (this.system != null)
                    {
                        this.system.ConfigurationChanged += TransPCSystem_Changed;
                        this.system.ErrorStatusChanged += TransPCSystem_Changed;
                        this.system.InstalledHardwareChanged += TransPCSystem_Changed;
                        this.system.RecordingStatusChanged += System_OnRecordingStatusChanged;
                        this.system.SettingsLoaded += System_OnSettingsLoaded;
                        this.system.BeforeHardwareSettingsLoad += system_BeforeHardwareSettingsLoad;
                        // These are assigned, not added, so they replace any earlier callbacks;
                        // they bracket a configuration load with SuspendBeforeLoadingConfiguration
                        // and ResumeAfterLoadingConfiguration.
                        this.system.BeforeLoadingConfiguration = () =>
                        {
                            SuspendBeforeLoadingConfiguration();
                        };
                        this.system.AfterLoadingConfiguration = () =>
                        {
                            ResumeAfterLoadingConfiguration();
                        };
                    }

                    // Pushes the new system and the current cluster to mainTab1 and refreshes the
                    // description box.
                    SetSystemAndClusterNumber(system, currentCluster);

                    // Called directly with null arguments to set the tab pages' enabled state for
                    // the new system's recording status.
                    System_OnRecordingStatusChanged(null, null);
                }
            }
            catch (TransPCException exception)
            {
                // By the time a later call throws, this.system already holds the new instance, so
                // the recursive call with null differs from it and detaches the handlers again;
                // other error codes are swallowed.
                if (exception.ErrorCode == Solrilor.TpcAccess.Enumerations.ErrorCode.TpcNotInitialized)
                {
                    AssignTransPCSystem(null);
                }
            }
        }

        void system_BeforeHardwareSettingsLoad(object sender, EventArgs e)
        {
            // Moving focus raises Leave on the control being edited, so a pending channel
            // description is written by textBoxChannelDescription_Leave before new settings
            // replace it.
            btStartMeasurement.Focus();
        }

        public void SetAutoSequenceRunning(bool isRunning)
        {
            _isAutoSequenceRunning = isRunning;
            // Forwards the state to the info dialog if one has been opened.
            if (formDeviceDlg != null)
                formDeviceDlg.IsAutoSequenceActive = isRunning;
        }

        private void SuspendBeforeLoadingConfiguration()
        {
            // Each Suspend here is matched by a Resume in ResumeAfterLoadingConfiguration; the
            // pair keeps drawing and layout from running for every single setting during a load.
            tcClusterTable.Table.SuspendDrawing();
            tabPageDescription.SuspendLayout();
            tabPageInputAmplifier.SuspendLayout();
            tabPageMarker.SuspendLayout();
            tabPageOperationMode.SuspendLayout();
            tabPagePhysicalUnit.SuspendLayout();
            tabPageTrigger.SuspendLayout();
        }

        private void ResumeAfterLoadingConfiguration()
        {
            // Resumes in the same set of controls as the suspend method, so the two must be
            // changed together.
            tcClusterTable.Table.ResumeDrawing();
            tabPageDescription.ResumeLayout();
            tabPageInputAmplifier.ResumeLayout();
            tabPageMarker.ResumeLayout();
            tabPageOperationMode.ResumeLayout();
            tabPagePhysicalUnit.ResumeLayout();
            tabPageTrigger.ResumeLayout();
        }

        private static void ShowNotImplementedYet()
        {
            Solrilor.Utils.Win32.Dialog.MsgBox.Show("Not implemented yet.", "Sorry", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void SetSelectedChannelDescription(IList<Input> inputs)
        {
            // In viewer mode the box was already disabled by CheckViewerMode and is left
            // untouched.
            if (system != null && system.ViewerMode)
            {
                return;
            }

            // Only a single selected input can be edited; reading its attribute may throw, and
            // then the box is disabled and cleared.
            if (inputs != null && inputs.Count == 1)
            {
                textBoxChannelDescription.Enabled = true;
                try
                {
                    textBoxChannelDescription.Text = inputs[0].GetAttribute("ChDescription");
                }
                catch (TransPCException)
                {
                    textBoxChannelDescription.Enabled = false;
                    textBoxChannelDescription.Text = "";
                }
            }
            else
            {
                textBoxChannelDescription.Enabled = false;
                textBoxChannelDescription.Text = "";
            }
        }

        private void SetSelectedChannels()
        {
            //Hier werden die angewaehlten Zeilen/Channels in ControlPanel abgefragt und fuer alle Objekte der ControlPanel weiter verwendet.

            if (tcClusterTable.SelectedNodes.Count == 0)
            {
                // Events are suspended so picking a default node does not raise a selection change
                // that would call this method again; the first board or device node is selected.
                tcClusterTable.SelectedNodes.SuspendEvents();
                if (IsClusterView)
                {
                    if (Boards.Count > 0)
                        tcClusterTable.SelectedNode = Boards[0];
                }
                else
                {
                    if (Devices.Count > 0)
                        tcClusterTable.SelectedNode = Devices[0];
                }
                tcClusterTable.SelectedNodes.ResumeEvents();
            }

            // Normal inputs and marker inputs are collected separately, since markers have their
            // own tab.
            IList<Input> selectedInputs = tcClusterTable.SelectedInputs;
            List<MarkerInput> selectedMarkerInputs = tcClusterTable.MarkerInputs;

            inputAmplifierControl1.Inputs = selectedInputs;
            bool freeRun = IsFreeRun();
            bool recordingActive = system != null ? system.Status.IsRecordingActive : false;
            // Amplifier tab rule: viewer mode disables it, during recording only a free-running
            // scope keeps it enabled, and otherwise it is enabled only when no marker inputs are
            // selected.
            if (TpcSystemHolder.TheTpcSystem.ViewerMode)
            {
                tabPageInputAmplifier.Enabled = false;
            }
            else if (recordingActive)
            {
                tabPageInputAmplifier.Enabled = freeRun;
            }
            else
            {
                tabPageInputAmplifier.Enabled = selectedMarkerInputs == null || selectedMarkerInputs.Count == 0;
            }
            markerControl1.MarkerInputs = selectedMarkerInputs;
            // The marker tab is enabled only when at least one marker is selected.
            tabPageMarker.Enabled = selectedMarkerInputs != null && selectedMarkerInputs.Count > 0;
            physUnitControl1.Inputs = selectedInputs;

            triggerModeControl.Inputs = selectedInputs;
            triggerModeControl.LanTrigger.Inputs = selectedInputs;

            SetSelectedChannelDescription(selectedInputs);

            // Marker inputs count toward the cluster number too, so selecting only markers still
            // points to their cluster.
            List<Input> allInputs = new List<Input>();
            allInputs.AddRange(selectedInputs);
            foreach (var inp in selectedMarkerInputs)
                allInputs.Add(inp.Input);

            int[] m = MultipleInputControlBase.GetSelectedClusterNumbers(allInputs);
            // One cluster number selects that cluster; zero or several give -1. For example,
            // inputs in clusters 0 and 2 return two numbers and CurrentClusterNumber becomes -1.
            if (m.Length > 1)
            {
                this.CurrentClusterNumber = -1;
            }
            else if (m.Length == 1)
            {
                this.CurrentClusterNumber = m[0];
            }
            else
            {
                this.CurrentClusterNumber = -1;
            }
        }

        private void SetValuesToControls()
        {
            // Without a system or a time base for the current cluster nothing is refreshed.
            TimeBaseSettings timebase = system != null ? system.GetTimeBaseSettingsOfCluster(currentCluster) : null;

            Dictionary<Control, int> controlState;

            controlState = new Dictionary<Control, int>();
            controlState.Clear();
            // Raised for the whole update and lowered in finally, also on the early return after a
            // TransPCException.
            ignoreChangeEvents++;
            try
            {
                if (timebase != null)
                {
                    try
                    {
                        // Only the description box is refreshed here; the other tab pages get
                        // their values through their Inputs properties.
                        SetSelectedChannelDescription(tcClusterTable.SelectedInputs);
                    }
                    catch (TransPCException)
                    {
                        return;
                    }
                }
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        private void SetSystemAndClusterNumber(TransPCSystem system, int clusterNumber)
        {
            // Sets the fields directly without touching event subscriptions; AssignTransPCSystem
            // handles those before calling this.
            this.system = system;
            this.currentCluster = clusterNumber;

            // mainTab1 receives the same system and cluster so its time base settings match the
            // selection.
            mainTab1.AssignTransPCSystem(system, currentCluster);

            SetValuesToControls();
        }

        private void channelList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Virtual panels have no live inputs, so selection changes are not passed on to the
            // tabs.
            if (!_isVirtual)
                SetSelectedChannels();
        }

        private void SetVirtualTimeBase(SettingFiles.Device device, SettingFiles.Board board, SettingFiles.Input input)
        {
            // Values come from the deserialized settings file; each control is loaded and then
            // disabled so the virtual view stays read-only.
            List<SettingFiles.Parameter> timebaseParameters = board.Timebase.Parameters;
            List<SettingFiles.Parameter> inputParameters = input.Parameters;

            inputAmplifierControl1.ReloadVirtualValues(timebaseParameters, inputParameters);
            inputAmplifierControl1.SetEnabled(false);

            triggerModeControl.ReloadVirtualValues(device, board, input);
            triggerModeControl.SetEnabled(false);

            physUnitControl1.ReloadVirtualValues(device, board, input);
            physUnitControl1.SetEnabled(false);
        }

        private void InitializeVirtualControlPanel(List<SettingFiles.Parameter> timebaseParameters)
        {
            TimeBaseMode operationMode = (TimeBaseMode)(int)GetParameterValue(timebaseParameters, "OperationMode");
        }

        private SettingFiles.Device GetVirtualDevice(SettingFiles.Input input)
        {
            return null;
        }

        private SettingFiles.Board GetVirtualBoard(SettingFiles.Input input)
        {
            return null;
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            ShowNotImplementedYet();
        }

        private void buttonInfo_Click(object sender, EventArgs e)
        {
            if (system == null)
                return;

            // Kept in formDeviceDlg so SetAutoSequenceRunning can reach the dialog while it is
            // open; the using block disposes it when it closes.
            formDeviceDlg = new FormDeviceInfo(system, _isAutoSequenceRunning);
            using (FormDeviceInfo dlg = formDeviceDlg)
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Raised with a HardwareSettings object as sender, not this control.
        /// </summary>
        public event EventHandler OnHardwareSettingsLoad;

        public void RaiseHardwareSettingsLoad(string filePath)
        {
            // Local copy of the delegate, so a handler removed during the call does not cause a
            // null call; the payload is built only if someone listens.
            EventHandler handler = OnHardwareSettingsLoad;
            if (handler != null)
            {
                HardwareSettings settings = new HardwareSettings(filePath, IsVirtual);
                handler(settings, EventArgs.Empty);
            }
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            // A real panel needs a system to load into; a virtual panel can load without one.
            if (system == null && !_isVirtual)
                return;

            // Opens with the last file name used by load or save; after OK the folder is
            // remembered and the name cleared for next time.
            openFileDialog1.FileName = lastFilename;
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            lastFilename = openFileDialog1.FileName;
            if (openFileDialog1.FileNames.Length != 0 && !string.IsNullOrEmpty(openFileDialog1.FileName))
                openFileDialog1.InitialDirectory = Path.GetDirectoryName(openFileDialog1.FileName);
            openFileDialog1.FileName = "";

            if (system == null && !_isVirtual)
                return;

            try
            {
                // Virtual panels deserialize the file themselves; real panels let the system load
                // it onto the hardware. The event is raised after either call returns without
                // throwing.
                if (_isVirtual)
                {
                    if (File.Exists(lastFilename))
                    {
                        LoadVirtualHardware(lastFilename);
                        RaiseHardwareSettingsLoad(lastFilename);
                    }
                }
                else if (File.Exists(lastFilename))
                {
                    system.LoadConfiguration(lastFilename);
                    RaiseHardwareSettingsLoad(lastFilename);
                }
            }
            catch (Exception)
            {
                // Any exception during loading, including XML errors, shows the same message.
                MsgBox.Show(ResTpcControls.HWSettingsWrong);
            }
        }

        private string GetHardwareSettings(string filePath)
        {
            try
            {
                // The trace file's accompanying data is read under the file manager's shared lock,
                // so reads from other places do not interfere.
                using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(filePath, false))
                {
                    Tpc5FileAccompanyingData data;
                    lock (Tpc5FileManager.LockObject)
                    {
                        data = Tpc5FileAccompanyingData.LoadFromTpc5File(handle.Tpc5File);
                    }

                    // Files without embedded hardware settings give null, which the caller reports
                    // as no settings.
                    if (string.IsNullOrEmpty(data.HWSettings))
                        return null;

                    // Always the same name in the temp folder, so each extraction overwrites the
                    // last one; GetTempPath ends with a separator, so plain concatenation gives a
                    // valid path.
                    string tempFile = Path.GetTempPath() + "tps.xml";
                    File.WriteAllText(tempFile, data.HWSettings);
                    return tempFile;
                }
            }
            catch (Exception)
            {
                // Any failure to open or read the file also gives null.
                return null;
            }
        }

        private bool LoadVirtualHardware(string filePath)
        {
            SettingFiles.TpcSettings settings = null;
            string settingsFile = null;

            if (!File.Exists(filePath))
                return false;

            // Matching uses case-sensitive EndsWith; for example, a name ending in .TPC5 in
            // capitals returns false.
            if (filePath.EndsWith(".tpc5") || filePath.EndsWith(".tps5") || filePath.EndsWith(".tdp"))
                settingsFile = GetHardwareSettings(filePath);
            else if (filePath.EndsWith(".tps.xml"))
                settingsFile = filePath;
            else
                return false;

            if (settingsFile == null)
            {
                MsgBox.Show(ResTpcControls.NoHardwareSettings, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Deserialization errors are not caught here; buttonLoad catches them and shows its
            // message.
            using (Stream stream = new FileStream(settingsFile, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingFiles.TpcSettings));
                settings = (SettingFiles.TpcSettings)serializer.Deserialize(stream);
            }

            // If a differential input has no board flag, the user sets the flags in a dialog; on
            // OK they are written back to the settings file and the file is read again.
            if (CheckForMissingDifferentialParameter(settings))
            {
                using (DifferentialModulDialog dialog = new DifferentialModulDialog(settings))
                {
                    dialog.StartPosition = FormStartPosition.CenterScreen;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        foreach (DifferentialModulDialog.DifferentialItem item in dialog.DifferentialItemList)
                        {
                            item.board.HasRealDifferentialInputs = item.HasRealDifferentialInputs;
                        }

                        // FileMode.Create truncates the file, so the rewritten XML fully replaces
                        // the old content; for trace files this is the temporary extracted file.
                        using (Stream stream = new FileStream(settingsFile, FileMode.Create))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SettingFiles.TpcSettings));
                            serializer.Serialize(stream, settings);
                        }

                        using (Stream stream = new FileStream(settingsFile, FileMode.Open))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SettingFiles.TpcSettings));
                            settings = (SettingFiles.TpcSettings)serializer.Deserialize(stream);
                        }
                    }
                    else
                    {
                        // On cancel only a message is shown; loading still completes below and
                        // returns true.
                        MsgBox.Show(ResTpcControls.DifferentialError);
                    }
                }
            }

            _VirtualFilePath = filePath;
            return true;
        }

        private bool CheckForMissingDifferentialParameter(SettingFiles.TpcSettings settings)
        {
            foreach (SettingFiles.Device device in settings.Devices)
            {
                foreach (SettingFiles.Board board in device.Boards)
                {
                    foreach (SettingFiles.Input input in board.Inputs)
                    {
                        // Returns true as soon as any input's InputMode parameter equals 2 while
                        // its board has no HasRealDifferentialInputs value; a missing InputMode
                        // reads as 0 and does not count.
                        if ((int)GetParameterValue(input.Parameters, Solrilor.TpcAccess.Enumerations.Parameter.InputMode.ToString()) == 2
                            && !board.HasRealDifferentialInputs.HasValue)
                            return true;
                    }
                }
            }
            return false;
        }

        public static double GetParameterValue(List<SettingFiles.Parameter> list, string key)
        {
            // Linear search with exact, case-sensitive name matching; the first match wins.
            foreach (SettingFiles.Parameter parameter in list)
            {
                if (parameter.Name.Equals(key))
                    return parameter.Value;
            }
            // A missing parameter and a stored value of 0 both return 0, so callers cannot tell
            // them apart.
            return 0;
        }

        private static double GetInputParameterValue(SettingFiles.Input input, string key)
        {
            foreach (SettingFiles.Parameter parameter in input.Parameters)
            {
                if (parameter.Name.Equals(key))
                    return parameter.Value;
            }
            return 0;
        }

        public static string GetAttribute(SettingFiles.Device device, SettingFiles.Board board, SettingFiles.Input input, string key)
        {
            // Attributes are stored per device and matched on board address, input number and name
            // together.
            foreach (SettingFiles.TpcAttribute attribute in device.TpcAttributes)
            {
                if (attribute.BoardAddress == board.Address && attribute.InputNumber == input.Number && attribute.Name == key)
                    return attribute.Value;
            }
            // No matching attribute gives an empty string.
            return "";
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (system == null)
                return;

            // Shares lastFilename with the load button, so save opens with the file last loaded or
            // saved.
            saveFileDialog1.FileName = lastFilename;
            if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            lastFilename = saveFileDialog1.FileName;
            if (saveFileDialog1.FileNames.Length != 0 && !string.IsNullOrEmpty(saveFileDialog1.FileName))
                saveFileDialog1.InitialDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
            saveFileDialog1.FileName = "";

            SaveConfiguration(lastFilename);
        }

        public void SaveConfiguration(string filepath)
        {
            if (system == null)
                return;

            // The configuration includes this control's additional settings, not just the
            // system's.
            SettingFiles.TpcSettings settings = GetConfiguration();
            system.SaveConfiguration(filepath, settings);
        }

        public SettingFiles.TpcSettings GetConfiguration()
        {
            if (system == null)
                return null;

            try
            {
                List<SettingFiles.AdditionalSetting> additionalSettings = new List<SettingFiles.AdditionalSetting>();
                // bool.ToString writes True or False, which Convert.ToBoolean in
                // LoadAdditionalSettings parses back.
                additionalSettings.Add(new SettingFiles.AdditionalSetting("TriggerLevelsPhysicalUnit", triggerModeControl.TriggerLevelsPhysicalUnit.ToString()));
                return system.GetConfiguration(additionalSettings);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access errors are shown to the user; any other exception gives null without a
                // message.
                MsgBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception)
            {
            }
            return null;
        }

        private void buttonCalibrate_Click(object sender, EventArgs e)
        {
            ShowNotImplementedYet();
        }

        private void buttonDeviceList_Click(object sender, EventArgs e)
        {
            ShowNotImplementedYet();
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // A host redirect takes precedence and runs even when no system is assigned.
            StartCmdRedirectHandler redirect = StartRedirect;
            if (redirect != null)
            {
                redirect();
                return;
            }

            if (system == null)
                return;

            // With PPS sync enabled on the main tab the start waits for GPS sync; otherwise the
            // measurement starts directly.
            if (mainTab1.EnablePPSSync)
                TpcTryBlock(() => system.StartGPSSync());
            else
                TpcTryBlock(() => system.StartMeasurement());
        }

        private void buttonTrigger_Click(object sender, EventArgs e)
        {
            if (system != null)
                TpcTryBlock(() => system.SoftwareTrigger());
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            if (system != null)
                TpcTryBlock(() => system.AbortMeasurement());
        }

        private void buttonAssocTable_Click(object sender, EventArgs e)
        {
            AssociatedChannels associatedChannelsDialog = new AssociatedChannels();
            // The dialog opens only if loading the system and selected inputs into it did not
            // throw a TransPCException.
            if (TpcTryBlock(() => associatedChannelsDialog.SetTpcSystemAndInputs(system, tcClusterTable.SelectedInputs)))
            {
                associatedChannelsDialog.TpcExceptionOccurred += TpcExceptionHandler;
                associatedChannelsDialog.ShowDialog();
            }
        }

        private void inertButtonCalibrate_Click(object sender, EventArgs e)
        {
            if (system == null)
                return;

            // The second button, No, is the default, so pressing Enter does not start a
            // calibration.
            DialogResult result = MsgBox.Show(ResTpcControls.CalibrateInstruments, "TransPC", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.Yes)
            {
                // All devices run inside one TpcTryBlock, so the first device that throws stops
                // calibration of the ones after it.
                TpcTryBlock(() =>
                {
                    foreach (Device device in system.Devices)
                        device.StartCalibration();
                });
            }
        }

        private void triggerModeControl_TriggerLevelsPhysicalUnitChanged(object sender, EventArgs e)
        {
            // Keeps the amplifier page and the selected input rows in the same unit as the trigger
            // page; nodes that are not InputNode are skipped.
            inputAmplifierControl1.TriggerLevelsPhysicalUnit = triggerModeControl.TriggerLevelsPhysicalUnit;
            foreach (Node node in tcClusterTable.SelectedNodes)
            {
                Nodes.InputNode inputNode = node as Nodes.InputNode;
                if (inputNode != null)
                    inputNode.TriggerLevelsPhysicalUnit = triggerModeControl.TriggerLevelsPhysicalUnit;
            }
        }

        private void TpcExceptionHandler(object sender, TpcExceptionEventArgs e)
        {
            // Marks every exception handled, so TpcTryBlock only traces and returns false.
            e.Handled = true;
        }

        private bool TpcTryBlock(TpcTryBlockDelegate code)
        {
            try
            {
                // Returns true only when the block finishes without a TransPCException; other
                // exception types pass through.
                code();
                return true;
            }
            catch (TransPCException ex)
            {
                TpcExceptionEventArgs args = new TpcExceptionEventArgs(ex);
                TpcExceptionHandler(this, args);
                if (args.Handled)
                {
                    // A handled exception is traced as a warning and reported as false.
                    TpcControlsTracer.Tracer.TraceException(System.Diagnostics.TraceEventType.Warning, ResTpcControls.ErrorSettingProperty, ex);
                    return false;
                }
                // An unhandled one is traced as an error and rethrown.
                TpcControlsTracer.Tracer.TraceException(System.Diagnostics.TraceEventType.Error, ResTpcControls.ErrorSettingProperty, ex);
                throw;
            }
        }

        private void inertButtonClusterConfiguration_Click(object sender, EventArgs e)
        {
            if (system == null)
                return;

            // Modal dialog, disposed when it closes.
            using (Solrilor.TransPC.ClusterConfiguration.ClusterConfiguration dialog = new Solrilor.TransPC.ClusterConfiguration.ClusterConfiguration(system))
            {
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowDialog();
            }
        }

        private void System_OnSettingsLoaded(SettingFiles.TpcSettings settings)
        {
            // When the time base accepts the sync-out write, SyncClockActive follows the loaded
            // devices whose first board is in the current cluster; with several matches the last
            // one wins.
            if (CheckSyncOut)
            {
                foreach (SettingFiles.Device device in settings.Devices)
                {
                    if (device.Boards.Count > 0 && device.Boards[0].ClusterNumber == CurrentClusterNumber)
                        mainTab1.SyncClockActive = device.SyncClockOut;
                }
            }
            else
            {
                // Otherwise sync clock output is shown as off.
                mainTab1.SyncClockActive = false;
            }
            // Restores extra values saved with the configuration, such as the trigger level unit.
            LoadAdditionalSettings(settings.AdditionalSettings);
        }

        public void LoadAdditionalSettings(List<SettingFiles.AdditionalSetting> settings)
        {
            try
            {
                // Settings files without additional settings give null and leave the controls as
                // they are.
                if (settings == null)
                    return;

                foreach (SettingFiles.AdditionalSetting setting in settings)
                {
                    if (setting.Key.Equals("TriggerLevelsPhysicalUnit"))
                    {
                        // Only TriggerLevelsPhysicalUnit is recognized; a value that does not
                        // parse throws and is swallowed below, which skips later entries.
                        bool physicalUnit = Convert.ToBoolean(setting.Value);
                        triggerModeControl.TriggerLevelsPhysicalUnit = physicalUnit;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void System_OnRecordingStatusChanged(object sender, RecordingStatusChangedEventArgs e)
        {
            try
            {
                // Without a system or with no single current cluster the tabs stay enabled.
                if (system == null || currentCluster < 0)
                {
                    EnableControls(true);
                    return;
                }

                // Outside recording all tabs are enabled.
                if (!system.Status.IsRecordingActive)
                {
                    EnableControls(true);
                    return;
                }

                // During recording tabs stay enabled only for a free-running scope.
                EnableControls(IsFreeRun());
            }
            catch (Exception)
            {
                // Any error while reading status falls back to enabled tabs.
                EnableControls(true);
            }
        }

        private bool IsFreeRun()
        {
            if (system == null)
                return false;

            // Free run means scope mode without single shot on the current cluster's time base; no
            // system or time base counts as not free run.
            TimeBaseSettings timebase = system.GetTimeBaseSettingsOfCluster(currentCluster);
            if (timebase == null)
                return false;

            return timebase.TimeBaseMode == TimeBaseMode.TBM_Scope && !timebase.ScopeSingleShot;
        }

        private void EnableControls(bool enable)
        {
            // Repeated calls with the same value return early, so the tab pages are only set when
            // the state changes.
            if (lastEnableControls == enable)
                return;

            foreach (TabPage page in tabControl.TabPages)
                page.Enabled = enable;

            lastEnableControls = enable;
        }

        private void SaveConfigSettings()
        {
            // Stored per user under LocalApplicationData in a Solrilor folder, which is created if
            // missing.
            DirectoryInfo info = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solrilor"));
            if (!info.Exists)
            {
                Directory.CreateDirectory(info.ToString());
            }
            System.String configFpathAndName = Path.Combine(info.ToString(), "cpconfig.xml");
            CPConfig configToSerialize = new CPConfig();
            // Every entry of the unit combo box is saved, including units the user added.
            foreach (object item in physUnitControl1.comboBoxUnit.Items)
            {
                configToSerialize.PhysUnits.Add(item.ToString());
            }
            ObjectHelper.SerializeObject<CPConfig>(configFpathAndName, configToSerialize);
        }

        private void LoadConfigSettings()
        {
            DirectoryInfo info = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solrilor"));
            System.String configFpathAndName = Path.Combine(info.ToString(), "cpconfig.xml");
            // A missing file leaves the default units; a file that cannot be read is ignored.
            if (File.Exists(configFpathAndName))
            {
                try
                {
                    CPConfig deserializedConfig;
                    deserializedConfig = ObjectHelper.DeserializeObjectFromFile<CPConfig>(configFpathAndName);
                    foreach (System.String unit in deserializedConfig.PhysUnits)
                    {
                        /* check if item already in list */
                        bool found = false;
                        // Exact string comparison, so units already in the list are not added
                        // twice and only new ones are appended.
                        for (int i = 0; i < physUnitControl1.comboBoxUnit.Items.Count; i++)
                        {
                            if (unit == physUnitControl1.comboBoxUnit.Items[i].ToString())
                            {
                                found = true;
                            }
                        }
                        /* no - add the item */
                        if (!found)
                            physUnitControl1.comboBoxUnit.Items.Add(unit);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void textBoxChannelDescription_Leave(object sender, EventArgs e)
        {
            TpcTryBlock(() =>
            {
                // Only a single selected input is written; the text is trimmed, and then read back
                // so the box shows what the input stored.
                IList<Input> inputs = tcClusterTable.SelectedInputs;
                if (inputs != null && inputs.Count == 1)
                {
                    inputs[0].SetAttribute("ChDescription", textBoxChannelDescription.Text.Trim());
                    textBoxChannelDescription.Text = inputs[0].GetAttribute("ChDescription");
                }
            });
        }

        public bool CheckSyncOut
        {
            get
            {
                try
                {
                    // Assigns ExternalTimebaseOutFrequency its own value; a TransPCException makes
                    // the property false, and every other case, including no system or time base,
                    // gives true.
                    TimeBaseSettings timebase = system != null ? system.GetTimeBaseSettingsOfCluster(currentCluster) : null;
                    if (timebase != null)
                    {
                        timebase.ExternalTimebaseOutFrequency = timebase.ExternalTimebaseOutFrequency;
                    }

                    return true;
                }
                catch (TransPCException)
                {
                    return false;
                }
            }
        }

        public bool SyncClockOut // PPS Sync Out
        {
            get
            {
                // True when the current cluster's time base has a non-zero out frequency; no time
                // base, or a failed read, gives false.
                TimeBaseSettings timebase = system != null ? system.GetTimeBaseSettingsOfCluster(currentCluster) : null;
                if (timebase != null)
                {
                    try
                    {
                        if (timebase.ExternalTimebaseOutFrequency != 0)
                            return true;
                        else
                            return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /* Cluster Table */
        private void Nodes_ListChanged(object sender, ListChangedEventArgs<Node> e)
        {
            // Single and range additions hook the website link of any DeviceInfoNode among the new
            // items; other change types are ignored.
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                case ChangeType.AddItemRange:
                case ChangeType.ItemInserted:
                case ChangeType.InsertItemRange:
                    if (e.Item != null)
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

        private void ConnectDeviceInfoNode(DeviceInfoNode node)
        {
            // Items that are not DeviceInfoNode arrive as null from the as casts and are skipped
            // here.
            if (node == null)
                return;
            node.WebsiteClicked += BtWebsite_Click;
        }

        private void BtWebsite_Click(object sender, EventArgs e)
        {
            DeviceInfoNode node = (DeviceInfoNode)sender;
            // Opens the device's web page only when the node is bound to DeviceInformation.
            DeviceInformation devinfo = node.BindableModelValue as DeviceInformation;
            if (devinfo != null)
                ApplicationHelper.Open(devinfo.WebPageAddress);
        }

        private void ConnectToDevices(List<DeviceInformation> list)
        {
            // Connects to each listed device, then raises ConnectedToDevices once after all of
            // them.
            foreach (DeviceInformation info in list)
            {
                string url = info.DeviceAddress;
                ConnectToDevice(url);
            }
            RaiseConnectedToDevicesEvent();
        }
        public int PreferredHeight
        {
            get
            {
                // Sum of the device expander, panel1 and the table's preferred height plus a fixed
                // 60.
                return expanderDevices.Height + panel1.Height + tcClusterTable.PreferredHeight + 60;
            }
        }
        public event EventHandler ConnectedToDevices;

        protected void RaiseConnectedToDevicesEvent()
        {
            // Local copy guards against a handler being removed between the check and the call.
            EventHandler handler = ConnectedToDevices;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void ConnectToDevice(string url)
        {
            try
            {
                // Suppresses UpdateClusters while the URL is added; the finally block clears the
                // flag again, also on the early return.
                _suspendUpdateCluster = true;

                // Exact, case-sensitive match, so a URL already in the list is not added a second
                // time.
                if (TpcSystem.Urls.Find(item => item.Equals(url)) != null)
                    return;

                TpcSystem.Urls.Add(url);
            }
            catch (Exception)
            {
            }
            finally
            {
                _suspendUpdateCluster = false;
            }

        }

        private void CreateClusterView(string url)
        {
            // Drawing is suspended while nodes are added and resumed in finally, even if building
            // fails.
            tcClusterTable.Table.SuspendDrawing();

            try
            {
                // Creates the first cluster with the next free number, 0 when none exist, so the
                // view always has a cluster to start from.
                if (_clusters.Count == 0)
                    CreateCluster();

                _suspendUpdateCluster = true;
                string tmp = TpcSystem.Urls.Find(item => item.Equals(url));
                if (!string.IsNullOrEmpty(tmp))
                {
                    List<Device> devices = TpcSystem.Find(url);
                    foreach (Device device in devices)
                    {
                        foreach (Board board in device.Boards)
                        {
                            // Each board goes to the node matching its cluster number, creating
                            // that cluster node if needed.
                            ClusterNode clusterNode = Clusters.Find(item => item.ClusterNr == board.ClusterNumber);
                            if (clusterNode == null)
                                clusterNode = CreateCluster(board.ClusterNumber);

                            CreateBoard(clusterNode, board);
                            clusterNode.IsExpanded = true;
                        }
                    }
                }
                // Writes cluster numbers back to the devices unless _suspendUpdateCluster is set.
                UpdateClusters();
            }
            catch (Exception)
            {

            }
            finally
            {
                _suspendUpdateCluster = false;
                tcClusterTable.Table.ResumeDrawing();
            }
        }

        
        private ClusterNode CreateCluster()
        {
            // -1 asks the overload to choose the lowest unused cluster number.
            return CreateCluster(-1);
        }
        private ClusterNode CreateCluster(int clusterNr)
        {
            ClusterNode tmp = null;
            // Counts up from 0 until no cluster has the number; for example, with clusters 0, 1
            // and 3 present the new one gets 2. Any other number is used as given.
            if (clusterNr == -1)
            {
                do
                {
                    int x = clusterNr;
                    clusterNr = x + 1;
                    tmp = _clusters.Find(item => item.ClusterNr == clusterNr);
                }
                while (tmp != null);
            }

            ClusterNode clusterNode2 = new ClusterNode(TpcSystem, clusterNr, tcClusterTable.NodeHeight);
            // Added to both the mirror list and the table so the two stay in step.
            Clusters.Add(clusterNode2);
            this.tcClusterTable.Nodes.Add(clusterNode2);

            return clusterNode2;
        }
        private BoardNode CreateBoard(ClusterNode clusterNode, Board board)
        {
            BoardNode boardNode = new BoardNode(board, tcClusterTable.NodeHeight);
            // Moving the board to another cluster by drag and drop raises ParentChanged, which
            // writes cluster numbers back; Disposing removes both handlers.
            boardNode.ParentChanged += boardNode_ParentChanged;
            boardNode.Disposing += boardNode_Disposing;
            clusterNode.Children.Add(boardNode);
            _boards.Add(boardNode);
            // Each input row gets one marker child per available marker and starts collapsed; the
            // board node itself is expanded.
            foreach (Input input in board.Inputs)
            {
                InputNode inputNode = new InputNode(input, tcClusterTable.NodeHeight);
                List<MarkerNode> markers = CreateMarkers(input);
                foreach (MarkerNode m in markers)
                    inputNode.Children.Add(m);

                inputNode.IsExpanded = false;
                boardNode.Children.Add(inputNode);
                boardNode.IsExpanded = true;
            }
            return boardNode;
        }
        void boardNode_ParentChanged(object sender, EventArgs e)
        {
            BoardNode b = (BoardNode)sender;
            // A board moved to another cluster updates the cluster numbers of all devices.
            UpdateClusters();
        }

        void boardNode_Disposing(object sender, EventArgs e)
        {
            BoardNode b = (BoardNode)sender;
            b.ParentChanged -= boardNode_ParentChanged;
            b.Disposing -= boardNode_Disposing;
        }

        private void UpdateClusters()
        {
            // Skipped while nodes are being built or URLs added.
            if (_suspendUpdateCluster)
                return;

            foreach (Device device in TpcSystem.Devices)
            {
                // The array has 16 entries; board node i of the device gets the number of its
                // parent cluster, and unused entries stay 0. For example, three boards in clusters
                // 0, 2 and 2 give 0, 2, 2 followed by thirteen zeros.
                int[] clusterNumbers = new int[16];
                List<BoardNode> bn = _boards.FindAll(item => item.Device.Equals(device));
                for (int i = 0; i < bn.Count; i++)
                {
                    clusterNumbers[i] = ((ClusterNode)bn[i].Parent).ClusterNr;
                }
                device.SetClusterNumbers(clusterNumbers);
            }
        }

        public List<ClusterNode> Clusters
        {
            get { return _clusters; }
        }
        public List<BoardNode> Boards
        {
            get { return _boards; }
        }
        internal List<DeviceNode> Devices
        {
            get { return _devices; }
        }

        public TransPCSystem TpcSystem
        {
            get { return _system; }
            // Only the constructor sets it, so it always refers to the shared system.
            private set { _system = value; }
        }


        void tcClusterTable_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete only acts on a selected cluster node; UpdateClusters then writes the
                // resulting board assignment back to the devices.
                if (tcClusterTable.SelectedNode is ClusterNode)
                {
                    ClusterNode cluster = (ClusterNode)tcClusterTable.SelectedNode;
                    RemoveCluster(cluster);
                }
                UpdateClusters();
            }
            else if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.C)
            {
                if (tcClusterTable.SelectedInputs.Count > 0)
                {
                    // Copies the settings of the first selected input.
                    _ClipboarInput = new CopyInputClipboard(tcClusterTable.SelectedInputs[0]);
                }
            }
            else if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.V)
            {
                if (_ClipboarInput != null)
                {
                    // Applies the copied settings to every selected input.
                    foreach (Input item in tcClusterTable.SelectedInputs)
                    {
                        CopyFromClipboarInput(_ClipboarInput, item);
                    }
                }
            }
            else if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.S)
            {
                SaveControlPanelSettingsToTxt();
            }
        }

        private void SaveControlPanelSettingsToTxt()
        {
            // Nothing is exported without a selected input.
            List<Input> inputs = tcClusterTable.SelectedInputs;
            if (inputs.Count == 0)
                return;
            var sb = new StringBuilder("Main Settings");
            // The header names the first device of the system, or Empty when it has no name, and
            // adds the current time.
            if (system.Devices[0].Info.DeviceName != null)
                sb.AppendFormat("\t\tDevice: {0}\t\tDate: {1}{2}", system.Devices[0].Info.DeviceName, DateTime.Now, Environment.NewLine);
            else sb.AppendFormat("\t\tDevice: {0}\t\tDate: {1}{2}", "Empty", DateTime.Now, Environment.NewLine);

            // Column titles of the main settings row; GetMainRecordingSettings writes its values
            // in the same order.
            sb.AppendLine("Op.Mode\tSingle Shot\tAuto Trg.\tTime Base\tSample Rate\tBlock Size\tTime Wind.\tTrg. Delay\tPre Trg.\tPost Trg.\tExt. Trg.\tMax # of Bl.\tStop Trg.\tTrailer\tLim.Rec. Size");
            try
            {
                sb.AppendLine(GetMainRecordingSettings(inputs));
            }
            catch (Exception eAusgabe)
            {
                // A failure while reading settings is written into the text as an error line
                // instead of stopping the export.
                sb.AppendLine("Error: " + eAusgabe.Message);
            }

            // The mode of the first selected input's board decides whether the ECR section is
            // written.
            Solrilor.TpcAccess.Enumerations.TimeBaseMode mode = inputs[0].Board.TimeBaseSettings.TimeBaseMode;
            if (mode == TimeBaseMode.TBM_ECR_Multi || mode == TimeBaseMode.TBM_ECR_Multi_DualClk || mode == TimeBaseMode.TBM_ECR_Single || mode == TimeBaseMode.TBM_ECR_Single_DualClk)
            {
                //headline for additional parameters
                sb.AppendLine("Additional ECR Parameters");
                sb.AppendLine("Retrigger\tHoldOff\tDual\tDual Div.\tDual Trailer\tAssoc. Ch.");
                try
                {
                    sb.AppendLine(GetAdditionalECRSettings(inputs));
                }
                catch (Exception eAusgabe)
                {
                    sb.AppendLine("Error: " + eAusgabe.Message);
                }
            }
            else
            {
                // Non-ECR modes get three empty lines in place of the ECR heading, titles and
                // values.
                sb.AppendLine("");
                sb.AppendLine("");
                sb.AppendLine("");
            }

            sb.AppendLine("Channel List");
            sb.AppendLine("Ch.\tName\tMode\tCoupling\tRange\tOffset\tInput Range\tAvg\tFilter\tTrigger Mode" +
                            "\tLink\tLevel\tHysteresis\tFactor\tConstant\tPhysical Range\tM1 Name\tM2 Name\tDescription");
            foreach (Nodes.InputNode inputNode in this.tcClusterTable.SelectedInputNodes)
            {
                // One row per selected input node, each cell followed by a tab and a space.
                foreach (Nodes.InputNode.CellValue node in inputNode.FetchValues())
                {
                    sb.Append(node.Text + "\t ");
                }

                sb.AppendLine();
            }

            #region Open Window SafeAs Ausgabe
            using (SaveFileDialog sfdAusgabe = new SaveFileDialog())
            {
                sfdAusgabe.Title = "Save Channel List";
                sfdAusgabe.OverwritePrompt = true;
                sfdAusgabe.Filter = "Textfile (*.txt)|*.txt|All Files (*.*)|*.*";
                sfdAusgabe.InitialDirectory = lastSavedSettingsDialogPath;
                sfdAusgabe.FilterIndex = lastSavedSettingsFilter;
                // Before the first save the path is the desktop folder; its last segment, Desktop,
                // is then replaced by ChannelList as the file name.
                String sFilename = Path.GetFileName(lastSavedSettingsDialogPath);
                if (sFilename == "Desktop") sFilename = "ChannelList";
                sfdAusgabe.FileName = sFilename;
                if (sfdAusgabe.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        File.WriteAllText(sfdAusgabe.FileName, sb.ToString());
                        // On success the path and filter are remembered for the next export; write
                        // errors are shown as a message.
                        lastSavedSettingsDialogPath = sfdAusgabe.FileName;
                        lastSavedSettingsFilter = sfdAusgabe.FilterIndex;
                    }
                    catch (Exception eAusgabe)
                    {
                        Solrilor.Utils.Win32.Dialog.MsgBox.Show(eAusgabe.ToString());
                    }
                }
            }
            #endregion
        }

        private string GetAdditionalECRSettings(List<Input> selectedInputs)
        {
            // Builds one value per line for the first selected input's board and finally turns
            // line breaks into tabs so the values line up with the ECR column titles.
            if (selectedInputs.Count > 0)
            {
                Input input = selectedInputs[0];
                Board board = input.Board;
                TimeBaseSettings tbSettings = board.TimeBaseSettings;
                StringBuilder sb = new StringBuilder();
                TimeBaseMode tbm = tbSettings.TimeBaseMode;
                var unitTime = Solrilor.Utils.PhysicalUnit.SIUnit("S", 1e-15, 1e18);

                /* retrigger */
                sb.AppendLine(tbSettings.EcrEnableRetrigger ? unitTime.NumberToString(tbSettings.EcrRetriggerTime) : "---");

                /* holdoff */
                sb.AppendLine(tbSettings.EcrEnableHoldOff ? unitTime.NumberToString(tbSettings.EcrHoldOffTime) : "---");

                /* dual mode */
                sb.AppendLine(tbSettings.EcrDualMode ? "On" : "Off");

                /* dual divisor */
                if (tbSettings.EcrDualMode)
                    sb.AppendLine(tbSettings.EcrDualClockDivisor.ToString());
                else
                    sb.AppendLine("---");

                /* dual end trigger */
                if (tbSettings.EcrDualMode && tbSettings.EcrDualEnableStopAfterAllBlocksRecorded)
                {
                    sb.AppendLine(unitTime.NumberToString(tbSettings.EcrDualTrailer, "0.###"));
                }
                else
                    sb.AppendLine("---");

                /* associated channels */
                if (tbm == TimeBaseMode.TBM_ECR_Single || tbm == TimeBaseMode.TBM_ECR_Single_DualClk)
                {
                    foreach (Board b in board.Device.Boards)
                    {
                        foreach (Input inp in b.Inputs)
                        {
                            List<Input> list = new List<Input>(inp.GetAssociatedChannels());
                            if (list.Count > 0)
                            {
                                sb.AppendFormat("{0}{1}:", b.BoardAddress, inp.InputIndex + 1);
                                foreach (Input i in list)
                                {
                                    sb.AppendFormat("{0}{1},", i.Board.BoardAddress, i.InputIndex + 1);
                                }
                                // Drops the comma after the last associated channel.
                                sb.Remove(sb.Length - 1, 1);
                                sb.Append("; ");
                            }
                        }
                    }
                    // Removes the last character of the list, which is the space after the final
                    // semicolon when channels were listed.
                    sb.Remove(sb.Length - 1, 1);
                }
                else
                    sb.AppendLine("---");

                return sb.Replace(Environment.NewLine, "\t").ToString();
            }
            return "";
        }
        private string GetMainRecordingSettings(List<Input> selectedInputs)
        {
            // Writes the 15 columns of the main settings row, one value per line, for the board of
            // the first selected input.
            if (selectedInputs.Count > 0)
            {
                Input input = selectedInputs[0];
                Board board = input.Board;
                TimeBaseSettings tbSettings = board.TimeBaseSettings;
                StringBuilder sb = new StringBuilder();
                TimeBaseMode tbm = tbSettings.TimeBaseMode;
                var unitTime = Solrilor.Utils.PhysicalUnit.SIUnit("S", 1e-15, 1e18);
                #region Fill table operating mode
                // The four ECR modes, with and without dual clock, share the ECR branches below.
                bool ecr = false;
                switch (tbm)
                {
                    case TimeBaseMode.TBM_ECR_Multi:
                    case TimeBaseMode.TBM_ECR_Multi_DualClk:
                    case TimeBaseMode.TBM_ECR_Single:
                    case TimeBaseMode.TBM_ECR_Single_DualClk:
                        ecr = true;
                        break;
                }
                // O.M: operating - mode
                if (tbm == TimeBaseMode.TBM_ECR_Multi || tbm == TimeBaseMode.TBM_ECR_Multi_DualClk)
                    sb.AppendLine("ECR Multi");
                else if (tbm == TimeBaseMode.TBM_ECR_Single || tbm == TimeBaseMode.TBM_ECR_Single_DualClk)
                    sb.AppendLine("ECR Single");
                else if (tbm == TimeBaseMode.TBM_Block_Multi) //Multi = Multi Block
                    sb.AppendLine("Multi Block");
                else
                    sb.AppendLine(tbm.ToString());

                /* Single Shot */
                if (tbm == TimeBaseMode.TBM_Scope)
                    sb.AppendLine(tbSettings.ScopeSingleShot ? "On" : "Off");
                else
                    sb.AppendLine("---");

                /* Auto Trigger */
                if (tbm == TimeBaseMode.TBM_Scope)
                    sb.AppendLine(tbSettings.ScopeAutoTrigger ? "On" : "Off");
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table Time base, Fill Table Sample Rate
                /* Time base */
                sb.AppendLine(tbSettings.TimeBaseSource.ToString());

                /* Sample rate */
                double sampleRate = tbSettings.SamplingFrequency;
                // With the external clock source the external clock's sampling frequency replaces
                // the internal one.
                if (tbSettings.TimeBaseSource == TimeBaseSource.ExternalChannel1)
                    sampleRate = tbSettings.ExternalClockSamplingFrequency;

                sb.AppendLine(Solrilor.Utils.PhysicalUnit.Hertz.NumberToString(sampleRate, "0.###"));
                #endregion fill table "sample rate"
                #region Fill Table Block Size
                /* Block Size */
                long blocklength = 1;
                string greateModifier = "";

                if (tbm == TimeBaseMode.TBM_Scope || tbm == TimeBaseMode.TBM_Block_Multi)
                {
                    sb.AppendLine(unitTime.NumberToString(tbSettings.BlkBlockLength, "0.###"));
                    blocklength = tbSettings.BlkBlockLength;
                }
                else if (ecr)
                {
                    if (tbSettings.EcrEnableRetrigger)
                        greateModifier = ">=";
                    // ECR block size is pre plus post trigger samples; for example 1000 and 3000
                    // give 4000, shown with a >= prefix when retrigger is on.
                    blocklength = tbSettings.EcrPreTriggerSamples + tbSettings.EcrPostTriggerSamples;
                    sb.AppendLine(greateModifier + unitTime.NumberToString(blocklength, "0.###"));
                }
                else
                {
                    sb.AppendLine("---");
                }
                #endregion end fill Table..."Block Size"
                #region Fill Table Time Window (scope = capture length, block = block size, ECR = PreTrigger + Posttrigger samples)
                /* Time Window */
                double timeWindow = blocklength / (double)sampleRate;
                if (tbm != TimeBaseMode.TBM_Continous_Recording)
                {
                    sb.AppendLine(greateModifier + Solrilor.Utils.PhysicalUnit.Seconds.NumberToString(timeWindow, "0.###"));
                }
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table "Trigger Delay" = only visible for OP.M. Scope, Multi Block
                /* Trigger Delay */
                if (tbm == TimeBaseMode.TBM_Scope || tbm == TimeBaseMode.TBM_Block_Multi)
                {
                    // Trigger delay is shown as a percentage with up to three decimals.
                    sb.AppendLine(tbSettings.ScopeTriggerDelay.ToString("0.###") + "%");
                }
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table Pre Trigger
                /* Pre Trigger */
                double preTDelay = timeWindow * tbSettings.ScopeTriggerDelay / 100;
                if (tbm == TimeBaseMode.TBM_Scope || tbm == TimeBaseMode.TBM_Block_Multi)
                {
                    sb.AppendLine(Solrilor.Utils.PhysicalUnit.Seconds.NumberToString(preTDelay, "0.###"));
                }
                else if (ecr)
                    sb.AppendLine(unitTime.NumberToString(tbSettings.EcrPreTriggerSamples));
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table Post Trigger Samples/Delay, Length of Pretrigger + Posttrigger
                /* Post Trigger */
                if (tbm == TimeBaseMode.TBM_Scope || tbm == TimeBaseMode.TBM_Block_Multi)
                {
                    double posttriggerdelay;
                    // A positive pre trigger adds to the window and any other value is subtracted;
                    // 0.0025 gives 0.0125 s and -0.002 gives 0.012 s.
                    if ((preTDelay) > 0)
                        posttriggerdelay = preTDelay + timeWindow;
                    else
                        posttriggerdelay = timeWindow - preTDelay;

                    sb.AppendLine(Solrilor.Utils.PhysicalUnit.Seconds.NumberToString(posttriggerdelay, "0.###"));
                }
                else if (ecr)
                    sb.AppendLine(tbSettings.EcrEnableRetrigger ?
                        "<" + unitTime.NumberToString(tbSettings.EcrMaximumBlockLength) : // EcrEnableRetrigger
                        unitTime.NumberToString(tbSettings.EcrPostTriggerSamples));
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table External Trigger
                if (tbm != TimeBaseMode.TBM_Continous_Recording)
                {
                    // Falling and rising edges are shown as slopes, and the high level gate mode
                    // is shown as Off.
                    switch (tbSettings.ExternalTriggerMode)
                    {
                        case ExternalTriggerMode.NegativeEdge:
                            sb.AppendLine(" -Slope");
                            break;

                        case ExternalTriggerMode.PositiveEdge:
                            sb.AppendLine(" +Slope");
                            break;

                        case ExternalTriggerMode.HighLevelGate:
                            sb.AppendLine("Off");
                            break;
                    }

                }
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table Max # of Blocks
                /* Max Blocks */
                if (tbm == TimeBaseMode.TBM_Block_Multi)
                {
                    // Block count only applies to multi block and ECR modes.
                    sb.AppendLine(tbSettings.BlkNumberOfBlocks.ToString());
                }
                else if (ecr)
                {
                    sb.AppendLine(tbSettings.EcrMaximumNumberOfBlocks.ToString());
                }
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table Stop Trigger = only visible for Operating Mode Continous Recording
                /* Stop Trigger */
                if (tbm == TimeBaseMode.TBM_Continous_Recording)
                    sb.AppendLine(tbSettings.ContEnableStopTrigger ? "On" : "Off");
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table Trailer = only visible in Continous Recording Mode
                /* Trailer */
                if (tbSettings.ContEnableStopTrigger && tbm == TimeBaseMode.TBM_Continous_Recording)
                    sb.AppendLine(unitTime.NumberToString(tbSettings.ContStopTrailer, "0.###"));
                else
                    sb.AppendLine("---");
                #endregion
                #region Fill Table max rec Length
                /* Max Rec Length */
                if (tbSettings.ContEnableRecLengthLimit && tbm == TimeBaseMode.TBM_Continous_Recording)
                {
                    sb.AppendLine(unitTime.NumberToString(tbSettings.ContMaximumDataLength, "0.###"));
                }
                else if (ecr && tbSettings.EcrDualMode && tbSettings.EcrDualEnableRecLengthLimit)
                {
                    sb.AppendLine(unitTime.NumberToString(tbSettings.EcrDualMaxRecLength, "0.###"));
                }
                else
                    sb.AppendLine("---");
                #endregion
                // Line breaks become tabs so the fifteen values fill one row under the column
                // titles.
                return sb.Replace(Environment.NewLine, "\t").ToString();
            }
            return "";
        }


        private void CopyFromClipboarInput(CopyInputClipboard source, Input destination)
        {
            // Amplifier and trigger settings are copied in two separate try blocks, so a failure
            // in one block does not stop the other; inside a block the first failing property
            // skips the rest of that block.
            try
            {
                AmplifierSettings amp = destination.AmplifierSettings;
                amp.AveragingMode = source.AveragingMode;
                amp.FilterFreq = source.FilterFrequency;
                amp.FilterMode = source.FilterMode;
                amp.InputCoupling = source.InputCoupling;
                amp.InputMode = source.InputMode;
                amp.InvertMask = source.InvertMask;
                amp.OffsetPercent = source.OffsetPercent;
                amp.PhysConstant = source.PhysicalConstant;
                amp.PhysFactor = source.PhysicalFactor;
                amp.RangeVolt = source.RangeVolt;

                // The physical unit text is an input attribute rather than an amplifier property,
                // so it is copied separately.
                destination.SetAttribute("ChPhysUnitExt", source.ChPhysUnitExt);
            }
            catch (Exception)
            {
            }

            try
            {
                TriggerSettings trig = destination.TriggerSettings;
                trig.ComparatorMode = source.ComparatorMode;
                trig.InputMultiplier = source.InputMultiplier;
                trig.ShowProduct = source.ShowProduct;

                trig.LevelA = source.LevelA;
                trig.LevelB = source.LevelB;
                trig.MasterDisable = source.MasterDisable;
                trig.ANDLink = source.ANDLink;

                trig.SlewRateHysteresis = source.SlewRateHysteresis;
                trig.SlewRateDeltaTSamples = source.SlewRateDeltaTSamples;
                trig.SlewRateComparatorMode = source.SlewRateComparatorMode;

                trig.StopTriggerComparatorMode = source.StopTriggerComparatorMode;
                trig.StopTriggerLevelA = source.StopTriggerLevelA;
                trig.StopTriggerLevelB = source.StopTriggerLevelB;

                trig.TimerTSamples = source.TimerTSamples;
                trig.TimerT1Samples = source.TimerT1Samples;
                trig.TriggerMode = source.TriggerMode;
            }
            catch (Exception)
            {
            }
        }

        void tcClusterTable_ContextMenuOpening(object sender, MenuOpeningEventArgs e)
        {
            // Board, device and cluster rows abort the table's own menu; the items below are still
            // added to the event's list.
            if (e.SelectedNode is BoardNode || e.SelectedNode is DeviceNode || e.SelectedNode is ClusterNode)
            {
                e.AbortOpening = true;
            }

            bool recordingActive = system != null ? system.Status.IsRecordingActive : false;

            // Adding clusters is offered only in cluster view with a writable system, and is
            // disabled while recording.
            if (IsClusterView && system != null && !system.ViewerMode)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(ResTpcControls.AddCluster, null, delegate(object senderItem, EventArgs eventArgs)
                {
                    // The new cluster gets the lowest unused number.
                    ClusterNode cluster = this.CreateCluster();
                });
                menuItem.Enabled = !recordingActive;

                e.MenuItems.Add(menuItem);
            }

            ToolStripMenuItem autoFit = new ToolStripMenuItem(ResTpcControls.ArrangeColumns, null, delegate(object senderItem, EventArgs eventArgs)
            {
                tcClusterTable.AutoFitColumns();
            });
            
            e.MenuItems.Add(autoFit);
            ToolStripSeparator separator = new ToolStripSeparator();
            e.MenuItems.Add(separator);

            // Reset is offered only for a writable system and disabled while recording.
            if (system != null && !system.ViewerMode)
            {
                ToolStripMenuItem menuItem2 = new ToolStripMenuItem(ResTpcControls.ResetSystem, null, delegate(object senderItem, EventArgs eventArgs)
                {
                    // The reset acts on the shared system instance.
                    TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                    system.ResetConfiguration();
                });
                menuItem2.Enabled = !recordingActive;

                e.MenuItems.Add(menuItem2);
            
                ToolStripSeparator separator2 = new ToolStripSeparator();
                e.MenuItems.Add(separator2);
            }
        }

        void tcClusterTable_StartReordering(object sender, ReorderingEventArgs e)
        {
            // No reordering at all while recording.
            bool recordingActive = system != null ? system.Status.IsRecordingActive : false;
            if (recordingActive)
            {
                e.DargEventArgs.Effect = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // Only the first dragged node decides the rules.
            Node source = e.SourceNode[0];
            if (source is InputNode)
            {
                // Inputs cannot be dropped on boards or clusters, and only among inputs with the
                // same parent.
                if (e.TargetNode is BoardNode || e.TargetNode is ClusterNode)
                {
                    e.DargEventArgs.Effect = DragDropEffects.None;
                    e.Handled = true;
                }

                if (e.TargetNode is InputNode)
                {
                    if (!source.Parent.Equals(e.TargetNode.Parent))
                    {
                        e.DargEventArgs.Effect = DragDropEffects.None;
                        e.Handled = true;
                    }
                }

            }
            if (source is BoardNode)
            {
                // Boards cannot be dropped on boards or inputs; a cluster node target is not
                // blocked here, which is how a board changes cluster.
                if ((e.TargetNode is BoardNode) || (e.TargetNode is InputNode))
                {
                    e.DargEventArgs.Effect = DragDropEffects.None;
                    e.Handled = true;
                }
            }
            if (source is ClusterNode)
            {
                // Clusters cannot be dropped on clusters, boards or inputs.
                if ((e.TargetNode is ClusterNode) || (e.TargetNode is BoardNode) || (e.TargetNode is InputNode))
                {
                    e.DargEventArgs.Effect = DragDropEffects.None;
                    e.Handled = true;
                }
            }
            if (source is MarkerNode)
            {
                // Markers cannot be moved.
                e.DargEventArgs.Effect = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void RemoveCluster(ClusterNode clusterNode)
        {
            // Cluster 0 cannot be deleted.
            if (clusterNode.ClusterNr == 0)
                return;

            // Boards are collected before the children list is cleared, so they can be moved or
            // removed afterwards.
            List<BoardNode> boards = new List<BoardNode>();
            foreach (Node b in clusterNode.Children)
            {
                BoardNode boardNode = (BoardNode)b;
                boards.Add(boardNode);
            }

            clusterNode.Children.Clear();

            // Count taken before removal; 1 means this was the only cluster, so its boards are
            // removed together with their devices.
            int count = Clusters.Count;
            this.tcClusterTable.Nodes.Remove(clusterNode);
            Clusters.Remove(clusterNode);
            clusterNode.Dispose();
            if (count == 1)
            {
                for (int i = 0; i < boards.Count; i++)
                {
                    RemoveBoard(boards[i]);
                }
            }
            else
            {
                // Otherwise the boards move to the first remaining cluster; adding them raises
                // ParentChanged, which updates the cluster numbers. For example, deleting cluster
                // 2 from clusters 0 and 2 moves its boards to cluster 0.
                ClusterNode firstCluster = Clusters[0];

                for (int i = 0; i < boards.Count; i++)
                {
                    firstCluster.Children.Add(boards[i]);
                }
            }
            clusterNode.Dispose();
        }

        private void RemoveBoard(BoardNode boardNode)
        {
            Device device = boardNode.Device;
            // All board nodes of the same device are disposed and dropped from Boards, then the
            // device is removed from the system.
            List<BoardNode> boards = Boards.FindAll(item => item.Device.Equals(device));
            foreach (BoardNode board in boards)
            {
                board.Dispose();
                this.Boards.Remove(board);
            }
            _system.RemoveDevice(device);
        }

        private void tableControl1_DragOver(object sender, DragEventArgs e)
        {

            // Only a list of DeviceInformation objects is accepted, as a copy.
            if (e.Data.GetDataPresent(typeof(List<DeviceInformation>)))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void tcClusterTable_CollectDragDropData(object sender, DragDropDataEventArgs e)
        {
            // Each input becomes device index, board address and 1-based input number joined
            // without separators; markers add a colon and the marker mask. For example, device
            // index 0, board address 2 and input index 3 give 024.
            List<string> list = new List<string>();
            foreach (Node node in tcClusterTable.SelectedNodes)
            {
                if (node is InputNode)
                {
                    InputNode inputNode = (InputNode)node;
                    Input input = inputNode.Input;
                    string s = string.Format("{0}{1}{2}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1);
                    list.Add(s);
                }
                else if (node is MarkerNode)
                {
                    MarkerNode markerNode = (MarkerNode)node;
                    Input input = markerNode.Input;
                    string s = string.Format("{0}{1}{2}:{3}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1, markerNode.MarkerMask);
                    list.Add(s);
                }
                else if (node is DeviceNode)
                {
                    DeviceNode deviceNode = (DeviceNode)node;
                    // Device and cluster rows expand to all inputs of all their boards.
                    foreach (Board board in deviceNode.Device.Boards)
                    {
                        foreach (Input input in board.Inputs)
                        {
                            string s = string.Format("{0}{1}{2}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1);
                            list.Add(s);
                        }
                    }
                }
                else if (node is ClusterNode)
                {
                    ClusterNode clusterNode = (ClusterNode)node;
                    foreach (Board board in clusterNode.Boards)
                    {
                        foreach (Input input in board.Inputs)
                        {
                            string s = string.Format("{0}{1}{2}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1);
                            list.Add(s);
                        }
                    }
                }
            }
            if (list.Count > 0)
            {
                // The list is stored both under the Serializable format and under its own type, so
                // other applications and this program can both read it; nothing is set when the
                // list is empty.
                DataObject obj = new DataObject();
                obj.SetData(DataFormats.Serializable, list);
                obj.SetData(list);
                e.Data = obj;
            }
        }
        void TheTpcSystem_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            // BeginInvoke moves the refresh onto the UI thread and lets the event return at once;
            // before the handle exists the event is ignored.
            if (this.IsHandleCreated)
                this.BeginInvoke(new System.Action(RefreshTable));
        }

        void RefreshTable()
        {
            // Finds board nodes whose board now reports a different cluster number than their
            // parent node, and moves each to the node for its new number, creating it if needed;
            // in device view _boards is empty, so nothing moves.
            List<BoardNode> trans = _boards.FindAll(node => node.Board.ClusterNumber != ((ClusterNode)node.Parent).ClusterNr);
            foreach (BoardNode node in trans)
            {
                ClusterNode clusterNode = Clusters.Find(item => item.ClusterNr == node.Board.ClusterNumber);

                if (clusterNode == null)
                    clusterNode = CreateCluster(node.Board.ClusterNumber);

                clusterNode.Children.Add(node);
            }
            tcClusterTable.Refresh();
        }

        private void tcClusterTable_SelectionChanged(object sender, EventArgs e)
        {
            SetSelectedChannels();
        }

        private void cbView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 selects the device view and any other index the cluster view.
            int i = cbView.SelectedIndex; // = 1 for Cluster View
            if (i == 0)
            {
                IsClusterView = false;
            }
            else
            {
                IsClusterView = true;
            }
        }


        public bool IsClusterView
        {
            get { return _isClusterView; }
            set
            {
                // Equal values return early, which also ends the loop between this setter and the
                // combo box change handler.
                if (_isClusterView == value)
                    return;

                _isClusterView = value;
                // Rebuilds the table for the new view, then keeps the combo box in step when the
                // view was set in code.
                ChangeView();
                cbView.SelectedIndex = IsClusterView ? 1 : 0;
            }
        }

        private void ClearClusterView()
        {
            // Empties the three mirror lists together with the table nodes so none of them keeps
            // stale nodes.
            _clusters.Clear();
            _boards.Clear();
            _devices.Clear();
            tcClusterTable.Nodes.Clear(true);
        }

        private void ChangeView()
        {
            // Clears the table and rebuilds it for every URL in the current view; finder's table
            // layout is suspended meanwhile and resumed in finally.
            finder.Table.SuspendLayout();
            try
            {
                ClearClusterView();

                foreach (string url in TpcSystem.Urls)
                {
                    if (IsClusterView)
                        CreateClusterView(url);
                    else
                        CreateNormalView(url);
                }
            }
            finally
            {
                finder.Table.ResumeLayout();
            }
        }

        private void CreateNormalView(string url)
        {
            // Only URLs still in the system's list are shown; each of its devices becomes an
            // expanded device node.
            string tmp = TpcSystem.Urls.Find(item => item.Equals(url));
            if (!string.IsNullOrEmpty(tmp))
            {
                List<Device> devices = TpcSystem.Find(url);
                foreach (Device device in devices)
                {
                    DeviceNode deviceNode = CreateDevice(device);
                    deviceNode.IsExpanded = true;
                }
            }
        }
        private DeviceNode CreateDevice(Device device)
        {

            // In device view every input of every board hangs directly under the device node,
            // without a board level.
            DeviceNode deviceNode = new DeviceNode(device, tcClusterTable.NodeHeight);
            _devices.Add(deviceNode);
            foreach (Board board in device.Boards)
            {
                foreach (Input input in board.Inputs)
                {
                    InputNode inputNode = new InputNode(input, tcClusterTable.NodeHeight);
                    List<MarkerNode> markers = CreateMarkers(input);
                    foreach (MarkerNode m in markers)
                        inputNode.Children.Add(m);

                    inputNode.IsExpanded = false;
                    deviceNode.Children.Add(inputNode);
                }
            }
            this.tcClusterTable.Nodes.Add(deviceNode);
            return deviceNode;
        }

        private List<MarkerNode> CreateMarkers(Input input)
        {
            List<MarkerNode> nodes = new List<MarkerNode>();
            // One marker node per set bit of MaxMarkerMask, lowest bit first; for example a mask
            // of 5 gives markers 1 and 4.
            int mask = input.Info.MaxMarkerMask;


            for (int p2 = 0; p2 < 32; p2++)
            {
                int marker = 1 << p2;
                int number = mask & marker;
                if (number != 0)
                {
                    MarkerNode markerNode = new MarkerNode(input, number, tcClusterTable.NodeHeight);
                    nodes.Add(markerNode);
                }
            }
            return nodes;
        }


        private void tcClusterTable_CellDoubleClick(object sender, CellEventArgs e)
        {
            // Column offsets count from 2: cells 4 to 10 open the amplifier tab, 11 to 14 the
            // trigger tab, 15 to 19 the physical unit tab and 20 the description tab.
            int cluster = 2;
            if (e.CellIndex >= cluster + 2 && e.CellIndex <= cluster + 8) // InputAmplifier
            {
                tabControl.SelectedTab = tabPageInputAmplifier;
            }

            if (e.CellIndex >= cluster + 9 && e.CellIndex <= cluster + 12) // Trigger
            {
                tabControl.SelectedTab = tabPageTrigger;
            }

            if (e.CellIndex >= cluster + 13 && e.CellIndex <= cluster + 17) // Physical Unit
            {
                tabControl.SelectedTab = tabPagePhysicalUnit;
            }
            if (e.CellIndex == cluster + 18) // Description
            {
                tabControl.SelectedTab = tabPageDescription;
            }
        }

        private void expander1_StateChanging(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The first expansion starts a device search when the finder list is still empty.
            if (finder.Table.Nodes.Count == 0)
            {
                finder.LookingForDevices();
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {

            if (this.Parent != null)
            {
                Rectangle r = this.Parent.Bounds;
            }


            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void finder_Connect(object sender, Devices.UserInterface.DeviceEventArgs e)
        {
            // Collapses the device list after a connection so the table gets the space.
            expanderDevices.IsExpanded = false;
        }

        private void btUnlockVHM_Click(object sender, EventArgs e)
        {
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmLockInfo lockinfo = system.LockInfo;
            // If the lock is held here, Lock is called on the connector; otherwise the password
            // dialog's result decides whether Unlock is called.
            if (lockinfo.HasLock)
            {
                system.Connector.Lock();
            }
            else
            {
                if (!PasswordDialog.ShowPasswordDialog(this, lockinfo.MD5Password))
                    system.Connector.Unlock();
            }
        }

        private void btLockVHM_Click(object sender, EventArgs e)
        {
            // Changing the password needs lock info; the dialog receives the stored MD5Password,
            // and only OK sends the new password to the connector.
            var info = system.Connector.GetLockInfo();
            if (info != null)
            {
                using (var dlg = new SetPasswordDialog())
                {
                    dlg.OldPassword = info.MD5Password;
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    DialogResult dr = dlg.ShowDialog(this);
                    if (dr == DialogResult.OK)
                    {
                        system.Connector.SetPassword(dlg.NewPassword);
                    }
                }
            }
        }

        /// <summary>
        /// Payload passed as sender of OnHardwareSettingsLoad: the loaded file and whether the
        /// panel is virtual.
        /// </summary>
        public class HardwareSettings
        {
            public string FilePath;
            public bool IsVirtual;

            public HardwareSettings(string FilePath, bool IsVirtual)
            {
                this.FilePath = FilePath;
                this.IsVirtual = IsVirtual;
            }
        }

        /// <summary>
        /// Serialized by SaveConfigSettings as a ControlPanel root element holding a PhysUnits list
        /// with one PhysUnit element per unit name.
        /// </summary>
        [XmlRoot(ElementName = "ControlPanel")]
        public class CPConfig
        {
            [XmlArray("PhysUnits")]
            [XmlArrayItem("PhysUnit")]
            public List<string> PhysUnits = new List<string>();
        }
    }
}
