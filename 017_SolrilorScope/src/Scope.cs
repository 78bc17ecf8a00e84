using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.Plots;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using System.Drawing;
using Solrilor.Graph.MainDrawings;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.DigitalAnalogReadouts;
using Solrilor.DigitalAnalogReadouts.Layout;
using DockStyle = Solrilor.Graph.Layout.DockStyle;
using SizeType = Solrilor.Graph.Layout.SizeType;

namespace Solrilor.Scope
{
	/// <summary>
	/// The Scope contains a <see cref="WaveformDisplay"/>, a <see cref="ChannelStrip"/> and a <see cref="ScopeMainNavigationStrip"/> for
	/// manipulating the scope.
	/// </summary>
	public class Scope : DrawingArea
	{
		private ContextMenuStrip _menuStrip;
		private WaveformDisplay _display;			// The scope/display the C-Box controls
        private ScopeMainNavigationStrip _scopeStrip; // Scope/display parameters like CA, CB, CT...
		private ExtendendReadoutGridLayout _readoutGrid;							// The panel for the readouts
		private ChannelStrip _channelStrip = null;				// The panel for the C- box control
		private bool _rememberChannelStripExpansion = false;	// backup for channel strip expansion
		private bool _rememberScopeNavExpansion = false;		// backup for scope navigation expansion
		private ExpanderDrawing _expanderScopeNavigation = null;// expands/contracts the _scopeStrip
		private ExpanderDrawing _expanderChannelStrip = null;	// expands/contracts the _channelStrip
		private ExpanderDrawing _expanderReadouts = null;		// expands/contracts the _readoutGrid
		private MessageDrawing _messageDrawing = new MessageDrawing(); // Message drawing for device error information

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="drawing">the main drawing of the scope</param>
		/// <param name="externDisplayElements">display elements which are independent of the wavform display.</param>
		public Scope(Drawing drawing, IExternDisplayElements externDisplayElements)
			: base(drawing)
		{
			AllowDrop = true;
			Font = new Font("Microsoft Sans Serif", 8.25f);
			Drawing.BackgroundColor = Color.Black;

			// The tool container accepts only these element types.
			List<Type> location = new List<Type>();
			location.Add(typeof(ScrollableLayoutDrawing));
			location.Add(typeof(ScopeMainNavigationStrip));
			location.Add(typeof(ChannelStrip));
			location.Add(typeof(ExpanderDrawing));
			ToolContainerDrawing toolContainerDrawing = new ToolContainerDrawing(location);
			ToolContainerDrawing = toolContainerDrawing;

			// The grid starts with one cell and may grow automatically to at most two rows in one
			// column.
			GridLayoutDrawing gridlay = new GridLayoutDrawing(1, 1);
			GridLay = gridlay;
			GridLay.MaxColumns = 1;
			GridLay.MaxRows = 2;
			GridLay.Columns[0].Type = SizeType.AutoSize;
			GridLay.Rows[0].Type = SizeType.AutoSize;
			GridLay.EnableAutomaticCellAdding = true;
			GridLay.EnableResizeMode = true;

			DragDropManager.Instance.MainDrawing = Drawing;

			#region Waveform Display
			PanelDrawing panelD = new PanelDrawing();
			panelD.DockStyle = DockStyle.Fill;
			Display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.STAND_ALONE, externDisplayElements);
			Display.MainDrawingBase.DockStyle = DockStyle.Fill;
			Display.ChannelNamesColor = Color.White;
			Display.EnableChannelNames = false;
			Display.MainDrawing.TriggerStrip.TriggerAndCursorDescBrush = new SolidBrush(Color.White);
			Display.EnableBeginnerMode = true;				// show only the most basic controls
			Display.PictureBox.BackColor = Color.Black;
			Display.BackColor = Color.Black;
			// The display is sized to zero and undocked here. The panel places it with Fill
			// docking when PlaceControls runs.
			Display.Dock = System.Windows.Forms.DockStyle.None;
			Display.Width = 0;
			Display.Height = 0;
			panelD.Controls.Add(new KeyValuePair<System.Windows.Forms.Control, ControlInfo>(Display, new ControlInfo(new PointF(0, 0), DockStyle.Fill)));
			gridlay.Add(panelD, 0, 1, 0, 1);
			panelD.PlaceControls();
			Display.DrawingSurface.BackgroundColor = Color.Black;
			#endregion

