/*
 * Holds the main tab of the control panel, a user control that shows and edits time base settings:
 * acquisition mode, sampling clock, block size and count, trigger delay, ECR pre/post trigger with
 * retrigger or holdoff, stop trailer, record limit, GPS sync and sync out. ReloadValues(tb) copies
 * device values into the private fields, and SetValuesToControls copies those fields into the
 * controls while ignoreChangeEvents is raised, so the change handlers return early. A user edit
 * goes through a handler to a Set method or a direct property write. That call writes the
 * TimeBaseSettings, reads back the value the device kept, caches it and redraws through
 * SetValuesToControls, or falls back to ReloadValues() on a mismatch or error. The trigger delay
 * panel is painted and dragged through one shared geometry calculation, CalculateGeometry.
 */
namespace Solrilor.TransPC.ControlPanel
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;

	using TpcAccess.Enumerations;
	using Devices;
	using Devices.Api2;
	using Solrilor.Controls;
	using Solrilor.Controls.Containers;
	using Solrilor.Utils;

	/// <summary>
	/// Implementation of the main tab of the TransPC main control panel.
	/// </summary>
	public class MainTab : TimeBaseControl
	{
		#region TYPES

		/// <summary>
		/// Represents the trigger mode for ECR (retrigger/holdoff).
		/// </summary>
		private enum TriggerMode
		{
			/// <summary>
			/// cbRHMode_SelectedIndexChanged casts the combo index straight to this enum, and
			/// SetValuesToControls writes the enum back as the index, so these values must stay 0,
			/// 1 and 2 in the same order as the cbRHMode items.
			/// </summary>
			Normal = 0,
			Retrigger = 1,
			Holdoff = 2,
		}

		/// <summary>
		/// Wraps a sample count so that it can be compared with block size list entries; equality
		/// depends only on the count, and the text is the same as BlockSizeToString produces.
		/// </summary>
		private class BlockSizeItem
		{
			/// <summary>
			/// The block size in samples; it is immutable, so the hash code below stays stable.
			/// </summary>
			private readonly int blockSize;

			public BlockSizeItem( int blockSize )
			{
				this.blockSize = blockSize;
			}

			public override string ToString()
			{
				// Uses the shared formatter so an item renders exactly like the strings
				// FillBlockSizes puts in the list, e.g. 2048 gives "2 kS".
				return BlockSizeToString( blockSize );
			}

			/// <summary>
			/// Equal to another BlockSizeItem or to a boxed int with the same sample count; null
			/// and every other type give false, so new BlockSizeItem(1024) equals 1024 but not "1
			/// kS".
			/// </summary>
			public override bool Equals( object obj )
			{
				if ( obj == null )
					return false;
				if ( obj is BlockSizeItem )
					return ( ( BlockSizeItem )obj ).blockSize == blockSize;
				if ( obj is int )
					return ( int )obj == blockSize;
				return false;
			}

			/// <summary>
			/// Hash of the count alone, consistent with Equals for the BlockSizeItem case.
			/// </summary>
			public override int GetHashCode()
			{
				return blockSize.GetHashCode();
			}
		}

		#endregion

		#region Variables

		/// <summary>
		/// The selection of current view.
		/// </summary>
		private string _viewMode;

		/// <summary>
		/// The acquisition mode.
		/// </summary>
		private TimeBaseMode _timeBaseMode;

		/// <summary>
		/// The auto trigger flag.
		/// </summary>
		private bool _autoTrigger;

		/// <summary>
		/// The dual mode flag.
		/// </summary>
		private bool _ecrDualModeEnabled;

		/// <summary>
		/// True only for EcrMultiChAffine and EcrMultiChDual, set in ReloadValues; it selects the
		/// EcrDual properties instead of the Cont properties for the trailer rate, the record limit
		/// and its enable flag.
		/// </summary>
		private bool _timeBaseModeEcrDual;

		/// <summary>
		/// The single shot flag.
		/// </summary>
		private bool _singleShot;

		/// <summary>
		/// The device has a SupportsEcrExtensions flag.
		/// </summary>
		private bool _supportsEcr;

		/// <summary>
		/// The maximum number of blocks. This parameter is used only in MultiBlock and ECR mode thus if Scope oder Continuous
		/// mode is set the control should be disabled.
		/// </summary>
		private long _maxNrOfBlocks;

		/// <summary>
		/// The samples per block.
		/// </summary>
		private int _blockSize;

		/// <summary>
		/// The maximum block length.
		/// </summary>
		private int _maxBlockLength;

		/// <summary>
		/// Flag if scope mode.
		/// </summary>
		private bool _isScopeMode;

		/// <summary>
		/// The sampling frequency.
		/// </summary>
		private double _samplingFrequency;

		/// <summary>
		/// The actual sampling frequency.
		/// </summary>
		private double _actualSamplingFrequency;

		/// <summary>
		/// The extern clock or internal clock.
		/// </summary>
		private bool _externClock;

		/// <summary>
		/// The extern clock frequency.
		/// </summary>
		private double _externFrequency;

		/// <summary>
		/// The divisor for the extern clock.
		/// </summary>
		private int _externDivisor;

		/// <summary>
		/// The maximum system sampling frequency.
		/// </summary>
		private double _maxFrequency;

		/// <summary>
		/// The divisor for the dual mode.
		/// </summary>
		private double _divisor;

		/// <summary>
		/// The selected time base source.
		/// </summary>
		private TimeBaseSource _tbSource;

		/// <summary>
		/// The mouse tracker.
		/// </summary>
		private MouseTracker _mouseTracker;

		/// <summary>
		/// The draggable object.
		/// </summary>
		private DraggableObject _dragObject;

		/// <summary>
		/// The trigger delay in percent.
		/// </summary>
		private double _triggerDelay;

		/// <summary>
		/// The record time.
		/// </summary>
		private double _recTime;

		/// <summary>
		/// Flag if the mode is ECR.
		/// </summary>
		private bool _ecrMode;

		/// <summary>
		/// Flag if the mode is scope.
		/// </summary>
		private bool _scopeMode;

		/// <summary>
		/// Flag if retrigger is enabled.
		/// </summary>
		private bool _retrigger;

		/// <summary>
		/// The maximum memory size of a block in samples.
		/// </summary>
		private int _maxMemoryBlocklen;

		/// <summary>
		/// The pre trigger samples.
		/// </summary>
		private int _preTrigger;

		/// <summary>
		/// The post trigger samples.
		/// </summary>
		private long _postTrigger;

		/// <summary>
		/// The retrigger time.
		/// </summary>
		private long _retriggerTime;

		/// <summary>
		/// The holdoff time.
		/// </summary>
		private long _holdoffTime;

		/// <summary>
		/// The ECR trigger mode (Normal/Retrigger/Holdoff).
		/// </summary>
		private TriggerMode _triggerMode;

		/// <summary>
		/// The maximum block length for ECR in samples.
		/// </summary>
		private long _ecrMaxBlockLength;

		/// <summary>
		/// The trailer.
		/// </summary>
		private double _trailer;

		/// <summary>
		/// The maximum trailer time.
		/// </summary>
		private double _maxTrailer;

		/// <summary>
		/// Flag if stop trigger event enabled.
		/// </summary>
		private bool _stopTrigger;

		/// <summary>
		/// The stop trigger sampling frequency.
		/// </summary>
		private double _stopTriggerSamplingFrequency;

		/// <summary>
		/// Flag if continuous or ECR dual mode.
		/// </summary>
		private bool _contOrDualMode;

		/// <summary>
		/// Flag if limit enabled.
		/// </summary>
		private bool _limitEnabled;

		/// <summary>
		/// The record size limit.
		/// </summary>
		private double _recLimit;

		/// <summary>
		/// The limit record size sampling frequency.
		/// </summary>
		private double _limitRecSizeSamplingFrequency;

		/// <summary>
		/// Flag if GPS is enabled.
		/// </summary>
		private bool _gpsSyncEnabled;

		/// <summary>
		/// The synchronisation sampling frequency.
		/// </summary>
		private double _syncSamplingFrequency;

		/// <summary>
		/// Flag if sync out is enabled.
		/// </summary>
		private bool _syncOutEnabled;

		/// <summary>
		/// The main control panel form.
		/// </summary>
		private ControlPanel _controlPanel;

		#endregion

		#region INIT

		/// <summary>
		/// Initializes new instance.
		/// </summary>
		public MainTab()
		{
			// Must run first, because every following line uses controls that the designer code
			// creates.
			this.InitializeComponent();

			// Supplies the divisor choices offered by the dual divisor control; at 10 MHz the list
			// is 100000, 10000, 1000, 100, and at 5 MHz or below 10 is added as well.
			fcDualDivisor.CustomDivisors = delegate( double samplingRate )
			{
				List<double> l = new List<double>();
				l.Add( 100000.0 );
				l.Add( 10000.0 );
				l.Add( 1000.0 );
				l.Add( 100.0 );
				if ( samplingRate <= 5.0E6 )
					l.Add( 10.0 );
				return l.ToArray();
			};
			// The tracker watches mouse input on the trigger delay panel and hands left-button
			// drags to the draggable object registered below.
			_mouseTracker = new MouseTracker( panelTriggerDelay );
			_dragObject = new DraggableObject( MouseButtons.Left, Keys.None, Keys.None );
			// A 10000 pixel hit padding makes practically any point of the panel start a drag, and
			// the horizontal resize cursor signals that only X matters.
			_dragObject.HitArea = new Padding( 10000 );
			_dragObject.CursorOfferDrag = Cursors.SizeWE;
			// Raised while dragging and when the drag ends; the handler tells these apart by the
			// drag type.
			_dragObject.DragLocationChanged += new EventHandler<DraggableObjectDragedEventArgs>( dragObject_DragLocationChanged );
			_mouseTracker.AddDraggableObject( _dragObject );
			// The tab starts disabled with blank controls; EnableControls(true) later fills them
			// from the cached fields.
			EnableControls( false );
		}

		/// <summary>
		/// Gets or sets the main control panel form. May be null.
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public ControlPanel ControlPanel
		{
			get { return _controlPanel; }
			set { _controlPanel = value; }
		}

		/// <summary>
		/// Gets or sets the EnablePPSSync flag.
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public bool EnablePPSSync
		{
			get { return cbEnablePPSSync.Checked; }
			// Setting Checked raises CheckedChanged, and cbEnableGpsSync_CheckedChanged does not
			// check ignoreChangeEvents, so this setter also writes the GPS flag to every device.
			set { cbEnablePPSSync.Checked = value; }
		}

		/// <summary>
		/// Gets or sets the SyncClockActive flag. The actual sync out frequency does not change.
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public bool SyncClockActive
		{
			get
			{
				// Sync out counts as active whenever the external time base out frequency is
				// non-zero; with no settings object it reads as false.
				TimeBaseSettings tb = GetTbSettings();
				return tb != null && !( tb.ExternalTimebaseOutFrequency == 0.0D ); // Computability with some synthesised clock frequency values is required.
			}
			set
			{
				TimeBaseSettings tb = GetTbSettings();
				if ( tb != null )
				{
					// Turning it on writes 1000 Hz only when the output is off, so an already set
					// non-zero frequency is kept; turning it off writes 0; with no settings object
					// nothing happens.
					if ( value && tb.ExternalTimebaseOutFrequency == 0.0D ) // Computability with some synthesised clock frequency values is required.
						tb.ExternalTimebaseOutFrequency = 1000.0D;
					// If value is false just turn it off.
					else if ( !value )
						tb.ExternalTimebaseOutFrequency = 0.0D;
				}
			}
		}

		#endregion

		#region CALLBACKS

		private void durationMaxBlockLength_EditValueChanged( object sender, EventArgs e )
		{
			// Example: 1234.6 samples round to 1235; an unchanged rounded value returns at once,
			// so redisplaying the same value causes no device write.
			long blkLength = ( long )Math.Round( durationMaxBlockLength.Samples );
			if ( blkLength == _ecrMaxBlockLength )
				return;
			_ecrMaxBlockLength = blkLength;
			// The field is updated before this check, so when SetValuesToControls pushes a value
			// into the control the cache still follows it without writing to the device.
			if ( ignoreChangeEvents > 0 )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.EcrMaximumBlockLength = blkLength;
					// A read-back that differs means the device adjusted the value, so
					// ReloadValues() is called instead of keeping the requested length.
					if ( tb.EcrMaximumBlockLength != blkLength )
						ReloadValues();
				}
				catch ( Exception )
				{
					// Any exception type lands here, not only TransPCException, and the displayed
					// values are reloaded.
					ReloadValues();
				}
			}
		}

		private void comboBoxMode_SelectedIndexChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents > 0 )
				return;
			// These indices must match the item order in cbOperationMode: three fixed modes, then
			// "ECR Multi Ch" and "ECR Single Ch" appended in SetValuesToControls.
			switch ( this.cbOperationMode.SelectedIndex )
			{
				// Index 1 always requests MultiBlock, even though SingleBlock is also shown at
				// index 1.
				case 0:
					SetOperationMode( TimeBaseMode.Scope );
					break;
				case 1:
					SetOperationMode( TimeBaseMode.MultiBlock );
					break;
				case 2:
					SetOperationMode( TimeBaseMode.Continuous );
					break;
				case 3:
					// The ECR entries keep the current dual flag: index 3 gives EcrMultiChDual
					// with dual on and EcrMultiCh with dual off; index 4 gives EcrMultiChAffine or
					// EcrSingleChAffine.
					SetOperationMode( _ecrDualModeEnabled ? TimeBaseMode.EcrMultiChDual : TimeBaseMode.EcrMultiCh );
					break;
				case 4:
					SetOperationMode( _ecrDualModeEnabled ? TimeBaseMode.EcrMultiChAffine : TimeBaseMode.EcrSingleChAffine );
					break;
				default:
					break;
			}
			// Runs even when SetOperationMode returned early or failed, so the combo snaps back to
			// the cached mode.
			SetValuesToControls();
			OnChangedByUser();
		}

		private void checkBox1_CheckedChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents > 0 )
				return;
			// Find out if scope (auto trigger) or ECR (dual mode).
			switch ( cbOperationMode.SelectedIndex )
			{
				case 0:
					SetAutoTrigger( checkBox1.Checked );
					break;
				case 3: // EcrMultiCh
					SetDualMode( checkBox1.Checked );
					break;
				case 4: // EcrSingleChAffine
					SetDualMode( checkBox1.Checked );
					break;
			}
			OnChangedByUser();
		}

		private void checkBox2_CheckedChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents > 0 )
				return;
			// (checkBox2.Visible would do as well)
			if ( cbOperationMode.SelectedIndex == 0 )
			{
				Debug.Assert( checkBox2.Visible );
				SetSingleShot( checkBox2.Checked );
			}
			OnChangedByUser();
		}

		private void comboBoxTimeBase_SelectedIndexChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			// Index 0 is the internal clock; any other index selects the external clock source.
			SetExternClock( cbTimeBase.SelectedIndex != 0 );
			OnChangedByUser();
		}

		private void frequencyControl_ValueChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			// With an external clock the control shows external frequency divided by divisor.
			// Example: 10 MHz with divisor 4 shows 2.5 MHz; typing 5 MHz sets divisor 1 and
			// external frequency 5 MHz. The divisor is set first so the redraw after
			// SetExternFrequency shows the new frequency divided by 1.
			if ( _externClock )
			{
				if ( fcSampleRate.Frequency != _externFrequency )
				{
					SetExternDivisor( 1 );
					SetExternFrequency( fcSampleRate.Frequency );
				}
			}
			else
			{
				// With the internal clock the typed value is the requested sampling frequency;
				// SetSampleFrequency ignores non-finite and unchanged values.
				SetSampleFrequency( fcSampleRate.Frequency );
			}
			OnChangedByUser();
		}

		private void buttonAssocTable_Click( object sender, EventArgs e )
		{
			AssociatedChannels associatedChannelsDialog = new AssociatedChannels();
			// The dialog is fed the system and the inputs selected in the control panel's channel
			// list inside TpcTryBlock, and it is shown only when that call returns true.
			bool showDialog = ControlPanelUtils.TpcTryBlock( delegate
				{
					associatedChannelsDialog.SetTpcSystemAndInputs( this.TpcSystem, this.ControlPanel.ChannelList.SelectedInputs );
				}, this, new Action<object, TpcExceptionEventArgs>( TpcExceptionHandler ) );
			if ( showDialog )
			{
				// Exceptions raised later by the dialog go to the same handler, which marks them
				// handled.
				associatedChannelsDialog.TpcExceptionOccurred += new EventHandler<TpcExceptionEventArgs>( TpcExceptionHandler );
				associatedChannelsDialog.ShowDialog();
			}
		}

		/// <summary>
		/// When a TpcException occured when setting up or feeding the dialog we ignore it because
		/// we dont want the dialog to appear repeatedly if some problem arises.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void TpcExceptionHandler( object sender, TpcExceptionEventArgs args )
		{
			// Just catch the exception to hide it effectively.
			args.Handled = true;
		}

		private void fcDualDivisor_EditUnitChanged( object sender, EventArgs e )
		{
			// Only the label depends on the edit unit; the divisor value itself is not touched.
			UpdateLabel();
		}

		private void fcDualDivisor_EditValueChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			double d = fcDualDivisor.Divisor;
			long n;
			// Clamps to the range 2..uint.MaxValue and truncates: 7.9 gives 7, 1.5 gives 2, 5e9
			// gives 4294967295.
			if ( d >= uint.MaxValue )
				n = uint.MaxValue;
			else if ( d <= 2 )
				n = 2;
			else
				n = ( long )d;
			// The integer is written back to the control while change events are ignored, so this
			// handler is not re-entered and the control shows the value that is sent.
			ignoreChangeEvents++;
			try
			{
				fcDualDivisor.Divisor = n;
			}
			finally
			{
				ignoreChangeEvents--;
			}
			SetDivisor( n );
			OnChangedByUser();
		}

		private void panelTriggerDelay_Paint( object sender, PaintEventArgs e )
		{
			// The whole drawing is derived from the panel bounds and cached fields, so Invalidate
			// alone updates it.
			DrawGraphics( e.Graphics, panelTriggerDelay.Bounds );
		}

		private void dragObject_DragLocationChanged( object sender, DraggableObjectDragedEventArgs e )
		{
			Geometry g = CalculateGeometry( panelTriggerDelay.Bounds );
			// The pixel offset from the trigger tick is scaled to percent of the box width with
			// integer division: with xa 100, boxWidth 200 and X 163, 100 * 63 / 200 gives 31,
			// which rounds to 30 in the next step.
			double trigDelay = 100 * ( e.Location.X - g.xa ) / g.boxWidth;
			trigDelay = Math.Round( trigDelay / 5.0 ) * 5.0; // Round to full 5 percent steps.
			// Clamped to the geometry range: -100..0 percent in ECR mode, -100..200 otherwise.
			if ( trigDelay > g.trigDelMax )
				trigDelay = g.trigDelMax;
			if ( trigDelay < g.trigDelMin )
				trigDelay = g.trigDelMin;
			// The field is set before the redraw so SetValuesToControls moves the box and labels
			// along with the mouse, even though nothing is sent yet.
			_triggerDelay = trigDelay;
			SetValuesToControls();
			// To avoid too much traffic we set the properties when the dragging is really completed.
			if ( e.DragType != DraggableObjectDragType.Drag )
				BasicSetTriggerDelay( trigDelay );
		}

		private void dcPreTrigger_EditUnitChanged( object sender, EventArgs e )
		{
			// Keeps both pre and post trigger controls in the same unit; swapping the other one
			// raises its own unit event, which then finds both units equal and stops.
			if ( dcPreTrigger.EditUnit == dcPostTrigger.EditUnit )
				return;
			dcPostTrigger.SwapUnits();
		}

		private void dcPreTrigger_EditValueChanged( object sender, EventArgs e )
		{
			// Rounded to whole samples and compared with the cache, so pushing the same value back
			// into the control does nothing.
			int preTrig = ( int )Math.Round( dcPreTrigger.Samples );
			if ( preTrig == _preTrigger )
				return;
			_preTrigger = preTrig;
			// The position graphic and the block length label follow the control even during
			// programmatic updates, because this happens before the ignore check.
			triggerPositionControl.PreTrigger = dcPreTrigger.Samples;
			UpdateBlockLength();
			if ( ignoreChangeEvents > 0 )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.EcrPreTriggerSamples = _preTrigger;
					// Both values are compared because the device may change the post trigger when
					// the pre trigger is set; any difference reloads all values.
					if ( tb.EcrPostTriggerSamples != _postTrigger || tb.EcrPreTriggerSamples != _preTrigger )
						ReloadValues();
					// Clamps the retrigger or holdoff time to the new pre/post range.
					AdjustRH();
				}
				catch ( TransPCException exc )
				{
					// HandleSetParamError decides whether the error is handled; if not, it is
					// rethrown, otherwise the display is reloaded from the device.
					if ( !HandleSetParamError( exc ) )
						throw;
					ReloadValues();
				}
			}
		}

		private void dcPostTrigger_EditUnitChanged( object sender, EventArgs e )
		{
			if ( dcPreTrigger.EditUnit == dcPostTrigger.EditUnit )
				return;
			dcPreTrigger.SwapUnits();
		}

		private void dcPostTrigger_EditValueChanged( object sender, EventArgs e )
		{
			// Mirrors the pre trigger handler: round, skip unchanged, update graphic and block
			// length, then write and verify both values.
			long postTrig = ( long )Math.Round( dcPostTrigger.Samples );
			if ( postTrig == _postTrigger )
				return;
			_postTrigger = postTrig;
			triggerPositionControl.PostTrigger = dcPostTrigger.Samples;
			UpdateBlockLength();
			if ( ignoreChangeEvents > 0 )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.EcrPostTriggerSamples = _postTrigger;
					if ( tb.EcrPostTriggerSamples != _postTrigger || tb.EcrPreTriggerSamples != _preTrigger )
						ReloadValues();
					AdjustRH();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
					ReloadValues();
				}
			}
		}

		private void triggerPositionControl_ValuesDraged( object sender, EventArgs e )
		{
			// Called once the drag in the position control ends. A null retrigger or holdoff
			// becomes -1, but only the value for the current trigger mode is sent.
			int preTrig = ( int )Math.Round( triggerPositionControl.PreTrigger );
			long postTrig = ( long )Math.Round( triggerPositionControl.PostTrigger );
			long retrigger = ( long )Math.Round( triggerPositionControl.Retrigger ?? -1 );
			long holdoff = ( long )Math.Round( triggerPositionControl.Holdoff ?? -1 );
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					// All writes are grouped between BeginSet and EndSet so the device gets them
					// as one change.
					TpcSystem.BeginSet();
					bool cancel = true;
					try
					{
						tb.EcrPreTriggerSamples = preTrig;
						tb.EcrPostTriggerSamples = postTrig;
						switch ( _triggerMode )
						{
							case TriggerMode.Retrigger:
								tb.EcrRetriggerTime = retrigger;
								break;
							case TriggerMode.Holdoff:
								tb.EcrHoldOffTime = holdoff;
								break;
						}
						// The flag is cleared just before EndSet, so CancelSet runs only when one
						// of the setters above threw.
						cancel = false;
						TpcSystem.EndSet();
					}
					finally
					{
						if ( cancel )
							TpcSystem.CancelSet();
					}
					// Always reloads, so the display shows what the device accepted for all four
					// values.
					ReloadValues();
				}
				catch ( TransPCException tpex )
				{
					if ( !HandleSetParamError( tpex ) )
						throw;
					ReloadValues();
				}
			}
		}

		private void triggerPositionControl_ValuesDraging( object sender, EventArgs e )
		{
			// During the drag only the cache and controls are updated; nothing is written until
			// ValuesDraged. A null retrigger or holdoff keeps the old time.
			_preTrigger = ( int )Math.Round( triggerPositionControl.PreTrigger );
			_postTrigger = ( long )Math.Round( triggerPositionControl.PostTrigger );
			// Retrigger is capped at the post trigger and holdoff at pre plus post; e.g. pre 100,
			// post 400 and holdoff 700 give 500.
			_retriggerTime = Math.Min( _postTrigger, ( long )Math.Round( triggerPositionControl.Retrigger ?? _retriggerTime ) );
			_holdoffTime = Math.Min( _preTrigger + _postTrigger, ( long )Math.Round( triggerPositionControl.Holdoff ?? _holdoffTime ) );
			SetValuesToControls();
		}

		private void cbRHMode_SelectedIndexChanged( object sender, EventArgs e )
		{
			// The combo index is the enum value; the field is updated before the ignore check, so
			// a programmatic index change keeps the cache in step.
			TriggerMode newMode = ( TriggerMode )cbRHMode.SelectedIndex;
			if ( newMode == _triggerMode )
				return;
			_triggerMode = newMode;
			if ( ignoreChangeEvents > 0 )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					switch ( _triggerMode )
					{
						// At most one of retrigger and holdoff is enabled on the device; Normal
						// turns both off. Holdoff also disables the range check used by AdjustRH.
						case TriggerMode.Retrigger:
							tb.EcrEnableRetrigger = true;
							tb.EcrEnableHoldOff = false;
							dcRHMode.CheckMinMax = true;
							break;
						case TriggerMode.Holdoff:
							tb.EcrEnableRetrigger = false;
							tb.EcrEnableHoldOff = true;
							dcRHMode.CheckMinMax = false;
							break;
						default:
							tb.EcrEnableRetrigger = false;
							tb.EcrEnableHoldOff = false;
							dcRHMode.CheckMinMax = true;
							break;
					}
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
					ReloadValues();
				}
			}
			// Redraws so the time field, its limits and the visible controls follow the new mode.
			SetValuesToControls(); //Recalculate pretrigger/posttrigger
		}

		private void dcRHMode_EditValueChanged( object sender, EventArgs e )
		{
			// One control edits the retrigger time or the holdoff time, depending on the mode; in
			// Normal mode nothing is cached or written.
			long rhModeTime = ( long )Math.Round( dcRHMode.Samples );
			switch ( _triggerMode )
			{
				case TriggerMode.Retrigger:
					if ( rhModeTime == _retriggerTime )
						return;
					_retriggerTime = rhModeTime;
					// The position graphic is updated before the ignore check, like the cache.
					triggerPositionControl.Retrigger = _retriggerTime;
					break;
				case TriggerMode.Holdoff:
					if ( rhModeTime == _holdoffTime )
						return;
					_holdoffTime = rhModeTime;
					triggerPositionControl.Holdoff = _holdoffTime;
					break;
				default:
					break;
			}

			if ( ignoreChangeEvents > 0 )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					switch ( _triggerMode )
					{
						case TriggerMode.Retrigger:
							tb.EcrRetriggerTime = _retriggerTime;
							// A read-back that differs from the request means the device adjusted
							// it, so all values are reloaded.
							if ( tb.EcrRetriggerTime != _retriggerTime )
								ReloadValues();
							break;
						case TriggerMode.Holdoff:
							tb.EcrHoldOffTime = _holdoffTime;
							if ( tb.EcrHoldOffTime != _holdoffTime )
								ReloadValues();
							break;
						default:
							break;
					}
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
					ReloadValues();
				}
			}
		}

		private void dcTrailer_EditValueChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			double d = dcTrailer.Samples;
			long n;
			// Clamps to 1..long.MaxValue and truncates: 0.3 gives 1 and 2500.7 gives 2500; the
			// result is written back while change events are ignored, then sent.
			if ( d >= long.MaxValue )
				n = long.MaxValue;
			else if ( d <= 1.0 )
				n = 1;
			else
				n = ( long )d;
			ignoreChangeEvents++;
			try
			{
				dcTrailer.Samples = n;
			}
			finally
			{
				ignoreChangeEvents--;
			}
			SetStopTrailer( n );
			OnChangedByUser();
		}

		private void cbTrailer_CheckedChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			// Enables or disables the stop trigger for the current mode; SetStopTrigger picks the
			// Continuous or ECR dual property.
			SetStopTrigger( cbTrailer.Checked );
			OnChangedByUser();
		}

		private void cbMaxRecLength_CheckedChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			// Enables or disables the total record length limit; SetEnableLimit picks the ECR dual
			// or Continuous property.
			SetEnableLimit( cbMaxRecLength.Checked );
			OnChangedByUser();
		}

		private void dcMaxRecLength_EditValueChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			double d = dcMaxRecLength.Samples;
			long n;
			// Same clamp as the trailer: at least 1 sample, at most long.MaxValue, fractional
			// samples truncated.
			if ( d >= long.MaxValue )
				n = long.MaxValue;
			else if ( d <= 1.0 )
				n = 1;
			else
				n = ( long )d;
			ignoreChangeEvents++;
			try
			{
				dcMaxRecLength.Samples = n;
			}
			finally
			{
				ignoreChangeEvents--;
			}
			SetRecLimit( n );
			OnChangedByUser();
		}

		private void udeBlockSize_StepUpDown( object sender, UpDownClickEventArgs e )
		{
			// Step doubles or halves the block size within 1024..maximum and reports whether
			// anything changed, and only then is the change announced.
			if ( Step( e.sign ) )
				OnChangedByUser();
		}

		private void udeBlockSize_ItemSelected( object sender, EventArgs e )
		{
			// A picked item is handled like typed text: its string is parsed again by CheckText.
			if ( CheckText() )
				OnChangedByUser();
		}

		private void udeBlockSize_TextValidation( object sender, EventArgs e )
		{
			// Typed text is parsed, clamped and sent by CheckText; unreadable text restores the
			// display and is not announced.
			if ( CheckText() )
				OnChangedByUser();
		}

		private void cbEnableGpsSync_CheckedChanged( object sender, EventArgs e )
		{
			TransPCSystem transPC = TpcSystemHolder.TheTpcSystem;
			if ( transPC != null )
			{
				// The flag is written to input 0 of board 0 of every device, because the trigger
				// is per board.
				foreach ( Device device in transPC.Devices )
				{
					try
					{
						int val = cbEnablePPSSync.Checked ? 1 : 0;
						device.Boards[ 0 ].Inputs[ 0 ].SetParameter( Parameter.TrgGpsEnable, val ); // Trigger is per board.

						// Get back result to spot some device flaws
						int readback = ( int )device.Boards[ 0 ].Inputs[ 0 ].GetParameter( Parameter.TrgGpsEnable );
						// When a device keeps a different value the box is set to that value;
						// changing Checked re-enters this handler, which writes the new state to
						// every device.
						if ( readback != val )
							cbEnablePPSSync.Checked = readback == 1 ? true : false;
					}
					catch ( Exception )
					{
						// Not supported, disable the check box.
						cbEnablePPSSync.Checked = false;
						// Any failure leaves the box unchecked and disabled; further devices in
						// the loop still get the value 0.
						cbEnablePPSSync.Enabled = false;
					}
				}
			}
		}

		private void btSyncOut_Click( object sender, EventArgs e )
		{
			using ( ArmedSyncOutDialog sync = new ArmedSyncOutDialog() )
			{
				// The dialog starts from the cached sync out state and frequency.
				sync.SyncClockActive = _syncOutEnabled;
				sync.Frequency = _syncSamplingFrequency;
				sync.StartPosition = FormStartPosition.CenterParent;
				DialogResult res = sync.ShowDialog( this );
				if ( res == DialogResult.OK )
				{
					try
					{
						TimeBaseSettings tb = GetTbSettings();
						// Only OK applies changes: an active clock writes the chosen frequency,
						// inactive writes 0, and the read-back frequency is cached. Exceptions are
						// swallowed, leaving the cache as it was.
						if ( sync.SyncClockActive )
							tb.ExternalTimebaseOutFrequency = sync.Frequency;
						else
							tb.ExternalTimebaseOutFrequency = 0.0;
						_syncSamplingFrequency = tb.ExternalTimebaseOutFrequency;
					}
					catch ( Exception )
					{
					}
				}
			}
		}

		private void ccMaxNrOfBlks_ValueChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents > 0 )
				return;
			// An empty field (null) is ignored; otherwise the count is cached and sent.
			if ( ccMaxNrOfBlks.Value.HasValue )
			{
				_maxNrOfBlocks = ccMaxNrOfBlks.Value.Value;
				SetMaxNrOfBlocks( _maxNrOfBlocks );
			}
		}

		private void durationControl_EditValueChanged( object sender, EventArgs e )
		{
			if ( ignoreChangeEvents != 0 )
				return;
			// The percentage typed in the trigger delay field goes through the same path as a
			// finished drag.
			SetTriggerDelay( dcTriggerDelay.Percent );
			OnChangedByUser();
		}

		#endregion

		#region METHODS

		/// <summary>
		/// Reloads all parameters / values from TPCs and checks for some flipping flaws
		/// in the current TransPC firmware.
		/// </summary>
		/// <param name="tb"></param>
		protected override void ReloadValues( TimeBaseSettings tb )
		{
			try
			{
				// Everything below only fills the cache; controls are updated separately by
				// SetValuesToControls.
				_timeBaseMode = tb.TimeBaseMode;

				// Compute and set viewer panel
				switch ( _timeBaseMode )
				{
					case TimeBaseMode.Scope:
						_viewMode = "Scope";
						break;
					case TimeBaseMode.Continuous:
						_viewMode = "Continuous";
						break;
					case TimeBaseMode.MultiBlock:
					case TimeBaseMode.SingleBlock:
						_viewMode = "MultiBlock";
						break;
					case TimeBaseMode.EcrMultiCh:
					case TimeBaseMode.EcrMultiChDual:
					case TimeBaseMode.EcrSingleChAffine:
					case TimeBaseMode.EcrMultiChAffine:
						_viewMode = "ECR";
						break;
					default:
						_viewMode = "Scope";
						break;
				}

				this._supportsEcr = tb.SupportsEcrExtensions;
				this._autoTrigger = tb.ScopeAutoTrigger;
				this._singleShot = tb.ScopeSingleShot;

				this._ecrDualModeEnabled = tb.EcrDualMode;
				// Dual ECR here means the mode itself, not the dual flag read on the previous
				// line.
				this._timeBaseModeEcrDual = ( this._timeBaseMode == TimeBaseMode.EcrMultiChAffine || this._timeBaseMode == TimeBaseMode.EcrMultiChDual );

				// Maximum number of blocks only if MultiBlock or ECR Mode are set else only a value of one makes sense.
				if ( _timeBaseMode == TimeBaseMode.MultiBlock || _timeBaseMode == TimeBaseMode.SingleBlock ||
					_timeBaseMode == TimeBaseMode.Scope )
					this._maxNrOfBlocks = tb.BlkNumberOfBlocks;
				else
					this._maxNrOfBlocks = tb.EcrMaximumNumberOfBlocks;

				this._isScopeMode = tb.TimeBaseMode == TimeBaseMode.Scope;
				// Scope and the other modes keep their block lengths in separate properties.
				this._blockSize = this._isScopeMode ? tb.ScopeBlockLength : tb.BlkBlockLength;
				this._maxBlockLength = tb.GetMaximumBlockLength();

				this._samplingFrequency = tb.SamplingFrequency;

				// Any source other than Internal counts as external clock.
				this._externClock = tb.TimeBaseSource != TimeBaseSource.Internal;
				this._externFrequency = tb.ExternalClockSamplingFrequency;
				this._externDivisor = tb.ExternalClockDivisor;

				this._maxFrequency = tb.GetMaximumSampleFrequency();
				this._divisor = tb.EcrDualClockDivisor;
				this._tbSource = tb.TimeBaseSource;
				this._retrigger = tb.EcrEnableRetrigger;

				// The ECR and scope flags decide the trigger delay property used here and in
				// BasicSetTriggerDelay, as well as the drag range in CalculateGeometry.
				this._ecrMode = TimeBaseControl.IsECRMode( this._timeBaseMode );
				this._scopeMode = this._timeBaseMode == TimeBaseMode.Scope;
				this._triggerDelay = this._scopeMode ? tb.ScopeTriggerDelay : tb.BlkTriggerDelay;

				// data in memory
				this._recTime = _blockSize / this._samplingFrequency;
				// The actual frequency is used for the sample/time conversion in the pre, post,
				// retrigger and max block length fields.
				this._actualSamplingFrequency = tb.ActualSamplingFrequency;
				this._maxMemoryBlocklen = tb.GetMaximumBlockLength();
				this._ecrMaxBlockLength = tb.EcrMaximumBlockLength;

				int blockLength;
				double triggerDelay;
				// ECR modes read pre/post, retrigger and holdoff directly. Other modes derive them
				// from the delay percent: block 1000 with -25 percent gives pre 250 and post 750;
				// +50 percent gives pre -500 and post 1500. The int cast truncates toward zero.
				switch ( this._timeBaseMode )
				{
					case TimeBaseMode.EcrMultiCh:
					case TimeBaseMode.EcrMultiChDual:
					case TimeBaseMode.EcrSingleChAffine:
					case TimeBaseMode.EcrMultiChAffine:
						// ECR mode pretrigger works a bit different in trgtype 3.
						this._preTrigger = tb.EcrPreTriggerSamples;
						this._postTrigger = tb.EcrPostTriggerSamples;
						this._retriggerTime = tb.EcrRetriggerTime;
						this._holdoffTime = tb.EcrHoldOffTime;
						// Holdoff takes precedence if the device reports both flags enabled.
						if ( tb.EcrEnableHoldOff )
							this._triggerMode = TriggerMode.Holdoff;
						else if ( tb.EcrEnableRetrigger )
							this._triggerMode = TriggerMode.Retrigger;
						else
							this._triggerMode = TriggerMode.Normal;
						break;
					case TimeBaseMode.Scope:
						blockLength = tb.ScopeBlockLength;
						triggerDelay = tb.ScopeTriggerDelay;
						this._preTrigger = ( int )( -triggerDelay * blockLength / 100.0 );
						this._postTrigger = blockLength - this._preTrigger;
						// These parameters are not available in Scope/Cont/Multiblock mode
						this._retriggerTime = 0;
						this._holdoffTime = 0;
						this._triggerMode = TriggerMode.Normal;
						break;
					default:
						blockLength = tb.BlkBlockLength;
						triggerDelay = tb.BlkTriggerDelay;
						this._preTrigger = ( int )( -triggerDelay * blockLength / 100.0 );
						this._postTrigger = blockLength - this._preTrigger;
						// These parameters are not available in Scope/Cont/Multiblock mode
						this._retriggerTime = 0;
						this._holdoffTime = 0;
						this._triggerMode = TriggerMode.Normal;
						break;
				}

				//stop trigger
				if ( _timeBaseMode == TimeBaseMode.Continuous )
				{
					// In Continuous mode the trailer limit is the maximum block length and its
					// rate is the actual frequency; otherwise the ECR dual trailer is used with a
					// uint.MaxValue limit and the rate divided by the dual divisor, e.g. 10 MHz /
					// 1000 gives 10 kHz.
					this._trailer = tb.ContStopTrailer;
					this._maxTrailer = tb.GetMaximumBlockLength();
					this._stopTrigger = tb.ContEnableStopTrigger;
					this._stopTriggerSamplingFrequency = tb.ActualSamplingFrequency;
				}
				else
				{
					this._trailer = tb.EcrDualTrailer;
					this._maxTrailer = uint.MaxValue;
					this._stopTrigger = tb.EcrDualEnableStopAfterAllBlocksRecorded;
					this._stopTriggerSamplingFrequency = tb.ActualSamplingFrequency / tb.EcrDualClockDivisor;
				}
				this._contOrDualMode = this._timeBaseMode == TimeBaseMode.Continuous || this._timeBaseModeEcrDual;

				//limit total record size
				this._recLimit = this._timeBaseModeEcrDual ? tb.EcrDualMaxRecLength : tb.ContMaximumDataLength;
				// Dual ECR modes use the EcrDual limit properties and divide the rate by the dual
				// divisor; all other modes use the Continuous properties at the full actual rate.
				this._limitEnabled = this._timeBaseModeEcrDual ? tb.EcrDualEnableRecLengthLimit : tb.ContEnableRecLengthLimit;
				this._limitRecSizeSamplingFrequency = tb.ActualSamplingFrequency;
				if ( this._timeBaseModeEcrDual )
					this._limitRecSizeSamplingFrequency /= tb.EcrDualClockDivisor;

				// The GPS state is read from input 0 of board 0 of the first device only; with no
				// system or no devices the cached value is kept.
				TransPCSystem sys = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
				if ( sys != null && sys.Devices.Count > 0 )
				{
					Input input = sys.Devices[ 0 ].Boards[ 0 ].Inputs[ 0 ];
					int readback = ( int )input.GetParameter( Parameter.TrgGpsEnable );
					this._gpsSyncEnabled = readback == 1;
				}

				//sync out
				this._syncSamplingFrequency = tb.ExternalTimebaseOutFrequency;
				// Sync out counts as enabled whenever its frequency is non-zero.
				this._syncOutEnabled = this._syncSamplingFrequency != 0.0;
			}
			catch ( TransPCException exc )
			{
				// Fields assigned before the failing read keep their new values and later ones
				// keep the old ones; an unsupported parameter only forces single shot off, and
				// other errors go to HandleSetParamError.
				if ( exc.ErrorCode == ErrorCode.UnsupportedParameter )
				{
					this._singleShot = false;
				}
				else
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Enables or disables the controls.
		/// </summary>
		/// <param name="enabled">Flag, it enables the controls.</param>
		protected override void EnableControls( bool enabled )
		{
			// The count is raised so that the blank values below (empty text, NaN, null, index -1)
			// do not reach the handlers and are not written to the device.
			ignoreChangeEvents++;
			try
			{
				this.cbOperationMode.Enabled = enabled;
				this.btECRAssociation.Enabled = enabled;
				this.cbTimeBase.Enabled = enabled;

				this.fcSampleRate.Enabled = enabled;
				this.fcDualDivisor.Enabled = enabled;

				this.dcTriggerDelay.Enabled = enabled;
				this.panelTriggerDelay.Enabled = enabled;

				this.dcPreTrigger.Enabled = enabled;
				this.dcPostTrigger.Enabled = enabled;

				this.cbRHMode.Enabled = enabled;

				this.cbTrailer.Enabled = enabled;
				this.dcTrailer.Enabled = enabled;

				this.cbMaxRecLength.Enabled = enabled;
				this.dcMaxRecLength.Enabled = enabled;

				this.udeBlockSize.Enabled = enabled;
				this.cbEnablePPSSync.Enabled = enabled;

				this.ccMaxNrOfBlks.Enabled = enabled;
				this.labelMaxBlockLength.Enabled = enabled;
				this.durationMaxBlockLength.Enabled = enabled;

				if ( enabled )
				{
					// Enabling restores real values from the cache instead of leaving the blanks.
					SetValuesToControls();
				}
				else
				{
					// Disabling shows empty text or NaN in every field, so stale values are not
					// shown while no device is attached.
					this.cbOperationMode.Text = "";
					this.cbTimeBase.Text = "";

					this.lbSampleRate.Text = ResTpcControls.SampleRate;
					this.fcSampleRate.EditUnit = FrequencyEditUnit.Frequency;
					this.fcSampleRate.Frequency = double.NaN;

					this.ccMaxNrOfBlks.Value = null;

					this.udeBlockSize.SelectedIndex = -1;
					this.lbTimeWindow.Text = "";

					this.fcDualDivisor.EditUnit = FrequencyEditUnit.Divisor;
					UpdateLabel();

					this.dcTriggerDelay.Samples = double.NaN;

					this.lbPreBlk.Text = "";
					this.lbPostBlk.Text = "";
					// Repaints the panel; DrawGraphics leaves out the box while the trigger delay
					// field is disabled.
					panelTriggerDelay.Invalidate();

					this.dcPreTrigger.Samples = double.NaN;
					this.dcPostTrigger.Samples = double.NaN;
					this.triggerPositionControl.PreTrigger = 0;
					this.triggerPositionControl.PostTrigger = 0;

					this.cbRHMode.Text = string.Empty;

					this.dcTrailer.Samples = double.NaN;

					this.dcMaxRecLength.Samples = double.NaN;
				}
			}
			finally
			{
				ignoreChangeEvents--;
			}
		}

		/// <summary>
		/// Sets the values to the controls with respect to ignore change events.
		/// </summary>
		protected override void SetValuesToControls()
		{

			// While the count is raised, handlers that check ignoreChangeEvents return early,
			// though several update their cached fields and graphics before that check.
			ignoreChangeEvents++;
			try
			{
				// Switches which panels are visible, using the string chosen in ReloadValues.
				viewerFlowLayoutPanel1.ViewMode = _viewMode;

				// Compile operation modes list. This has traditionally always shown the same mode as selected.
				// It could be better if we would keep the operation modes which were prior to the mode "division"
				// after some intermediate mode being selected.
				// It is important that the items order matches the selected index order in the code below.
				if ( _supportsEcr || IsECRMode( _timeBaseMode ) )
				{
					// Add the ECR modes specifically to the end, because the selected index is kept.
					if ( cbOperationMode.Items.Count < 5 )
						cbOperationMode.Items.AddRange( new object[] { "ECR Multi Ch", "ECR Single Ch" } );
				}
				else
				{
					// Remove the ECR modes specifically from the end, because the selected index is kept.
					while ( cbOperationMode.Items.Count > 3 )
						cbOperationMode.Items.RemoveAt( cbOperationMode.Items.Count - 1 );
				}

				// Picks the combo index and the meaning of the two check boxes for the mode. An
				// unknown mode throws, which the catch at the end of this method absorbs, leaving
				// the remaining controls as they were.
				switch ( _timeBaseMode )
				{
					case TimeBaseMode.Scope:
						cbOperationMode.SelectedIndex = 0;
						checkBox1.Text = "Auto Trigger";
						checkBox1.Checked = this._autoTrigger;
						checkBox1.Enabled = true;
						checkBox1.Visible = true;
						checkBox2.Text = "Single Shot";
						checkBox2.Checked = this._singleShot;
						checkBox2.Enabled = true;
						checkBox2.Visible = true;
						break;
					case TimeBaseMode.MultiBlock:
					case TimeBaseMode.SingleBlock:
						cbOperationMode.SelectedIndex = 1;
						checkBox1.Visible = false;
						checkBox2.Visible = false;
						break;
					case TimeBaseMode.Continuous:
						cbOperationMode.SelectedIndex = 2;
						checkBox1.Visible = false;
						checkBox2.Visible = false;
						break;
					case TimeBaseMode.EcrMultiCh:
					case TimeBaseMode.EcrMultiChDual:
						cbOperationMode.SelectedIndex = 3;
						checkBox1.Text = "Dual Mode";
						checkBox1.Checked = this._ecrDualModeEnabled;
						checkBox1.Enabled = true;
						checkBox1.Visible = true;
						checkBox2.Visible = false;
						break;
					case TimeBaseMode.EcrSingleChAffine:
					case TimeBaseMode.EcrMultiChAffine:
						cbOperationMode.SelectedIndex = 4;
						checkBox1.Text = "Dual Mode";
						checkBox1.Checked = this._ecrDualModeEnabled;
						checkBox1.Enabled = true;
						checkBox1.Visible = true;
						checkBox2.Visible = false;
						break;
					default:
						throw new NotSupportedException( "timeBaseMode not supported" );
				}

				if ( _externClock )
				{
					// The external clock shows the expected clock frequency divided by the
					// divisor, e.g. 40 MHz / 4 shows 10 MHz.
					this.cbTimeBase.SelectedIndex = 1;
					lbSampleRate.Text = ResTpcControls.ExpectedClkFreq;
					this.fcSampleRate.ClockFrequency = double.PositiveInfinity;
					this.fcSampleRate.MaxFrequency = _maxFrequency / 4; // This is necessary, because ECR trigger won't work at sampling frequencies higher than 25 MHz.
					this.fcSampleRate.Frequency = _externFrequency / _externDivisor;
				}
				else
				{
					this.cbTimeBase.SelectedIndex = 0;
					lbSampleRate.Text = ResTpcControls.SampleRate;
					// With the internal clock the maximum system frequency is the clock the
					// entered rate is related to, and no upper limit is set.
					this.fcSampleRate.ClockFrequency = _maxFrequency;
					this.fcSampleRate.MaxFrequency = double.PositiveInfinity;
					this.fcSampleRate.Frequency = _samplingFrequency;
				}

				if ( _timeBaseMode == TimeBaseMode.SingleBlock ||
					_timeBaseMode == TimeBaseMode.Scope ) // Number of blocks should always be one in SingleBlock mode.
				{
					// Scope and SingleBlock always show one block with the field locked;
					// MultiBlock and ECR modes show the cached count.
					ccMaxNrOfBlks.Enabled = false;
					ccMaxNrOfBlks.Value = 1;
				}
				else if ( this._timeBaseMode == TimeBaseMode.MultiBlock )
				{
					ccMaxNrOfBlks.Enabled = true;
					ccMaxNrOfBlks.Value = _maxNrOfBlocks;
				}
				else if ( IsECRMode( this._timeBaseMode ) ) // Number of blocks is meaningful in an ECR settings.
				{
					ccMaxNrOfBlks.Enabled = true;
					ccMaxNrOfBlks.Value = _maxNrOfBlocks;
				}
				else
				{
					// Continuous keeps the last shown count but disables the field.
					ccMaxNrOfBlks.Enabled = false; // Value is still shown, but the control is made worthless
				}

				// block sizes and samples per block
				this.FillBlockSizes();
				// Looks up the cached size in the list; -1 clears the selection.
				int idx = this.udeBlockSize.Items.IndexOf( new BlockSizeItem( this._blockSize ) );
				if ( this.udeBlockSize.SelectedIndex != idx )
					this.udeBlockSize.SelectedIndex = idx;
				// The text is set explicitly, so the edit shows the cached size even when no list
				// item was selected.
				this.udeBlockSize.Text = BlockSizeToString( this._blockSize );

				this.CalculateRecTime();

				// divisor
				if ( _tbSource == TimeBaseSource.Clock ) // Dual divisor necessary only if the external clock does not supply the dual mode events.
				{
					// Keep dual divisor mode if the dual clock is turned on.
					fcDualDivisor.EditUnit = FrequencyEditUnit.Divisor;
				}
				// The dual divisor is editable only with dual mode on, and it divides the current
				// sampling frequency.
				fcDualDivisor.Enabled = _ecrDualModeEnabled;
				fcDualDivisor.ClockFrequency = _samplingFrequency;
				fcDualDivisor.Divisor = _divisor;
				UpdateLabel();

				// trigger offset
				this.dcTriggerDelay.OneHundredPercentSamples = _blockSize;
				// 100 percent equals one block, so the range -blockSize..2*blockSize is -100..200
				// percent, the same as the non-ECR drag range; e.g. block 1024 gives -1024..2048
				// samples.
				this.dcTriggerDelay.MinSamples = -_blockSize;
				this.dcTriggerDelay.MaxSamples = 2 * _blockSize;
				this.dcTriggerDelay.Percent = _triggerDelay;
				// Labels are recalculated first, then the drag handle is placed at the left box
				// edge computed from the current delay.
				this.CalculatePrePostTimes();
				Geometry g = this.CalculateGeometry( this.panelTriggerDelay.Bounds );
				this._dragObject.Location = new Point( g.xPre, g.yCenter );
				this.panelTriggerDelay.Invalidate();

				// ecr configuration
				this.dcPreTrigger.SamplingFrequency = this._actualSamplingFrequency;
				// Pre trigger ranges 0..maximum memory block length; post trigger up to
				// uint.MaxValue.
				this.dcPreTrigger.Samples = this._preTrigger;
				this.dcPreTrigger.MinSamples = 0;
				this.dcPreTrigger.MaxSamples = this._maxMemoryBlocklen;
				this.triggerPositionControl.PreTrigger = this._preTrigger;

				this.dcPostTrigger.SamplingFrequency = this._actualSamplingFrequency;
				this.dcPostTrigger.Samples = this._postTrigger;
				this.dcPostTrigger.MinSamples = 0;
				this.dcPostTrigger.MaxSamples = uint.MaxValue;
				this.dcPostTrigger.MaxSamplesChoose = 4000000000.0;
				this.triggerPositionControl.PostTrigger = this._postTrigger;

				// rearm holdoff
				this.cbRHMode.SelectedIndex = ( int )_triggerMode;
				// Both retrigger and holdoff are shown in samples or time at the actual sampling
				// frequency.
				this.dcRHMode.SamplingFrequency = this._actualSamplingFrequency;
				// dcRHMode_EditValueChanged writes _retriggerTime before it checks
				// ignoreChangeEvents, so the value is saved and restored here in case changing the
				// bounds raises that event.
				long _dont_care = this._retriggerTime;
				this.dcRHMode.MinSamples = 1;
				this._retriggerTime = _dont_care;

				switch ( _triggerMode )
				{
					// Normal mode hides the time field and the max block length, and clears both
					// markers in the position graphic.
					case TriggerMode.Normal:
						this.dcRHMode.CheckMinMax = true;

						this.triggerPositionControl.Retrigger = null;
						this.triggerPositionControl.Holdoff = null;

						this.dcRHMode.Visible = false;
						this.durationMaxBlockLength.Visible = false;
						this.labelMaxBlockLength.Visible = false;

						break;
					case TriggerMode.Retrigger:
						this.dcRHMode.CheckMinMax = true;

						this.triggerPositionControl.Retrigger = this._retriggerTime;
						this.triggerPositionControl.Holdoff = null;

						_dont_care = this._retriggerTime;
						// Retrigger is limited to the post trigger, the same limit used by
						// AdjustRH and during dragging.
						this.dcRHMode.MaxSamples = this._postTrigger;
						this._retriggerTime = _dont_care;
						this.dcRHMode.Samples = this._retriggerTime;
						this.dcRHMode.Visible = true;

						this.labelMaxBlockLength.Visible = true;
						this.durationMaxBlockLength.Visible = true;
						this.durationMaxBlockLength.Enabled = true;
						this.durationMaxBlockLength.SamplingFrequency = this._actualSamplingFrequency;

						// The cached max block length is saved and restored around the bound
						// changes, because its change handler also caches before checking
						// ignoreChangeEvents.
						_dont_care = this._ecrMaxBlockLength;
						this.durationMaxBlockLength.MinSamples = 2;
						this.durationMaxBlockLength.MaxSamples = uint.MaxValue;
						this._ecrMaxBlockLength = _dont_care;
						this.durationMaxBlockLength.Samples = this._ecrMaxBlockLength;

						break;
					case TriggerMode.Holdoff:
						this.dcRHMode.CheckMinMax = false;

						this.triggerPositionControl.Retrigger = null;
						this.triggerPositionControl.Holdoff = _holdoffTime;

						_dont_care = this._retriggerTime;
						// Holdoff is limited to pre plus post, the same limit used by AdjustRH and
						// during dragging.
						this.dcRHMode.MaxSamples = this._preTrigger + this._postTrigger;
						this._retriggerTime = _dont_care;
						this.dcRHMode.Samples = this._holdoffTime;
						this.dcRHMode.Visible = true;

						this.durationMaxBlockLength.Visible = false;
						this.labelMaxBlockLength.Visible = false;

						break;
					default:
						break;
				}
				// The block length label is computed from the pre/post controls just set.
				UpdateBlockLength();

				//Stop trigger, trailer
				bool mode2 = this._timeBaseMode == TimeBaseMode.Continuous;
				// ECR modes label the check box as also stopping dual recording; Continuous uses
				// the plain stop trigger text.
				bool ecr = IsECRMode( this._timeBaseMode );
				bool trailerMode = mode2 | ecr;
				this.cbTrailer.Text = ecr ? ResTpcControls.AlsoStopDual : ResTpcControls.StopTrigger;
				this.cbTrailer.Checked = this._stopTrigger;
				// The stop trigger applies only in Continuous or dual ECR, and the trailer field
				// also needs the stop trigger on; when off it shows NaN, that is empty.
				this.cbTrailer.Enabled = this._contOrDualMode;
				this.dcTrailer.Enabled = this._contOrDualMode && this._stopTrigger;
				this.dcTrailer.SamplingFrequency = this._stopTriggerSamplingFrequency;
				this.dcTrailer.MaxSamples = this._maxTrailer;
				this.dcTrailer.Samples = this._stopTrigger ? this._trailer : double.NaN;

				//Limit forced stop
				this.cbMaxRecLength.Enabled = this._contOrDualMode;
				// The record limit follows the same rule: editable only in Continuous or dual ECR
				// with the limit enabled, empty otherwise.
				this.cbMaxRecLength.Checked = this._limitEnabled;
				this.dcMaxRecLength.Enabled = this._contOrDualMode && this._limitEnabled;
				this.dcMaxRecLength.SamplingFrequency = this._limitRecSizeSamplingFrequency;
				this.dcMaxRecLength.MinSamples = 2;
				// The upper limit is 1e18 samples; the lower limit is 2.
				this.dcMaxRecLength.MaxSamples = 1e18;
				this.dcMaxRecLength.Samples = this._limitEnabled ? this._recLimit : double.NaN;
				// The field turns red when the limit would not fit on disk;
				// IsLimitBiggerThanDiskSpace describes the estimate.
				if ( IsLimitBiggerThanDiskSpace( _recLimit ) )
					dcMaxRecLength.BackColor = System.Drawing.Color.Red;
				else
					dcMaxRecLength.BackColor = this.BackColor;

				//Gps Synchronisation
				this.cbEnablePPSSync.Checked = this._gpsSyncEnabled;

				//Sync Out
				this.lbSyncOut.Text = this._syncOutEnabled ? string.Format( "Sync Out: {0}", PhysicalUnit.Hertz.NumberToString( this._syncSamplingFrequency ) ) : "Armed Sig.";

			}
			catch ( Exception )
			{
			}
			finally
			{
				// Always restores the count, even after the catch-all above.
				ignoreChangeEvents--;
			}
		}

		/// <summary>
		/// Sets the operation mode.
		/// </summary>
		/// <param name="mode"></param>
		public void SetOperationMode( TimeBaseMode mode )
		{
			// Like every Set method here: an unchanged value returns, no settings object does
			// nothing, and the value cached is the one read back from the device, not the
			// requested one.
			if ( this._timeBaseMode == mode )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.TimeBaseMode = mode;
					this._timeBaseMode = tb.TimeBaseMode;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					// HandleSetParamError decides whether the error is handled; unhandled errors
					// are rethrown to the caller.
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		#region ECR specific Methods

		/// <summary>
		/// Sets the auto trigger.
		/// </summary>
		/// <param name="autoTrig">Enable/disable.</param>
		public void SetAutoTrigger( bool autoTrig )
		{
			// Writes the scope auto trigger flag and caches the read-back value.
			if ( this._autoTrigger == autoTrig )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.ScopeAutoTrigger = autoTrig;
					this._autoTrigger = tb.ScopeAutoTrigger;
					this.SetValuesToControls();
				}
				catch ( TransPCException e )
				{
					if ( !HandleSetParamError( e ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the single shot.
		/// </summary>
		/// <param name="singleShot">Enables/disables.</param>
		public void SetSingleShot( bool singleShot )
		{
			// Writes the scope single shot flag and caches the read-back value.
			if ( this._singleShot == singleShot )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.ScopeSingleShot = singleShot;
					this._singleShot = tb.ScopeSingleShot;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the ECR dual mode.
		/// </summary>
		/// <param name="ecrDualMode">Enable/disable.</param>
		public void SetDualMode( bool ecrDualMode )
		{
			// Writes the ECR dual flag; the mode entry at index 3 or 4 then maps to the dual or
			// non-dual variant.
			if ( this._ecrDualModeEnabled == ecrDualMode )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.EcrDualMode = ecrDualMode;
					this._ecrDualModeEnabled = tb.EcrDualMode;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		#endregion

		/// <summary>
		/// Sets the sample frequency.
		/// </summary>
		/// <param name="value">The frequency to set.</param>
		private void SetSampleFrequency( double value )
		{
			// Non-finite values, such as the NaN shown while the field is blank, are ignored, and
			// values equal within 1e-12 are treated as unchanged.
			if ( !AuxMath.IsFinite( value ) )
				return;
			if ( AuxMath.AreEqual( this._samplingFrequency, value, 1e-12 ) )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.SamplingFrequency = value;
					this._samplingFrequency = tb.SamplingFrequency;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the extern frequency.
		/// </summary>
		/// <param name="value">The frequency to set.</param>
		private void SetExternFrequency( double value )
		{
			// Same guards as the sampling frequency: non-finite or practically equal values are
			// not written.
			if ( !AuxMath.IsFinite( value ) )
				return;
			if ( AuxMath.AreEqual( this._externFrequency, value, 1e-12 ) )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.ExternalClockSamplingFrequency = value;
					this._externFrequency = tb.ExternalClockSamplingFrequency;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the time base source.
		/// </summary>
		/// <param name="value">Enable/disable.</param>
		private void SetExternClock( bool value )
		{
			// True requests the Clock source; the read-back treats every non-internal source as
			// external.
			if ( _externClock == value )
				return;

			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.TimeBaseSource = value ? TimeBaseSource.Clock : TimeBaseSource.Internal;
					this._externClock = tb.TimeBaseSource != TimeBaseSource.Internal;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the divisor.
		/// </summary>
		/// <param name="value"></param>
		private void SetExternDivisor( int value )
		{
			// Only called with 1 from the frequency handler before a new external frequency is
			// set.
			if ( this._externDivisor == value )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.ExternalClockDivisor = value; //-V3081
					this._externDivisor = tb.ExternalClockDivisor;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the divisor.
		/// </summary>
		/// <param name="div"></param>
		private void SetDivisor( long div )
		{
			// The cache is a double and the request a long; equal values skip the write.
			if ( this._divisor == div )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					tb.EcrDualClockDivisor = div;
					this._divisor = tb.EcrDualClockDivisor;
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		private void UpdateLabel()
		{
			// The label follows the edit unit: "Dual Divisor" for the divisor, otherwise "Dual
			// Freq.".
			lbDualDivisor.Text = fcDualDivisor.EditUnit == FrequencyEditUnit.Divisor ? "Dual Divisor" : "Dual Freq.";
		}

		/// <summary>
		/// Calculates the pre and post times and set this to the label.
		/// </summary>
		private void CalculatePrePostTimes()
		{
			// Example: 1024 samples at 1 MHz give a record time of 1.024 ms; with -25 percent, pre
			// is -0.256 ms and post 0.768 ms. Both use one unit prefix, and the heading says pre
			// trigger for negative delays.
			double pre = _triggerDelay / 100 * _recTime;
			double post = pre + _recTime;
			PhysicalUnitPrefix prefix = PhysicalUnit.Seconds.FindPrefix( pre, post );
			lbPrePost.Text = _triggerDelay < 0 ? ResTpcControls.Pretrigger : ResTpcControls.Postrigger;
			lbPreBlk.Text = string.Format( "{0:g3} {1}", pre / prefix.Scale, prefix.Symbol );
			lbPostBlk.Text = string.Format( "{0:g3} {1}", post / prefix.Scale, prefix.Symbol );
		}

		/// <summary>
		/// Pixel positions in the trigger delay panel, computed once per paint or drag so drawing
		/// and hit tests agree.
		/// </summary>
		private struct Geometry
		{
			/// <summary>
			/// yCenter is the baseline, and yBoxTop and yBoxBottom bound the delay box vertically.
			/// </summary>
			public int yCenter;
			public int yBoxTop;
			public int yBoxBottom;
			/// <summary>
			/// Allowed delay range in percent, used to clamp drags.
			/// </summary>
			public double trigDelMin;
			public double trigDelMax;
			/// <summary>
			/// xa and xb are the trigger ticks, equal unless ECR retrigger is on; xPre and xPost
			/// are the box edges.
			/// </summary>
			public int tickCenter;
			public int xa;
			public int xb;
			public int wShift; // = wBlocks - (xb - xa)
			public int boxWidth; // Length of the trigger delay box.
			public int xPre;
			public int xPost;
		}

		/// <summary>
		/// Claculates the geometry for the controls.
		/// </summary>
		/// <param name="rect">The client rectangle.</param>
		/// <returns>The geometry for the controls.</returns>
		private Geometry CalculateGeometry( Rectangle rect )
		{
			// Example: width 404 gives wBlocks 400; non-ECR range -100..200 gives xScale 4, tick
			// 102, boxWidth 100; at -25 percent the box runs from 77 to 177. At -100 it spans
			// 2..102 and at 200 it spans 302..402, so it always fits the 2 px margins.
			Geometry g = new Geometry();
			int wBlocks = rect.Width - 4;
			int hBlocks = rect.Height - 4;
			g.yCenter = hBlocks / 2;
			g.yBoxTop = g.yCenter - hBlocks / 2;
			g.yBoxBottom = g.yCenter + hBlocks / 2;
			if ( this._ecrMode )
			{
				g.trigDelMin = -100;
				g.trigDelMax = 0;
			}
			else
			{
				g.trigDelMin = -100;
				g.trigDelMax = 200;
			}
			// The scale counts the delay range plus one box width in units of 100 percent: 4 for
			// non-ECR, 2 for ECR.
			double xScale = ( g.trigDelMax - g.trigDelMin + 100 ) / 100;
			g.tickCenter = 2 + ( int )( wBlocks / xScale );
			// ECR retrigger splits the tick into two ticks 30 px apart, and the box width shrinks
			// accordingly.
			if ( this._ecrMode && this._retrigger )
			{
				g.xa = g.tickCenter - 15;
				g.xb = g.tickCenter + 15;
			}
			else
			{
				g.xa = g.xb = g.tickCenter;
			}
			g.wShift = wBlocks - ( g.xb - g.xa );
			g.boxWidth = ( int )( g.wShift / xScale );
			// The shift is truncated to whole pixels.
			int shift = ( int )( _triggerDelay / 100 * g.boxWidth );
			g.xPre = g.xa + shift;
			g.xPost = g.xb + shift + g.boxWidth;
			return g;
		}

		/// <summary>
		/// Draws the graphics on the trigger delay / holdoff panel.
		/// </summary>
		/// <param name="graphics">The graphics context to draw on.</param>
		/// <param name="rect">The rectangle to draw.</param>
		private void DrawGraphics( Graphics graphics, Rectangle rect )
		{
			Geometry g = CalculateGeometry( rect );

			System.Drawing.Pen pen = System.Drawing.Pens.Black;
			graphics.DrawLine( pen, 0, g.yCenter, rect.Width - 1, g.yCenter );
			// A single tick gets a closed rectangle; split ticks get two open boxes joined by
			// dotted lines and a third tick at 0.618 of the gap, e.g. xa 87 and xb 117 give 105.
			if ( g.xa == g.xb )
			{
				DrawTriggerTick( graphics, new Point( g.tickCenter, g.yCenter ) );
				// The box is drawn only while the trigger delay field is enabled, so a disabled
				// tab shows just the baseline and tick.
				if ( dcTriggerDelay.Enabled )
					graphics.DrawLines( pen, new Point[] {
						new Point( g.xPre, g.yBoxBottom ),
						new Point( g.xPost, g.yBoxBottom ),
						new Point( g.xPost, g.yBoxTop ),
						new Point( g.xPre, g.yBoxTop ),
						new Point( g.xPre, g.yBoxBottom ) } );
			}
			else
			{
				DrawTriggerTick( graphics, new Point( g.xa, g.yCenter ) );
				DrawTriggerTick( graphics, new Point( g.xa + ( int )( ( g.xb - g.xa ) * 0.618 ), g.yCenter ) );
				DrawTriggerTick( graphics, new Point( g.xb, g.yCenter ) );
				if ( dcTriggerDelay.Enabled )
				{
					graphics.DrawLines( pen, new Point[] {
						new Point( g.xa, g.yBoxBottom ),
						new Point( g.xPre, g.yBoxBottom ),
						new Point( g.xPre, g.yBoxTop ),
						new Point( g.xa, g.yBoxTop ) } );
					graphics.DrawLines( pen, new Point[] {
						new Point( g.xb, g.yBoxBottom ),
						new Point( g.xPost, g.yBoxBottom ),
						new Point( g.xPost, g.yBoxTop ),
						new Point( g.xb, g.yBoxTop ) } );
					System.Drawing.Pen darkPen = new System.Drawing.Pen( System.Drawing.Color.Black );
					darkPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
					// A custom dash pattern of 1 on and 2 off draws the dotted bridge between the
					// two ticks.
					darkPen.DashPattern = new float[] { 1, 2 };
					graphics.DrawLine( darkPen, g.xa, g.yBoxTop, g.xb, g.yBoxTop );
					graphics.DrawLine( darkPen, g.xa, g.yBoxBottom, g.xb, g.yBoxBottom );
				}
			}
		}

		private static void DrawTriggerTick( Graphics graphics, Point pos )
		{
			// A filled tick 3 px wide and 9 px tall, centred on the point.
			graphics.FillRectangle( System.Drawing.Brushes.Black, pos.X - 1, pos.Y - 4, 3, 9 );
		}

		/// <summary>
		/// Basic function to set the trigger delay.
		/// </summary>
		/// <param name="value">The value to set in percent.</param>
		private void BasicSetTriggerDelay( double value )
		{
			// Set the actual property.
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					// Scope uses its own delay property; ECR throws NotImplementedException, which
					// is not caught here. In the shown layout the delay panel is visible only in
					// Scope and MultiBlock views.
					if ( this._scopeMode )
					{
						tb.ScopeTriggerDelay = value;
						_triggerDelay = tb.ScopeTriggerDelay;
					}
					else
					{
						if ( this._ecrMode )
							throw new NotImplementedException( ResTpcControls.TriggerDelayControlDoesNotSupportECRModeAnyLonger );
						tb.BlkTriggerDelay = value;
						_triggerDelay = tb.BlkTriggerDelay;
					}
					// Redraws with the value the device kept, which may differ from the 5 percent
					// step requested.
					SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Checkes the rearm/holdoff value if it is in the correct range.
		/// </summary>
		private void AdjustRH()
		{
			// Runs only while CheckMinMax is on. The field is updated before the control, so
			// dcRHMode_EditValueChanged, if raised, finds no difference and returns; only the
			// display changes here.
			if ( dcRHMode.CheckMinMax )
			{
				switch ( _triggerMode )
				{
					case TriggerMode.Retrigger:
						if ( _retriggerTime > _postTrigger )
						{
							_retriggerTime = _postTrigger;
							dcRHMode.Samples = _retriggerTime;
						}
						break;
					case TriggerMode.Holdoff:
						if ( _holdoffTime > _preTrigger + _postTrigger )
						{
							_holdoffTime = _preTrigger + _postTrigger;
							dcRHMode.Samples = _holdoffTime;
						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Calculates the block length and displays it at the corresponding control.
		/// </summary>
		private void UpdateBlockLength()
		{
			// Reads the controls, not the cache, so the label matches what is shown even during
			// programmatic updates.
			double len = dcPreTrigger.Samples + dcPostTrigger.Samples;
			this.lbBlkLengthSamples.Text = DurationControl.SampleString( len ); //-V3095
			this.lbBlkLengthTime.Text = DurationControl.TimeString( dcPreTrigger.Time + dcPostTrigger.Time );
		}

		/// <summary>
		/// Sets the trailer to the selected time base object.
		/// </summary>
		/// <param name="samples"></param>
		private void SetStopTrailer( long samples )
		{
			// Continuous writes the Cont trailer; every other mode writes the ECR dual trailer.
			if ( this._trailer == samples )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					if ( this._timeBaseMode == TimeBaseMode.Continuous )
					{
						tb.ContStopTrailer = samples;
						this._trailer = tb.ContStopTrailer;
					}
					else
					{
						tb.EcrDualTrailer = samples;
						this._trailer = tb.EcrDualTrailer;
					}
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the stop trigger mode.
		/// </summary>
		/// <param name="stopTrg"></param>
		private void SetStopTrigger( bool stopTrg )
		{
			// Continuous writes the Cont stop trigger; every other mode writes the ECR dual
			// stop-after-all-blocks flag.
			if ( this._stopTrigger == stopTrg )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					if ( this._timeBaseMode == TimeBaseMode.Continuous )
					{
						tb.ContEnableStopTrigger = stopTrg;
						this._stopTrigger = tb.ContEnableStopTrigger;
					}
					else
					{
						tb.EcrDualEnableStopAfterAllBlocksRecorded = stopTrg;
						this._stopTrigger = tb.EcrDualEnableStopAfterAllBlocksRecorded;
					}
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets enable forced record stop.
		/// </summary>
		/// <param name="enable">The flag to enable / disable.</param>
		private void SetEnableLimit( bool enable )
		{
			// Dual ECR modes write the EcrDual flag, and all others the Continuous flag.
			if ( this._limitEnabled == enable )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					if ( this._timeBaseModeEcrDual )
					{
						tb.EcrDualEnableRecLengthLimit = enable;
						this._limitEnabled = tb.EcrDualEnableRecLengthLimit;
					}
					else
					{
						tb.ContEnableRecLengthLimit = enable;
						this._limitEnabled = tb.ContEnableRecLengthLimit;
					}
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Sets the value for forced record stop.
		/// </summary>
		/// <param name="limit">The record size limit in samples.</param>
		private void SetRecLimit( long limit )
		{
			// Dual ECR modes write the EcrDual maximum, and all others the Continuous maximum data
			// length.
			if ( this._recLimit == limit )
				return;
			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					if ( this._timeBaseModeEcrDual )
					{
						tb.EcrDualMaxRecLength = limit;
						this._recLimit = tb.EcrDualMaxRecLength;
					}
					else
					{
						tb.ContMaximumDataLength = limit;
						this._recLimit = tb.ContMaximumDataLength;
					}
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Displays a warning if the total record limit is bigger than the free disl space of the storage devices.
		/// </summary>
		/// <param name="limit">The currently set limit.</param>
		/// <returns>True if the limit is too big, otherwise false.</returns>
		private bool IsLimitBiggerThanDiskSpace( double limit )
		{
			// Counts every non-disabled input on all boards of this cluster; free and total hold
			// the values of the last board visited. Example: limit 1e9 with 4 inputs gives 8e9,
			// compared with 0.95 of 10e9 free, that is 9.5e9, so the result is false. It is also
			// false when total is 0 or no board is found.
			int nr = 0;
			ulong free = 0;
			ulong total = 0;
			foreach ( Board board in TpcSystem.GetBoardsWithClusterNr( this.ClusterNumber ) )
			{
				free = board.Device.Info.FreeDiskSpace;
				total = board.Device.Info.TotalDiskSpace;
				foreach ( Input input in board.Inputs )
				{
					if ( input.AmplifierSettings.InputMode != InputMode.Disabled )
						nr++;
				}
			}
			return total != 0 && ( limit * nr * 2.0 ) > ( free * 0.95 );
		}

		/// <summary>
		/// Checks the text of the block length combobox.
		/// </summary>
		/// <returns>True if it is okay, otherwise false.</returns>
		private bool CheckText()
		{
			// Unreadable text restores the display and returns false; a readable value is clamped
			// to 1024..maximum, so "3k" sends 3072 and "500" sends 1024. True is returned even
			// when the size did not change.
			double blkSizeD = MainTab.StringToBlkSize( this.udeBlockSize.Text );
			if ( double.IsNaN( blkSizeD ) )
			{
				// false input
				this.SetValuesToControls();
				return false;
			}

			// limit number to 1k .. maxlength
			if ( blkSizeD < 1024 )
				blkSizeD = 1024;
			if ( blkSizeD > this._maxBlockLength )
				blkSizeD = this._maxBlockLength;

			this.SetBlockSize( ( int )blkSizeD );
			return true;
		}

		/// <summary>
		/// Sets the block size
		/// </summary>
		/// <param name="value">The block size.</param>
		public void SetBlockSize( int value )
		{
			// Scope writes the scope block length; every other mode writes the block length
			// property.
			if ( _blockSize == value )
				return;

			TimeBaseSettings tb = GetTbSettings();
			if ( tb != null )
			{
				try
				{
					if ( this._isScopeMode )
					{
						tb.ScopeBlockLength = value;
						this._blockSize = tb.ScopeBlockLength;
					}
					else
					{
						tb.BlkBlockLength = value;
						this._blockSize = tb.BlkBlockLength;
					}
					this.SetValuesToControls();
				}
				catch ( TransPCException exc )
				{
					if ( !HandleSetParamError( exc ) )
						throw;
				}
			}
		}

		/// <summary>
		/// Converts a string to the block length.
		/// </summary>
		/// <param name="str">The string to convert.</param>
		/// <returns>The block length in sample.</returns>
		private static double StringToBlkSize( string str )
		{
			// Takes the first run of digits and any k/M and S letters right after it,
			// case-insensitive, with binary factors: "16 kS" gives 16384, "2 MS" gives 2097152,
			// "500" gives 500, and text without digits gives NaN.
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex( @"(?<1>[0-9]+)\s*(?<2>[MK]?S?)", System.Text.RegularExpressions.RegexOptions.IgnoreCase );
			System.Text.RegularExpressions.Match m = r.Match( str );
			if ( !m.Success )
			{
				return double.NaN;
			}
			string a = m.Groups[ 1 ].ToString();
			string b = m.Groups[ 2 ].ToString().ToUpper();

			double res = double.Parse( a );
			if ( b == "KS" || b == "K" )
				res *= 1024.0;
			if ( b == "MS" || b == "M" )
				res = res * 1024.0 * 1024.0;
			return res;
		}

		/// <summary>
		/// Adds the block sizes to the picklist.
		/// </summary>
		private void FillBlockSizes()
		{
			// Builds the list from the maximum down to 1024 by halving, e.g. 4194304 gives 13
			// entries, "4 MS" down to "1 kS". The list is rebuilt only when its texts differ, so
			// an unchanged list keeps its selection.
			ignoreChangeEvents++;
			try
			{
				List<string> list = new List<string>();
				int size;
				for ( size = this._maxBlockLength; size >= 1024; size /= 2 )
				{
					list.Add( MainTab.BlockSizeToString( size ) );
				}

				bool upToDate = this.udeBlockSize.Items.Count == list.Count;
				if ( upToDate )
				{
					for ( int n = 0; n < list.Count; ++n )
						if ( list[ n ] != ( string )this.udeBlockSize.Items[ n ] )
						{
							upToDate = false;
							break;
						}
				}

				if ( !upToDate )
				{
					this.udeBlockSize.Items.Clear();
					this.udeBlockSize.Items.AddRange( list.ToArray() );
				}
				int idx = this.udeBlockSize.Items.IndexOf( new BlockSizeItem( this._blockSize ) );
				if ( idx >= 0 )
					this.udeBlockSize.SelectedIndex = idx;
			}
			finally
			{
				// The count is lowered in finally, so a failure cannot leave the handlers blocked.
				ignoreChangeEvents--;
			}
		}

		/// <summary>
		/// Addition at Block size that are bigger than 1024 has got a name extension e.g. "2 kS" and "10 MS".
		/// </summary>
		/// <param name="blockSize">A blocksize in sample without extension.</param>
		/// <returns>A block size value with extension.</returns>
		public static string BlockSizeToString( int blockSize )
		{
			// Binary thresholds with integer division, so 1536 gives "1 kS", 3145728 gives "3 MS"
			// and 512 gives "512 S".
			if ( blockSize >= 1048576 )
				return ( blockSize / 1048576 ).ToString() + " MS";
			else if ( blockSize >= 1024 )
				return ( blockSize / 1024 ).ToString() + " kS";
			else
				return blockSize.ToString() + " S";
		}

		/// <summary>
		/// Calculates the record time.
		/// </summary>
		private void CalculateRecTime()
		{
			// Uses the requested, not the actual, sampling frequency; e.g. 1048576 samples at 10
			// MHz shows about 0.10486 s with five significant digits.
			double recTime = _blockSize / _samplingFrequency;
			lbTimeWindow.Text = PhysicalUnit.Seconds.NumberToString( recTime, "g5" );
		}

		/// <summary>
		/// Sets the block count.
		/// </summary>
		/// <param name="value">The block count.</param>
		public void SetMaxNrOfBlocks( long value )
		{
			// Unlike the other setters there is no equality check, so every call writes; a null
			// settings object does nothing.
			TimeBaseSettings tb = GetTbSettings();
			try
			{
				if ( tb != null )
				{
					if ( this._timeBaseMode == TimeBaseMode.MultiBlock || _timeBaseMode == TimeBaseMode.SingleBlock ||
						_timeBaseMode == TimeBaseMode.Scope )
					{
						// The block-based modes take the block count as an int, so larger values
						// are clipped to int.MaxValue; ECR takes a long.
						tb.BlkNumberOfBlocks = ( int )Math.Min( value, int.MaxValue );
						this._maxNrOfBlocks = tb.BlkNumberOfBlocks;
					}
					else
					{
						tb.EcrMaximumNumberOfBlocks = value;
						this._maxNrOfBlocks = tb.EcrMaximumNumberOfBlocks;
					}
					this.SetValuesToControls();
				}
			}
			catch ( TransPCException exc )
			{
				if ( !HandleSetParamError( exc ) )
					throw;
			}
		}

		/// <summary>
		/// Sets the trigger delay in percent.
		/// </summary>
		/// <param name="value">Percent.</param>
		public void SetTriggerDelay( double value )
		{
			// NaN from a blank field and values equal within 1e-12 are ignored before the shared
			// setter runs.
			if ( !AuxMath.IsFinite( value ) )
				return;
			if ( AuxMath.AreEqual( this._triggerDelay, value, 1e-12 ) )
				return;
			BasicSetTriggerDelay( value );
		}

		/// <summary>
		/// Sets the block size up or down.
		/// </summary>
		/// <param name="sign">Positive: the blocksize will be doubled. Otherwise it will be reduced to the half.</param>
		/// <returns></returns>
		private bool Step( int sign )
		{
			// Integer halving: 3072 goes down to 1536. At either end the clamp gives back the
			// current size, e.g. 1024 halves to 512, which is clamped back to 1024, so false is
			// returned and nothing is announced.
			double newlen = sign > 0 ? _blockSize * 2 : _blockSize / 2;

			// limit number to 1k .. maxlength
			if ( newlen < 1024 )
				newlen = 1024;
			if ( newlen > _maxBlockLength )
				newlen = _maxBlockLength;

			if ( newlen != _blockSize )
			{
				SetBlockSize( ( int )newlen );
				return true;
			}
			return false;
		}

		#endregion

		#region OVERRIDES

		/// <summary>
		/// Disposes the used controls.
		/// </summary>
		/// <param name="disposing">Resources have to be disposed.</param>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer component container before the base disposal.
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;
		private Solrilor.Controls.Containers.ViewerFlowLayoutPanel viewerFlowLayoutPanel1;
		private Solrilor.Controls.Containers.ViewerPanel vpOperationMode;
		private System.Windows.Forms.ComboBox cbTimeBase;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Button btECRAssociation;
		private System.Windows.Forms.ComboBox cbOperationMode;
		private System.Windows.Forms.Label label1;
		private CountControl ccMaxNrOfBlks;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lbSampleRate;
		private FrequencyControl fcSampleRate;
		private FrequencyControl fcDualDivisor;
		private System.Windows.Forms.Label lbDualDivisor;
		private Solrilor.Controls.Containers.ViewerPanel vpTriggerDelay;
		private System.Windows.Forms.Panel panelTriggerDelay;
		private DurationControl dcTriggerDelay;
		private System.Windows.Forms.Label lbPostBlk;
		private System.Windows.Forms.Label lbPreBlk;
		private System.Windows.Forms.Label lbPrePost;
		private System.Windows.Forms.Label label7;
		private Solrilor.Controls.Containers.ViewerPanel vpECRTrigger;
		private TriggerPositionControl triggerPositionControl;
		private DurationControl dcPostTrigger;
		private DurationControl dcPreTrigger;
		private System.Windows.Forms.Label lbPostTrigger;
		private System.Windows.Forms.Label lbPreTrigger;
		private DurationControl dcRHMode;
		private System.Windows.Forms.ComboBox cbRHMode;
		private System.Windows.Forms.Label lbBlkLengthTime;
		private System.Windows.Forms.Label lbBlkLengthSamples;
		private System.Windows.Forms.Label lbBlockLength;
		private Solrilor.Controls.Containers.ViewerPanel vpRecSize;
		private DurationControl dcTrailer;
		private System.Windows.Forms.CheckBox cbTrailer;
		private System.Windows.Forms.CheckBox cbMaxRecLength;
		private DurationControl dcMaxRecLength;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label16;
		private Solrilor.Controls.Containers.ViewerPanel vpGps;
		private System.Windows.Forms.Label lbSyncOut;
		private System.Windows.Forms.Button btSyncOut;
		private System.Windows.Forms.CheckBox cbEnablePPSSync;
		private Solrilor.Controls.UpDownEdit udeBlockSize;
		private System.Windows.Forms.Label lbTimeWindow;
		private System.Windows.Forms.Label label4;
		private DurationControl durationMaxBlockLength;
		private System.Windows.Forms.Label labelMaxBlockLength;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainTab ) );
			this.viewerFlowLayoutPanel1 = new Solrilor.Controls.Containers.ViewerFlowLayoutPanel();
			this.vpOperationMode = new Solrilor.Controls.Containers.ViewerPanel();
			this.lbTimeWindow = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.udeBlockSize = new Solrilor.Controls.UpDownEdit();
			this.fcDualDivisor = new FrequencyControl();
			this.lbDualDivisor = new System.Windows.Forms.Label();
			this.lbSampleRate = new System.Windows.Forms.Label();
			this.fcSampleRate = new FrequencyControl();
			this.ccMaxNrOfBlks = new CountControl();
			this.label3 = new System.Windows.Forms.Label();
			this.cbTimeBase = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.btECRAssociation = new System.Windows.Forms.Button();
			this.cbOperationMode = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.vpTriggerDelay = new Solrilor.Controls.Containers.ViewerPanel();
			this.panelTriggerDelay = new System.Windows.Forms.Panel();
			this.dcTriggerDelay = new DurationControl();
			this.lbPostBlk = new System.Windows.Forms.Label();
			this.lbPreBlk = new System.Windows.Forms.Label();
			this.lbPrePost = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.vpECRTrigger = new Solrilor.Controls.Containers.ViewerPanel();
			this.labelMaxBlockLength = new System.Windows.Forms.Label();
			this.durationMaxBlockLength = new DurationControl();
			this.dcRHMode = new DurationControl();
			this.cbRHMode = new System.Windows.Forms.ComboBox();
			this.lbBlkLengthTime = new System.Windows.Forms.Label();
			this.lbBlkLengthSamples = new System.Windows.Forms.Label();
			this.lbBlockLength = new System.Windows.Forms.Label();
			this.triggerPositionControl = new TriggerPositionControl();
			this.dcPostTrigger = new DurationControl();
			this.dcPreTrigger = new DurationControl();
			this.lbPostTrigger = new System.Windows.Forms.Label();
			this.lbPreTrigger = new System.Windows.Forms.Label();
			this.vpRecSize = new Solrilor.Controls.Containers.ViewerPanel();
			this.cbMaxRecLength = new System.Windows.Forms.CheckBox();
			this.dcMaxRecLength = new DurationControl();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.dcTrailer = new DurationControl();
			this.cbTrailer = new System.Windows.Forms.CheckBox();
			this.vpGps = new Solrilor.Controls.Containers.ViewerPanel();
			this.label4 = new System.Windows.Forms.Label();
			this.lbSyncOut = new System.Windows.Forms.Label();
			this.btSyncOut = new System.Windows.Forms.Button();
			this.cbEnablePPSSync = new System.Windows.Forms.CheckBox();
			this.viewerFlowLayoutPanel1.SuspendLayout();
			this.vpOperationMode.SuspendLayout();
			this.vpTriggerDelay.SuspendLayout();
			this.vpECRTrigger.SuspendLayout();
			this.vpRecSize.SuspendLayout();
			this.vpGps.SuspendLayout();
			this.SuspendLayout();
			// 
			// viewerFlowLayoutPanel1
			// 
			resources.ApplyResources( this.viewerFlowLayoutPanel1, "viewerFlowLayoutPanel1" );
			this.viewerFlowLayoutPanel1.BackColor = System.Drawing.Color.White;
			this.viewerFlowLayoutPanel1.Controls.Add( this.vpOperationMode );
			this.viewerFlowLayoutPanel1.Controls.Add( this.vpTriggerDelay );
			this.viewerFlowLayoutPanel1.Controls.Add( this.vpECRTrigger );
			this.viewerFlowLayoutPanel1.Controls.Add( this.vpRecSize );
			this.viewerFlowLayoutPanel1.Controls.Add( this.vpGps );
			this.viewerFlowLayoutPanel1.EnableSeparators = true;
			this.viewerFlowLayoutPanel1.Name = "viewerFlowLayoutPanel1";
			this.viewerFlowLayoutPanel1.ViewMode = "ECR";
			this.viewerFlowLayoutPanel1.ViewModes.AddRange( new string[] { "None", "Scope", "Continuous", "MultiBlock", "ECR" } );
			// 
			// vpOperationMode
			// 
			resources.ApplyResources( this.vpOperationMode, "vpOperationMode" );
			this.vpOperationMode.Controls.Add( this.lbTimeWindow );
			this.vpOperationMode.Controls.Add( this.label5 );
			this.vpOperationMode.Controls.Add( this.udeBlockSize );
			this.vpOperationMode.Controls.Add( this.fcDualDivisor );
			this.vpOperationMode.Controls.Add( this.lbDualDivisor );
			this.vpOperationMode.Controls.Add( this.lbSampleRate );
			this.vpOperationMode.Controls.Add( this.fcSampleRate );
			this.vpOperationMode.Controls.Add( this.ccMaxNrOfBlks );
			this.vpOperationMode.Controls.Add( this.label3 );
			this.vpOperationMode.Controls.Add( this.cbTimeBase );
			this.vpOperationMode.Controls.Add( this.label2 );
			this.vpOperationMode.Controls.Add( this.checkBox2 );
			this.vpOperationMode.Controls.Add( this.checkBox1 );
			this.vpOperationMode.Controls.Add( this.btECRAssociation );
			this.vpOperationMode.Controls.Add( this.cbOperationMode );
			this.vpOperationMode.Controls.Add( this.label1 );
			this.vpOperationMode.Name = "vpOperationMode";
			this.vpOperationMode.ViewMode = "ECR";
			this.vpOperationMode.ViewModes.AddRange( new string[] { "None", "Scope", "Continuous", "MultiBlock", "ECR" } );
			this.viewerFlowLayoutPanel1.SetVisibleViewModes( this.vpOperationMode, new string[] { "None" } );
			// 
			// lbTimeWindow
			// 
			resources.ApplyResources( this.lbTimeWindow, "lbTimeWindow" );
			this.lbTimeWindow.Name = "lbTimeWindow";
			this.vpOperationMode.SetVisibleViewModes( this.lbTimeWindow, new string[] { "Scope", "MultiBlock" } );
			// 
			// label5
			// 
			resources.ApplyResources( this.label5, "label5" );
			this.label5.Name = "label5";
			this.vpOperationMode.SetVisibleViewModes( this.label5, new string[] { "Scope", "MultiBlock" } );
			// 
			// udeBlockSize
			// 
			resources.ApplyResources( this.udeBlockSize, "udeBlockSize" );
			this.udeBlockSize.DropDownWidth = 85;
			this.udeBlockSize.EnabledDown = true;
			this.udeBlockSize.EnabledUp = true;
			this.udeBlockSize.IsSuspended = false;
			this.udeBlockSize.MinText = null;
			this.udeBlockSize.Name = "udeBlockSize";
			this.udeBlockSize.SelectedIndex = -1;
			this.udeBlockSize.SelectedItem = null;
			this.udeBlockSize.SuspendAutoSize = false;
			this.udeBlockSize.VisibleListButton = true;
			this.udeBlockSize.VisibleUpDownButtons = false;
			this.vpOperationMode.SetVisibleViewModes( this.udeBlockSize, new string[] { "Scope", "MultiBlock" } );
			this.udeBlockSize.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler( this.udeBlockSize_StepUpDown );
			this.udeBlockSize.ItemSelected += new System.EventHandler( this.udeBlockSize_ItemSelected );
			this.udeBlockSize.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler( this.udeBlockSize_TextValidation );
			// 
			// fcDualDivisor
			// 
			resources.ApplyResources( this.fcDualDivisor, "fcDualDivisor" );
			this.fcDualDivisor.AlternateUnit = FrequencyEditUnit.Period;
			this.fcDualDivisor.ButtonSwapEnabled = true;
			this.fcDualDivisor.ClockFrequency = double.PositiveInfinity;
			this.fcDualDivisor.Divisor = double.NaN;
			this.fcDualDivisor.EditUnit = FrequencyEditUnit.Frequency;
			this.fcDualDivisor.Frequency = double.NaN;
			this.fcDualDivisor.MaxFrequency = double.PositiveInfinity;
			this.fcDualDivisor.Name = "fcDualDivisor";
			this.fcDualDivisor.OwnSampleRateList = false;
			this.fcDualDivisor.Period = double.NaN;
			this.fcDualDivisor.PrioritySwapping = PrioritySwappingUnit.None;
			this.fcDualDivisor.UnitModes = FrequencyEditUnitModes.FrequencyDivisor;
			this.vpOperationMode.SetVisibleViewModes( this.fcDualDivisor, new string[] { "ECR" } );
			this.fcDualDivisor.EditValueChanged += new System.EventHandler( this.fcDualDivisor_EditValueChanged );
			this.fcDualDivisor.EditUnitChanged += new System.EventHandler( this.fcDualDivisor_EditUnitChanged );
			// 
			// lbDualDivisor
			// 
			resources.ApplyResources( this.lbDualDivisor, "lbDualDivisor" );
			this.lbDualDivisor.Name = "lbDualDivisor";
			this.vpOperationMode.SetVisibleViewModes( this.lbDualDivisor, new string[] { "ECR" } );
			// 
			// lbSampleRate
			// 
			resources.ApplyResources( this.lbSampleRate, "lbSampleRate" );
			this.lbSampleRate.Name = "lbSampleRate";
			this.vpOperationMode.SetVisibleViewModes( this.lbSampleRate, new string[] { "None" } );
			// 
			// fcSampleRate
			// 
			resources.ApplyResources( this.fcSampleRate, "fcSampleRate" );
			this.fcSampleRate.AlternateUnit = FrequencyEditUnit.Period;
			this.fcSampleRate.ButtonSwapEnabled = true;
			this.fcSampleRate.ClockFrequency = double.PositiveInfinity;
			this.fcSampleRate.Divisor = double.NaN;
			this.fcSampleRate.EditUnit = FrequencyEditUnit.Frequency;
			this.fcSampleRate.Frequency = double.NaN;
			this.fcSampleRate.MaxFrequency = double.PositiveInfinity;
			this.fcSampleRate.Name = "fcSampleRate";
			this.fcSampleRate.OwnSampleRateList = false;
			this.fcSampleRate.Period = double.NaN;
			this.fcSampleRate.PrioritySwapping = PrioritySwappingUnit.None;
			this.fcSampleRate.UnitModes = FrequencyEditUnitModes.FrequencyPeriod;
			this.vpOperationMode.SetVisibleViewModes( this.fcSampleRate, new string[] { "None" } );
			this.fcSampleRate.EditValueChanged += new System.EventHandler( this.frequencyControl_ValueChanged );
			// 
			// ccMaxNrOfBlks
			// 
			resources.ApplyResources( this.ccMaxNrOfBlks, "ccMaxNrOfBlks" );
			this.ccMaxNrOfBlks.MaxValue = 4294967295L;
			this.ccMaxNrOfBlks.MaxValueChoose = 1000L;
			this.ccMaxNrOfBlks.MinText = "10000000";
			this.ccMaxNrOfBlks.MinValue = 1L;
			this.ccMaxNrOfBlks.MinValueChoose = 1L;
			this.ccMaxNrOfBlks.Name = "ccMaxNrOfBlks";
			this.ccMaxNrOfBlks.Value = null;
			this.vpOperationMode.SetVisibleViewModes( this.ccMaxNrOfBlks, new string[] { "MultiBlock", "ECR" } );
			this.ccMaxNrOfBlks.ValueChanged += new System.EventHandler( this.ccMaxNrOfBlks_ValueChanged );
			// 
			// label3
			// 
			resources.ApplyResources( this.label3, "label3" );
			this.label3.Name = "label3";
			this.vpOperationMode.SetVisibleViewModes( this.label3, new string[] { "MultiBlock", "ECR" } );
			// 
			// cbTimeBase
			// 
			resources.ApplyResources( this.cbTimeBase, "cbTimeBase" );
			this.cbTimeBase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTimeBase.FormattingEnabled = true;
			this.cbTimeBase.Items.AddRange( new object[] {
				resources.GetString( "cbTimeBase.Items" ),
				resources.GetString( "cbTimeBase.Items1" ) } );
			this.cbTimeBase.Name = "cbTimeBase";
			this.vpOperationMode.SetVisibleViewModes( this.cbTimeBase, new string[] { "None" } );
			this.cbTimeBase.SelectedIndexChanged += new System.EventHandler( this.comboBoxTimeBase_SelectedIndexChanged );
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			this.vpOperationMode.SetVisibleViewModes( this.label2, new string[] { "None" } );
			// 
			// checkBox2
			// 
			resources.ApplyResources( this.checkBox2, "checkBox2" );
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.vpOperationMode.SetVisibleViewModes( this.checkBox2, new string[] { "Scope" } );
			this.checkBox2.CheckedChanged += new System.EventHandler( this.checkBox2_CheckedChanged );
			// 
			// checkBox1
			// 
			resources.ApplyResources( this.checkBox1, "checkBox1" );
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.vpOperationMode.SetVisibleViewModes( this.checkBox1, new string[] { "Scope" } );
			this.checkBox1.CheckedChanged += new System.EventHandler( this.checkBox1_CheckedChanged );
			// 
			// btECRAssociation
			// 
			resources.ApplyResources( this.btECRAssociation, "btECRAssociation" );
			this.btECRAssociation.Name = "btECRAssociation";
			this.btECRAssociation.UseVisualStyleBackColor = true;
			this.vpOperationMode.SetVisibleViewModes( this.btECRAssociation, new string[] { "ECR" } );
			this.btECRAssociation.Click += new System.EventHandler( this.buttonAssocTable_Click );
			// 
			// cbOperationMode
			// 
			resources.ApplyResources( this.cbOperationMode, "cbOperationMode" );
			this.cbOperationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbOperationMode.FormattingEnabled = true;
			this.cbOperationMode.Items.AddRange( new object[] {
				resources.GetString( "cbOperationMode.Items" ),
				resources.GetString( "cbOperationMode.Items1" ),
				resources.GetString( "cbOperationMode.Items2" ) } );
			this.cbOperationMode.Name = "cbOperationMode";
			this.vpOperationMode.SetVisibleViewModes( this.cbOperationMode, new string[] { "None" } );
			this.cbOperationMode.SelectedIndexChanged += new System.EventHandler( this.comboBoxMode_SelectedIndexChanged );
			// 
			// label1
			// 
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			this.vpOperationMode.SetVisibleViewModes( this.label1, new string[] { "None" } );
			// 
			// vpTriggerDelay
			// 
			resources.ApplyResources( this.vpTriggerDelay, "vpTriggerDelay" );
			this.vpTriggerDelay.Controls.Add( this.panelTriggerDelay );
			this.vpTriggerDelay.Controls.Add( this.dcTriggerDelay );
			this.vpTriggerDelay.Controls.Add( this.lbPostBlk );
			this.vpTriggerDelay.Controls.Add( this.lbPreBlk );
			this.vpTriggerDelay.Controls.Add( this.lbPrePost );
			this.vpTriggerDelay.Controls.Add( this.label7 );
			this.vpTriggerDelay.Name = "vpTriggerDelay";
			this.vpTriggerDelay.ViewMode = "ECR";
			this.vpTriggerDelay.ViewModes.AddRange( new string[] { "None", "Scope", "Continuous", "MultiBlock", "ECR" } );
			this.viewerFlowLayoutPanel1.SetVisibleViewModes( this.vpTriggerDelay, new string[] { "Scope", "MultiBlock" } );
			// 
			// panelTriggerDelay
			// 
			resources.ApplyResources( this.panelTriggerDelay, "panelTriggerDelay" );
			this.panelTriggerDelay.Name = "panelTriggerDelay";
			this.vpTriggerDelay.SetVisibleViewModes( this.panelTriggerDelay, new string[] { "Scope", "MultiBlock" } );
			this.panelTriggerDelay.Paint += new System.Windows.Forms.PaintEventHandler( this.panelTriggerDelay_Paint );
			// 
			// dcTriggerDelay
			// 
			resources.ApplyResources( this.dcTriggerDelay, "dcTriggerDelay" );
			this.dcTriggerDelay.AllowUserUnitChange = false;
			this.dcTriggerDelay.AlternateUnit = DurationEditUnit.Percent;
			this.dcTriggerDelay.ButtonSwapEnabled = true;
			this.dcTriggerDelay.EditUnit = DurationEditUnit.Percent;
			this.dcTriggerDelay.MaxSamples = double.PositiveInfinity;
			this.dcTriggerDelay.MaxSamplesChoose = null;
			this.dcTriggerDelay.MaxTime = double.PositiveInfinity;
			this.dcTriggerDelay.MinSamples = 0D;
			this.dcTriggerDelay.MinSamplesChoose = null;
			this.dcTriggerDelay.MinText = null;
			this.dcTriggerDelay.MinTime = 0D;
			this.dcTriggerDelay.Name = "dcTriggerDelay";
			this.dcTriggerDelay.PrioritySwapping = PrioritySwappingUnit.None;
			this.dcTriggerDelay.RangeMode = DurationEditRangeMode.Linear;
			this.dcTriggerDelay.ShowAlternateUnit = false;
			this.dcTriggerDelay.UnitModes = DurationEditUnitModes.PercentOnly;
			this.vpTriggerDelay.SetVisibleViewModes( this.dcTriggerDelay, new string[] { "Scope", "MultiBlock" } );
			this.dcTriggerDelay.EditValueChanged += new System.EventHandler( this.durationControl_EditValueChanged );
			// 
			// lbPostBlk
			// 
			resources.ApplyResources( this.lbPostBlk, "lbPostBlk" );
			this.lbPostBlk.Name = "lbPostBlk";
			this.vpTriggerDelay.SetVisibleViewModes( this.lbPostBlk, new string[] { "Scope", "MultiBlock" } );
			// 
			// lbPreBlk
			// 
			resources.ApplyResources( this.lbPreBlk, "lbPreBlk" );
			this.lbPreBlk.Name = "lbPreBlk";
			this.vpTriggerDelay.SetVisibleViewModes( this.lbPreBlk, new string[] { "Scope", "MultiBlock" } );
			// 
			// lbPrePost
			// 
			resources.ApplyResources( this.lbPrePost, "lbPrePost" );
			this.lbPrePost.Name = "lbPrePost";
			this.vpTriggerDelay.SetVisibleViewModes( this.lbPrePost, new string[] { "Scope", "MultiBlock" } );
			// 
			// label7
			// 
			resources.ApplyResources( this.label7, "label7" );
			this.label7.Name = "label7";
			this.vpTriggerDelay.SetVisibleViewModes( this.label7, new string[] { "Scope", "MultiBlock" } );
			// 
			// vpECRTrigger
			// 
			resources.ApplyResources( this.vpECRTrigger, "vpECRTrigger" );
			this.vpECRTrigger.Controls.Add( this.labelMaxBlockLength );
			this.vpECRTrigger.Controls.Add( this.durationMaxBlockLength );
			this.vpECRTrigger.Controls.Add( this.dcRHMode );
			this.vpECRTrigger.Controls.Add( this.cbRHMode );
			this.vpECRTrigger.Controls.Add( this.lbBlkLengthTime );
			this.vpECRTrigger.Controls.Add( this.lbBlkLengthSamples );
			this.vpECRTrigger.Controls.Add( this.lbBlockLength );
			this.vpECRTrigger.Controls.Add( this.triggerPositionControl );
			this.vpECRTrigger.Controls.Add( this.dcPostTrigger );
			this.vpECRTrigger.Controls.Add( this.dcPreTrigger );
			this.vpECRTrigger.Controls.Add( this.lbPostTrigger );
			this.vpECRTrigger.Controls.Add( this.lbPreTrigger );
			this.vpECRTrigger.Name = "vpECRTrigger";
			this.vpECRTrigger.ViewMode = "ECR";
			this.vpECRTrigger.ViewModes.AddRange( new string[] { "None", "Scope", "Continuous", "MultiBlock", "ECR" } );
			this.viewerFlowLayoutPanel1.SetVisibleViewModes( this.vpECRTrigger, new string[] { "ECR" } );
			// 
			// labelMaxBlockLength
			// 
			resources.ApplyResources( this.labelMaxBlockLength, "labelMaxBlockLength" );
			this.labelMaxBlockLength.Name = "labelMaxBlockLength";
			this.vpECRTrigger.SetVisibleViewModes( this.labelMaxBlockLength, new string[] { "ECR" } );
			// 
			// durationMaxBlockLength
			// 
			resources.ApplyResources( this.durationMaxBlockLength, "durationMaxBlockLength" );
			this.durationMaxBlockLength.AlternateUnit = DurationEditUnit.Time;
			this.durationMaxBlockLength.ButtonSwapEnabled = true;
			this.durationMaxBlockLength.EditUnit = DurationEditUnit.Samples;
			this.durationMaxBlockLength.MaxSamples = double.PositiveInfinity;
			this.durationMaxBlockLength.MaxSamplesChoose = 4E+09D;
			this.durationMaxBlockLength.MaxTime = double.PositiveInfinity;
			this.durationMaxBlockLength.MinSamples = 0D;
			this.durationMaxBlockLength.MinSamplesChoose = 100D;
			this.durationMaxBlockLength.MinText = null;
			this.durationMaxBlockLength.MinTime = 0D;
			this.durationMaxBlockLength.Name = "durationMaxBlockLength";
			this.durationMaxBlockLength.PrioritySwapping = PrioritySwappingUnit.None;
			this.vpECRTrigger.SetVisibleViewModes( this.durationMaxBlockLength, new string[] { "ECR" } );
			this.durationMaxBlockLength.EditValueChanged += new System.EventHandler( this.durationMaxBlockLength_EditValueChanged );
			// 
			// dcRHMode
			// 
			resources.ApplyResources( this.dcRHMode, "dcRHMode" );
			this.dcRHMode.AlternateUnit = DurationEditUnit.Time;
			this.dcRHMode.ButtonSwapEnabled = true;
			this.dcRHMode.EditUnit = DurationEditUnit.Samples;
			this.dcRHMode.MaxSamples = double.PositiveInfinity;
			this.dcRHMode.MaxSamplesChoose = null;
			this.dcRHMode.MaxTime = double.PositiveInfinity;
			this.dcRHMode.MinSamples = 0D;
			this.dcRHMode.MinSamplesChoose = null;
			this.dcRHMode.MinText = null;
			this.dcRHMode.MinTime = 0D;
			this.dcRHMode.Name = "dcRHMode";
			this.dcRHMode.PrioritySwapping = PrioritySwappingUnit.None;
			this.dcRHMode.RangeMode = DurationEditRangeMode.Linear;
			this.vpECRTrigger.SetVisibleViewModes( this.dcRHMode, new string[] { "None" } );
			this.dcRHMode.EditValueChanged += new System.EventHandler( this.dcRHMode_EditValueChanged );
			// 
			// cbRHMode
			// 
			resources.ApplyResources( this.cbRHMode, "cbRHMode" );
			this.cbRHMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRHMode.FormattingEnabled = true;
			this.cbRHMode.Items.AddRange( new object[] {
				resources.GetString( "cbRHMode.Items" ),
				resources.GetString( "cbRHMode.Items1" ),
				resources.GetString( "cbRHMode.Items2" ) } );
			this.cbRHMode.Name = "cbRHMode";
			this.vpECRTrigger.SetVisibleViewModes( this.cbRHMode, new string[] { "None" } );
			this.cbRHMode.SelectedIndexChanged += new System.EventHandler( this.cbRHMode_SelectedIndexChanged );
			// 
			// lbBlkLengthTime
			// 
			resources.ApplyResources( this.lbBlkLengthTime, "lbBlkLengthTime" );
			this.lbBlkLengthTime.Name = "lbBlkLengthTime";
			this.vpECRTrigger.SetVisibleViewModes( this.lbBlkLengthTime, new string[] { "None" } );
			// 
			// lbBlkLengthSamples
			// 
			resources.ApplyResources( this.lbBlkLengthSamples, "lbBlkLengthSamples" );
			this.lbBlkLengthSamples.Name = "lbBlkLengthSamples";
			this.vpECRTrigger.SetVisibleViewModes( this.lbBlkLengthSamples, new string[] { "None" } );
			// 
			// lbBlockLength
			// 
			resources.ApplyResources( this.lbBlockLength, "lbBlockLength" );
			this.lbBlockLength.Name = "lbBlockLength";
			this.vpECRTrigger.SetVisibleViewModes( this.lbBlockLength, new string[] { "None" } );
			// 
			// triggerPositionControl
			// 
			resources.ApplyResources( this.triggerPositionControl, "triggerPositionControl" );
			this.triggerPositionControl.Holdoff = null;
			this.triggerPositionControl.Name = "triggerPositionControl";
			this.triggerPositionControl.PostTrigger = 0D;
			this.triggerPositionControl.PreTrigger = 0D;
			this.triggerPositionControl.Retrigger = null;
			this.triggerPositionControl.TabStop = false;
			this.vpECRTrigger.SetVisibleViewModes( this.triggerPositionControl, new string[] { "None" } );
			this.triggerPositionControl.ValuesDraging += new System.EventHandler( this.triggerPositionControl_ValuesDraging );
			this.triggerPositionControl.ValuesDraged += new System.EventHandler( this.triggerPositionControl_ValuesDraged );
			// 
			// dcPostTrigger
			// 
			resources.ApplyResources( this.dcPostTrigger, "dcPostTrigger" );
			this.dcPostTrigger.AllowUserUnitChange = false;
			this.dcPostTrigger.AlternateUnit = DurationEditUnit.Time;
			this.dcPostTrigger.ButtonSwapEnabled = true;
			this.dcPostTrigger.EditUnit = DurationEditUnit.Samples;
			this.dcPostTrigger.MaxSamples = double.PositiveInfinity;
			this.dcPostTrigger.MaxSamplesChoose = null;
			this.dcPostTrigger.MaxTime = double.PositiveInfinity;
			this.dcPostTrigger.MinSamples = 0D;
			this.dcPostTrigger.MinSamplesChoose = null;
			this.dcPostTrigger.MinText = null;
			this.dcPostTrigger.MinTime = 0D;
			this.dcPostTrigger.Name = "dcPostTrigger";
			this.dcPostTrigger.PrioritySwapping = PrioritySwappingUnit.None;
			this.vpECRTrigger.SetVisibleViewModes( this.dcPostTrigger, new string[] { "None" } );
			this.dcPostTrigger.EditValueChanged += new System.EventHandler( this.dcPostTrigger_EditValueChanged );
			this.dcPostTrigger.EditUnitChanged += new System.EventHandler( this.dcPostTrigger_EditUnitChanged );
			// 
			// dcPreTrigger
			// 
			resources.ApplyResources( this.dcPreTrigger, "dcPreTrigger" );
			this.dcPreTrigger.AllowUserUnitChange = false;
			this.dcPreTrigger.AlternateUnit = DurationEditUnit.Time;
			this.dcPreTrigger.ButtonSwapEnabled = true;
			this.dcPreTrigger.EditUnit = DurationEditUnit.Samples;
			this.dcPreTrigger.MaxSamples = double.PositiveInfinity;
			this.dcPreTrigger.MaxSamplesChoose = null;
			this.dcPreTrigger.MaxTime = double.PositiveInfinity;
			this.dcPreTrigger.MinSamples = 0D;
			this.dcPreTrigger.MinSamplesChoose = null;
			this.dcPreTrigger.MinText = null;
			this.dcPreTrigger.MinTime = 0D;
			this.dcPreTrigger.Name = "dcPreTrigger";
			this.dcPreTrigger.PrioritySwapping = PrioritySwappingUnit.None;
			this.vpECRTrigger.SetVisibleViewModes( this.dcPreTrigger, new string[] { "None" } );
			this.dcPreTrigger.EditValueChanged += new System.EventHandler( this.dcPreTrigger_EditValueChanged );
			this.dcPreTrigger.EditUnitChanged += new System.EventHandler( this.dcPreTrigger_EditUnitChanged );
			// 
			// lbPostTrigger
			// 
			resources.ApplyResources( this.lbPostTrigger, "lbPostTrigger" );
			this.lbPostTrigger.Name = "lbPostTrigger";
			this.vpECRTrigger.SetVisibleViewModes( this.lbPostTrigger, new string[] { "None" } );
			// 
			// lbPreTrigger
			// 
			resources.ApplyResources( this.lbPreTrigger, "lbPreTrigger" );
			this.lbPreTrigger.Name = "lbPreTrigger";
			this.vpECRTrigger.SetVisibleViewModes( this.lbPreTrigger, new string[] { "None" } );
			// 
			// vpRecSize
			// 
			resources.ApplyResources( this.vpRecSize, "vpRecSize" );
			this.vpRecSize.Controls.Add( this.cbMaxRecLength );
			this.vpRecSize.Controls.Add( this.dcMaxRecLength );
			this.vpRecSize.Controls.Add( this.label17 );
			this.vpRecSize.Controls.Add( this.label16 );
			this.vpRecSize.Controls.Add( this.dcTrailer );
			this.vpRecSize.Controls.Add( this.cbTrailer );
			this.vpRecSize.Name = "vpRecSize";
			this.vpRecSize.ViewMode = "ECR";
			this.vpRecSize.ViewModes.AddRange( new string[] { "None", "Scope", "Continuous", "MultiBlock", "ECR" } );
			this.viewerFlowLayoutPanel1.SetVisibleViewModes( this.vpRecSize, new string[] { "Continuous", "ECR" } );
			// 
			// cbMaxRecLength
			// 
			resources.ApplyResources( this.cbMaxRecLength, "cbMaxRecLength" );
			this.cbMaxRecLength.Name = "cbMaxRecLength";
			this.cbMaxRecLength.UseVisualStyleBackColor = true;
			this.vpRecSize.SetVisibleViewModes( this.cbMaxRecLength, new string[] { "None" } );
			this.cbMaxRecLength.CheckedChanged += new System.EventHandler( this.cbMaxRecLength_CheckedChanged );
			// 
			// dcMaxRecLength
			// 
			resources.ApplyResources( this.dcMaxRecLength, "dcMaxRecLength" );
			this.dcMaxRecLength.AllowUserUnitChange = false;
			this.dcMaxRecLength.AlternateUnit = DurationEditUnit.Time;
			this.dcMaxRecLength.ButtonSwapEnabled = true;
			this.dcMaxRecLength.EditUnit = DurationEditUnit.Samples;
			this.dcMaxRecLength.MaxSamples = double.PositiveInfinity;
			this.dcMaxRecLength.MaxSamplesChoose = 1E+12D;
			this.dcMaxRecLength.MaxTime = double.PositiveInfinity;
			this.dcMaxRecLength.MinSamples = 0D;
			this.dcMaxRecLength.MinSamplesChoose = 100D;
			this.dcMaxRecLength.MinText = null;
			this.dcMaxRecLength.MinTime = 0D;
			this.dcMaxRecLength.Name = "dcMaxRecLength";
			this.dcMaxRecLength.PrioritySwapping = PrioritySwappingUnit.None;
			this.vpRecSize.SetVisibleViewModes( this.dcMaxRecLength, new string[] { "None" } );
			this.dcMaxRecLength.EditValueChanged += new System.EventHandler( this.dcMaxRecLength_EditValueChanged );
			// 
			// label17
			// 
			resources.ApplyResources( this.label17, "label17" );
			this.label17.Name = "label17";
			this.vpRecSize.SetVisibleViewModes( this.label17, new string[] { "None" } );
			// 
			// label16
			// 
			resources.ApplyResources( this.label16, "label16" );
			this.label16.Name = "label16";
			this.vpRecSize.SetVisibleViewModes( this.label16, new string[] { "None" } );
			// 
			// dcTrailer
			// 
			resources.ApplyResources( this.dcTrailer, "dcTrailer" );
			this.dcTrailer.AllowUserUnitChange = false;
			this.dcTrailer.AlternateUnit = DurationEditUnit.Time;
			this.dcTrailer.ButtonSwapEnabled = true;
			this.dcTrailer.EditUnit = DurationEditUnit.Samples;
			this.dcTrailer.MaxSamples = double.PositiveInfinity;
			this.dcTrailer.MaxSamplesChoose = 4E+09D;
			this.dcTrailer.MaxTime = double.PositiveInfinity;
			this.dcTrailer.MinSamples = 0D;
			this.dcTrailer.MinSamplesChoose = null;
			this.dcTrailer.MinText = null;
			this.dcTrailer.MinTime = 0D;
			this.dcTrailer.Name = "dcTrailer";
			this.dcTrailer.PrioritySwapping = PrioritySwappingUnit.None;
			this.vpRecSize.SetVisibleViewModes( this.dcTrailer, new string[] { "None" } );
			this.dcTrailer.EditValueChanged += new System.EventHandler( this.dcTrailer_EditValueChanged );
			// 
			// cbTrailer
			// 
			resources.ApplyResources( this.cbTrailer, "cbTrailer" );
			this.cbTrailer.Name = "cbTrailer";
			this.cbTrailer.UseVisualStyleBackColor = true;
			this.vpRecSize.SetVisibleViewModes( this.cbTrailer, new string[] { "None" } );
			this.cbTrailer.CheckedChanged += new System.EventHandler( this.cbTrailer_CheckedChanged );
			// 
			// vpGps
			// 
			resources.ApplyResources( this.vpGps, "vpGps" );
			this.vpGps.Controls.Add( this.label4 );
			this.vpGps.Controls.Add( this.lbSyncOut );
			this.vpGps.Controls.Add( this.btSyncOut );
			this.vpGps.Controls.Add( this.cbEnablePPSSync );
			this.vpGps.Name = "vpGps";
			this.vpGps.ViewMode = "ECR";
			this.vpGps.ViewModes.AddRange( new string[] { "None", "Scope", "Continuous", "MultiBlock", "ECR" } );
			this.viewerFlowLayoutPanel1.SetVisibleViewModes( this.vpGps, new string[] { "None" } );
			// 
			// label4
			// 
			resources.ApplyResources( this.label4, "label4" );
			this.label4.Name = "label4";
			this.vpGps.SetVisibleViewModes( this.label4, new string[] { "None" } );
			// 
			// lbSyncOut
			// 
			resources.ApplyResources( this.lbSyncOut, "lbSyncOut" );
			this.lbSyncOut.Name = "lbSyncOut";
			this.vpGps.SetVisibleViewModes( this.lbSyncOut, new string[] { "None" } );
			// 
			// btSyncOut
			// 
			resources.ApplyResources( this.btSyncOut, "btSyncOut" );
			this.btSyncOut.Name = "btSyncOut";
			this.btSyncOut.UseVisualStyleBackColor = true;
			this.vpGps.SetVisibleViewModes( this.btSyncOut, new string[] { "None" } );
			this.btSyncOut.Click += new System.EventHandler( this.btSyncOut_Click );
			// 
			// cbEnablePPSSync
			// 
			resources.ApplyResources( this.cbEnablePPSSync, "cbEnableGpsSync" );
			this.cbEnablePPSSync.Name = "cbEnableGpsSync";
			this.cbEnablePPSSync.UseVisualStyleBackColor = true;
			this.vpGps.SetVisibleViewModes( this.cbEnablePPSSync, new string[] { "None" } );
			this.cbEnablePPSSync.CheckedChanged += new System.EventHandler( this.cbEnableGpsSync_CheckedChanged );
			// 
			// MainTab
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.viewerFlowLayoutPanel1 );
			this.Name = "MainTab";
			this.viewerFlowLayoutPanel1.ResumeLayout( false );
			this.vpOperationMode.ResumeLayout( false );
			this.vpOperationMode.PerformLayout();
			this.vpTriggerDelay.ResumeLayout( false );
			this.vpTriggerDelay.PerformLayout();
			this.vpECRTrigger.ResumeLayout( false );
			this.vpECRTrigger.PerformLayout();
			this.vpRecSize.ResumeLayout( false );
			this.vpRecSize.PerformLayout();
			this.vpGps.ResumeLayout( false );
			this.vpGps.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion
	}
}
