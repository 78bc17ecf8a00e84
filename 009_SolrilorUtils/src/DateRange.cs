using System;

namespace Solrilor.Utils
{
	/// <summary>
	/// Stores two <see cref="DateTime" />, representing a range defined as [<see cref="Start"/>, <see cref="End"/>].
	/// </summary>
	public class DateRange : IRange<DateTime>
	{
		/// <summary>
		/// The start for this range.
		/// </summary>
		public DateTime Start { get; private set; }

		/// <summary>
		/// The end for this range.
		/// </summary>
		public DateTime End { get; private set; }

		/// <summary>
		/// Creates a range with the specified <paramref name="start"/> and <paramref name="end" />.
		/// </summary>
		/// <param name="start">The start of this range.</param>
		/// <param name="end">The end of this range.</param>
		public DateRange(DateTime start, DateTime end)
		{
			// No ordering check is made; if start is later than end, Includes(DateTime) can never
			// return true.
			Start = start;
			End = end;
		}

		/// <summary>
		/// Tests whether the specified <paramref name="value"/> lies within this range.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		///   <c>true</c> if the specified <paramref name="value"/> lies within this range;
		///   otherwise, <c>false</c>.
		/// </returns>
		public bool Includes(DateTime value)
		{
			// Both bounds are inclusive and compared to the tick, so time of day counts.
			return Start <= value && value <= End;
		}

		/// <summary>
		/// Tests whether the specified <paramref name="range"/> lies within this range.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <returns><c>true</c> if the specified <paramref name="range"/> lies within this range; otherwise, <c>false</c>.</returns>
		public bool Includes(IRange<DateTime> range)
		{
			// Only the other range's ends are compared, so a range equal to this one is included.
			// A null range throws NullReferenceException.
			return Start <= range.Start && range.End <= End;
		}

		/// <summary>
		/// Creates a <see cref="DateRange"/> from the specified <paramref name="dateTime"/>,
		/// setting this range's <see cref="Start"/> to the Year and Month of the DateTime and
		/// this range's <see cref="End"/> to the last day of the month.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns>A <see cref="DateRange"/>.</returns>
		public static DateRange FromThisMonth(DateTime dateTime)
		{
			// Both ends fall at midnight with Kind Unspecified, so a time after 00:00 on the last
			// day lies outside. For example, 2024-02-15 10:30 gives [2024-02-01, 2024-02-29].
			return new DateRange(new System.DateTime(dateTime.Year, dateTime.Month, 1),
				new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month)));
		}

		/// <summary>
		/// Creates a <see cref="DateRange"/> from the specified <paramref name="dateTime"/>,
		/// setting this range's <see cref="Start"/> to the year and this range's <see cref="End"/>
		/// to the last day of December.
		/// </summary>
		/// <param name="dateTime">The date time.</param>
		/// <returns>A <see cref="DateRange"/>.</returns>
		public static DateRange FromThisYear(DateTime dateTime)
		{
			// December always has 31 days, so End is 31 December at midnight. For example,
			// 2023-06-09 gives [2023-01-01, 2023-12-31].
			return new DateRange(new System.DateTime(dateTime.Year, 1, 1),
				new DateTime(dateTime.Year, 12, DateTime.DaysInMonth(dateTime.Year, 12)));
		}
	}
}