			#region Channel strip
			// The channel strip must exist before the navigation strip, which is built from its
			// timebase infos.
			_channelStrip = new ChannelStrip(this, Display.MainDrawingBase);
			PanelDrawing panelChannelStrip = new PanelDrawing();
			panelChannelStrip.DockStyle = DockStyle.Fill;
			panelChannelStrip.EnableBackground = true;
			panelChannelStrip.BackgroundColor = Color.Yellow;
			ScrollableLayoutDrawing _channelStripScroll = new ScrollableLayoutDrawing(_channelStrip);
			_channelStripScroll.DockStyle = DockStyle.Fill;
			_expanderChannelStrip = new ExpanderDrawing();
			_expanderChannelStrip.Width = 43;
			_expanderChannelStrip.Height = 45;
			_expanderChannelStrip.Add(_channelStripScroll);
			_expanderChannelStrip.DockStyle = DockStyle.Fill;
			_expanderChannelStrip.ShowText = "Show Channels";
			_expanderChannelStrip.ExpandedEvent += new EventHandler(_expanderChannelStrip_ExpandedEvent);
			toolContainerDrawing.DockElement(_expanderChannelStrip, ToolContainerDrawing.ToolLocation.Bottom);
			#endregion

			#region Navigation (Scope Strip)
			// The navigation strip shares the channel strip's timebase infos instead of holding
			// its own.
			_scopeStrip = new ScopeMainNavigationStrip(_channelStrip.TimebaseInfos);
			_scopeStrip.DockStyle = DockStyle.Fill;
			_scopeStrip.EnableSelection = true;
			_expanderScopeNavigation = new ExpanderDrawing(ExpanderPosition.Top);
			_expanderScopeNavigation.Add(_scopeStrip);
			_expanderScopeNavigation.DockStyle = DockStyle.Fill;
			_expanderScopeNavigation.Width = 20;
			_expanderScopeNavigation.Height = 17;
			_expanderScopeNavigation.ShowText = "Show Scope Navigation";
			_expanderScopeNavigation.ExpandedEvent += new EventHandler(expanderScopeNavigation_ExpandedEvent);
			toolContainerDrawing.DockElement(_expanderScopeNavigation, ToolContainerDrawing.ToolLocation.Top);
			_scopeStrip.PlaceControls();

			// The navigation strip follows timebase changes from the channel strip. This handler
			// is removed in Dispose while TimebaseInfos is non-null.
			_channelStrip.TimebaseInfos.TimeBaseChangedEvent += new EventHandler(_scopeStrip.OnTimeBaseChanged_Event);
			#endregion

			#region ExpanderReadout
			_expanderReadouts = new ExpanderDrawing(ExpanderPosition.Right);
			_expanderReadouts.DockStyle = DockStyle.Fill;
			_expanderReadouts.Width = 50;
			_expanderReadouts.Height = 40;
			_expanderReadouts.ShowText = "Show Readouts";
			_expanderReadouts.ExpandedEvent += new EventHandler(expanderReadouts_ExpandedEvent);
			#endregion
			
			#region Readout Grid
			_readoutGrid = new ExtendendReadoutGridLayout(4, externDisplayElements);
			_readoutGrid.EnableAnalogReadout = false;
			_readoutGrid.EnableLevelReadout = false;
			_readoutGrid.DockStyle = DockStyle.Bottom;
			_readoutGrid.Width = 65;
			_readoutGrid.Height = 120;
			_readoutGrid.CellHeight = 30;

			ScrollableLayoutDrawing readoutScroll = new ScrollableLayoutDrawing(_readoutGrid);
			readoutScroll.DockStyle = DockStyle.Fill;
			_readoutGrid.ShowDependentWindow = false;

