using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using Solrilor.Experiment;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;

namespace Solrilor.TransPC.ColorSystem
{
	/// <summary>
	/// Class provides all functions an data structures to attach a color to a 
	/// TransPC input and handle with color sets.
	/// </summary>
	public class ColorPickerEngine : IDisposable
	{
		#region Constants
		/// <summary>
		/// Max. number of inputs for color.
		/// </summary>
		public const int MAX_INPUTS = 32;
		/// <summary>
		/// Max. number of devices.
		/// </summary>
		public const int MAX_DEVICES = 8;
		/// <summary>
		/// Max. number of boards.
		/// </summary>
		public const int MAX_BOARDS = 16;
		#endregion

		#region Fields
		/// <summary>
		/// Instance of this singleton class.
		/// </summary>
		private static ColorPickerEngine _instance;

		/// <summary>
		/// Available color set for TransPC traces.
		/// </summary>
		private List<Color> _traceColorList;

		/// <summary>
		/// Specifies whether color input mode is enabled or not.
		/// </summary>
		private bool _enableInputColor;

		/// <summary>
		/// Has a list of all color items.
		/// </summary>
		private List<InputColorItem> _colorItemArray = new List<InputColorItem>();

		/// <summary>
		/// Has a list of all color items. This allows a save of a color scheme.
		/// </summary>
		private List<InputColorItem> _restoreColorItemArray = new List<InputColorItem>();
		#endregion

