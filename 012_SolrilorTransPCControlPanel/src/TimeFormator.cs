/*
 * Turns a duration in seconds into a short number with a unit, and turns a day- or hour-suffixed
 * text back into seconds. FormatTime first splits the value into whole days, hours, minutes,
 * seconds and milliseconds. It then picks one unit by magnitude and rebuilds the number in that
 * unit, and the one-argument overload just appends that unit. ConvertTimeStringToSeconds works the
 * other way, for "d" and "h" suffixes only. Numbers are written and parsed in the current
 * culture's format, so the decimal separator follows the thread culture.
 */
using System;
using System.Collections.Generic;
using Solrilor.TpcAccess;


namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// This class contains method for converting time  value to string with taking in count timeformat specifications
    /// </summary>
    public class TimeFormator
    {
        /// <summary>
        /// Converts double value to string corresponding to the duration units: d,h,s,ms,us,ns
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Time duration as string</returns>
        public string FormatTime(double value)
        {
            // Number and unit are joined with no space, so 0.0025 gives "2.5" + "ms" = "2.5ms".
            string unit = "";
            string result = FormatTime(value,out unit);
            return result + unit;
        }
        /// <summary>
        /// Converts double value to string corresponding to the duration units: d,h,s,ms,us,ns
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public string FormatTime(double value, out string unit)
        {
            // Each stage restarts from the original value and subtracts the whole units found so
            // far. Rounding to 4 decimals before dividing keeps float noise such as 3599.999999
            // from losing a whole unit.
            double remainder = value;
            remainder /= (24 * 3600);
            int days = (int) remainder;
            double minusDays = days * 24 * 3600;
            remainder = value;
            remainder -= minusDays;
            remainder = Math.Round(remainder, 4);
            remainder /= 3600;
            int hours = (int)remainder;
            double minusHours = (hours) * 3600;
            remainder = value;
            remainder = remainder - minusDays - minusHours;
            remainder = Math.Round(remainder, 4);
            remainder /= 60;
            int minutes = (int)remainder;
            double minusMinutes = minutes*60;

            remainder = value;
            remainder = remainder - minusDays - minusHours - minusMinutes;
            remainder = Math.Round(remainder, 4);
            int seconds = (int) remainder;
            double minusSeconds = seconds;

            remainder = value;
            remainder = remainder - minusDays - minusHours - minusMinutes - minusSeconds;
            remainder = Math.Round(remainder, 4);
           // The sub-second part is scaled to ten-thousandths, rounded, divided by 10 and
           // truncated, giving whole milliseconds: 0.5 s becomes 5000, then 500.0, then 500.
           remainder *= 10000;
            remainder = Math.Round(remainder);
            remainder /= 10;
            int msAndMcs = (int)remainder;
            double minusMsAndMcs = msAndMcs*0.001;


            string result = "";
           
            // Branches are tested from the smallest magnitude to the largest, so a zero or
            // negative value falls into the nanosecond branch.
            if (value < 0.000001)
            {//NANOseconds
                remainder = value;
                remainder *= 1e9;
                remainder = Math.Round(remainder, 4);
                result = remainder.ToString();
                unit = "ns";
            }
            else if (value < 0.001)
            {//MICROseconds
                remainder = value;
                remainder *= 1e6;
                remainder = Math.Round(remainder, 4);
                result = remainder.ToString();
                unit = "us";
            }
            else if (value < 1)
            {//MILIseconds
                remainder = value;
                remainder *= 1e3;
                remainder = Math.Round(remainder, 4);
                result = remainder.ToString();
                unit = "ms";
            }
            else if (value < 3600)
            {//Lower than 1 hour
                // Below an hour the seconds are rebuilt from the parts, so detail below a
                // millisecond is dropped: 75.25 splits into 1 min, 15 s and 250 ms, giving
                // "75.25".
                double minutes2 = minutes;
                double seconds2 = seconds;
                double miliseconds2 = msAndMcs;
                double miliseconds = 0.001*miliseconds2;
                    miliseconds = Math.Round(miliseconds, 3);
                double result2 = minutes2*60 + seconds2 + miliseconds;
                result = result2.ToString();
                unit = "s";

            }
            else if (value < 3600 * 24)
            {//Lower than 1 day
                double hours2 = hours;
                double minutes2 = minutes;
                double seconds2 = seconds;
                double miliseconds2 = msAndMcs;
                // Example: 5025.5 s splits into 1 h, 23 min, 45 s and 500 ms. The fraction 23/60 +
                // 45/3600 + 500/3600000 ≈ 0.39597 rounds to 0.396, so the result is "1.396" with
                // unit "h".
                double result2 = (1.0/60)*minutes2 + (1.0/3600)*seconds2 + (1.0/(3600000))*miliseconds2;
                result2 = Math.Round(result2, 3);
                result2 = hours2 + result2;
                result = result2.ToString();
                unit = "h";
            }
            else
            {//1 day or more
                double days2 = days;
                double hours2 = hours;
                double minutes2 = minutes;
                double seconds2 = seconds;
                double miliseconds2 = msAndMcs;
                // Same scheme in days: hours and smaller parts become a fraction of a day rounded
                // to 3 decimals, so 129600 s (1 day 12 h) gives "1.5" with unit "d".
                double result2 = (1.0/24)*hours2 + (1.0/(24*60))*minutes2 + (1.0/(24*60*60))*seconds2 +
                                 (1.0/(24*60*60*1000))*miliseconds2;
                result2 = Math.Round(result2, 3);
                result2 = days2 + result2;
                result = result2.ToString();
                unit = "d";
            }
            return result;

        }

        /// <summary>
        /// Converts text (time as a string, ends with: "d","h") to string with numeric representation of time duration in seconds
        /// </summary>
        /// <param name="stringTimeToConvert">String with numeric time duration and specification in the end: "d","h"</param>
        /// <returns></returns>
        public string ConvertTimeStringToSeconds(string stringTimeToConvert)
        {
            string result = "";
            double d = 0;
            // Only a trailing d/D or h/H is recognized, and text with no such suffix returns an
            // empty string. A null argument throws from EndsWith.
            if (stringTimeToConvert.EndsWith("d") || stringTimeToConvert.EndsWith("D"))
            { //Input text is in days
                int index = stringTimeToConvert.Length;
                stringTimeToConvert = stringTimeToConvert.Remove(index - 1);
                double r = 0;
                    // If parsing fails, TryParse sets r to 0, so unparsable text yields "0s"
                    // rather than an error; "0.5d" gives 43200 and so "43200s".
                    double.TryParse(stringTimeToConvert, out r);
                d = r*(24*3600);
                d = Math.Round(d, 3);
                result = d.ToString() + "s";
            }
            // This check is not an else, so it runs on the text already stripped of a day suffix,
            // and its result replaces the day result when that text ends with h. Hour results are
            // not rounded, so "1.5h" gives "5400s".
            if (stringTimeToConvert.EndsWith("h") || stringTimeToConvert.EndsWith("H"))
            { //Input text is in hours
                int index = stringTimeToConvert.Length;
                stringTimeToConvert = stringTimeToConvert.Remove(index - 1);
                double r = 0;
                    double.TryParse(stringTimeToConvert, out r);
                d = r*3600;
                result = d.ToString() + "s";
            }
           
           

            return result;
        }
    }

} //ns