			_readoutGrid.GlobalDisplay = Display;

			_expanderReadouts.Add(readoutScroll);
			toolContainerDrawing.DockElement(_expanderReadouts, ToolContainerDrawing.ToolLocation.Right);
			// The readout panel starts collapsed. The expander widths used here are 75 when
			// expanded and 5 when collapsed.
			_expanderReadouts.IsExpanded = false;

			// has to be executed after _readoutGrid has been assigned
			_readoutGrid.ReadoutAdded += new EventHandler(_ReadoutGrid_ReadoutAdded);
			_readoutGrid.AddDigitalReadout(0, 0); // add one digital readout

			#endregion

			#region System configuration
			// Cursors start 0.001 apart, with cursor A at 0 and cursor B at 0.001.
			Display.MainDrawingBase.CrsA = 0;
			Display.MainDrawingBase.CrsB = 0.001;
			Display.AllFullScale();

			TransPCSystem system = TpcSystemHolder.TheTpcSystem;
			if (system != null)
			{
				// These subscriptions are removed in Dispose. Every change in recording,
				// configuration or error status re-evaluates the device error message.
				system.RecordingStatusChanged += new EventHandler<RecordingStatusChangedEventArgs>(system_RecordingStatusChanged);
				system.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(system_ConfigurationChanged);
				system.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(system_ErrorStatusChanged);

				// unlock possible over-temperature lock
				try
				{
					system.Devices[0].Boards[0].Inputs[0].SetParameter(Parameter.InputLock,0.0);
				}
				catch(Exception )
				{}
			}
			#endregion
		}

		/// <summary>
		/// The display of the scope containing a <see cref="Solrilor.Plots.WaveformView"/>.
		/// </summary>
		public WaveformDisplay Display
		{
			get { return _display; }
			private set { _display = value; }
		}

		/// <summary>
		/// The <see cref="ChannelStrip"/> containing a <see cref="ChannelBox"/> for each channel.
		/// </summary>
		public ChannelStrip ChannelStrip
		{
			get { return _channelStrip; }
		}

		/// <summary>
		/// The <see cref="ReadoutGridLayout"/> containing <see cref="Readout"/>s for each waveform.
		/// </summary>
		public ExtendendReadoutGridLayout ReadoutGrid
		{
			get { return _readoutGrid; }
		}

		/// <summary>
		/// Context menu of a <see cref="ChannelBox"/>.
		/// </summary>
		public ContextMenuStrip ChannelBoxMenuStrip
		{
			get { return _menuStrip; }
			set { _menuStrip = value; }
		}

		/// <summary>
		/// Expands/contracts the readout grid.
		/// </summary>
		public ExpanderDrawing ExpanderReadouts
		{
			get { return _expanderReadouts; }
		}

		/// <summary>
		/// Event handler for a newly added readout. Adds the corresponding waveform to the readout.
		/// </summary>
		void _ReadoutGrid_ReadoutAdded(object sender, EventArgs e)
		{
            AbstractReadout readout = sender as AbstractReadout;
			// The readout's row index selects the waveform. If the row is outside the current
			// waveform list, or the readout is not in the grid, the readout keeps no waveform.
			int[] index = _readoutGrid.GridLayout.GetRowColumnIndex(readout);
			if (index != null)
			{
				int wfmIndex = index[0];
				List<TpcWaveformBase> wfmList = Display.MainDrawingBase.GetWaveforms();
				if (wfmIndex >= 0 && wfmIndex < wfmList.Count)
				{
					// Assign the corresponding waveform to the readout
					readout.Waveform = wfmList[wfmIndex];
				}
			}
		}

		private void system_RecordingStatusChanged(object sender, RecordingStatusChangedEventArgs e)
		{
			UpdateSystemStatus();
		}

		private void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
		{
			UpdateSystemStatus();
		}

		private void system_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
		{
			UpdateSystemStatus();
		}

