/*
 * Provides timing helpers, path and file-extension handling, and formatting and parsing of numbers
 * with unit prefixes. The two timer classes read the Windows high-resolution performance counter
 * and divide tick differences by its frequency to get seconds. PhysicalUnit holds an ordered array
 * of PhysicalUnitPrefix entries. Its NumberToString overloads pick a prefix with FindPrefix and
 * divide the number by that prefix's Scale, while TryParse does the reverse and multiplies a
 * parsed number by the scale of a matching symbol. SetScaleInterval changes that array in place,
 * so later FindPrefix calls on the same instance see the change.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Solrilor.Utils
{
	public static class Misc
	{
		/// <summary>
		/// Reports true only for four exception types; any other type, including those named in the
		/// comment below, gives false.
		/// </summary>
		[Obsolete("This method is obsolete. Use UnhandledExceptionHandler.IsCriticalException instead.")]
		public static bool IsCriticalException(Exception ex)
		{
			if (ex is StackOverflowException)
				return true;
			if (ex is ExecutionEngineException)
				return true;
			if (ex is OutOfMemoryException)
				return true;
			if (ex is InvalidProgramException)
				return true;

			//MarshalDirectiveException is thrown during a p/Invoke call if the internal program 
			//   state is corrupt.
			//SEHException is thrown by unmanaged code, including COM interop and managed C++;
			//   it is considered deadly only if CorruptedStateException is not available.
			return false;
		}
	}

	// ========================================================================



	// ========================================================================

	/// <summary>
	/// Very high-resolutation timer.
	/// </summary>
	[Obsolete("This class is obsolete. Use System.Diagnostics.Stopwatch instead.")]
	public class Win32Timer
	{
		/// <summary>
		/// Instantiates a new High Resolution Timer class.
		/// </summary>
		public Win32Timer()
		{
			// The frequency, in counts per second, is fixed at construction; the start time is
			// also taken here, so Elapsed works without a prior Start.
			if (!QueryPerformanceFrequency(out freq))
				throw new System.ComponentModel.Win32Exception(
					"QueryPerformanceFrequency was unsuccessful.");

			QueryPerformanceCounter(out startTime);
		}

		#region DllImports

		/// <summary>
		/// Gets the current value of the high-resolution performance counter.
		/// </summary>
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		/// <summary>
		/// Gets the frequency of the high-resolution performance counter.
		/// </summary>
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);

		#endregion

		#region Private Fields

		private long freq;
		private long startTime;

		#endregion

		#region Methods

		/// <summary>
		/// Restarts the timer using the
		/// system high-resolution performance counter.
		/// </summary>
		public void Start()
		{
			QueryPerformanceCounter(out startTime);
		}

		/// <summary>
		/// Gets the number of seconds that has elapsed since the timer was started.
		/// </summary>
		public double Elapsed()
		{
			long curTime;
			QueryPerformanceCounter(out curTime);
			// Example: a frequency of 10,000,000 and a difference of 25,000,000 counts gives 2.5
			// seconds.
			return (curTime - startTime) / (double)freq;
		}

		#endregion
	}

	// ========================================================================

	public static class PathHelper
	{
		/// <summary>
		/// Known extensions are tried in list order and may span several dots, which
		/// Path.GetExtension can't match; each gets a leading dot if it lacks one. Example:
		/// "a.tar.gz" with {"tar.gz"} gives ".tar.gz", while Path.GetExtension alone gives ".gz".
		/// knownExtensions must not be null.
		/// </summary>
		public static string GetExtension(string filepath, System.Collections.Generic.List<string> knownExtensions)
		{
			if (string.IsNullOrEmpty(filepath))
				return null;
			if (knownExtensions.Count == 0)
				return Path.GetExtension(filepath);

			for (int i = 0; i < knownExtensions.Count; i++)
			{
				string extension = knownExtensions[i];
				if (!extension.StartsWith("."))
				{
					extension = string.Format(".{0}", extension);
				}
				if (filepath.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				{
					// Returns the list's spelling of the extension, not the file's: "A.TXT" with
					// {"txt"} yields ".txt".
					return extension;
				}
			}
			return Path.GetExtension(filepath);
		}

		/// <summary>
		/// Example: "a.tar.gz", extension "zip" and known {"tar.gz"} give "a.zip". The old
		/// extension is cut off by its length, which holds because the case-insensitive match never
		/// changes that length.
		/// </summary>
		public static string ChangeExtension(string filepath, string extension, System.Collections.Generic.List<string> knownExtensions)
		{
			if (!extension.StartsWith("."))
			{
				extension = "." + extension;
			}
			string previousExtension = GetExtension(filepath, knownExtensions);

			// With no previous extension the new one is appended; for a null or empty path the
			// result is just the extension.
			if (string.IsNullOrEmpty(previousExtension))
			{
				return filepath + extension;
			}
			return filepath.Substring(0, filepath.Length - previousExtension.Length) + extension;
		}

		/// <summary>
		/// Relative paths are combined with pathToAdd, rooted paths come back unchanged, and null
		/// or empty paths give null.
		/// </summary>
		public static string RootPath(string filepath, string pathToAdd)
		{
			if (string.IsNullOrEmpty(filepath))
				return null;

			if (!Path.IsPathRooted(filepath))
			{
				return Path.Combine(pathToAdd, filepath);
			}
			return filepath;
		}

		public static String ReplaceForwardSlashWithBackwardSlash(String path)
		{
			if (String.IsNullOrEmpty(path))
			{
				return path;
			}
			return path.Replace('/', '\\');
		}

		/// <summary>
		/// Each special folder, in enum order, whose path is known on this machine is replaced
		/// case-insensitively by openTag, the folder's enum name and closeTag. Example with "%"
		/// tags: a path inside the desktop folder becomes "%Desktop%\..." unless an earlier
		/// folder's path already matched that text.
		/// </summary>
		public static String TranslatePathToEnviromentVariables(String path, String openTag, String closeTag)
		{

			foreach (Enum value in Enum.GetValues(typeof(Environment.SpecialFolder)))
			{
				String folderPath = Environment.GetFolderPath((Environment.SpecialFolder)value);
				String folderChange = String.Format("{0}{1}{2}", openTag, value.ToString(), closeTag);
				// Folders with no path on this system are skipped, so an empty search string is
				// never passed to the replacement.
				if (!String.IsNullOrEmpty(folderPath))
				{
					path = StringHelper.Replace(path, folderPath, folderChange, StringComparison.OrdinalIgnoreCase);
				}
			}
			return path;
		}

		public static String ExtendToExecutableWorkPath(String path)
		{
			if (!String.IsNullOrEmpty(path) && !Path.IsPathRooted(path))
			{
				// GetExecutingAssembly returns the assembly that contains this code, so relative
				// paths resolve against the directory of this library's file, which may not be the
				// program's executable.
				path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
			}
			return path;
		}

		/// <summary>
		/// The EndsWith test uses the extension as given: "report" with "pdf" becomes "report.pdf",
		/// and "report.PDF" with ".pdf" is unchanged. A dotless extension also counts as present
		/// when the name merely ends in those letters, so "myxml" with "xml" stays as it is.
		/// </summary>
		public static string CheckOrAddExtension(string filename, string extension)
		{
			if (string.IsNullOrEmpty(extension))
				return filename;

			if (!filename.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
			{
				if (!extension.StartsWith("."))
				{
					extension = "." + extension;
				}
				filename = filename + extension;
			}
			return filename;
		}
	}

	// ==================================================================

	public class PerformanceTimer
	{
		private long startTime;
		private long stopTime;
		private long freq;

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);

		/// <summary>
		/// Unlike Win32Timer, nothing is measured until Start and Stop are called; both times start
		/// at zero.
		/// </summary>
		public PerformanceTimer()
		{
			startTime = 0;
			stopTime = 0;

			if (!QueryPerformanceFrequency(out freq))
			{
				throw new System.ComponentModel.Win32Exception();
			}
		}
       
		public void Start()
		{
			// Sleep(0) gives up the rest of the current time slice before the start time is read.
			System.Threading.Thread.Sleep(0);
			QueryPerformanceCounter(out startTime);
		}

		public void Stop()
		{
			QueryPerformanceCounter(out stopTime);
		}

		/// <summary>
		/// Seconds between the latest Start and Stop; if Stop has not been called since Start, the
		/// result uses whatever stopTime still holds.
		/// </summary>
		public double Duration
		{
			get
			{
				return (stopTime - startTime) / (double)freq;
			}
		}

		public double DurationMiliseconds
		{
			get
			{
				return (stopTime - startTime) / (double)freq * 1000;
			}
		}
	}

	// ==================================================================
	
	public struct PhysicalUnitPrefix
	{
		/// <summary>
		/// The full printed unit, such as "kHz" for the units built below, not just the prefix
		/// letter.
		/// </summary>
		public String Symbol;
		/// <summary>
		/// Factor from this unit to the base unit: a base value is divided by Scale for display,
		/// and a parsed value is multiplied by it.
		/// </summary>
		public Double Scale;
		/// <summary>
		/// Smallest absolute base value at which FindPrefix may prefer this prefix over a finer
		/// one; NaN means there is no such limit.
		/// </summary>
		public Double ScaleBoundary;
		/// <summary>
		/// NaN until SetScaleInterval sets it; once it is set and not below ScaleBoundary,
		/// FindPrefix picks this prefix without checking the number against the boundary.
		/// </summary>
		public Double ScaleInterval;

		public PhysicalUnitPrefix(string symbol, double scale)
		{
			Symbol = symbol;
			Scale = scale;
			ScaleBoundary = double.NaN;
			ScaleInterval = double.NaN;
		}

		public PhysicalUnitPrefix(string symbol, double scale, double scaleBoundary)
		{
			Symbol = symbol;
			Scale = scale;
			ScaleBoundary = scaleBoundary;
			ScaleInterval = double.NaN;
		}
		public override string ToString()
		{
			return string.Format("Symbol: {0} | Scale {1}", Symbol, Scale);
		}

	}

	/// <summary>
	/// Determines in which SI/Unit derivative a given value will be displayed
	/// </summary>
	public class PhysicalUnit
	{
		/// <summary>
		/// Captures a run of digits, signs, dots, commas and exponent letters as the number, then
		/// an optional word as the unit; Match skips any text before the first match.
		/// </summary>
		static Regex _regex = new Regex(@"\s*(?<number>[-+.,eE0-9]+)+\s*(?<unit>\w*)");

		/// <summary>
		/// With the 0.1% tolerance in SIUnit, Hertz gets Hz, kHz, MHz and GHz, and Seconds and Days
		/// get the prefixes from pico up to the base unit.
		/// </summary>
		public static readonly PhysicalUnit Hertz = SIUnit("Hz", 1.0, 1e9);
		public static readonly PhysicalUnit Seconds = SIUnit("s", 1.0e-12, 1.0);
		public static readonly PhysicalUnit Days = SIUnit("d", 1.0e-12, 1.0);
		public static readonly PhysicalUnit Bytes = BinaryUnit("B");
		/// <summary>
		/// "u" comes last with the same scale as "μs". FindPrefix replaces a choice only on a
		/// strictly smaller value, so "μs" is shown for display, while TryParse still accepts "u"
		/// as an exact symbol.
		/// </summary>
		public static readonly PhysicalUnit Time = new PhysicalUnit(new PhysicalUnitPrefix[] {
				new PhysicalUnitPrefix("ps", 1.0E-12),
				new PhysicalUnitPrefix("ns", 1.0E-9),
				new PhysicalUnitPrefix("μs", 1.0E-6),
				new PhysicalUnitPrefix("ms", 1.0E-3),
				new PhysicalUnitPrefix("s", 1.0),
				new PhysicalUnitPrefix("min", 60.0),
				new PhysicalUnitPrefix("h", 60.0 * 60.0),
				new PhysicalUnitPrefix("day", 60.0 * 60.0 * 24.0),
				new PhysicalUnitPrefix("u", 1.0e-6)});

		/// <summary>
		/// Example: 300 formats as "300 s" because 300 is below the 600 s boundary of "min"; 900
		/// passes that boundary and formats as "15 min".
		/// </summary>
		public static readonly PhysicalUnit TimeBoundaries = new PhysicalUnit(new PhysicalUnitPrefix[] {
				new PhysicalUnitPrefix("ps", 1.0E-12),
				new PhysicalUnitPrefix("ns", 1.0E-9),
				new PhysicalUnitPrefix("μs", 1.0E-6),
				new PhysicalUnitPrefix("ms", 1.0E-3),
				new PhysicalUnitPrefix("s", 1.0),
				new PhysicalUnitPrefix("min", 60.0, 10.0 * 60.0),
				new PhysicalUnitPrefix("h", 60.0 * 60.0, 60.0 * 60.0 * 2.0),
				new PhysicalUnitPrefix("day", 60.0 * 60.0 * 24.0, 60.0 * 60.0 * 24.0 * 2.0),
				new PhysicalUnitPrefix("u", 1.0e-6)});

		private PhysicalUnitPrefix[] _prefixes;

		/// <summary>
		/// The symbol whose scale is exactly 1, or the first symbol if none has that scale; an
		/// empty prefix array throws.
		/// </summary>
		public string BaseUnit
		{
			get
			{
				for (int i=0;i<_prefixes.Length;i++)
				{
					if (_prefixes[i].Scale == 1.0)
					{
						return _prefixes[i].Symbol;
					}
				}
				return _prefixes[0].Symbol;
			}
		}

		/// <summary>
		/// Writes into the instance's own array, so calling it on a static instance such as
		/// TimeBoundaries changes formatting for every user of that instance. Example: after
		/// SetScaleInterval(7200), "min" and "h" have intervals at or above their boundaries and
		/// are picked without the boundary check, while "day", whose boundary exceeds 7200, no
		/// longer passes any of the boundary tests.
		/// </summary>
		public void SetScaleInterval(double interval)
		{
			for (int i = 0; i < _prefixes.Length; i++)
			{
				if (!double.IsNaN(_prefixes[i].ScaleBoundary))
				{
					_prefixes[i].ScaleInterval = interval;
				}
			}
		}

		/// <summary>
		/// Keeps the standard prefixes whose scale lies from minPrefix to maxPrefix, widened by
		/// 0.1% so floating-point bounds such as 1e-12 still match, and joins each onto baseUnit.
		/// The name "NoPrefix" instead yields one entry with an empty symbol and scale 1. Both "u"
		/// and "μ" are kept for 1e-6.
		/// </summary>
		public static PhysicalUnit SIUnit(string baseUnit, double minPrefix, double maxPrefix)
		{
			PhysicalUnitPrefix[] prefixes = new PhysicalUnitPrefix[] {
				new PhysicalUnitPrefix("a", 1.0E-18),
				new PhysicalUnitPrefix("f", 1.0E-15),
				new PhysicalUnitPrefix("p", 1.0E-12),
				new PhysicalUnitPrefix("n", 1.0E-9),
				new PhysicalUnitPrefix("u", 1.0E-6),
				new PhysicalUnitPrefix("μ", 1.0E-6),
				new PhysicalUnitPrefix("m", 1.0E-3),
				new PhysicalUnitPrefix("", 1.0),
				new PhysicalUnitPrefix("k", 1.0E+3),
				new PhysicalUnitPrefix("M", 1.0E+6),
				new PhysicalUnitPrefix("G", 1.0E+9),
				new PhysicalUnitPrefix("T", 1.0E+12),
				new PhysicalUnitPrefix("P", 1.0E+15),
				new PhysicalUnitPrefix("E", 1.0E+18)};

			System.Collections.Generic.List<PhysicalUnitPrefix> prefixList = new System.Collections.Generic.List<PhysicalUnitPrefix>();
			if (baseUnit.Equals("NoPrefix"))
			{
				prefixList.Add(new PhysicalUnitPrefix("", 1.0));
			}
			else
			{
				foreach (PhysicalUnitPrefix prefix in prefixes)
				{
					if (minPrefix * (1.0 - 0.001) <= prefix.Scale && prefix.Scale <= maxPrefix * (1.0 + 0.001))
						prefixList.Add(new PhysicalUnitPrefix(prefix.Symbol + baseUnit, prefix.Scale));
				}
			}

			return new PhysicalUnit(prefixList.ToArray());
		}

		/// <summary>
		/// Powers of 1024, from the bare unit up to G.
		/// </summary>
		public static PhysicalUnit BinaryUnit(string baseUnit)
		{
			PhysicalUnitPrefix[] prefixes = new PhysicalUnitPrefix[] {
				new PhysicalUnitPrefix("", 1.0),
				new PhysicalUnitPrefix("K", 1024.0),
				new PhysicalUnitPrefix("M", 1048576.0),
				new PhysicalUnitPrefix("G", 1073741824.0)};

			PhysicalUnitPrefix[] prefixes2 = new PhysicalUnitPrefix[prefixes.Length];

			for (int i = 0; i < prefixes.Length; i++)
			{
				prefixes2[i] = new PhysicalUnitPrefix(prefixes[i].Symbol + baseUnit, prefixes[i].Scale);
			}

			return new PhysicalUnit(prefixes2);
		}

		public PhysicalUnit(PhysicalUnitPrefix[] prefixes)
		{
			_prefixes = prefixes;
		}

		public string NumberToString(double number)
		{
			PhysicalUnitPrefix prefix = FindPrefix(number);
			return NumberToString(number, prefix);
		}

		/// <summary>
		/// Keeps only the text before the first space, which drops the symbol.
		/// </summary>
		public string NumberToStringWithoutUnit(double number, string numberFormat)
		{
			PhysicalUnitPrefix prefix = FindPrefix(number);
			return NumberToString(number, prefix, numberFormat).Split(' ')[0];
		}

		public string NumberToString(double number, string numberFormat)
		{
			return NumberToString(number, numberFormat, true);
		}

		public string NumberToString(double number, string numberFormat, bool showUnit)
		{
			PhysicalUnitPrefix prefix = FindPrefix(number);
			return NumberToString(number, prefix, numberFormat, showUnit);
		}

		public string NumberToString(double number, NumberFormattingMode format, int nDigits, bool showUnit)
		{
			PhysicalUnitPrefix prefix = FindPrefix(number);
			return NumberToString(number, prefix, format, nDigits, showUnit);
		}

		/// <summary>
		/// Divides by the prefix's scale and joins the result and the symbol with a space, using
		/// the current culture's default number format.
		/// </summary>
		public string NumberToString(double number, PhysicalUnitPrefix prefix)
		{
			return string.Format("{0} {1}", number / prefix.Scale, prefix.Symbol);
		}

		public string NumberToString(double number, PhysicalUnitPrefix prefix, string numberFormat)
		{
			return NumberToString(number, prefix, numberFormat, true);
		}

		public string NumberToString(double number, PhysicalUnitPrefix prefix, string numberFormat, bool showUnit)
		{
			string numberString = (number / prefix.Scale).ToString(numberFormat);
			if (!showUnit)
				return numberString;
			return string.Format("{0} {1}", numberString, prefix.Symbol);
		}

		/// <summary>
		/// Unlike the other overloads, this one puts no space between the number and the symbol.
		/// </summary>
		public string NumberToString(double number, PhysicalUnitPrefix prefix, NumberFormattingMode format, int nDigits, bool showUnit)
		{
			string numberString = Utils.StringUtils.NumberToString(number / prefix.Scale, format, nDigits);
			if (!showUnit)
				return numberString;
			return string.Format("{0}{1}", numberString, prefix.Symbol);
		}

		public string NumberToString(double number, IFormatProvider formatProvider)
		{
			PhysicalUnitPrefix prefix = FindPrefix(number);
			return NumberToString(number, prefix, formatProvider);
		}

		public string NumberToString(double number, string numberFormat, IFormatProvider formatProvider)
		{
			PhysicalUnitPrefix prefix = FindPrefix(number);
			return NumberToString(number, prefix, numberFormat, formatProvider);
		}

		public string NumberToString(double number, PhysicalUnitPrefix prefix, IFormatProvider formatProvider)
		{
			return string.Format("{0} {1}", (number / prefix.Scale).ToString(formatProvider), prefix.Symbol);
		}

		public string NumberToString(double number, PhysicalUnitPrefix prefix, string numberFormat, IFormatProvider formatProvider)
		{
			return string.Format("{0} {1}", (number / prefix.Scale).ToString(numberFormat, formatProvider), prefix.Symbol);
		}

		/// <summary>
		/// Among the non-zero numbers, keeps the prefix with the largest Scale, so all values share
		/// the unit that suits the biggest; a default prefix has Scale 0 and marks "none yet".
		/// Example on Hertz: 0.002 and 3000 give Hz and kHz, so kHz is returned. All zeros or no
		/// numbers fall back to FindBestPrefix(0).
		/// </summary>
		public PhysicalUnitPrefix FindBestPrefix(params double[] numbers)
		{
			PhysicalUnitPrefix prefix = new PhysicalUnitPrefix();
			foreach (double number in numbers)
			{
				if (number == 0)
					continue;
				PhysicalUnitPrefix curPrefix = FindBestPrefix(number);
				if (curPrefix.Scale > prefix.Scale)
					prefix = curPrefix;
			}
			if (prefix.Scale == 0)
				return FindBestPrefix(0);
			return prefix;
		}

		/// <summary>
		/// Picks the prefix that gives the smallest scaled value of at least 1; when every scaled
		/// value is below 1, it picks the one giving the largest. Zero is treated as 1. Example on
		/// Hertz: 2,500,000 scales to 2.5e6, 2500, 2.5 and 0.0025 from Hz to GHz, so MHz is chosen;
		/// 0.5 gives Hz.
		/// </summary>
		public PhysicalUnitPrefix FindBestPrefix(double number)
		{
			if (number == 0)
				number = 1;
			double factor = 0;
			PhysicalUnitPrefix result = new PhysicalUnitPrefix();
			foreach (PhysicalUnitPrefix prefix in _prefixes)
			{
				double scaledNumber = Math.Abs(number) / prefix.Scale;
				if (scaledNumber >= 1.0 && factor >= 1.0)
				{
					if (scaledNumber < factor)
					{
						factor = scaledNumber;
						result = prefix;
					}
				}
				else if (scaledNumber > factor)
				{
					factor = scaledNumber;
					result = prefix;
				}
			}
			return result;
		}

		/// <summary>
		/// Selects the same way as FindBestPrefix but with a threshold of 0.99999 instead of 1, so
		/// values a rounding error below a prefix's scale still get that prefix; prefixes that
		/// carry a ScaleBoundary or ScaleInterval must also pass those tests.
		/// </summary>
		public PhysicalUnitPrefix FindPrefix(double number)
		{
			if (number == 0)
				number = 1;
			double factor = 0;
			PhysicalUnitPrefix result = new PhysicalUnitPrefix();
			foreach (PhysicalUnitPrefix prefix in _prefixes)
			{
				double scaledNumber = Math.Abs(number) / prefix.Scale;
				// A candidate replaces the current choice only when its scaled value is strictly
				// smaller, so of two prefixes with equal scale the earlier one in the array wins.
				if (scaledNumber >= 0.99999 && factor >= 0.99999)
				{
					// We might need the biggest scale caring of ScaleBoundary and ScaleInterval
					// 10m and above => minutes
					// 10h and above => hours
					// 48h and above => days
					if (scaledNumber < factor && double.IsNaN(prefix.ScaleBoundary) && double.IsNaN(prefix.ScaleInterval))
					{
						factor = scaledNumber;
						result = prefix;
					}
					else if (scaledNumber < factor && !double.IsNaN(prefix.ScaleBoundary) && double.IsNaN(prefix.ScaleInterval) && Math.Abs(number) >= prefix.ScaleBoundary)
					{
						factor = scaledNumber;
						result = prefix;
					}
					else if (scaledNumber < factor && !double.IsNaN(prefix.ScaleBoundary) && !double.IsNaN(prefix.ScaleInterval) && prefix.ScaleInterval >= prefix.ScaleBoundary)
					{
						factor = scaledNumber;
						result = prefix;
					}
				}
				else if (scaledNumber > factor)
				{
					factor = scaledNumber;
					result = prefix;
				}
			}
			return result;
		}

		public PhysicalUnitPrefix FindPrefix(params double[] numbers)
		{
			PhysicalUnitPrefix prefix = new PhysicalUnitPrefix();
			foreach (double number in numbers)
			{
				if (number == 0)
					continue;
				PhysicalUnitPrefix curPrefix = FindPrefix(number);
				if (curPrefix.Scale > prefix.Scale)
					prefix = curPrefix;
			}
			if (prefix.Scale == 0)
				return FindPrefix(0);
			return prefix;
		}

		/// <summary>
		/// Parses with the invariant culture, so "." is the decimal separator.
		/// </summary>
		public bool TryParse(string s, out double number)
		{
			return TryParse(s, out number, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Example on Hertz: "2.5 kHz" matches a symbol exactly and gives 2500; "3 k" matches only
		/// "kHz" by its start and gives 3000; "1 hz" finds nothing case-sensitively and then
		/// matches "Hz" ignoring case. On Time, "5 m" is the start of both "ms" and "min", so
		/// parsing fails.
		/// </summary>
		public bool TryParse(string s, out double number, IFormatProvider formatProvider)
		{
			number = 0;
			Match match = _regex.Match(s);
			if (!match.Success)
				return false;
			double n;
			if (!double.TryParse(match.Groups["number"].ToString(), System.Globalization.NumberStyles.Float, formatProvider, out n))
				return false;
			string unit = match.Groups["unit"].ToString();
			// A number without a unit is taken as already being in base units.
			if (unit == "")
			{
				number = n;
				return true;
			}
			int found = 0;
			foreach (PhysicalUnitPrefix prefix in this._prefixes)
			{
				if (prefix.Symbol.Equals(unit))
				{
					number = n * prefix.Scale;
					return true;
				}
			}
			foreach (PhysicalUnitPrefix prefix in this._prefixes)
			{
				if (prefix.Symbol.StartsWith(unit))
				{
					found++;
					number = n * prefix.Scale;
				}
			}
			// An ambiguous abbreviation fails at once instead of falling through to the
			// case-insensitive pass.
			if (found == 1)
				return true;
			if (found > 1)
				return false;
			found = 0;
			// ToLower uses the current culture.
			unit = unit.ToLower();
			foreach (PhysicalUnitPrefix prefix in this._prefixes)
			{
				if (prefix.Symbol.ToLower().StartsWith(unit))
				{
					found++;
					number = n * prefix.Scale;
				}
			}
			if (found == 1)
				return true;
			return false;
		}
	}
}
