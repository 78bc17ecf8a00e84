using System;
using System.Runtime.InteropServices;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// Date and time as the devices report it (local time of the device).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_DateTime
    {
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int second;
        public int milliSecond;

        /// <summary>
        /// Converts to a local <see cref="DateTime"/>; an unset time (year 0) gives DateTime.MinValue.
        /// </summary>
        public DateTime ToDateTime()
        {
            if (year <= 0)
                return DateTime.MinValue;
            return new DateTime(year, month, day, hour, minute, second, milliSecond, DateTimeKind.Local);
        }
    }
}