		#region Expander events and expander utilities

		/// <summary>
		/// Adds/removes space for the expanded scope navigation.
		/// </summary>
		private void expanderScopeNavigation_ExpandedEvent(object sender, EventArgs e)
		{
			// The navigation height is 15 when expanded and 5 when collapsed.
			if (_expanderScopeNavigation.IsExpanded)
				_expanderScopeNavigation.Height = 15;
			else
				_expanderScopeNavigation.Height = 5;
		}

		/// <summary>
		/// Adds/removes space for the expanded channel strip.
		/// </summary>
		private void _expanderChannelStrip_ExpandedEvent(object sender, EventArgs e)
		{
			// The channel strip timer runs only while the strip is expanded. Collapsing it shrinks
			// the height from 45 to 5 and stops the timer.
			if (_expanderChannelStrip.IsExpanded)
			{
				_expanderChannelStrip.Height = 45;
				_channelStrip.Timer.Start();
			}
			else
			{
				_expanderChannelStrip.Height = 5;
				_channelStrip.Timer.Stop();
			}
		}

		/// <summary>
		/// Adds/removes space for the expanded readout grid.
		/// </summary>
		private void expanderReadouts_ExpandedEvent(object sender, EventArgs e)
		{
			// The readout panel width is 75 when expanded and 5 when collapsed.
			if (_expanderReadouts.IsExpanded)
				_expanderReadouts.Width = 75;
			else
				_expanderReadouts.Width = 5;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The display is disposed before the drawing elements and before event handlers
				// are detached.
				Display.Dispose();

				Drawing.DisposeAllDrawingElements();

				_expanderChannelStrip.ExpandedEvent -= new EventHandler(_expanderChannelStrip_ExpandedEvent);
				_expanderScopeNavigation.ExpandedEvent -= new EventHandler(expanderScopeNavigation_ExpandedEvent);

				if (_channelStrip.TimebaseInfos != null)
					_channelStrip.TimebaseInfos.TimeBaseChangedEvent -= new EventHandler(_scopeStrip.OnTimeBaseChanged_Event);

				_channelStrip.Dispose();

				_expanderReadouts.ExpandedEvent -= new EventHandler(expanderReadouts_ExpandedEvent);

				_readoutGrid.ReadoutAdded -= new EventHandler(_ReadoutGrid_ReadoutAdded);

                // The system holder is read again here rather than cached. Unsubscribing is
                // skipped when no system is present.
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
				if (system != null)
				{
					system.RecordingStatusChanged -= new EventHandler<RecordingStatusChangedEventArgs>(system_RecordingStatusChanged);
					system.ConfigurationChanged -= new EventHandler<ConfigurationChangedEventArgs>(system_ConfigurationChanged);
					system.ErrorStatusChanged -= new EventHandler<ErrorStatusChangedEventArgs>(system_ErrorStatusChanged);
				}
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Gets the view description, described in a <see cref="ScopeDescription"/>.
        /// </summary>
        /// <returns>view description</returns>
        public ScopeDescription GetPageDescription()
		{
			// Channel boxes that return a null description are left out, so the saved list can be
			// shorter than the strip.
			ScopeDescription descr = new ScopeDescription();
			descr.WaveformViewDescription = Display.GetPageDescription();
			descr.SamplingFrequency = _channelStrip.TimebaseInfos.Frequency;
			descr.BlockSize = _channelStrip.TimebaseInfos.BlockSize;
			descr.TimeWindow = _scopeStrip.TimeWindowControl.Time;

			foreach (ChannelBox box in _channelStrip.ChannelBoxes)
			{
				ChannelBoxDescription descrChannelBox = box.GetDescription();
				if (descrChannelBox != null)
				{
					descr.ChannelDescriptions.Add(descrChannelBox);
				}
			}

			descr.ReadoutLayout = _readoutGrid.GetDescription();
			descr.IsScopeNavigationExpanded = _expanderScopeNavigation.IsExpanded;
			descr.IsChannelStripExpanded = _expanderChannelStrip.IsExpanded;
			descr.IsReadoutExpanded = _expanderReadouts.IsExpanded;
			return descr;
		}

        /// <summary>
        /// Sets the view description.
        /// </summary>
        /// <param name="desc">description of view</param>
        public void SetPageDescription(ScopeDescription desc)
		{
			// Any exception ends the restore at that step. Later settings, such as readouts and
			// expander states, then keep their current values, and no error is passed to the
			// caller.
			try
			{
				// Existing waveforms are removed before the stored waveform view is applied, so
				// the restored page does not mix with the current traces.
				Display.RemoveAllWaveforms(true);
				Display.SetPageDescription(desc.WaveformViewDescription, false, true);
				_channelStrip.TimebaseInfos.Frequency = desc.SamplingFrequency;
				_channelStrip.TimebaseInfos.BlockSize = desc.BlockSize;
				_scopeStrip.TimeWindowControl.Time = desc.TimeWindow;

				// Copy attributes of the ChannelBoxes of _channelStrip
				foreach (ChannelBoxDescription boxDescr in desc.ChannelDescriptions)
				{
					foreach (ChannelBox box in _channelStrip.ChannelBoxes)
					{
						// A box matches a stored description on device index, board index and
						// input index. The board index is BoardAddress minus 65; for example,
						// BoardAddress 66 matches BoardIndex 1. Descriptions with no matching box
						// are skipped, and only the first matching box receives one.
						if (box.Input.Device.DeviceIndex == boxDescr.DeviceIndex
							&& box.Input.Board.BoardAddress - 65 == boxDescr.BoardIndex
							&& box.Input.InputIndex == boxDescr.InputIndex)
						{
							box.SetDescription(boxDescr);
							break;
						}
					}
				}

                // The readout layout is applied after the waveforms are restored. Readouts take
                // their waveform by row index from the display's current list.
                _readoutGrid.SetDescription(desc.ReadoutLayout);

				// Expander states are set last. Their expanded events resize the panels and start
				// or stop the channel strip timer.
				_expanderScopeNavigation.IsExpanded = desc.IsScopeNavigationExpanded;
				_expanderChannelStrip.IsExpanded = desc.IsChannelStripExpanded;
				_expanderReadouts.IsExpanded = desc.IsReadoutExpanded;
			}
			catch (Exception)
			{}
		}

		private void UpdateSystemStatus()
		{
			TransPCSystem system = TpcSystemHolder.TheTpcSystem;
			// This assumes a system is present. The handlers that call it are registered only when
			// one existed at construction.
			SystemStatus status = system.Status;
			// The message text doubles as the "error is showing" flag. Clearing happens only when
			// all devices are OK and a message is currently shown, so repeated OK notifications do
			// nothing.
			if (status.AreAllDevicesOk && !String.IsNullOrEmpty(_messageDrawing.Text))
			{
				_messageDrawing.Text = null;
				Drawing.ClearMessage();

				// Each lock is released before its expansion is restored, so the restore is never
				// applied to a locked expander. The restored states are the ones saved when the
				// error appeared.
				_expanderChannelStrip.LockExpander = false;
                _expanderChannelStrip.IsExpanded = _rememberChannelStripExpansion;
				_expanderScopeNavigation.LockExpander = false;
				_expanderScopeNavigation.IsExpanded = _rememberScopeNavExpansion;
				return;
			}

			// Only the first device with an error code sets the message. While a message is shown,
			// further errors neither replace it nor save the expansion states again, so the saved
			// states stay the ones from before the first error.
			foreach (Device dev in system.Devices)
			{
				ErrorCode errCode = dev.Status.NativeDeviceErrorCode;
				if (errCode != ErrorCode.NoError && String.IsNullOrEmpty(_messageDrawing.Text))
				{
					_messageDrawing.Text = TransPCSystem.ErrorToString(errCode);
					Drawing.DrawMessage(_messageDrawing);

					// The expansion states must be saved before they are forced closed. Otherwise
					// the restore at recovery would always reopen them collapsed.
					_rememberChannelStripExpansion = _expanderChannelStrip.IsExpanded;
					_rememberScopeNavExpansion = _expanderScopeNavigation.IsExpanded;
					_expanderChannelStrip.IsExpanded = false;
					_expanderChannelStrip.LockExpander = true;
					_expanderScopeNavigation.IsExpanded = false;
					_expanderScopeNavigation.LockExpander = true;

					return;
				}
			}
		}

        /// <summary>
        /// Finish the set of a changed display name.
        /// </summary>
		public void FinishSetDisplayName()
		{
			_readoutGrid.FinishSetDisplayName();
		}
	}

