/*
 * A settable record of one named string attribute, with its device index, board address character
 * and input number. ToString prints these in a compact form.
 */
using System;

namespace Solrilor.TransPC.Devices.Api2
{
    public class AttributeEntry
    {
		private Int32 _deviceIndex;
		private Char _boardAddress;
		private Int32 _inputNumber;
		private String _name;
		private String _value;

        /// <summary>
        /// The parameterless constructor leaves the numbers at zero, the strings null and the
        /// character '\0'.
        /// </summary>
        public AttributeEntry()
        {
        }

		public AttributeEntry(Int32 deviceIndex, Char boardAddress, Int32 inputNumber, String name, String value)
		{
			_deviceIndex = deviceIndex;
			_boardAddress = boardAddress;
			_inputNumber = inputNumber;
			_name = name;
			_value = value;
		}

		public Int32 DeviceIndex
		{
			get
			{
				return _deviceIndex;
			}
			set
			{
				_deviceIndex = value;
			}
		}

		public Char BoardAddress
		{
			get
			{
				return _boardAddress;
			}
			set
			{
				_boardAddress = value;
			}
		}

		public Int32 InputNumber
		{
			get
			{
				return _inputNumber;
			}
			set
			{
				_inputNumber = value;
			}
		}

		public String Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public String Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		public override string ToString()
		{
			// The first three fields are joined with no separator, and the input is shown plus
			// one. For example, device 0, board 'A', input 2, name "x" and value "y" give "0A3 : x
			// -> y".
			return String.Format("{0}{1}{2} : {3} -> {4}", DeviceIndex, BoardAddress, InputNumber + 1, Name, Value);
		}
    }
}
