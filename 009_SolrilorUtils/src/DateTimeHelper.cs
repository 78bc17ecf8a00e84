using System;
using System.Globalization;

namespace Solrilor.Utils
{
	/// <summary>
	/// Contains functions to convert from and to standard .NET representation of DateTimes.
	/// </summary>
	public static class DateTimeHelper
	{
		/// <summary>
		/// Seven F digits accept the seven fixed fraction digits written by DateTimeToString. The
		/// three patterns cover text with a numeric offset, with no offset, and with a trailing Z.
		/// </summary>
		private static readonly string[] parseFormats = new[] { "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzzzzz", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ" };

		/// <summary>
		/// Converts a string to a date and time offset without information loss.
		/// </summary>
		/// <param name="text">The text, given in one of the standard representations</param>
		/// <returns>A parsed value</returns>
		/// <exception cref="Exception">May throw if the text cannot be parsed.</exception>
		public static DateTimeOffset StringToDateTimeOffset (string text)
		{
			// Invariant culture keeps parsing independent of the user's locale. Text without an
			// offset or Z takes the local offset of this machine.
			return DateTimeOffset.ParseExact (text, parseFormats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.RoundtripKind);
		}

		/// <summary>
		/// Tries the convert a string to a date and time offset without information loss.
		/// </summary>
		/// <param name="text">The text, given in one of the standard representations</param>
		/// <param name="dateTimeOffset">The result.</param>
		/// <returns>True, when the text could be parsed.</returns>
		public static bool TryStringToDateTimeOffset (string text, out DateTimeOffset dateTimeOffset)
		{
			dateTimeOffset = DateTimeOffset.MinValue;
			// Null or empty text fails here instead of throwing from ParseExact.
			if (string.IsNullOrEmpty (text))
				return false;
			// Every exception becomes false, and the result stays at MinValue.
			try {
				dateTimeOffset = StringToDateTimeOffset (text);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Converts a string to a date and time without information loss.
		/// </summary>
		/// <param name="text">The text, given in one of the standard representations</param>
		/// <returns>A parsed value</returns>
		/// <exception cref="Exception">May throw if the text cannot be parsed.</exception>
		public static DateTime StringToDateTime (string text)
		{
			// RoundtripKind sets Kind from the text: Z gives Utc, an offset gives Local converted
			// to this machine's zone, and no suffix gives Unspecified.
			return DateTime.ParseExact (text, parseFormats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.RoundtripKind);
		}

		/// <summary>
		/// Tries the convert a string to a date and time without information loss.
		/// </summary>
		/// <param name="text">The text, given in one of the standard representations</param>
		/// <param name="dateTime">The result.</param>
		/// <returns>True, when the text could be parsed.</returns>
		public static bool TryStringToDateTime (string text, out DateTime dateTime)
		{
			dateTime = DateTime.MinValue;
			if (string.IsNullOrEmpty (text))
				return false;
			try {
				dateTime = StringToDateTime (text);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Converts a <see cref="DateTime"/> to a string without information loss.
		/// </summary>
		/// <param name="dateTime">The value</param>
		/// <returns>A string</returns>
		public static string DateTimeToString (DateTime dateTime)
		{
			// Kind picks the suffix so StringToDateTime restores it: Utc writes Z, Local writes
			// the current offset such as +02:00, and Unspecified writes none. Seven f digits keep
			// every 100 ns tick.
			switch (dateTime.Kind) {
				case DateTimeKind.Utc:
					return dateTime.ToString ("yyyy-MM-ddTHH:mm:ss.fffffffZ", DateTimeFormatInfo.InvariantInfo);
				case DateTimeKind.Local:
					return dateTime.ToString ("yyyy-MM-ddTHH:mm:ss.fffffffzzz", DateTimeFormatInfo.InvariantInfo);
				default:
					return dateTime.ToString ("yyyy-MM-ddTHH:mm:ss.fffffff", DateTimeFormatInfo.InvariantInfo);
			}
		}
	}
}