    /// <summary>
    /// Responsible for describing a scope.
    /// </summary>
	[Serializable()]
	public class ScopeDescription
	{
		/// <summary>
		/// This holds the serialized layout and settings of a scope. The readout layout is typed as
		/// object but is serialized to XML as a ReadoutGridDescription element.
		/// </summary>
		private WaveformViewDescription _WaveformViewDescription;
		private double _TimeWindow;
		private double _SamplingFrequency;
		private int _BlockSize;
		private object _ReadoutLayout;
		private bool _IsScopeNavigationExpanded;
		private bool _IsChannelStripExpanded;
		private bool _IsReadoutExpanded;
		/// <summary>
		/// This list is never null on a new instance, so the restore loop can iterate it without a
		/// check.
		/// </summary>
		private List<ChannelBoxDescription> _list = new List<ChannelBoxDescription>();	// description of each channel box

        /// <summary>
		/// Constructor.
		/// </summary>
		public ScopeDescription()
		{
		}

        /// <summary>
        /// Gets or sets the <see cref="Solrilor.Plots.WaveformViewDescription"/> for describing the waveform display.
        /// </summary>
        public WaveformViewDescription WaveformViewDescription
		{
			get { return _WaveformViewDescription; }
			set { _WaveformViewDescription = value; }
		}

