/*
 * A settable record of one parameter value, with its device index, board address character and
 * input number. ToString prints these in a compact form.
 */
using System;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2
{
    public class ParameterEntry
    {
		private Int32 _deviceIndex;
		private char _boardAddress;
		private Int32 _inputNumber;
		private Parameter _parameter;
		private Double _value;

        /// <summary>
        /// The parameterless constructor leaves every field at its default value.
        /// </summary>
        public ParameterEntry()
        {
        }

		public ParameterEntry(int deviceIndex, char boardAddress, int inputNumber, Parameter parameter, double value)
		{
			_deviceIndex = deviceIndex;
			_boardAddress = boardAddress;
			_inputNumber = inputNumber;
			_parameter = parameter;
			_value = value;
		}

		public int DeviceIndex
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

		/// <summary>
		/// Number of the Input the measured data was recorded with
		/// </summary>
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

		public Parameter Parameter
		{
			get
			{
				return _parameter;
			}
			set
			{
				_parameter = value;
			}
		}

		public double Value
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
			return String.Format( "{0}{1}{2} : {3} -> {4}", DeviceIndex, BoardAddress, InputNumber + 1, Parameter, Value );
		}
    }
}
