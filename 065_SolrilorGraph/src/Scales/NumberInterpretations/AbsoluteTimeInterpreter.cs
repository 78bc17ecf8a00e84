/*
 * Converts between DateTime and a number of seconds measured from T0, and builds axis labels and
 * grid steps for an absolute time axis. Conversion goes through DateTime ticks of 100 ns, so one
 * tick is 1e-7 seconds. Label formatting picks a date/time pattern from the resolution in seconds
 * per step and rounds the time to match. NumbersToString also splits off a date prefix shared by
 * the labels. GetMajorDivision chooses a step from a fixed calendar-like list, using 1-2-5
 * rounding below a second and multiples of years above a year, and SubDivideGrid chooses the minor
 * count for that step. GraduateUniformly places the lines, aligning steps of ten days or more to
 * calendar months or years and shorter steps to clock time counted from midnight of T0's day.
 */
using Solrilor.Graph.Mappings;
using Solrilor.Graph.Misc;
using System;
using System.Windows.Forms;

namespace Solrilor.Graph.Scales.NumberInterpretations
{
    public class AbsoluteTimeInterpreter : NumberInterpreter<DateTime>
    {
        //*** Time offset for curve ***
        DateTime _t0;
        /// <summary>
        /// Changing T0 shifts the meaning of every number already produced, because all numbers are
        /// offsets from it.
        /// </summary>
        public DateTime T0
        {
            get { return _t0; }
            set { _t0 = value; }
        }

        public AbsoluteTimeInterpreter(DateTime t0)
        {
            _t0 = t0;
        }
        //*** Absolute time on DateTime format to double offset from t0 in seconds

        private const double tick = 0.0000001;
        private const int oneMin = 60;
        private const int oneHour = 3600;
        private const int oneDay = 24 * 60 * 60;
        /// <summary>
        /// 365.2425 days times 86400 s gives 31,556,952 s.
        /// </summary>
        private const int oneYear = 31556952; // 365.2425 dager
        /// <summary>
        /// Integer division gives exactly 2,629,746 s, an average month of about 30.44 days, not a
        /// calendar month.
        /// </summary>
        private const int oneMonth = oneYear / 12;

        public override double InterpretationToNumber(DateTime interpretation)
        {
            // Example: a time 1.5 s after T0 differs by 15,000,000 ticks, and times 1e-7 that
            // gives 1.5.
            return (interpretation.Ticks - _t0.Ticks) * tick;
        }

