/*
 * Discovers serial ports whose devices answer an identification query, connects to one, and
 * mirrors the device's module list as tabs of per-channel controls. The constructor builds a
 * placeholder tab and the logger. Handle creation then triggers Initialize, which loads the app
 * settings and runs port discovery; after that it auto-connects and applies the last saved
 * configuration on the UI thread. Connect subscribes Modules_ListChanged, which keeps the tabs and
 * _sgaControls in step with the module list. DisposeSgaDevice saves app settings, clears modules
 * through that event and resets the UI. Configurations map modules and channels to XML by list
 * position, and UpdateValues fans broadcast updates out to the controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Solrilor.Interfaces.Layout;
using Solrilor.SGA2.Xml;
using Solrilor.Utils;
using Solrilor.Utils.Collections;

namespace Solrilor.SGA2
{
	[Guid("AFB1A0BC-82BC-4CE7-8837-7195E8D7ED73")]
	public class Form1 : Form, ICustomerLayout, IBroadcast
	{
		/// <summary>
		/// Ports whose probe gave no usable description; nothing here removes entries, so such
		/// ports are never probed again while the form lives.
		/// </summary>
		private List<String> _ignoreComPorts = new List<String>();
		/// <summary>
		/// Flat list of every channel control across all tabs, so UpdateValues can reach them
		/// without walking the tab pages; Modules_ListChanged adds and removes entries alongside
		/// the controls.
		/// </summary>
		private List<SgaChannelUserControl> _sgaControls = new List<SgaChannelUserControl>();
		/// <summary>
		/// Null while disconnected; Connect assigns it and DisposeSgaDevice disposes and nulls it.
		/// </summary>
		private ISgaDevice _sgaDevice;
		/// <summary>
		/// Null until Initialize runs; port probing and Connect read baud rate, stop bits, parity
		/// and read delay from it.
		/// </summary>
		private XmlApplicationSettings _applicationSettings;
		private Boolean _isAddIn;
		private String _lastConfig;

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private GroupBox groupBox1;
		private Button btConnect;
		private ComboBox cbComPorts;
		private Timer timer1;
		private TabControl tabControl1;
		private Button btDisconnect;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem tsmiOpenConfig;
		private ToolStripMenuItem tsmiSaveConfig;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem tsmiExit;
		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel2;
		private GroupBox groupBox2;
		private TextBox tbSerialOutput;
		private Panel panel2;
		private Button btSendCommand;
		private TextBox tbSendCommand;
		private SplitContainer splitContainer1;
		private GroupBox groupBox3;
		private RadioButton rbtNoBroadcast;
		private RadioButton rbtBroadcastAllModules;
		private RadioButton rbtBroadcastPerModule;

		public Form1()
		{
			InitializeComponent();

			// hook up Load event
			this.HandleCreated += new EventHandler(Form1_HandleCreated);
			
			SetTitle();

			// The "None" entry sits at index 0 in scanning mode, so resets to SelectedIndex 0 mean
			// "no port", and CheckIfWeCanConnect reads a count of 2 as exactly one discovered
			// port.
			SerialItem item = new SerialItem("None", "");
			this.cbComPorts.Items.Add(item);
			this.cbComPorts.SelectedIndex = 0;

			// add an empty tab
			InitializeEmptyTab();

			// set up the SerialOutputLog
			SerialOutputLogger.Instance.TextBox = this.tbSerialOutput;

			// set the default BroadcastType
			this.BroadcastType = BroadcastType.None;

			// by default all controls are disabled, so disable the groupbox too
			this.groupBox3.Enabled = false;
		}

		/// <summary>
		/// Initialize reads IsAddIn and the settings paths, so it runs once the handle exists
		/// rather than in the constructor, after a host has had the chance to set IsAddIn.
		/// </summary>
		void Form1_HandleCreated(object sender, EventArgs e)
		{
			this.Initialize();
		}

		public String LastConfig
		{
			get { return _lastConfig; }
			// Writing the property also refreshes the window title, which shows the config path.
			set { _lastConfig = value; SetTitle(); }
		}

		public Boolean IsAddIn
		{
			get { return _isAddIn; }
			// In add-in mode the host owns the window's lifetime, so the Exit item and its
			// separator are hidden.
			set { _isAddIn = value; this.toolStripSeparator1.Visible = !_isAddIn; this.tsmiExit.Visible = !_isAddIn; }
		}

		#region IBroadcast Members

		public ISgaDevice Device
		{
			get { return _sgaDevice; }
		}

		public BroadcastType BroadcastType
		{
			// If no radio button is checked, the getter falls back to None; the setter maps any
			// unknown value to None as well.
			get
			{
				if (this.rbtNoBroadcast.Checked)
				{
					return BroadcastType.None;
				}
				if (this.rbtBroadcastPerModule.Checked)
				{
					return BroadcastType.PerModule;
				}
				if (this.rbtBroadcastAllModules.Checked)
				{
					return BroadcastType.AllModules;
				}
				return BroadcastType.None;
			}
			set
			{
				switch (value)
				{
					case BroadcastType.None:
						this.rbtNoBroadcast.Checked = true;
						break;
					case BroadcastType.PerModule:
						this.rbtBroadcastPerModule.Checked = true;
						break;
					case BroadcastType.AllModules:
						this.rbtBroadcastAllModules.Checked = true;
						break;
					default:
						this.rbtNoBroadcast.Checked = true;
						break;
				}
			}
		}

		public XmlApplicationSettings Settings
		{
			get { return _applicationSettings; }
		}

		#endregion

		public bool IsConnected
		{
			// The "None" placeholder port counts as disconnected, matched case-insensitively.
			get { return this._sgaDevice != null && !String.IsNullOrEmpty(this._sgaDevice.ComPort) && !this._sgaDevice.ComPort.Equals("None", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// Relies on each tab's first child being the FlowLayoutPanel built in Modules_ListChanged;
		/// returns null when no control's channel equals the argument.
		/// </summary>
		public SgaChannelUserControl FindSgaControl(ISgaChannel sgaChannel)
		{
			foreach (TabPage tabPage in this.tabControl1.TabPages)
			{
				FlowLayoutPanel flowLayoutPanel = (FlowLayoutPanel)tabPage.Controls[0];
				foreach (SgaChannelUserControl control in flowLayoutPanel.Controls)
				{
					if (control.SgaChannel.Equals(sgaChannel))
					{
						return control;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each appended module becomes one tab of channel controls, and each removed or cleared
		/// module loses its controls and tab. Insert, Set and the move changes leave the UI
		/// untouched.
		/// </summary>
		private void Modules_ListChanged(object sender, Solrilor.Utils.Collections.ListChangedEventArgs<ISgaModule> e)
		{
			switch (e.ChangeType)
			{
				case ChangeType.AddItemRange:
				case ChangeType.Append:
					// suspend the layout when adding new controls
					this.tabControl1.SuspendLayout();
					try
					{
						for (int i = 0; i < e.Items.Length; i++)
						{
							ISgaModule module = e.Items[i];

							// One non-wrapping, scrolling left-to-right strip per module, holding
							// one control per channel in channel order.
							FlowLayoutPanel flp = new FlowLayoutPanel();
							flp.WrapContents = false;
							flp.Dock = DockStyle.Fill;
							flp.AutoScroll = true;
							flp.FlowDirection = FlowDirection.LeftToRight;

							for (int j = 0; j < module.Channels.Count; j++)
							{
								ISgaChannel channel = module.Channels[j];
								SgaChannelUserControl userControl = new SgaChannelUserControl();
								userControl.SgaChannel = channel;
								userControl.SgaModule = module;
								// All controls share the same settings object, so later changes to
								// it reach every channel.
								userControl.Settings = this._applicationSettings;
								flp.Controls.Add(userControl);
								this._sgaControls.Add(userControl);
							}

							// The tab title is a letter offset from 'A' by the module address:
							// address 0 gives "A", address 2 gives "C".
							TabPage page = new TabPage(((Char)('A' + module.ModuleAddress)).ToString());
							this.tabControl1.TabPages.Add(page);
							page.Controls.Add(flp);
						}
					}
					finally
					{
						this.tabControl1.ResumeLayout();
					}
					break;
				case ChangeType.RemoveRange:
				case ChangeType.Remove:
				case ChangeType.Clear:
					// suspend the layout when removing controls
					this.tabControl1.SuspendLayout();
					try
					{
						foreach (ISgaModule module in e.Items)
						{
							TabPage page = null;
							foreach (ISgaChannel channel in module.Channels)
							{
								// The tab is found through the first channel's control (control,
								// then its FlowLayoutPanel, then the TabPage); later channels
								// reuse it.
								SgaChannelUserControl userControl = FindSgaControl(channel);
								if (page == null)
								{
									page = (userControl.Parent.Parent as TabPage);
								}
								// Disposing a control also detaches it from its panel; removing it
								// from _sgaControls stops broadcasts from reaching it.
								userControl.Dispose();
								this._sgaControls.Remove(userControl);
							}

							// A module without channels leaves page null, so no tab is removed for
							// it.
							if (page != null)
							{
								this.tabControl1.TabPages.Remove(page);
							}
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						this.tabControl1.ResumeLayout();
					}
					break;
				case ChangeType.Insert:
				case ChangeType.Set:
				case ChangeType.MoveLeft:
				case ChangeType.MoveRight:
					break;
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// The task is not awaited; FindSgaDevicesAsync disables the timer first, so ticks
			// cannot start a second scan while probes are awaiting.
			FindSgaDevicesAsync();
		}

		/// <summary>
		/// Two modes. When the settings name a port, the list is replaced by that single locked
		/// entry and the timer stays off, so no rescans happen. Otherwise ports that vanished are
		/// dropped, new ones are probed, and the timer is re-enabled.
		/// </summary>
		private async Task FindSgaDevicesAsync()
		{
			this.timer1.Enabled = false;

			if (this._applicationSettings != null && !String.IsNullOrEmpty(this._applicationSettings.ComPort))
			{
				// We expect a SGA device on ComPort
				// Get async the description and add it to the ComboBox
				String comport = this._applicationSettings.ComPort;
				// Clearing also removes the "None" entry, so index 0 becomes the fixed port.
				this.cbComPorts.Items.Clear();
				String description = await TryGetDescriptionAsync(comport);
				SerialItem item = new SerialItem(comport, description);
				item.FixedComPort = true;
				this.cbComPorts.Items.Add(item);
				this.cbComPorts.SelectedIndex = 0;
				this.cbComPorts.Enabled = false;
			}
			else
			{
				// Check if already existing comports still valid
				List<SerialItem> itemsToDelete = new List<SerialItem>();
				for (int i = 0; i < cbComPorts.Items.Count; i++)
				{
					SerialItem item = cbComPorts.Items[i] as SerialItem;
					// "None" is skipped, so it survives every scan; the loop assumes every item is
					// a SerialItem.
					if (!item.ComPort.Equals("None"))
					{
						Boolean isValid = false;
						String[] comports = SerialPort.GetPortNames();
						foreach (String comport in comports)
						{
							isValid |= item.ComPort.Equals(comport);
						}

						if (!isValid)
						{
							itemsToDelete.Add(item);
						}
					}
				}

				// remove invalid items
				for (int i = 0; i < itemsToDelete.Count; i++)
				{
					this.cbComPorts.Items.Remove(itemsToDelete[i]);
				}

				// add new items
				String[] newcomports = SerialPort.GetPortNames();
				foreach (String comport in newcomports)
				{
					Boolean isValid = false;
					// Ports already rejected are not reopened, which keeps a silent port from
					// costing two timeouts on every tick.
					if (!_ignoreComPorts.Contains(comport))
					{
						// check if current comport is new
						for (int i = 0; i < cbComPorts.Items.Count; i++)
						{
							SerialItem item = cbComPorts.Items[i] as SerialItem;
							// Here isValid means the port is already listed, so only unlisted
							// ports are probed.
							isValid |= item.ComPort.Equals(comport);
						}

						if (!isValid)
						{
							// Probes run one after another; each can stall for up to the 500 ms
							// read or write timeout.
							String desc = await TryGetDescriptionAsync(comport);

							// An empty description means the open failed, the read threw, or the
							// reply did not contain "Solrilor SGA".
							if (String.IsNullOrEmpty(desc))
							{
								_ignoreComPorts.Add(comport);
							}
							else
							{
								SerialItem item = new SerialItem(comport, desc);
								this.cbComPorts.Items.Add(item);
							}
						}
					}
				}

				// The timer is re-enabled only after all probes finish, so the next scan starts
				// 5000 ms after this one ends.
				this.timer1.Enabled = true;
			}
		}

		/// <summary>
		/// Runs the probe on the thread pool so the UI stays responsive. It opens the port with the
		/// settings' line parameters, sends a fixed query and keeps the reply only if it contains
		/// the expected identifier. Any failure, including null settings, yields "", and the port
		/// is always disposed.
		/// </summary>
		private async Task<String> TryGetDescriptionAsync(String comPort)
		{
			return await Task.Run<String>(() =>
			{
				SerialPort port = new SerialPort();

				string description = "";
				try
				{
					port.PortName = comPort;
					// If Initialize has not loaded settings yet, this throws inside the try and
					// the probe returns "".
					port.BaudRate = this._applicationSettings.BaudRate;
					port.StopBits = this._applicationSettings.StopBits;
					port.Parity = this._applicationSettings.Parity;
					port.ReadTimeout = 500;
					port.WriteTimeout = 500;
					port.NewLine = "\n";
					port.Open();

					String command = "ADD:0;GETID;";
					SgaHelper.ReadCommand(port, command, this, out description);
					
					// Replies from other devices are blanked, so the caller adds their ports to
					// _ignoreComPorts.
					if (!String.IsNullOrEmpty(description) && !description.Contains("Solrilor SGA", StringComparison.OrdinalIgnoreCase))
					{
						description = "";
					}
				}
				catch (Exception)
				{
					description = "";
				}
				finally
				{
					port.Dispose();
				}

				return description;
			});
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Only SerialItem selections connect; a null selection does nothing.
			SerialItem item = this.cbComPorts.SelectedItem as SerialItem;
			if (item != null)
			{
				this.Connect(item.ComPort);
			}
		}

		/// <summary>
		/// Reconnecting to the current port is a no-op, and a port must be listed in the combo box
		/// to be used. The old device is torn down before the new one is built. A port name
		/// containing "COM666" gets a demo device, and "None" leaves no device at all.
		/// </summary>
		private void Connect(String comPort)
		{
			if (this._sgaDevice != null && this._sgaDevice.ComPort.Equals(comPort))
			{
				// Already connected
				return;
			}

			// Check if comport is valid
			Boolean isValid = false;
			// Rejects ports from loaded configurations that discovery no longer lists; assumes
			// every combo item is a SerialItem.
			foreach (SerialItem item in this.cbComPorts.Items)
			{
				isValid |= item.ComPort.Equals(comPort);
			}

			if (!isValid)
			{
				// Not valid
				return;
			}

			// This also saves the app config, clears all tabs and resets the combo box to index 0,
			// which is why the selection is restored further down.
			DisposeSgaDevice();

			if (!String.IsNullOrEmpty(comPort))
			{
				if (comPort.Contains("COM666"))
				{
					this._sgaDevice = new SgaDemoDevice(comPort);
					// The handler is attached before Connect so modules found during connection
					// arrive as tabs through the list-changed event.
					this._sgaDevice.Modules.SuspendableListChanged += new EventHandler<Solrilor.Utils.Collections.ListChangedEventArgs<ISgaModule>>(Modules_ListChanged);
					this._sgaDevice.Connect();
				}
				else
				{
					// Connect to the device
					if (!comPort.Equals("None"))
					{
						this._sgaDevice = new SgaDevice(comPort, this._applicationSettings.BaudRate, this._applicationSettings.StopBits, this._applicationSettings.Parity, this._applicationSettings.ReadDelayMS, this);

						// register for the BindingListCollection Event
						this._sgaDevice.Modules.SuspendableListChanged += new EventHandler<Solrilor.Utils.Collections.ListChangedEventArgs<ISgaModule>>(Modules_ListChanged);

						this._sgaDevice.Connect();
					}
				}
			}

			// With no device, or one that reports zero modules, the placeholder tab returns and
			// the buttons stay as DisposeSgaDevice left them.
			if (this._sgaDevice == null || this._sgaDevice.Modules.Count == 0)
			{
				InitializeEmptyTab();
			}
			else
			{
				// enable/disable some buttons
				this.btConnect.Enabled = false;
				this.btDisconnect.Enabled = true;
				this.cbComPorts.Enabled = false;
				this.btSendCommand.Enabled = true;
				this.groupBox3.Enabled = true;

				// set the selected index on the combobox
				for (int i = 0; i < this.cbComPorts.Items.Count; i++)
				{
					SerialItem item = this.cbComPorts.Items[i] as SerialItem;
					if (item.ComPort.Equals(comPort, StringComparison.OrdinalIgnoreCase))
					{
						this.cbComPorts.SelectedIndex = i;
						break;
					}
				}

				// CLEAR THE INPUT BUFFER OF THE PORT since sometimes old buffer is still stored in comport
				this._sgaDevice.ClearSerialBuffer();
			}
		}

		private void btDisconnect_Click(object sender, EventArgs e)
		{
			// After this call _sgaDevice is null, so the check below always adds the placeholder
			// tab.
			this.DisposeSgaDevice();

			// enable/disable some buttons
			this.btConnect.Enabled = true;
			this.btDisconnect.Enabled = false;
			this.btSendCommand.Enabled = false;

			// add an empty tab
			if (this._sgaDevice == null || this._sgaDevice.Modules.Count == 0)
			{
				InitializeEmptyTab();
			}
		}

		private void panel_Paint(object sender, PaintEventArgs e)
		{
			// The prompt is centred in the tab control's client rectangle, not in the panel's own
			// bounds.
			DrawingHelper.RenderText(e.Graphics, Solrilor.SGA2.Resource1.PleaseChooseAComPort, this.Font, Brushes.Black, this.tabControl1.ClientRectangle, ContentAlignment.MiddleCenter);
		}

		private void tsmiOpenConfig_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.InitialDirectory = this.GetUserExperimentPath();
				ofd.Filter = "SGA2 (*.sga)|*.sga";
				if (ofd.ShowDialog(this) == DialogResult.OK)
				{
					// Passing false applies the file to the current device only; LoadConfiguration
					// does nothing unless a device is already connected.
					LoadConfiguration(ofd.FileName, false);
				}
			}
		}

		private void tsmiSaveConfig_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.InitialDirectory = this.GetUserExperimentPath();
				sfd.Filter = "SGA2 (*.sga)|*.sga";
				if (sfd.ShowDialog(this) == DialogResult.OK)
				{
					this.SaveConfiguration(sfd.FileName);
				}
			}
		}

		private void tsmiExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Order matters: settings load before the splitter setup and discovery, because probing
		/// reads the port settings. The last configuration is applied only after discovery, because
		/// Connect accepts only ports already in the combo box.
		/// </summary>
		private void Initialize()
		{
			if (!this.IsAddIn)
			{
				try
				{
					ApplicationInfo.ProductName = this.ProductName;
				}
				catch (Exception)
				{

				}
			}

			// make sure we have a data directory ready to use
			String userdatadir = GetUserExperimentPath();

			// Load the application settings
			try
			{
				// A missing file, a read failure or a null result all fall back to default
				// settings, so _applicationSettings is non-null after this block.
				String fullpath = Path.Combine(GetUserApplicationDataPath(), "AppConfig.xml");
				if (File.Exists(fullpath))
				{
					this._applicationSettings = ObjectHelper.DeserializeObjectFromFile<XmlApplicationSettings>(fullpath);
					if (this._applicationSettings == null)
					{
						this._applicationSettings = new XmlApplicationSettings();
					}
				}
				else
				{
					this._applicationSettings = new XmlApplicationSettings();
				}
			}
			catch (Exception)
			{
				this._applicationSettings = new XmlApplicationSettings();
			}

			// Set last Form position and size
			if (!this.IsAddIn && this._applicationSettings.PositionAndSize != null)
			{
				FormPersistence.SetFormPlacement(this, this._applicationSettings.PositionAndSize);
			}				

			// Setting up Logger
			{
				this.splitContainer1.Panel2Collapsed = !this._applicationSettings.EnableSerialLogger;

				// n is in percent from 100, therefore transform it back
				int h = this._applicationSettings.SerialLoggerSplitterHeightPercentage;
				// The stored value is the logger's share of the height. For example, 30 with a
				// height of 644 gives 644 * 70 / 100 = 450.8, so the splitter sits at 450.
				this.splitContainer1.SplitterDistance = (int)(this.splitContainer1.Height * (100 - h) / 100d);

				// set the suspendlogger property to property, and as last command
				SerialOutputLogger.Instance.SuspendLogger = !this._applicationSettings.EnableSerialLogger;
			}

			// find sga devices
			this.FindSgaDevicesAsync().ContinueWith(t1 =>
			{
				if (!this.IsAddIn)
				{
					try
					{
						String lastconfig = Path.Combine(this.GetUserExperimentPath(), "lastConfig.sga");

						// Auto-connecting first lets LoadConfiguration pass its IsConnected check.
						// It can then switch to the saved port if that port is listed and differs.
						CheckIfWeCanConnect();

						// Load the configuration
						this.LoadConfiguration(lastconfig, true);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					CheckIfWeCanConnect();
				}
			},
			TaskScheduler.FromCurrentSynchronizationContext());
		}

		void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// Standalone runs save the current setup as lastConfig.sga, which Initialize
				// reloads on the next start.
				if (!this.IsAddIn)
				{
					String lastconfig = Path.Combine(this.GetUserExperimentPath(), "lastConfig.sga");
					this.SaveConfiguration(lastconfig);
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Auto-connects only when nothing or "None" is selected and exactly two items exist. For
		/// example, [None, COM3] connects COM3, while [None, COM3, COM4] does nothing. In
		/// fixed-port mode the fixed port is selected, so this is skipped.
		/// </summary>
		private void CheckIfWeCanConnect()
		{
			// Connect to the serial port if only one device is available
			SerialItem selectedItem = this.cbComPorts.SelectedItem as SerialItem;
			if (selectedItem == null || selectedItem.ComPort.Equals("None"))
			{
				if (this.cbComPorts.Items.Count == 2)
				{
					selectedItem = (SerialItem)this.cbComPorts.Items[1];
					this.Connect(selectedItem.ComPort);
				}
			}
		}

		private void btSendCommand_Click(object sender, EventArgs e)
		{
			this.SendCommand();
		}

		private void tbSendCommand_KeyUp(object sender, KeyEventArgs e)
		{
			// Return sends the command; the text box is not cleared afterwards.
			if (e.KeyCode == Keys.Return)
			{
				this.SendCommand();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// unhook Load event
				this.HandleCreated -= new EventHandler(this.Form1_HandleCreated);

				// DisposeSgaDevice touches the text box, tab control and combo box and saves the
				// app config, so it must run before components and the base form are disposed.
				this.DisposeSgaDevice();
			}

			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void SetTitle()
		{
			AssemblyReader dynamicreader = AssemblyReader.FromEntryAssembly();
			String version = "";

			if (!String.IsNullOrEmpty(this.LastConfig))
			{
				// For example, a loaded config gives the prefix, the file version, " - ", then the
				// config path.
				version = "SGA2 " + dynamicreader.AssemblyFileVersion.ToString() + " - " + this.LastConfig;
			}
			else
			{
				version = "SGA2 " + dynamicreader.AssemblyFileVersion.ToString();
			}

			this.Text = version;
		}

		private void DisposeSgaDevice()
		{
			// Saved first, while the splitter and form placement still reflect what the user sees.
			SaveAppConfig();

			// Disconnect the device
			if (this._sgaDevice != null)
			{
				// Clearing before unsubscribing lets the Clear event remove the controls and tabs
				// and empty _sgaControls.
				this._sgaDevice.Modules.Clear();
				this._sgaDevice.Modules.SuspendableListChanged -= new EventHandler<Solrilor.Utils.Collections.ListChangedEventArgs<ISgaModule>>(Modules_ListChanged);
				this._sgaDevice.Dispose();
				this._sgaDevice = null;
			}

			this.tbSerialOutput.Clear();
			// Removes whatever is left, including the placeholder tab; the UI reset below runs
			// even when there was no device.
			this.tabControl1.TabPages.Clear();

			this.btConnect.Enabled = true;
			this.btDisconnect.Enabled = false;
			this.cbComPorts.Enabled = true;
			this.cbComPorts.SelectedIndex = 0;
		}

		private void InitializeEmptyTab()
		{
			this.tabControl1.TabPages.Add("Empty");

			// Takes the tab at index 0 as the new one, which holds because every caller runs this
			// on an emptied tab control.
			TabPage emptyTab = this.tabControl1.TabPages[0];
			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			panel.Paint += new PaintEventHandler(panel_Paint);
			emptyTab.Controls.Add(panel);

			this.groupBox3.Enabled = false;

			// set the selected index on the combobox
			this.cbComPorts.SelectedIndex = 0;
		}

		/// <summary>
		/// The port comes from the combo selection, not from the device. Modules and channels are
		/// written in list order. EnableLiveValue comes from the channel's control and is false if
		/// no control is found.
		/// </summary>
		private XmlSgaDevice GetDeviceConfiguration()
		{
			XmlSgaDevice xml = new XmlSgaDevice();

			SerialItem selectedItem = this.cbComPorts.SelectedItem as SerialItem;
			if (selectedItem != null)
			{
				xml.ComPort = selectedItem.ComPort;
			}

			if (this._sgaDevice != null)
			{
				for (int i = 0; i < this._sgaDevice.Modules.Count; i++)
				{
					ISgaModule module = this._sgaDevice.Modules[i];

					XmlSgaModule xmlModule = new XmlSgaModule();

					for (int j = 0; j < module.Channels.Count; j++)
					{
						ISgaChannel channel = module.Channels[j];

						XmlSgaChannel xmlChannel = new XmlSgaChannel();
						xmlChannel.ExcitationVoltage = channel.GetExcitationVoltage();
						xmlChannel.Gain = channel.GetGain();

						SgaChannelUserControl control = this.FindSgaControl(channel);
						xmlChannel.EnableLiveValue = control != null ? control.EnableLiveValue : false;

						xmlChannel.UseVoltageSense = channel.GetVoltageSense();

						xmlChannel.BridgeMode = channel.GetBridgeMode();

						xmlModule.Channels.Add(xmlChannel);
					}

					xml.Modules.Add(xmlModule);
				}
			}

			return xml;
		}

		public void SaveConfiguration(String filepath)
		{
			try
			{
				XmlSgaDevice xml = GetDeviceConfiguration();
				String data = ObjectHelper.SerializeObjectUTF8<XmlSgaDevice>(xml);
				// Any serialization or write error is swallowed, so a failed save leaves no trace.
				File.WriteAllText(filepath, data, Encoding.UTF8);
			}
			catch (Exception)
			{
			}
		}

		public void LoadConfiguration(String filepath, Boolean connectToDevice)
		{
			try
			{
				// Applies only if the file exists and a device is already connected. LastConfig is
				// updated even when deserialization returned null.
				if (File.Exists(filepath) && IsConnected)
				{
					XmlSgaDevice xml = ObjectHelper.DeserializeObjectFromFile<XmlSgaDevice>(filepath);
					if (xml != null)
					{
						LoadConfiguration(xml, connectToDevice);
					}
					LastConfig = filepath;
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Applies settings by position: XML module i goes to device module i, and channel j to
		/// channel j. Extras on either side are skipped; for example, a file with 3 modules on a
		/// 2-module device ignores the third.
		/// </summary>
		private void LoadConfiguration(XmlSgaDevice xmlSgaDevice, Boolean connectToDevice)
		{
			if (connectToDevice)
			{
				try
				{
					this.Connect(xmlSgaDevice.ComPort);
				}
				catch (Exception)
				{
				}
			}

			// Stops when Connect failed or left the "None" placeholder.
			if (!this.IsConnected)
			{
				return;
			}

			try
			{
				for (int i = 0; i < xmlSgaDevice.Modules.Count; i++)
				{
					XmlSgaModule xmlSgaModule = xmlSgaDevice.Modules[i];

					if (i < this._sgaDevice.Modules.Count)
					{
						ISgaModule module = this._sgaDevice.Modules[i];

						for (int j = 0; j < xmlSgaModule.Channels.Count; j++)
						{
							if (j < module.Channels.Count)
							{
								ISgaChannel channel = module.Channels[j];
								XmlSgaChannel xmlSgaChannel = xmlSgaModule.Channels[j];

								channel.SetExcitationVoltage((Int32)xmlSgaChannel.ExcitationVoltage);
								channel.SetGain(xmlSgaChannel.Gain);
								channel.SetVoltageSense(xmlSgaChannel.UseVoltageSense);
								channel.SetBridgeMode(xmlSgaChannel.BridgeMode);

								SgaChannelUserControl control = this.FindSgaControl(channel);
								if (control != null)
								{
									control.EnableLiveValue = xmlSgaChannel.EnableLiveValue;
								}
								// Refreshes the control to show the values just written to the
								// channel.
								control.UpdateValues();
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// After load process, delete all buffered items
				if (this._sgaDevice != null)
				{
					// Runs even after a failure, discarding any replies left over from the set
					// calls.
					this._sgaDevice.ClearSerialBuffer();
				}
			}
		}

		public String GetXmlLayout(string filepath, Boolean saveAs)
		{
			XmlSgaDevice xml = GetDeviceConfiguration();

			try
			{
				// Returns the current configuration as XML text, or null if serialization throws.
				return ObjectHelper.SerializeObjectUTF8<XmlSgaDevice>(xml);
			}
			catch (Exception)
			{

			}

			return null;
		}

		public void SetXmlLayout(string filepath, String xmlLayout)
		{
			XmlSgaDevice xml = ObjectHelper.DeserializeObject<XmlSgaDevice>(xmlLayout);

			// Auto-connects first, then applies the layout with connectToDevice set, so the
			// layout's own port wins if it is listed.
			CheckIfWeCanConnect();

			LoadConfiguration(xml, true);
		}

		private void SendCommand(SgaDevice sgaDevice, string command)
		{
			try
			{
				SgaHelper.ReadAndCollectToString<int>(sgaDevice.SerialPort, command, this);
			}
			catch (Exception)
			{
				// Any failure is logged as one error line naming the port.
				SerialOutputLogger.Instance.Write(String.Format("{0} -> Error: Command not recognized or connection lost", sgaDevice.SerialPort.PortName), true);
			}
		}

		private String GetUserExperimentPath()
		{
			// Add-in mode uses a product-named folder under the user's documents, created on
			// demand; standalone mode defers to ApplicationInfo.DataPath.
			if (IsAddIn)
			{
				String userdata = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this.ProductName);
				if (!Directory.Exists(userdata))
				{
					Directory.CreateDirectory(userdata);
				}
				return userdata;
			}
			else
			{
				return ApplicationInfo.DataPath;
			}
		}

		private String GetUserApplicationDataPath()
		{
			if (IsAddIn)
			{
				// The add-in path nests the company and product names under the roaming
				// application data folder; the folder is not created here.
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationInfo.AssemblyCompany), this.ProductName);
			}
			else
			{
				return ApplicationInfo.ApplicationDataPath;
			}
		}

		private void SendCommand()
		{
			if (this._sgaDevice != null)
			{
				// Commands go to a real SgaDevice's port; the demo device has none.
				if (this._sgaDevice is SgaDevice device)
					this.SendCommand(device, this.tbSendCommand.Text);
			}
		}

		#region IBroadcast

		/// <summary>
		/// Only PerModule filters, and it updates just the controls whose SgaModule equals the
		/// module. None and AllModules both update every control.
		/// </summary>
		public void UpdateValues(BroadcastUpdateItem updateItem, ISgaModule module)
		{
			if (this.BroadcastType == BroadcastType.PerModule)
			{
				foreach (SgaChannelUserControl control in _sgaControls.FindAll(item => item.SgaModule.Equals(module)))
				{
					control.UpdateValues(updateItem);
				}
			}
			else
			{
				foreach (SgaChannelUserControl control in _sgaControls)
				{
					control.UpdateValues(updateItem);
				}
			}
		}

		#endregion

		private void SaveAppConfig()
		{
			try
			{
				if (this._applicationSettings != null)
				{
					String fullpath = Path.Combine(GetUserApplicationDataPath(), "AppConfig.xml");
	
					// round the double value up before cast to int
					Double h = (Double)this.splitContainer1.Panel2.Height / this.splitContainer1.Height * 100;
					this._applicationSettings.SerialLoggerSplitterHeightPercentage = (Int32)Math.Ceiling(h);					

					if (!this.IsAddIn)
					{
						// The form placement is stored only when standalone, matching the restore
						// in Initialize.
						this._applicationSettings.PositionAndSize = FormPersistence.GetFormPlacement(this);
					}

					String data = ObjectHelper.SerializeObjectUTF8<XmlApplicationSettings>(this._applicationSettings);
					File.WriteAllText(fullpath, data, Encoding.UTF8);
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Builds the layout: device controls in the top split panel and the serial logger in the
		/// bottom. The 5000 ms timer is created disabled, so scanning repeats only after
		/// FindSgaDevicesAsync enables it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.groupBox1 = new GroupBox();
			this.btDisconnect = new Button();
			this.btConnect = new Button();
			this.cbComPorts = new ComboBox();
			this.tabControl1 = new TabControl();
			this.groupBox3 = new GroupBox();
			this.rbtNoBroadcast = new RadioButton();
			this.rbtBroadcastAllModules = new RadioButton();
			this.rbtBroadcastPerModule = new RadioButton();
			this.timer1 = new Timer(this.components);
			this.menuStrip1 = new MenuStrip();
			this.toolStripMenuItem1 = new ToolStripMenuItem();
			this.tsmiOpenConfig = new ToolStripMenuItem();
			this.tsmiSaveConfig = new ToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.tsmiExit = new ToolStripMenuItem();
			this.panel1 = new Panel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.groupBox2 = new GroupBox();
			this.tbSerialOutput = new TextBox();
			this.panel2 = new Panel();
			this.btSendCommand = new Button();
			this.tbSendCommand = new TextBox();
			this.splitContainer1 = new SplitContainer();
			this.tableLayoutPanel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.groupBox3, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new Size(384, 322);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btDisconnect);
			this.groupBox1.Controls.Add(this.btConnect);
			this.groupBox1.Controls.Add(this.cbComPorts);
			this.groupBox1.Dock = DockStyle.Fill;
			this.groupBox1.Location = new Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(378, 52);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Connection (COM-Port)";
			// 
			// btDisconnect
			// 
			this.btDisconnect.Enabled = false;
			this.btDisconnect.Location = new Point(239, 16);
			this.btDisconnect.Name = "btDisconnect";
			this.btDisconnect.Size = new Size(80, 25);
			this.btDisconnect.TabIndex = 2;
			this.btDisconnect.Text = "Disconnect";
			this.btDisconnect.UseVisualStyleBackColor = true;
			this.btDisconnect.Click += new EventHandler(this.btDisconnect_Click);
			// 
			// btConnect
			// 
			this.btConnect.Location = new Point(153, 16);
			this.btConnect.Name = "btConnect";
			this.btConnect.Size = new Size(80, 25);
			this.btConnect.TabIndex = 1;
			this.btConnect.Text = "Connect";
			this.btConnect.UseVisualStyleBackColor = true;
			this.btConnect.Click += new EventHandler(this.button1_Click);
			// 
			// cbComPorts
			// 
			this.cbComPorts.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbComPorts.FormattingEnabled = true;
			this.cbComPorts.Location = new Point(9, 19);
			this.cbComPorts.Name = "cbComPorts";
			this.cbComPorts.Size = new Size(138, 21);
			this.cbComPorts.TabIndex = 0;
			// 
			// tabControl1
			// 
			this.tabControl1.Dock = DockStyle.Fill;
			this.tabControl1.Location = new Point(3, 122);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(378, 197);
			this.tabControl1.TabIndex = 1;
			// 
			// groupBox3
			// 
			this.groupBox3.AutoSize = true;
			this.groupBox3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.groupBox3.Controls.Add(this.rbtNoBroadcast);
			this.groupBox3.Controls.Add(this.rbtBroadcastAllModules);
			this.groupBox3.Controls.Add(this.rbtBroadcastPerModule);
			this.groupBox3.Dock = DockStyle.Fill;
			this.groupBox3.Location = new Point(3, 61);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new Size(378, 55);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Broadcast";
			// 
			// rbtNoBroadcast
			// 
			this.rbtNoBroadcast.AutoSize = true;
			this.rbtNoBroadcast.Location = new Point(9, 19);
			this.rbtNoBroadcast.Name = "rbtNoBroadcast";
			this.rbtNoBroadcast.Size = new Size(51, 17);
			this.rbtNoBroadcast.TabIndex = 2;
			this.rbtNoBroadcast.TabStop = true;
			this.rbtNoBroadcast.Text = "None";
			this.rbtNoBroadcast.UseVisualStyleBackColor = true;
			// 
			// rbtBroadcastAllModules
			// 
			this.rbtBroadcastAllModules.AutoSize = true;
			this.rbtBroadcastAllModules.Location = new Point(215, 19);
			this.rbtBroadcastAllModules.Name = "rbtBroadcastAllModules";
			this.rbtBroadcastAllModules.Size = new Size(79, 17);
			this.rbtBroadcastAllModules.TabIndex = 1;
			this.rbtBroadcastAllModules.TabStop = true;
			this.rbtBroadcastAllModules.Text = "All Modules";
			this.rbtBroadcastAllModules.UseVisualStyleBackColor = true;
			// 
			// rbtBroadcastPerModule
			// 
			this.rbtBroadcastPerModule.AutoSize = true;
			this.rbtBroadcastPerModule.Location = new Point(107, 19);
			this.rbtBroadcastPerModule.Name = "rbtBroadcastPerModule";
			this.rbtBroadcastPerModule.Size = new Size(79, 17);
			this.rbtBroadcastPerModule.TabIndex = 0;
			this.rbtBroadcastPerModule.TabStop = true;
			this.rbtBroadcastPerModule.Text = "Per Module";
			this.rbtBroadcastPerModule.UseVisualStyleBackColor = true;
			// 
			// timer1
			// 
			this.timer1.Interval = 5000;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new ToolStripItem[] {
			this.toolStripMenuItem1});
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(384, 24);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
			this.tsmiOpenConfig,
			this.tsmiSaveConfig,
			this.toolStripSeparator1,
			this.tsmiExit});
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new Size(37, 20);
			this.toolStripMenuItem1.Text = "File";
			// 
			// tsmiOpenConfig
			// 
			this.tsmiOpenConfig.Name = "tsmiOpenConfig";
			this.tsmiOpenConfig.Size = new Size(151, 22);
			this.tsmiOpenConfig.Text = "Open Config...";
			this.tsmiOpenConfig.Click += new EventHandler(this.tsmiOpenConfig_Click);
			// 
			// tsmiSaveConfig
			// 
			this.tsmiSaveConfig.Name = "tsmiSaveConfig";
			this.tsmiSaveConfig.Size = new Size(151, 22);
			this.tsmiSaveConfig.Text = "Save Config...";
			this.tsmiSaveConfig.Click += new EventHandler(this.tsmiSaveConfig_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(148, 6);
			// 
			// tsmiExit
			// 
			this.tsmiExit.Name = "tsmiExit";
			this.tsmiExit.Size = new Size(151, 22);
			this.tsmiExit.Text = "Exit";
			this.tsmiExit.Click += new EventHandler(this.tsmiExit_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tableLayoutPanel2);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(384, 318);
			this.panel1.TabIndex = 4;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.groupBox2, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.panel2, 0, 1);
			this.tableLayoutPanel2.Dock = DockStyle.Fill;
			this.tableLayoutPanel2.Location = new Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.Size = new Size(384, 318);
			this.tableLayoutPanel2.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.tbSerialOutput);
			this.groupBox2.Dock = DockStyle.Fill;
			this.groupBox2.Location = new Point(3, 3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(378, 269);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Serial Output";
			// 
			// tbSerialOutput
			// 
			this.tbSerialOutput.Dock = DockStyle.Fill;
			this.tbSerialOutput.Location = new Point(3, 16);
			this.tbSerialOutput.Multiline = true;
			this.tbSerialOutput.Name = "tbSerialOutput";
			this.tbSerialOutput.ReadOnly = true;
			this.tbSerialOutput.ScrollBars = ScrollBars.Vertical;
			this.tbSerialOutput.Size = new Size(372, 250);
			this.tbSerialOutput.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btSendCommand);
			this.panel2.Controls.Add(this.tbSendCommand);
			this.panel2.Dock = DockStyle.Fill;
			this.panel2.Location = new Point(3, 278);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(378, 37);
			this.panel2.TabIndex = 3;
			// 
			// btSendCommand
			// 
			this.btSendCommand.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btSendCommand.Enabled = false;
			this.btSendCommand.Location = new Point(289, 4);
			this.btSendCommand.Name = "btSendCommand";
			this.btSendCommand.Size = new Size(80, 25);
			this.btSendCommand.TabIndex = 1;
			this.btSendCommand.Text = "Send";
			this.btSendCommand.UseVisualStyleBackColor = true;
			this.btSendCommand.Click += new EventHandler(this.btSendCommand_Click);
			// 
			// tbSendCommand
			// 
			this.tbSendCommand.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			this.tbSendCommand.Location = new Point(3, 7);
			this.tbSendCommand.Name = "tbSendCommand";
			this.tbSendCommand.Size = new Size(280, 20);
			this.tbSendCommand.TabIndex = 0;
			this.tbSendCommand.KeyUp += new KeyEventHandler(this.tbSendCommand_KeyUp);
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = SystemColors.ControlDark;
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new Point(0, 24);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Panel1.BackColor = SystemColors.Control;
			this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
			this.splitContainer1.Panel2.BackColor = SystemColors.Control;
			this.splitContainer1.Panel2.Controls.Add(this.panel1);
			this.splitContainer1.Size = new Size(384, 644);
			this.splitContainer1.SplitterDistance = 322;
			this.splitContainer1.TabIndex = 5;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(384, 668);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "SGA2";
			this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
