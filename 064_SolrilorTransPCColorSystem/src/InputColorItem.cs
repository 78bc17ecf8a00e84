using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.Experiment;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ColorSystem
{
	/// <summary>
	/// Describes one colour transition. Both values are fixed when the object is built.
	/// </summary>
	public class ColorInputEventArgs : EventArgs
	{
		#region Fields
		private Color _colorBefore;
		private Color _color;
		#endregion

		#region Constructor
		public ColorInputEventArgs(Color colorBefore, Color color)
		{
			ColorBefore = colorBefore;
			Color = color;
		}
		#endregion

		#region Properties
		public Color ColorBefore
		{
			get { return _colorBefore; }
			private set { _colorBefore = value; }
		}

		public Color Color
		{
			get { return _color; }
			private set { _color = value; }
		}
		#endregion
	}

	/// <summary>
	/// Class implements an TransPC input and extends it with color membership.
	/// </summary>
	[Serializable]
	public class InputColorItem : IComparable
	{
		#region Fields
		/// <summary>
		/// Stores the board address.
		/// </summary>
		private char _boardAddress;

		/// <summary>
		/// Stores device index.
		/// </summary>
		private int _deviceIndex;

		/// <summary>
		/// Stores input index.
		/// </summary>
		private int _inputIndex;

		/// <summary>
		/// Stores a unique ID for the item.
		/// </summary>
		private string _UniqueID;

		/// <summary>
		/// Connection to TransPC input.
		/// </summary>
		[NonSerialized]
		private Input _input;

		/// <summary>
		/// Integer value assigned to input for color. This field
		/// is used on serialization.
		/// </summary>
		private int _colorValue;

		/// <summary>
		/// Integer value of Color.A component.
		/// </summary>
		private int _colorAlphaValue;

		/// <summary>
		/// Color.R component.
		/// </summary>
		private int _colorRedValue;

		/// <summary>
		/// Color.G component.
		/// </summary>
		private int _colorGreenValue;

		/// <summary>
		/// Color.B component.
		/// </summary>
		private int _colorBlueValue;

		/// <summary>
		/// Indicator to wrap the color values up.
		/// </summary>
		private static int _maxValue = 0;
		#endregion

		#region Events
		/// <summary>
		/// Kept out of binary serialization, so subscribers are not written out with the item.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler<ColorInputEventArgs> ColorChanged;
		#endregion

		#region Constructor
		/// <summary>
		/// Class default constructor.
		/// </summary>
		public InputColorItem() { }

		/// <summary>
		/// Class constructor to create an instane of InputColorItem
		/// via connecting is a TransPC input to it.
		/// </summary>
		public InputColorItem(Input input)
		{
			// Goes through InputObject so the device, board and input indices are taken from the
			// input.
			InputObject = input;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the item identifier which is unique.
		/// </summary>
		[XmlIgnore]
		public string UniqueID
		{
			get { return _UniqueID; }
			set
			{
				_UniqueID = value;
			}
		}

		/// <summary>
		/// Gets or sets the connected input. May be null.
		/// </summary>
		/// <remarks>
		/// Only TransPC inputs are connected to a color item at runtime.
		/// </remarks>
		[XmlIgnore]
		public Input InputObject
		{
			get { return _input; }
			set
			{
				_input = value;

				// Setting null only unbinds. The stored indices stay, so lookups and templates
				// still identify the item.
				if (value != null)
				{
					_boardAddress = value.Board.BoardAddress;
					_deviceIndex = value.Device.DeviceIndex;
					_inputIndex = value.InputIndex;
				}
			}
		}

		/// <summary>
		/// Returns whether this object is a connected item.
		/// </summary>
		public bool IsActive
		{
			get
			{
				if (_input != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Gets or sets assigned value for input color.
		/// </summary>
		[XmlIgnore]
		public Color InputColor
		{
			// Built from the four components read from a template. Any component outside 0 to 255
			// makes Color.FromArgb throw ArgumentException.
			get { return Color.FromArgb(_colorAlphaValue, _colorRedValue, _colorGreenValue, _colorBlueValue); }
			// Always asks for change events; SetInputColor decides whether they actually fire.
			set { SetInputColor(value, true); }
		}

		/// <summary>
		/// Gets or sets the device index <see cref="TransPC.Devices.Api2.Device.DeviceIndex"/> for this item. 
		/// </summary>
		public int DeviceIndex
		{
			get { return _deviceIndex; }
			set { _deviceIndex = value; }
		}

		/// <summary>
		/// Gets or sets the board address <see cref="TransPC.Devices.Api2.Board.BoardAddress"/> for this item.
		/// </summary>
		public char BoardAddress
		{
			get { return _boardAddress; }
			set { _boardAddress = value; }
		}

		/// <summary>
		/// Gets or sets the input index <see cref="TransPC.Devices.Api2.Input.InputIndex"/> for this item.
		/// </summary>
		public int InputIndex
		{
			get { return _inputIndex; }
			set { _inputIndex = value; }
		}

		/// <summary>
		/// Represents the color color value on 
		/// how it is stored in a template file.
		/// </summary>
		public int ColorValue
		{
			get { return _colorValue; }
			set { _colorValue = value; }
		}

		/// <summary>
		/// Represents the Colors.A component on
		/// how it is stoerd in a template file.
		/// </summary>
		public int ColorAlphaValue
		{
			get { return _colorAlphaValue; }
			set { _colorAlphaValue = value; }
		}

		/// <summary>
		/// Represents the Color.R component on
		/// how it is stored in a template file.
		/// </summary>
		public int ColorRedValue
		{
			get { return _colorRedValue; }
			set { _colorRedValue = value; }
		}

		/// <summary>
		/// Represents the Color.G component on
		/// how it is stored in a template file.
		/// </summary>
		public int ColorGreenValue
		{
			get { return _colorGreenValue; }
			set { _colorGreenValue = value; }
		}

		/// <summary>
		/// Represents the Color.B component on
		/// how it is stored in a template file.
		/// </summary>
		public int ColorBlueValue
		{
			get { return _colorBlueValue; }
			set { _colorBlueValue = value; }
		}
		#endregion

		/// <summary>
		/// Fires the color change event.
		/// </summary>
		/// <param name="colorBefore">Color before changing it.</param>
		public void RaiseColorChangeEvent(Color colorBefore)
		{
			if (ColorChanged != null)
			{
				ColorChanged(this, new ColorInputEventArgs(colorBefore, InputColor));
			}
		}

		/// <summary>
		/// Resets the color item counter.
		/// </summary>
		public static void ResetColorCounter()
		{
			// Restarts the palette position that SetItem shares across all items.
			_maxValue = 0;
		}

		/// <summary>
		/// Sets up an item connecting to an input.
		/// </summary>
		public void SetItem(Input input)
		{
			// _maxValue is static, so successive SetItem calls on any item walk the palette in
			// turn and wrap after the last colour.
			if (_maxValue > ColorPickerEngine.Instance.TraceColorList.Count - 1)
			{
				_maxValue = 0;
			}

			// The colour is set before the item is bound, so no change event fires unless the item
			// was already bound.
			this.InputColor = ColorPickerEngine.Instance.TraceColorList[_maxValue];
			_maxValue++;

			this.DeviceIndex = input.Device.DeviceIndex;
			this.BoardAddress = input.Board.BoardAddress;
			this.InputIndex = input.InputIndex;
			this.InputObject = input;
		}

		/// <summary>
		/// Sets a color which should be assigned to this input.
		/// </summary>
		/// <param name="value">Color value for this input.</param>
		/// <param name="fireChangeEvent">Whether to fire a change event.
		/// Trace colors may be only changed if the color input mode is enabled.</param>
		public void SetInputColor(Color value, bool fireChangeEvent)
		{
			// Taken before the fields change, so the event can report the transition.
			Color ColorBefore = InputColor;
			// Keeps the packed ARGB integer next to the separate components.
			_colorValue = value.ToArgb();
			_colorAlphaValue = value.A;
			_colorRedValue = value.R;
			_colorGreenValue = value.G;
			_colorBlueValue = value.B;

			// Fires only for items bound to an input and only while colour mode is on. The
			// engine-wide event comes before the item's own.
			if (fireChangeEvent && (InputObject != null) && ColorPickerEngine.Instance.EnableInputColor)
			{
				ColorPickerEngine.Instance.RaiseColorChangedEvent();
				if (ColorChanged != null)
				{
					ColorChanged(this, new ColorInputEventArgs(ColorBefore, InputColor));
				}
			}
		}

		/// <summary>
		/// Registers the color change event of the item.
		/// </summary>
		/// <param name="handler">Event handler.</param>
		public void AddHandler(EventHandler<ColorInputEventArgs> handler)
		{
			// Removing first stops the same handler from being registered twice. Removing a
			// handler that is not registered does nothing.
			ColorChanged -= handler;
			ColorChanged += handler;
		}

		/// <summary>
		/// Unregisters the color change event of the item.
		/// </summary>
		/// <param name="handler">Event handler.</param>
		public void RemoveHandler(EventHandler<ColorInputEventArgs> handler)
		{
			ColorChanged -= handler;
		}

		#region IComparable Members

		/// <summary>
		/// Implenation of a compare method for comparing this object instance
		/// to another given object.
		/// </summary>
		/// <param name="obj">Other object instance to compare this intance to.</param>
		/// <returns>0 if same, 1 - greater, -1 - smaller.</returns>
		public int CompareTo(object obj)
		{
			// Orders by device, then board letter, then input, and returns 0 when all three match.
			// Any other argument, null included, throws.
			if (obj is InputColorItem)
			{
				var d = (InputColorItem)obj;
				if (DeviceIndex < d.DeviceIndex) return -1;
				if (DeviceIndex > d.DeviceIndex) return 1;
				if (BoardAddress < d.BoardAddress) return -1;
				if (BoardAddress > d.BoardAddress) return 1;
				if (InputIndex < d.InputIndex) return -1;
				if (InputIndex > d.InputIndex) return 1;
				return 0;
			}
			else
			{
				throw new ArgumentException("InputColorItem compare object has not the same type!");
			}
		}

		#endregion

		public override string ToString()
		{

			// Values are joined without separators: device 1, board 'B', input 3 gives
			// InputColorItem(1B3).
			return string.Format("{0}{1}{2}{3}{4}", "InputColorItem(", DeviceIndex, BoardAddress, 
				InputIndex, ")");
		}
	}
}
