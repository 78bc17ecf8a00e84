/*
 * Mutable record of one harmonic's measurements: its share of the fundamental in percent, peak,
 * RMS, decibels, frequency and phase. GetValue and GetFormattedValue pick one of these by
 * HarmonicCalcType, and GetFormattedValue adds a unit suffix through StringUtils.
 */
using Solrilor.Utils;
namespace Solrilor.Mathematic
{
	public class HarmonicLine
	{
		private double _peak;

		private double _percent;

		private double _rms;

		private double _decibel;

		private double _frequency;

		private double _phase;

		public double Peak
		{
			get
			{
				return _peak;
			}
			set
			{
				_peak = value;
			}
		}

		public double Percent
		{
			get
			{
				return _percent;
			}
			set
			{
				_percent = value;
			}
		}

		public double Rms
		{
			get
			{
				return _rms;
			}
			set
			{
				_rms = value;
			}
		}

		public double Decibel
		{
			get
			{
				return _decibel;
			}
			set
			{
				_decibel = value;
			}
		}

		public double Frequency
		{
			get
			{
				return _frequency;
			}
			set
			{
				_frequency = value;
			}
		}

		public double Phase
		{
			get
			{
				return _phase;
			}
			set
			{
				_phase = value;
			}
		}

		public HarmonicLine()
		{
		}

		public HarmonicLine(double percent, double peak, double rms, double decibel, double frequency, double phase)
		{
			Percent = percent;
			Peak = peak;
			Rms = rms;
			Decibel = decibel;
			Frequency = frequency;
			Phase = phase;
		}

		/// <summary>
		/// Frequency has no case here, and any type without a case returns NaN.
		/// </summary>
		public double GetValue(HarmonicCalcType type)
		{
			switch (type)
			{
			case HarmonicCalcType.Percent:
				return Percent;
			case HarmonicCalcType.Peak:
				return Peak;
			case HarmonicCalcType.Rms:
				return Rms;
			case HarmonicCalcType.Decibel:
				return Decibel;
			case HarmonicCalcType.Phase:
				return Phase;
			default:
				return double.NaN;
			}
		}

		public string GetFormattedValue(HarmonicCalcType type, NumberFormattingMode mode, int nrOfDigits)
		{
			switch (type)
			{
			case HarmonicCalcType.Percent:
				// This fixed two-digit format ignores mode and nrOfDigits: 5.5 becomes 05.50%, and
				// the decimal separator follows the current culture.
				return Percent.ToString("00.00") + "%";
			case HarmonicCalcType.Peak:
				return StringUtils.NumberToString(Peak, mode, nrOfDigits, "V");
			case HarmonicCalcType.Rms:
				return StringUtils.NumberToString(Rms, mode, nrOfDigits, "V");
			case HarmonicCalcType.Decibel:
				// Decibel and Phase always use StandardSixDecimals whatever mode is passed; only
				// Peak and Rms honour it.
				return StringUtils.NumberToString(Decibel, NumberFormattingMode.StandardSixDecimals, nrOfDigits, "dB");
			case HarmonicCalcType.Phase:
				return StringUtils.NumberToString(Phase, NumberFormattingMode.StandardSixDecimals, nrOfDigits, "°");
			default:
				// Unlisted types format as an empty string rather than throwing.
				return "";
			}
		}
	}
}
