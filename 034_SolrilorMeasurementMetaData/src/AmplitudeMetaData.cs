/*
 * Describes one measured amplitude channel: its name, unit, marker names, and how raw sample bins
 * convert to volts and then to physical values. SetRawDataInfo stores the bit masks and the
 * bin-to-volt line. SetPhysicalConversion stores the volt-to-physical line. The combined
 * bin-to-physical factor and constant are recomputed from both on every read, so the two setters
 * can be called in either order. The masks also give the bit counts and, through NaN sentinels,
 * the default display range.
 */
using System;
using System.Text.RegularExpressions;

namespace Solrilor.MeasurementMetaData
{
	public class AmplitudeMetaData
	{
		/// <summary>
		/// RangeMax subtracts this from AnalogMask when it derives its default, so that default top
		/// lies this many bins below the full mask value.
		/// </summary>
		public const int BitFlipNoiseAdjustmentConstant = 256;
		private string _name;
		private string _physicalUnit = "V";
		private double _voltToPhysicalFactor = 1;
		private double _voltToPhysicalConstant;
		private string _description;
		private string _markerNames = "M1;M2";

		private bool _hasRawData = false;
		private int _analogMask;
		private int _markerMask;
		private double _binToVoltFactor;
		private double _binToVoltConstant;

		private bool _HasData = true;


		public AmplitudeMetaData(string name)
		{
			_name = name;
		}



		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}


		public string Description
		{
			get
			{
				if (string.IsNullOrEmpty(_description))
					return "-";
				return _description;
			}
			set { _description = value; }
		}

		/// <summary>
		/// Matches a name that ends in a bracketed tag of digits, a dot, one letter and digits,
		/// with an optional @ or % first; group x is everything before the bracket.
		/// </summary>
		private static readonly Regex regex = new Regex(@"(?<x>.*)\s*\((?<avrg>[@|%])?\d+\.[A-Za-z]\d+\)");
		public string NameOnly
		{
			get
			{
				// Example: "Current (@1.A2)" yields "@Current ", because the greedy x keeps the
				// space before the bracket; a name without such a tag is returned unchanged.
				var m = regex.Match(_name);
				if (m.Success)
				{
					var x = m.Groups["x"].Value;
					var avrg = m.Groups["avrg"].Value;
					if (!String.IsNullOrEmpty(avrg))
						return avrg + x;
					else
						return x;
				}
				else
					return _name;
			}
		}


		public string PhysicalUnit
		{
			get { return _physicalUnit; }
			set { _physicalUnit = value; }
		}


		public string MarkerNames
		{
			get { return _markerNames; }
			set { _markerNames = value; }
		}


		public double VoltToPhysicalFactor
		{
			get { return _voltToPhysicalFactor; }
		}


		public double VoltToPhysicalConstant
		{
			get { return _voltToPhysicalConstant; }
		}



		public bool HasRawData
		{
			get { return _hasRawData; }
		}


		public int AnalogMask
		{
			get { return _analogMask; }
		}

		public int MarkerMask
		{
			get { return _markerMask; }
		}


		//binary times '_binToVoltFactor' plus '_binToVoltConstant' gives voltage
		//voltage times '_voltToPhysicalFactor' plus '_voltToPhysicalConstant' gives phyisical value (typically current)
		public double BinToVoltFactor
		{
			get { return _binToVoltFactor; }
		}


		public double BinToVoltConstant
		{
			get { return _binToVoltConstant; }
		}


		/// <summary>
		/// Example: bin factor 0.01, bin constant -5, volt factor 2, volt constant 1 give a factor
		/// of 0.02 and a constant of -5 * 2 + 1 = -9.
		/// </summary>
		public double BinToPhysicalFactor
		{
			get { return BinToVoltFactor * VoltToPhysicalFactor; }
		}


		public double BinToPhysicalConstant
		{
			get { return BinToVoltConstant * VoltToPhysicalFactor + VoltToPhysicalConstant; }
		}



		public void SetPhysicalConversion(string physicalUnit, double voltToPhysicalFactor, double voltToPhysicalConstant)
		{
			_physicalUnit = physicalUnit;
			_voltToPhysicalFactor = voltToPhysicalFactor;
			_voltToPhysicalConstant = voltToPhysicalConstant;
		}

		public void SetRawDataInfo(int analogMask, int markerMask, double binToVoltFactor, double binToVoltConstant)
		{
			// HasRawData is turned on only here; until this call the masks and bin factors stay
			// zero and both range getters return their stored values.
			_hasRawData = true;
			_analogMask = analogMask;
			_markerMask = markerMask;
			_binToVoltFactor = binToVoltFactor;
			_binToVoltConstant = binToVoltConstant;
		}


		public int ResolutionInBits
		{
			get { return CountBits(_analogMask); }
		}


		public int NumberOfMarkerBits
		{
			get { return CountBits(_markerMask); }
		}



		public bool HasData
		{
			get { return _HasData; }
			set { _HasData = value; }
		}

		double rangeMin = double.NaN;
		public double RangeMin
		{
			get
			{
				// NaN means no range was set, so with raw data the bottom falls back to the
				// physical value of bin 0.
				if (double.IsNaN(rangeMin) && HasRawData)
					return BinToPhysicalConstant;
				else
					return rangeMin;
			}
			set { rangeMin = value; }
		}

		double rangeMax = double.NaN;
		public double RangeMax
		{
			get
			{
				if (double.IsNaN(rangeMax) && HasRawData)
				{
					// Example: mask 4095, factor 0.001, constant 0 give (4095 - 256) * 0.001 =
					// 3.839.
					return BinToPhysicalConstant + (AnalogMask - BitFlipNoiseAdjustmentConstant) * BinToPhysicalFactor;
				}
				else
					return rangeMax;
			}
			set { rangeMax = value; }
		}



		private static int CountBits(int mask)
		{
			// Shifting an unsigned copy fills with zeros, so a negative mask still reaches zero
			// and the loop ends; an int shift would keep the sign bit set.
			uint m = (uint)mask;
			int count = 0;
			while (m != 0)
			{
				if ((m & 1) != 0) count++;
				m >>= 1;
			}

			return count;
		}





		public string GetMarkerName(int markerIndex)
		{
			// With the default "M1;M2", index 1 gives "M2", and index 2 or higher gives an empty
			// string.
			string[] markerNames = MarkerNames.Split(';');
			if (markerIndex < markerNames.Length)
				return markerNames[markerIndex];
			return "";
		}
	}
}