        /// <summary>
        /// Gets or sets the time window.
        /// </summary>
        public double TimeWindow
		{
			get { return _TimeWindow; }
			set { _TimeWindow = value; }
		}

        /// <summary>
        /// Gets or sets the  sampling frequency.
        /// </summary>
		public double SamplingFrequency
		{
			get { return _SamplingFrequency; }
			set { _SamplingFrequency = value; }
		}

        /// <summary>
        /// Gets or sets the block size.
        /// </summary>
		public int BlockSize
		{
			get { return _BlockSize; }
			set { _BlockSize = value; }
		}

        /// <summary>
        /// Gets or sets the descriptions of the <see cref="ChannelBox"/>es.
        /// </summary>
		public List<ChannelBoxDescription> ChannelDescriptions
		{
			get { return _list; }
			set { _list = value; }
		}

        /// <summary>
        /// Gets or sets the readout layout.
        /// </summary>
        [XmlElement("ReadoutGridDescription", typeof(ReadoutGridDescription))]
        public object ReadoutLayout
		{
			get { return _ReadoutLayout; }
			set { _ReadoutLayout = value; }
		}

        /// <summary>
        /// Gets or sets <c>true</c> if the scope navigation should be expanded, <c>false</c> otherwise.
        /// </summary>
        public bool IsScopeNavigationExpanded
		{
			get { return _IsScopeNavigationExpanded; }
			set { _IsScopeNavigationExpanded = value; }
		}

        /// <summary>
        /// Gets or sets <c>true</c> if the channel strip should be expanded, <c>false</c> otherwise.
        /// </summary>
        public bool IsChannelStripExpanded
		{
			get { return _IsChannelStripExpanded; }
			set { _IsChannelStripExpanded = value; }
		}

        /// <summary>
        /// Gets or sets <c>true</c> if the readouts should be expanded, <c>false</c> otherwise.
        /// </summary>
        public bool IsReadoutExpanded
		{
			get { return _IsReadoutExpanded; }
			set { _IsReadoutExpanded = value; }
		}
	}
}