        public override DateTime NumberToInterpretation(double number)
        {
            try
            {
                // Rounds to the nearest tick. If the tick count falls outside DateTime's range the
                // constructor throws, and DateTime.MinValue is returned instead.
                return new DateTime(_t0.Ticks + (long)Math.Round(number / tick));
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        public override bool TryParse(string interpretationString, out double number)
        {
            // Accepts only a plain number of seconds in the current culture, not a date or time
            // string.
            return double.TryParse(interpretationString, out number);
        }

        public override string NumberToString(double number, double resolution, IFormatProvider formatProvider)
        {
            // The sign is ignored, so callers may pass a negative step such as -majorGrid. Each
            // threshold sits slightly below a round value so that exactly one day or one second
            // still selects that band. Example: 86400 picks "yyyy.MM.dd", and 3600 picks the
            // minute format because it exceeds 59.9.
            resolution = Math.Abs(resolution);

            string interpretationFormat;

            if (resolution > 365 * oneDay)         // year
                interpretationFormat = "yyyy";
            else if (resolution > 30 * oneDay)   // month
                interpretationFormat = "yyyy.MM";
            else if (resolution > oneDay - 0.1) // day
                interpretationFormat = "yyyy.MM.dd";
            else if (resolution > oneMin - 0.1)           // min
                interpretationFormat = "yyyy.MM.dd HH:mm";
            else if (resolution > 1 - 0.01)         // sek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss";
            else if (resolution > 0.1 - 0.01)        // 10thSek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.f";
            else if (resolution > 0.01 - 0.001)        // 100msek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.ff";
            else if (resolution > 0.001 - 0.0001)        // msek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.fff";
            else if (resolution > 0.0001 - 0.00001)       // 10msek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.ffff";
            else if (resolution > 0.00001 - 0.000001)       // 100musek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.fffff";
            else if (resolution > 0.000001 - 0.0000001)       // musek
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.ffffff";
            else                                            // rest
                interpretationFormat = "yyyy.MM.dd HH:mm:ss.fffffff";

            DateTime dt = NumberToInterpretation(number);

            // For day resolution, 5000 s are added before truncating to midnight, so times from
            // 22:36:40 onward are labelled as the next day. For example, 23:00 plus 5000 s passes
            // midnight.
            if (resolution > oneDay - 0.1)          // day
            {
                //Round ol  til nærmeste dag
                dt = dt.AddSeconds(5000);
                dt = dt.Date;
            }
            else if (resolution > 1 - 0.01 )         // sek
            {
                //Rund av til nærmeste sekund
                dt = dt.AddMilliseconds(100);
                dt = dt.AddMilliseconds( -dt.Millisecond);
            }

            string retString = dt.ToString(interpretationFormat, formatProvider);
            // Fractional digits that are trailing zeros are trimmed. Example: "…:05.500" becomes
            // "…:05.5".
            if (interpretationFormat.EndsWith("f"))
                retString = retString.TrimEnd('0');

            return retString;


        }

        /// <summary>
        /// Uses the same bands and rounding as NumberToString, plus an hour band in which each
        /// label still carries the full date. At minute resolution and finer, labels carry only the
        /// time of day or seconds, and commonPart holds the leading part of the first number only.
        /// No zero trimming is done here. An empty array gives an empty strings array and an empty
        /// commonPart.
        /// </summary>
        public override void NumbersToString(double[] numbers, double resolution, IFormatProvider formatProvider, out string[] strings, out string commonPart)
        {
            resolution = Math.Abs(resolution);

            string interpretationFormat;
            string commonPartFormat;

            if (resolution > 365 * oneDay)         // year
            {
                interpretationFormat = "yyyy";
                commonPartFormat = "";
            }
            else if (resolution > 30 * oneDay)   // month
            {
                interpretationFormat = "yyyy.MM";
                commonPartFormat = "";
            }
            else if (resolution > oneDay - 0.1) // day
            {
                interpretationFormat = "yyyy.MM.dd";
                commonPartFormat = "";
            }
            else if (resolution > oneHour - 1)    // hour
            {
                interpretationFormat = "yyyy.MM.dd HH:mm";
                commonPartFormat = "";
            }
            else if (resolution > oneMin - 0.1)           // min
            {
                interpretationFormat = "HH:mm";
                commonPartFormat = "yyyy.MM.dd";
            }
            else if (resolution > 1 - 0.01)         // sek
            {
                interpretationFormat = "HH:mm:ss";
                commonPartFormat = "yyyy.MM.dd";
            }
            else if (resolution > 0.1 - 0.01)        // 10thSek
            {
                interpretationFormat = "HH:mm:ss.f";
                commonPartFormat = "yyyy.MM.dd";
            }
            else if (resolution > 0.01 - 0.001)        // 100msek
            {
                interpretationFormat = "HH:mm:ss.ff";
                commonPartFormat = "yyyy.MM.dd";
            }
            else if (resolution > 0.001 - 0.0001)        // msek
            {
                interpretationFormat = "ss.fff";
                commonPartFormat = "yyyy.MM.dd HH:mm:ss";
            }
            else if (resolution > 0.0001 - 0.00001)       // 100msek
            {
                interpretationFormat = "ss.ffff";
                commonPartFormat = "yyyy.MM.dd HH:mm:ss";
            }
            else if (resolution > 0.00001 - 0.000001)       // 100msek
            {
                interpretationFormat = "ss.fffff";
                commonPartFormat = "yyyy.MM.dd HH:mm:ss";
            }
            else if (resolution > 0.000001 - 0.0000001)       // 100msek
            {
                interpretationFormat = "ss.ffffff";
                commonPartFormat = "yyyy.MM.dd HH:mm:ss";
            }
            else                                            // rest
            {
                interpretationFormat = "ss.fffffff";
                commonPartFormat = "yyyy.MM.dd HH:mm:ss";
            }

            commonPart = "";
            strings = new string[numbers.Length];

            for (int i = 0; i < numbers.Length; ++i)
            {
                DateTime dt = NumberToInterpretation(numbers[i]);

                if (resolution > oneDay - 0.1)     // day
                {
                    //Round ol  til nærmeste dag
                    dt = dt.AddSeconds(5000);
                    dt = dt.Date;
                }
                else if (resolution > 1 - 0.01)         // sek
                {
                    //Rund av til nærmeste sekund
                    dt = dt.AddMilliseconds(100);
                    dt = dt.AddMilliseconds(-dt.Millisecond);
                }

                strings[i] = dt.ToString(interpretationFormat, formatProvider);
                // The common part comes from the first element only. Later numbers that fall on
                // another day or minute do not change it.
                if(i==0 && commonPartFormat != "")
                    commonPart = dt.ToString(commonPartFormat, formatProvider);
            }
        }

        /// <summary>
        /// Candidate major steps in seconds, in ascending order from half a second up to two years.
        /// The month entries are multiples of the average month.
        /// </summary>
        private static double[] grids = new double[]
            { 
                0.5,
                1.0,
                2.0,
                5.0, 
                10.0, 
                20.0, 
                30.0, 
                1*oneMin,
                2*oneMin, 
                5.0*oneMin, 
                10.0*oneMin, 
                20.0*oneMin, 
                30.0*oneMin, 
                1.0*oneHour,
                2.0*oneHour,
                4.0*oneHour, 
                6.0*oneHour, 
                12.0*oneHour, 
                1.0*oneDay, 
                2.0*oneDay, 
                5.0*oneDay, 
                10.0*oneDay,
                1.0*oneMonth,
                2.0*oneMonth,
                3.0*oneMonth,
                4.0*oneMonth,
                6.0*oneMonth,
                1.0*oneYear,
                2.0*oneYear
            };

        public override double GetMajorDivision(IntervalBijection mapping, double minimumSpacing)
        {
            // dInt is how many minimum-spacing intervals fit across DomainA, and g is the DomainB
            // span in seconds per interval. Example: DomainA 0..100 with minimumSpacing 10 gives
            // 10 intervals, and a 3600 s DomainB span then gives g = 360 s.
            double dInt = (Math.Abs(mapping.DomainA.Last - mapping.DomainA.First))/minimumSpacing;

            double g = Math.Abs(mapping.DomainB.Last - mapping.DomainB.First)/dInt;

            // A zero DomainA span makes dInt 0 and g infinite, and zero spans on both sides make
            // it NaN. Either case returns NaN.
            if (!AuxMath.IsFinite(g))
                return Double.NaN;

            // Liten grid (under sekundet brukes 1, 2, 5 grid)
            if (g < 1)
                return AuxMath.Round125(g, AuxMath.RoundingMode.Up);

            // Stor grid
            if (g > oneYear)
            {
                // Above a year the step is counted in years, rounded by Round125 in that unit,
                // then scaled back to seconds.
                double grid = g / oneYear;
                grid = AuxMath.Round125(grid, AuxMath.RoundingMode.Up);
                return grid * oneYear;
            }


            // Between 1 s and one year the step is chosen from grids with RoundingMode.Up.
            return AuxMath.SelectFromList(g, grids, AuxMath.RoundingMode.Up);
        }

        /// <summary>
        /// Returnerer neste større grid for lineært grid
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public override double GetNextGreaterMajorDivision(double h)
        {
            // Liten grid (under sekundet brukes 1, 2, 5 grid)
            if (h < 1)
                return AuxMath.Round125(h * 1.001, AuxMath.RoundingMode.Up);

            // Stor grid
            if (h > oneYear)
            {
                double grid = h / oneYear;
                grid = AuxMath.Round125(grid * 1.001, AuxMath.RoundingMode.Up);
                return grid * oneYear;
            }


            return AuxMath.SelectFromList(h * 1.001, grids, AuxMath.RoundingMode.Up);
        }

        public override double GetNextSmallerMajorDivision(double h)
        {
            // Liten grid (under sekundet brukes 1, 2, 5 grid)
            if (h < 1)
                return AuxMath.Round125(h / 1.001, AuxMath.RoundingMode.Down);

            // Stor grid
            if (h > oneYear)
            {
                double grid = h / oneYear;
                grid = AuxMath.Round125(grid/1.001, AuxMath.RoundingMode.Down);
                return grid * oneYear;
            }


            return AuxMath.SelectFromList(h/1.001, grids, AuxMath.RoundingMode.Down);
        }

        /// <summary>
        /// Returns how many minor divisions a major step gets, or 0 when the step matches no known
        /// case.
        /// </summary>
        protected override int SubDivideGrid(double grid)
        {
            if (grid > oneYear)
            {
                double gridInterpreted = grid/oneYear;
                return base.SubDivideGrid(gridInterpreted);
            }
            else if (grid >= oneDay)
            {
                // Example: 172800 s rounds to 2 days and gives 2 divisions of 12 h. One average
                // month rounds to 30 days, matches none of 1, 2, 5 or 10, and falls to the month
                // checks.
                double numDays = (int) Math.Round(grid/oneDay);
                if (numDays == 1)
                {
                    return 4; // 4*6h 
                }
                else if (numDays == 2)
                {
                    return 2;  // 2*12h
                }
                else if (numDays == 5)
                {
                    return 5;  // 5*1d
                }
                else if (numDays == 10)
                {
                    return 2;  // 2*5d
                }
                else if (grid == oneMonth)
                {
                    return 3;
                }
                else if (grid == 2.0 * oneMonth)
                {
                    return 2;  // 2*1 mnd
                }
                else if (grid == 3.0 * oneMonth)
                {
                    return 3;  // 3*1 mnd
                }
                else if (grid == 4.0 * oneMonth)
                {
                    return 4;  // 4*1 mnd
                }
                else if (grid == 6.0 * oneMonth)
                {
                    return 6;  // 6*1 mnd
                }
                else if (grid == oneYear)
                {
                    return 4;  // 4*3 mnd
                }
                
                return 0;
            } 
            else if (grid >= 1)
            {
                // Steps are rounded to whole seconds before matching. Example: 600 s gives 2
                // divisions of 5 minutes.
                int seckGrid = (int)Math.Round(grid);
                if (seckGrid == oneDay)
                    return 4; // 4*6h
                else if (seckGrid == 12 * oneHour)
                    return 6; // 6*2h
                else if (seckGrid == 6 * oneHour)
                    return 6; // 6*1h            
                else if (seckGrid == 4 * oneHour)
                    return 4; // 4*1h            
                else if (seckGrid == 3 * oneHour)
                    return 3; // 3*1h            
                else if (seckGrid == 2 * oneHour)
                    return 2; // 2*1h     
                else if (seckGrid == oneHour)
                    return 6; // 6*10min     
                else if (seckGrid == 30 * oneMin)
                    return 3; // 3*10min     
                else if (seckGrid == 20 * oneMin)
                    return 2; // 2*10min     
                else if (seckGrid == 10 * oneMin)
                    return 2; // 2*5min     
                else if (seckGrid == 5 * oneMin)
                    return 5; // 5*1min     
                else if (seckGrid == 2 * oneMin)
                    return 2; // 2*1min     
                else if (seckGrid == oneMin)
                    return 6;   // 6*10s                
                else if (seckGrid == 30) // 30s
                    return 3;   // 3*10s                
                else if (seckGrid == 20) // 20s
                    return 2;   // 2*10s                
                else if (seckGrid == 10)
                    return 2;    // 2*5s                 
                else if (seckGrid == 5)
                    return 5;   // 5*1s                
                else if (seckGrid == 2)
                    return 2;   // 2*1s                
                else if (seckGrid == 1)
                    return 2;   // 2*0.5s                
                return 0;
            }
            else
            {
                return base.SubDivideGrid(grid);
            }
        }
        public override ScaleGraduation GraduateUniformly(IntervalBijection mapping, double majorGrid, int[] subDivisors)
        {
            //*** GraduationL for absolutt tid ***

            ScaleGraduation gl = new ScaleGraduation();

            // Tidsaksen er absolutt dato
            // Stor grid (rundt til dato)
            if (majorGrid >= 10 * oneDay)
            {

                int numOfDaysPrStep = (int)((majorGrid / oneDay) + 5); // År er ikke alltid 365 dager. 5 dager kompenserer for dette

                //1. Finn hvilken dato som tilsvarer den første dato på aksen, pluss/minus et tall datoer
                double firstNumber2Look = mapping.DomainB.First;

                DateTime displayFirstDate = NumberToInterpretation(firstNumber2Look);

                //2. Finn hvilken dato som 

                if (majorGrid >= oneYear)  // Grid = år
                {
                    double nYears = Math.Round(majorGrid / oneYear);

                    // Moves the start back to a multiple of the year step. Example: with a 2-year
                    // grid an odd year moves back to the even year before it.
                    int newFirstYear = (int)(Math.Floor(displayFirstDate.Year / nYears) * nYears);

                    displayFirstDate = new DateTime(newFirstYear, 1, 1);
                }
                else if (majorGrid >= 2 * oneMonth) // Grid = måned
                {
                    int nMonths = (int)Math.Round(majorGrid / oneMonth);

                    int monthIndex = displayFirstDate.Month - 1;
                    // Integer division snaps the month index to a multiple of nMonths. Example:
                    // with a 3-month grid indexes 3, 4 and 5 all become 3, so the start is the 1st
                    // of the fourth month.
                    monthIndex = (monthIndex / nMonths) * nMonths; // Til forrige N. dag

                    displayFirstDate = new DateTime(displayFirstDate.Year, monthIndex + 1, 1);
                }
                else
                {
                    // Steps from 10 days up to 2 months start at the 1st of the first month shown.
                    displayFirstDate = new DateTime(displayFirstDate.Year, displayFirstDate.Month, 1);
                }


                // Finn datoen som tilsvarer etter-tall for aksen

                DateTime displayLastDate = NumberToInterpretation(mapping.DomainB.Last);

                //3. Finn posisjoner for datoer yyyy.MM.01 eller yyyy.MM.N 
                double minSpacing = 0.1; // I sekunder
                // The window is widened by 0.1 s so that lines landing exactly on an axis end
                // survive floating-point error.
                double interpretationMin = mapping.DomainB.First - minSpacing;
                double interpretationMax = mapping.DomainB.Last + minSpacing;

                // Iteration starts at the aligned date, which may lie before the axis. Dates
                // outside the window are not labelled but still start a subdivision span.
                for (DateTime currTime = displayFirstDate; currTime < displayLastDate; )
                {
                    double currTimeNum = InterpretationToNumber(currTime);

                    string currTimeString = NumberToString(currTimeNum, -majorGrid);

                    // Finn posisjon
                    if (currTimeNum >= interpretationMin && currTimeNum <= interpretationMax)  // Sjekk alltid om posisjoner er inne på aksen
                    {
                        gl.Add(new GraduationLine(currTimeNum, currTimeString, majorGrid, 0));
                    }


                    //4. Legg til løype-streker.

                    if (majorGrid == 10.0 * oneDay && currTime.Day < 20)
                    {
                        currTime = currTime.AddDays(10);
                    }
                    else
                    {
                        currTime = currTime.AddDays(numOfDaysPrStep);  // Øk med N datoer først. Så juster til dag 1 i måned

                        currTime = currTime.AddDays(-(currTime.Day - 1));
                    }

                    double subDivisionGrid = majorGrid;
                    // For a one-month step split into 3, the subdivision grid becomes exactly 30
                    // days instead of the average month length.
                    if (majorGrid == oneMonth && subDivisors.Length > 0 && subDivisors[0] == 3)
                    {
                        subDivisionGrid = 30 * oneDay;
                    }


                    double numCurrTime = InterpretationToNumber(currTime);
                    // Subdivisions fill the span from this line to the next calendar position and
                    // are bounded by the widened window.
                    gl.AddSubdivisions(currTimeNum, numCurrTime, subDivisionGrid, subDivisors, 1, interpretationMin, interpretationMax);



                }
            }
            else
            {
                // The shift by T0's seconds since midnight makes multiples of majorGrid on the
                // shifted scale whole multiples counted from that midnight. Example: with T0 at
                // 06:30 (23400 s) and a 3600 s step, the multiple 25200 shifts back to 1800, which
                // is 07:00.
                double deltaT = _t0.TimeOfDay.TotalSeconds; // Translater linja tilbake til full nøyaktighet
                double first = mapping.DomainB.First + deltaT;
                double end = mapping.DomainB.Last + deltaT;

                gl.AddGraduationLines(first, end, majorGrid, subDivisors);

                foreach (GraduationLine g in gl)  // Legg til delstrekene "darvinistisk"
                {
                    g.Value = g.Value - deltaT;
                    // Only level-0 (major) lines get text. The negative step passed to
                    // NumberToString is made positive there.
                    if (g.Level == 0)
                        g.Text = NumberToString(g.Value, -g.RoundingGrid);
                }
            }


            return gl;
        }

        #region convinience methods
        public override string NumberToString(double number)
        {
            return NumberToString(number, System.Globalization.CultureInfo.CurrentCulture);
        }
        public override string NumberToString(double number, IFormatProvider formatProvider)
        {
            // Resolution 0 falls through to the last band, giving the full seven-digit fraction
            // with trailing zeros trimmed.
            return NumberToString(number, 0, formatProvider);
        }
        public override string NumberToString(double number, double resolution)
        {
            return NumberToString(number, resolution, System.Globalization.CultureInfo.CurrentCulture);
        }
        #endregion
    }
}