		#region Constructor
		/// <summary>
		/// Only Instance creates the engine. It follows version and device events so the item list
		/// tracks the connected hardware. Dispose removes these subscriptions.
		/// </summary>
		private ColorPickerEngine()
		{
			ApplicationVersion.Instance.ApplicationVersionTypeChanged += new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);
			TpcSystemHolder.DeviceConnected += new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_DeviceConnected);
			TpcSystemHolder.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_ErrorStatusChanged);
			InitTraceColorList();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the instance of the color picker engine.
		/// </summary>
		public static ColorPickerEngine Instance
		{
			get
			{
				// Created on first access; every later access returns this same object.
				if (_instance == null)
				{
					_instance = new ColorPickerEngine();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Gets a reference to the TransPC color trace list.
		/// </summary>
		[XmlIgnore]
		public List<Color> TraceColorList
		{
			get
			{
				return _traceColorList;
			}
			set
			{
				_traceColorList = value;
			}
		}

		/// <summary>
		/// Gets an array that consists of all color input items for TransPC devices.
		/// </summary>
		public List<InputColorItem> ColorItemArray
		{
			get { return _colorItemArray; }
			private set
			{
				// Listeners are told before the list reference is replaced. Both the before and
				// after events stay silent while colour input mode is off.
				RaiseBeforeColorInputChangingEvent();
				_colorItemArray = value;
				// Sorted by device, then board, then input, as set by InputColorItem.CompareTo.
				_colorItemArray.Sort();
				// Binds the new items to the inputs that are connected now and appends items for
				// inputs the list does not cover.
				UpdateInputColorItems();
				RaiseAfterColorInputChangedEvent();
				// Runs last so per-item handlers see the final list and colours.
				UpdateColors();
			}
		}

		/// <summary>
		/// Gets or sets whether the color input mode is
		/// enabled or not.
		/// </summary>
		public bool EnableInputColor
		{
			get { return _enableInputColor; }
			set
			{
				// In Applet mode the mode is forced off. Setting true is ignored there, and if the
				// mode was on, it is turned off.
				if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Applet)
				{
					value = false;
				}

				// ColorInputsEnabled fires only on a real change of state.
				if (value == _enableInputColor)
				{
					return;
				}
				_enableInputColor = value;
				RaiseColorInputsEnabledEvent();
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs right before the color scheme is getting changed.
		/// </summary>
		public event EventHandler BeforeColorInputChanging;

		/// <summary>
		/// Occurs right after the color scheme is getting changed.
		/// </summary>
		public event EventHandler AfterColorInputChanged;

		/// <summary>
		/// Occurs when the color input argument has changed.
		/// </summary>
		public event EventHandler ColorInputsEnabled;

		/// <summary>
		/// Occurs when the color scheme has changed.
		/// </summary>
		/// <remarks>
		/// Difference to AfterColorInputChanged is that ColorChanged is fired
		/// when a value has changed which is not the case if Templates are changed.
		/// </remarks>
		public event EventHandler ColorChanged;
		#endregion

		#region Event handling

		void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
		{
			// Goes through the property setter, so ColorInputsEnabled is raised only if the mode
			// was on.
			if (e.VersionType == ApplicationVersionType.Applet)
			{
				EnableInputColor = false;
			}
		}

		/// <summary>
		/// Handles the device connected event, triggered by the 
		/// Tpc system after a connectzion has been established successfully.
		/// </summary>
		/// <param name="sender">Triggering TPC system instance.</param>
		/// <param name="e">Provides operational status information.</param>
		private void TpcSystemHolder_DeviceConnected(object sender, ConfigurationChangedEventArgs e)
		{
			// Each connection rebuilds the items and resets every colour to palette order,
			// replacing custom colours.
			InitializeInputColorItems();
		}

		/// <summary>
		/// Handles the error detected event, triggered by the 
		/// Tpc system after a new error has been detected in the TPC system.
		/// </summary>
		/// <param name="sender">Triggering TPC system instance.</param>
		/// <param name="e">Provides operational error status information.</param>
		private void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
		{
			// An error status change also resets every colour to palette order.
			InitializeInputColorItems();
		}

		private void RaiseBeforeColorInputChangingEvent()
		{
			// Suppressed while colour input mode is off.
			if (EnableInputColor)
			{
				if (BeforeColorInputChanging != null)
				{
					BeforeColorInputChanging(this, EventArgs.Empty);
				}
			}
		}

		private void RaiseAfterColorInputChangedEvent()
		{
			if (EnableInputColor)
			{
				if (AfterColorInputChanged != null)
				{
					AfterColorInputChanged(this, EventArgs.Empty);
				}
			}
		}

		private void RaiseColorInputsEnabledEvent()
		{
			if (ColorInputsEnabled != null)
			{
				ColorInputsEnabled(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Fires the event ColorChanged, to notify
		/// that the color scheme has changed.
		/// </summary>
		public void RaiseColorChangedEvent()
		{
			// Suppressed while colour input mode is off, as are the before and after events.
			if (EnableInputColor)
			{
				if (ColorChanged != null)
				{
					ColorChanged(this, EventArgs.Empty);
				}
			}
		}
		#endregion

		/// <summary>
		/// Unregister all events and release all references.
		/// </summary>
		public void Dispose()
		{
			ApplicationVersion.Instance.ApplicationVersionTypeChanged -= new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);
			TpcSystemHolder.DeviceConnected -= new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_DeviceConnected);
			TpcSystemHolder.ErrorStatusChanged -= new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_ErrorStatusChanged);
		}

		#region Functions

		/// <summary>
		/// Initializes the input color items on a connect event.
		/// </summary>
		private void InitializeInputColorItems()
		{
			// Without a TPC system there are no inputs to map, so nothing changes and no events
			// are raised.
			if (TpcSystemHolder.TheTpcSystem != null)
			{
				RaiseBeforeColorInputChangingEvent();
				UpdateInputColorItems();
				// Applied after the list is complete and sorted, so palette positions follow
				// device, board, input order across all items, including template or placeholder
				// items.
				SetDefaultColors();
				RaiseAfterColorInputChangedEvent();
			}
		}



		/// <summary>
		/// Updates the available color input items to 
		/// reflect all connected inputs.
		/// </summary>
		private void UpdateInputColorItems()
		{

			// Existing items keep their colour and are only rebound to the live Input. Inputs
			// without an item get a new one whose colour components are all zero. Items for inputs
			// that are no longer present are neither removed nor unbound.
			if (TpcSystemHolder.TheTpcSystem != null)
			foreach (Device device in TpcSystemHolder.TheTpcSystem.Devices)
			{
				foreach (Board board in device.Boards)
				{
					foreach (Input input in board.Inputs)
					{
						InputColorItem inputItem = GetInputColorItem(input);
						if (inputItem == null)
						{
							InputColorItem newItem = new InputColorItem(input);
							ColorItemArray.Add(newItem);
						}
						else
							inputItem.InputObject = input;
					}
				}
			}
			// New items are appended at the end, so the list is sorted again.
			ColorItemArray.Sort();

		}

		/// <summary>
		/// Adds to the TransPC color trace list, which builds
		/// the possible color that can be choosen.
		/// </summary>
		private void InitTraceColorList()
		{
			// Colours are handed out in this order and the index wraps after the last one. With
			// these 34 entries the 35th item gets the first colour again.
			_traceColorList = new List<Color>();
			_traceColorList.Add(Color.FromArgb(0, 204, 51));
			_traceColorList.Add(Color.FromArgb(255, 0, 0));
			_traceColorList.Add(Color.FromArgb(255, 200, 0));
			_traceColorList.Add(Color.FromArgb(255, 0, 210));
			_traceColorList.Add(Color.FromArgb(168, 0, 239));
			_traceColorList.Add(Color.FromArgb(0, 204, 255));
			_traceColorList.Add(Color.FromArgb(204, 153, 0));
			_traceColorList.Add(Color.FromArgb(255, 153, 204));
			_traceColorList.Add(Color.FromArgb(204, 153, 255));
			_traceColorList.Add(Color.FromArgb(164, 204, 0));
			_traceColorList.Add(Color.FromArgb(255, 128, 64));
			_traceColorList.Add(Color.FromArgb(0, 0, 255));
			_traceColorList.Add(Color.FromArgb(0, 153, 0));
			_traceColorList.Add(Color.FromArgb(0, 153, 153));
			_traceColorList.Add(Color.FromArgb(0, 153, 255));
			_traceColorList.Add(Color.FromArgb(0, 204, 0));
			_traceColorList.Add(Color.FromArgb(0, 204, 153));
			_traceColorList.Add(Color.FromArgb(0, 255, 0));
			_traceColorList.Add(Color.FromArgb(0, 255, 153));
			_traceColorList.Add(Color.FromArgb(0, 255, 255));
			_traceColorList.Add(Color.FromArgb(153, 153, 0));
			_traceColorList.Add(Color.FromArgb(153, 153, 153));
			_traceColorList.Add(Color.FromArgb(153, 153, 255));
			_traceColorList.Add(Color.FromArgb(153, 204, 0));
			_traceColorList.Add(Color.FromArgb(153, 204, 153));
			_traceColorList.Add(Color.FromArgb(153, 204, 255));
			_traceColorList.Add(Color.FromArgb(153, 255, 0));
			_traceColorList.Add(Color.FromArgb(153, 255, 153));
			_traceColorList.Add(Color.FromArgb(153, 255, 255));
			_traceColorList.Add(Color.FromArgb(255, 0, 153));
			_traceColorList.Add(Color.FromArgb(255, 153, 153));
			_traceColorList.Add(Color.FromArgb(255, 153, 255));
			_traceColorList.Add(Color.FromArgb(255, 204, 0));
			_traceColorList.Add(Color.FromArgb(255, 204, 153));
		}

		/// <summary>
		/// Load a specified (or default) color scheme.
		/// </summary>
		/// <param name="filePath">File path which contains the color scheme information.</param>
		/// <param name="isXmlText">True if filePath contains connection data
		/// as xml string, otherwise is false.</param>
		/// <returns>True if file exists, otherwise is false.</returns>
		public bool LoadTemplate(string filePath, bool isXmlText)
		{
			// Rejected before any parsing, whichever mode is requested.
			if (string.IsNullOrEmpty(filePath))
			{
				return false;
			}

			// For a path, a path rejected by FileHelper.CheckFilePath returns false without
			// opening the file.
			if ((!isXmlText) && (!FileHelper.CheckFilePath(filePath, false)))
			{
				return false;
			}
			try
			{
				ColorFileAttachement schemeFile = null;
				// When isXmlText is true, the parameter holds the XML text itself, not a path.
				if (isXmlText)
				{
					if (!string.IsNullOrEmpty(filePath))
					{
						using (System.IO.TextReader reader = new System.IO.StringReader(filePath))
						{
							XmlSerializer serializer = new XmlSerializer(typeof(ColorFileAttachement));
							schemeFile = (ColorFileAttachement)serializer.Deserialize(reader);
						}
					}
				}
				else
				{
					using (System.IO.Stream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					{
						XmlSerializer serializer = new XmlSerializer(typeof(ColorFileAttachement));
						schemeFile = (ColorFileAttachement)serializer.Deserialize(stream);
					}
				}
				// Assigning through the property sorts and rebinds the items and raises the change
				// events. Any exception on the way, including malformed XML, results in false.
				List<InputColorItem> itemList = schemeFile.Attachement;
				ColorItemArray = itemList;
			}
			catch (System.IO.FileNotFoundException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Save a specified color scheme to a file.
		/// </summary>
		/// <param name="filepath">File path to save the color scheme.</param>
		/// <returns>True if saved, otherwise is false.</returns>
		public bool SaveTemplate(string filepath)
		{
			// Writes the live list under the ColorScheme element. FileMode.Create overwrites an
			// existing file. Only UnauthorizedAccessException is turned into false; other
			// exceptions reach the caller.
			if (!string.IsNullOrEmpty(filepath))
			{
				try
				{
					using (System.IO.Stream stream = new System.IO.FileStream(filepath, System.IO.FileMode.Create))
					{
						ColorFileAttachement schemeFile = new ColorFileAttachement();
						schemeFile.Attachement = ColorItemArray;
						XmlSerializer serializer = new XmlSerializer(typeof(ColorFileAttachement));
						serializer.Serialize(stream, schemeFile);
					}
				}
				catch (UnauthorizedAccessException)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		public void SaveColorSet()
		{
			// A deep copy, so later colour edits on the live items leave the snapshot as it was.
			_restoreColorItemArray = ObjectHelper.DeepCopy(ColorItemArray);
		}

		public void RestoreColorSet()
		{
			// Goes through the setter, so the snapshot is sorted, rebound and announced. Before
			// any SaveColorSet the snapshot is empty, so only items recreated for connected inputs
			// remain.
			ColorItemArray = _restoreColorItemArray;
		}

		/// <summary>
		/// Get the color assigned to an input.
		/// </summary>
		/// <param name="deviceIndex"><see cref="TransPC.Devices.Api2.Device.DeviceIndex"/></param>
		/// <param name="boardIndex"><see cref="TransPC.Devices.Api2.Board.BoardAddress"/></param>
		/// <param name="inputIndex"><see cref="TransPC.Devices.Api2.Input.InputIndex"/></param>
		/// <returns>The ColorItem related to the specified input.</returns>
		public InputColorItem GetInputColorItem(int deviceIndex, char boardIndex, int inputIndex)
		{
			// Linear search that returns null when no item matches. The board is compared as a
			// letter, for example 'A'.
			return ColorItemArray.Find(delegate(InputColorItem item)
			{
				return ((item.DeviceIndex == deviceIndex) && (item.BoardAddress == boardIndex) && (item.InputIndex == inputIndex));
			});
		}

		/// <summary>
		/// Get the color assigned to an input.
		/// </summary>
		/// <param name="input">Input which color item shall be returned.</param>
		/// <returns>The ColorItem related to the specified input.</returns>
		public InputColorItem GetInputColorItem(Input input)
		{
			
			// A null input gives null instead of a lookup.
			if(input == null)
				return null;

			return ColorItemArray.Find(delegate(InputColorItem item)
			{
				return ((item.DeviceIndex == input.Device.DeviceIndex) && (item.BoardAddress == input.Board.BoardAddress) && (item.InputIndex == input.InputIndex));
			});
		}

		/// <summary>
		/// Gets associated color for an input.
		/// </summary>
		/// <param name="input">Input which color shall be returned.</param>
		/// <returns>The assigned color to the input.</returns>
		public Color? GetColorFromInput(Input input) 
		{
			// Null means no item exists for the input, which callers can tell apart from a real
			// colour.
			InputColorItem inputItem = GetInputColorItem(input);
			if (inputItem != null)
				return inputItem.InputColor;
			return null;
		}

		/// <summary>
		/// Gets associated color for an input.
		/// </summary>
		/// <param name="deviceIndex"><see cref="TransPC.Devices.Api2.Device.DeviceIndex"/></param>
		/// <param name="boardIndex"><see cref="TransPC.Devices.Api2.Board.BoardAddress"/></param>
		/// <param name="inputIndex"><see cref="TransPC.Devices.Api2.Input.InputIndex"/></param>
		/// <returns>The assigned color to the input.</returns>
		public Color GetColorFromInput(int deviceIndex, char boardIndex, int inputIndex)
		{
			// Falls back to the first palette colour when no item exists, unlike the Input
			// overload, which returns null.
			InputColorItem inputItem = GetInputColorItem(deviceIndex, boardIndex, inputIndex);
			if (inputItem != null)
				return inputItem.InputColor;
			else
				return TraceColorList[0];
		}

		/// <summary>
		/// Assign all connected inputs a color from the TransPC color trace list.
		/// </summary>
		public void SetDefaultColors()
		{
			// The palette index wraps to 0 after the last colour. With 34 colours, item 35 (index
			// 34) gets colour 0.
			int counter = 0;
			ColorItemArray.Sort();
			for (int i = 0; i < ColorItemArray.Count; i++)
			{
				if (counter > _instance.TraceColorList.Count - 1)
				{
					counter = 0;
				}

				// For bound items, the item and engine ColorChanged events fire while colour mode
				// is on.
				ColorItemArray[i].SetInputColor(_instance.TraceColorList[counter], true);
				counter++;
			}
		}

		/// <summary>
		/// Creates a new default color scheme.
		/// </summary>
		/// <returns>New color scheme.</returns>
		public ColorFileAttachement CreateDefaultTemplate()
		{
			// Fills every slot for 8 devices × 16 boards × 32 inputs, 4096 items in all, in the
			// live list. The returned scheme refers to that same list.
			ExtendInputColors(MAX_DEVICES, MAX_BOARDS);
			ColorFileAttachement newDefault = new ColorFileAttachement();
			newDefault.Attachement = ColorItemArray;
			return newDefault;
		}

		/// <summary>
		/// Extends the number of maximum inputs color assignment.
		/// </summary>
		/// <param name="DeviceNumbers">Number of device.</param>
		/// <param name="BoardNumbers">Number of boards.</param>
		public void ExtendInputColors(int DeviceNumbers, int BoardNumbers)
		{
			// A separate counter that only new items advance. Existing items keep their colours,
			// and the first new item starts at palette entry 0.
			int count2 = 0;
			for (int i = 0; i < DeviceNumbers; i++)
			{

				for (int k = 0; k < BoardNumbers; k++)
				{
					for (int j = 0; j < MAX_INPUTS; j++)
					{
						// Board letters start at 'A': (char)(65 + k) gives 'A' for k = 0 and 'P'
						// for k = 15.
						InputColorItem colorItem = Instance.GetInputColorItem(i, (Char)(65 + k), j);
						if (colorItem == null)
						{
							InputColorItem newColorItem = new InputColorItem();
							if (count2 > _instance.TraceColorList.Count - 1)
							{
								count2 = 0;
							}
							newColorItem.InputColor = _instance.TraceColorList[count2];
							count2++;
							newColorItem.DeviceIndex = i;
							newColorItem.BoardAddress = (Char)(65 + k);
							newColorItem.InputIndex = j;
							// Placeholders stay unbound, so IsActive is false and setting
							// InputColor above fired no event.
							newColorItem.InputObject = null;
							ColorItemArray.Add(newColorItem);
						}
					}
				}
			}
			// Added items go to the end, so the list is sorted again.
			ColorItemArray.Sort();
		}
		/// <summary>
		/// Updates the color assignments for all available inputs to reflect
		/// a color scheme change.
		/// </summary>
		private void UpdateColors()
		{
			// Passes the current colour as the before value, so handlers get equal before and
			// after colours. Per-item events fire whatever the mode; the engine event fires only
			// while it is on.
			foreach (InputColorItem item in ColorItemArray)
			{
				item.RaiseColorChangeEvent(item.InputColor);
			}
			RaiseColorChangedEvent();
		}
		#endregion
	}
}
