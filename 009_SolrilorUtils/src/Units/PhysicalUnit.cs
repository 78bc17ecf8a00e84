/*
 * Describes a measured quantity as a set of scaled symbols, and uses that set both to print
 * numbers and to read them back. Formatting calls pick a prefix with FindPrefix, divide the number
 * by its Scale and append its Symbol. Parsing calls split text with the shared regex, match the
 * unit text against the symbols and then either keep the number or multiply it by Scale. The
 * static factories build the symbol sets, and the ready-made instances below are shared by every
 * caller, so SetScaleInterval on one of them changes how all later FindPrefix calls on it choose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solrilor.Utils.Units
{
    public class PhysicalUnit
    {
        /// <summary>
        /// The pattern is not anchored, so Match finds the first number anywhere in the text and
        /// ignores anything after the unit word. For "  2.5 kHz" the number group is "2.5" and the
        /// unit group is "kHz"; for "42" the unit group is empty.
        /// </summary>
        private static Regex _regex = new Regex(@"\s*(?<number>[-+.,eE0-9]+)+\s*(?<unit>\w*)");


        // -------------

        private PhysicalUnitPrefix[] _prefixes;

        /// <summary>
        /// Returns the symbol of the first prefix whose Scale is exactly 1.0, such as "s" for
        /// Seconds or "B" for Bytes. When no prefix has scale 1 it falls back to the first entry,
        /// so the array must hold at least one prefix.
        /// </summary>
        public string BaseUnit
        {
            get
            {
                for (int i = 0; i < _prefixes.Length; i++)
                {
                    if (_prefixes[i].Scale == 1.0)
                    {
                        return _prefixes[i].Symbol;
                    }
                }

                // error no prefix found
                return _prefixes[0].Symbol;
            }
        }

        /// <summary>
        /// Hands out the internal array itself, so changes to its elements, such as a
        /// ScaleInterval, are seen by this unit.
        /// </summary>
        public PhysicalUnitPrefix[] Prefixes { get { return _prefixes; } }

        /// <summary>
        /// Gets the QuantityName property
        /// </summary>
        public QuantityName QuantityName { get; }

        /// <summary>
        /// if <see cref="QuantityName"/> is set to <see cref="QuantityName.Custom"/> then this
        /// this property give the complete custom name
        /// </summary>
        public string CustomQuantityName { get; }

        /// <summary>
        /// Left null by the constructors that take no dimensions.
        /// </summary>
        public Dimension[] BaseDimensions { get; }

        // -------------

        /// <summary>
        /// After calling this method all prefixes will get have ScaleInterval set to let the prefix
        /// only be used when the number is some suitable fraction of that interval in this prefix.
        /// </summary>
        /// <param name="interval"></param>
        public void SetScaleInterval(double interval)
        {
            // Only prefixes that carry a ScaleBoundary are touched. Writing through the array
            // index changes the stored struct itself, whereas a copy taken from the array would
            // not change. With TimeBoundaries and an interval of 7200, min (boundary 600) and h
            // (boundary 7200) pass FindPrefix's interval test for any number, while day, whose
            // boundary 172800 exceeds the interval, fails it for every number.
            for (int i = 0; i < _prefixes.Length; i++)
            {
                if (!Double.IsNaN(_prefixes[i].ScaleBoundary))
                {
                    _prefixes[i].ScaleInterval = interval;
                }
            }
        }

        // -------------

        public static readonly PhysicalUnit Hertz = SIUnit("Hz", 1E0, 1E9);
        /// <summary>
        /// SIUnit keeps only the prefixes whose scale lies in the given range. 1E-12 to 1E0 gives
        /// ps, ns, us, μs, ms and s, and Hertz above gives Hz, kHz, MHz and GHz.
        /// </summary>
        public static readonly PhysicalUnit Seconds = SIUnit("s", 1E-12, 1E0);
        public static readonly PhysicalUnit Days = SIUnit("d", 1E-12, 1E0);
        /// <summary>
        /// Yields B, KB, MB and GB at powers of 1024.
        /// </summary>
        public static readonly PhysicalUnit Bytes = BinaryUnit("B");
        /// <summary>
        /// The trailing "u" entry shares the scale of "μs". FindPrefix and FindBestPrefix replace a
        /// candidate only on a strict comparison, so the earlier "μs" wins when formatting, while
        /// the exact text "u" can still be parsed.
        /// </summary>
        public static readonly PhysicalUnit Time = new PhysicalUnit(new PhysicalUnitPrefix[] {
            new PhysicalUnitPrefix("ps", 1E-12),
            new PhysicalUnitPrefix("ns", 1E-9),
            new PhysicalUnitPrefix("μs", 1E-6),
            new PhysicalUnitPrefix("ms", 1E-3),
            new PhysicalUnitPrefix("s", 1E0),
            new PhysicalUnitPrefix("min", 60E0),
            new PhysicalUnitPrefix("h", 3600E0),
            new PhysicalUnitPrefix("day", 3600E0 * 24E0),
            new PhysicalUnitPrefix("u", 1E-6),
    });

        /// <summary>
        /// Same symbols as Time, but min, h and day carry boundaries of 600, 7200 and 172800
        /// seconds. FindPrefix switches to them only once the absolute number reaches the boundary:
        /// 300 stays "300 s" rather than "5 min", while 900 becomes "15 min".
        /// </summary>
        public static readonly PhysicalUnit TimeBoundaries = new PhysicalUnit(new PhysicalUnitPrefix[] {
            new PhysicalUnitPrefix("ps", 1E-12),
            new PhysicalUnitPrefix("ns", 1E-9),
            new PhysicalUnitPrefix("μs", 1E-6),
            new PhysicalUnitPrefix("ms", 1E-3),
            new PhysicalUnitPrefix("s", 1E0),
            new PhysicalUnitPrefix("min", 60E0, 0, 60E0 * 10),
            new PhysicalUnitPrefix("h", 3600E0, 0, 3600E0 * 2E0),
            new PhysicalUnitPrefix("day", 3600E0 * 24E0, 0, 3600E0 * 24E0 * 2),
            new PhysicalUnitPrefix("u", 1E-6),
    });

        // -------------

        public static PhysicalUnit SIUnit(string baseUnit, double minPrefix, double maxPrefix)
        {
            // Listed in ascending scale. FindScale returns the first case-insensitive match, so
            // this order decides between symbols such as "mHz" and "MHz". The "u" and "μ" entries
            // share 1E-6, so both spellings exist whenever that scale is in range.
            var defaultPrefixes = new PhysicalUnitPrefix[]
                {
                    new PhysicalUnitPrefix("a" , 1E-18),
                    new PhysicalUnitPrefix("f" , 1E-15),
                    new PhysicalUnitPrefix("p" , 1E-12),
                    new PhysicalUnitPrefix("n" , 1E-9),
                    new PhysicalUnitPrefix("u" , 1E-6),
                    new PhysicalUnitPrefix("μ" , 1E-6),
                    new PhysicalUnitPrefix("m" , 1E-3),
                    new PhysicalUnitPrefix("" , 1E0),
                    new PhysicalUnitPrefix("k" , 1E3),
                    new PhysicalUnitPrefix("M" , 1E6),
                    new PhysicalUnitPrefix("G" , 1E9),
                    new PhysicalUnitPrefix("T" , 1E12),
                    new PhysicalUnitPrefix("P" , 1E15),
                    new PhysicalUnitPrefix("E" , 1E18),
                };


            var prefixes = new System.Collections.Generic.List<PhysicalUnitPrefix>();

            // The literal "NoPrefix" yields a single symbol "" at scale 1 and ignores minPrefix
            // and maxPrefix.
            if (baseUnit.Equals("NoPrefix"))
            {
                prefixes.Add(new PhysicalUnitPrefix("", 1E0));
            }
            else
            {
                foreach (var prefix in defaultPrefixes)
                {
                    // The 0.1 percent slack keeps a bound that is computed, rather than written as
                    // a literal, from missing its matching prefix through rounding.
                    if (((minPrefix * 0.999) <= prefix.Scale) &&
                        ((maxPrefix * 1.001) >= prefix.Scale))
                    {
                        // Each symbol is the prefix letter joined to the base, so the scale-1
                        // entry's symbol is the base unit itself, which BaseUnit relies on.
                        prefixes.Add(new PhysicalUnitPrefix(prefix.Symbol + baseUnit, prefix.Scale));
                    }
                }
            }

            return new PhysicalUnit(prefixes.ToArray());
        }

        public static PhysicalUnit BinaryUnit(string baseUnit)
        {
            var defaultPrefixes = new PhysicalUnitPrefix[]
                {
                    new PhysicalUnitPrefix("" , 1),
                    new PhysicalUnitPrefix("K" , 1024),
                    new PhysicalUnitPrefix("M" , 1048576),
                    new PhysicalUnitPrefix("G" , 1073741824),
                };
            // Builds a new array with the base unit appended to each symbol; for example, "K" +
            // "B" gives "KB" at 1024.
            var prefixes = new PhysicalUnitPrefix[defaultPrefixes.Length];
            for (int i = 0; i < defaultPrefixes.Length; i++)
            {
                prefixes[i] = new PhysicalUnitPrefix(defaultPrefixes[i].Symbol + baseUnit, defaultPrefixes[i].Scale);
            }

            return new PhysicalUnit(prefixes);
        }


        // -------------

        public PhysicalUnit(PhysicalUnitPrefix[] prefixes)
        {
            // Stores the caller's array by reference, so later edits to that array, including
            // those made by SetScaleInterval, are shared.
            _prefixes = prefixes;
        }

        /// <summary>
        /// Create a physical unit with quantity name.
        /// </summary>
        /// <param name="prefixes"></param>
        /// <param name="quantityName"></param>
        public PhysicalUnit(PhysicalUnitPrefix[] prefixes, QuantityName quantityName)
        {
            _prefixes = prefixes;
            QuantityName = quantityName;
        }

        /// <summary>
        /// Create a physical unit with quantity name and base dimensions.
        /// </summary>
        /// <param name="prefixes"></param>
        /// <param name="quantityName"></param>
        /// <param name="baseDimensions"></param>
        public PhysicalUnit(PhysicalUnitPrefix[] prefixes, QuantityName quantityName, params Dimension[] baseDimensions)
        {
            _prefixes = prefixes;
            QuantityName = quantityName;
            BaseDimensions = baseDimensions;
        }


        /// <summary>
        /// Create a physical unit with custom quantity name and base dimensions.
        /// </summary>
        /// <param name="prefixes"></param>
        /// <param name="customQuantityName"></param>
        /// <param name="baseDimensions"></param>
        public PhysicalUnit(PhysicalUnitPrefix[] prefixes, string customQuantityName, params Dimension[] baseDimensions)
        {
            _prefixes = prefixes;
            // Marks the unit as custom so that TryParseQuantity and ToString use
            // CustomQuantityName.
            QuantityName = QuantityName.Custom;
            CustomQuantityName = customQuantityName;
            BaseDimensions = baseDimensions;
        }


        // -------------

        public string NumberToString(double number)
        {
            // Uses FindPrefix, which honours ScaleBoundary and ScaleInterval, and formats with the
            // current culture.
            PhysicalUnitPrefix prefix = FindPrefix(number);
            return NumberToString(number, prefix);
        }

        public string NumberToStringWithoutUnit(double number, string numberFormat)
        {
            PhysicalUnitPrefix prefix = FindPrefix(number);
            // Keeps the text before the first space, which drops the symbol that NumberToString
            // appends after a space.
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

        public string NumberToString(double number, PhysicalUnitPrefix prefix)
        {
            // Example with Hertz: 2500 picks kHz, 2500 / 1000 gives 2.5, and the result is "2.5
            // kHz".
            return String.Format("{0} {1}", number / prefix.Scale, prefix.Symbol);
        }

        public string NumberToString(double number, PhysicalUnitPrefix prefix, string numberFormat)
        {
            return NumberToString(number, prefix, numberFormat, true);
        }

        public string NumberToString(double number, PhysicalUnitPrefix prefix, string numberFormat, bool showUnit)
        {
            // Without a format provider, ToString uses the current culture.
            var numberString = (number / prefix.Scale).ToString(numberFormat);

            if (!showUnit)
                return numberString;

            return String.Format("{0} {1}", numberString, prefix.Symbol);
        }

        public string NumberToString(double number, PhysicalUnitPrefix prefix, NumberFormattingMode format, int nDigits, bool showUnit)
        {
            var numberString = StringUtils.NumberToString(number / prefix.Scale, format, nDigits);
            if (!showUnit)
                return numberString;

            // Unlike the other overloads, this one puts no space between the number and the
            // symbol.
            return String.Format("{0}{1}", numberString, prefix.Symbol);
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
            return String.Format("{0} {1}", (number / prefix.Scale).ToString(formatProvider), prefix.Symbol);
        }

        public string NumberToString(double number, PhysicalUnitPrefix prefix, string numberFormat, IFormatProvider formatProvider)
        {
            return String.Format("{0} {1}", (number / prefix.Scale).ToString(numberFormat, formatProvider), prefix.Symbol);
        }

        // -------------

        public PhysicalUnitPrefix FindBestPrefix(params double[] numbers)
        {
            // Starts from a default prefix whose Scale is 0, so any real candidate replaces it.
            // Across all non-zero numbers the prefix with the largest scale wins: 2500 and 3E6
            // with Hertz give MHz, which prints them as 0.0025 MHz and 3 MHz.
            PhysicalUnitPrefix bestPrefix = new PhysicalUnitPrefix();

            foreach (var number in numbers)
            {
                if (number != 0.0)
                {
                    var numberBestPrefix = FindBestPrefix(number);
                    if (numberBestPrefix.Scale > bestPrefix.Scale)
                    {
                        bestPrefix = numberBestPrefix;
                    }
                }
            }

            // A Scale still at 0 means every number was zero or the list was empty.
            // FindBestPrefix(0.0) then binds to the single-number overload, not back to this one.
            if (bestPrefix.Scale == 0.0)
            {
                return FindBestPrefix(0.0);
            }
            return bestPrefix;
        }

        public PhysicalUnitPrefix FindBestPrefix(double number)
        {
            // Zero has no magnitude to match, so it is treated as 1, which picks the scale-1
            // prefix when one is present.
            if (number == 0.0)
            {
                number = 1.0;
            }

            // distance holds the scaled value of the current pick. The result is the prefix giving
            // the smallest scaled value that is still at least 1; if no prefix reaches 1, it is
            // the one giving the largest value.
            double distance = 0;
            PhysicalUnitPrefix prefixFound = new PhysicalUnitPrefix();

            foreach (var prefix in _prefixes)
            {
                var value = (Math.Abs(number) / prefix.Scale);

                // Trace for 2500 with Hertz: Hz gives 2500 and is taken because 2500 > 0. kHz
                // gives 2.5; both values are at least 1 and 2.5 is smaller, so kHz replaces Hz.
                // MHz gives 0.0025, which is below 1 and not above 2.5, so kHz stays.
                if (value >= 1.0 && distance >= 1.0)
                {
                    if (value < distance)
                    {
                        distance = value;
                        prefixFound = prefix;
                    }
                }
                else if (value > distance)
                {
                    distance = value;
                    prefixFound = prefix;
                }
            }
            return prefixFound;
        }

        /// <summary>
        /// Makes the same selection as FindBestPrefix, with two differences. A scaled value from
        /// 0.99999 up counts as reaching 1, and once a pick has reached 1, a smaller candidate
        /// replaces it only if that prefix passes its ScaleBoundary and ScaleInterval tests.
        /// </summary>
        public PhysicalUnitPrefix FindPrefix(double number)
        {
            if (number == 0.0)
            {
                number = 1.0;
            }

            double distance = 0;
            PhysicalUnitPrefix prefixFound = new PhysicalUnitPrefix();

            foreach (var prefix in _prefixes)
            {
                var value = (Math.Abs(number) / prefix.Scale);

                // The 0.99999 threshold lets a number that came out of rounding just under a
                // prefix still use it: 0.9999999 with Seconds prints in s, not as 999.9999 ms.
                if (value >= 0.99999 && distance >= 0.99999)
                {
                    // A prefix with neither a boundary nor an interval is accepted just as in
                    // FindBestPrefix.
                    if (value < distance &&
                        Double.IsNaN(prefix.ScaleBoundary) &&
                        Double.IsNaN(prefix.ScaleInterval))
                    {
                        distance = value;
                        prefixFound = prefix;
                    }
                    else if (value < distance &&
                        !Double.IsNaN(prefix.ScaleBoundary) &&
                        Double.IsNaN(prefix.ScaleInterval) &&
                        (Math.Abs(number) >= prefix.ScaleBoundary))
                    {
                        // Reached for a prefix with a boundary but no interval, and only when the
                        // absolute number is at least that boundary.
                        distance = value;
                        prefixFound = prefix;
                    }
                    else if (value < distance &&
                        !Double.IsNaN(prefix.ScaleBoundary) &&
                        !Double.IsNaN(prefix.ScaleInterval) &&
                        (prefix.ScaleInterval >= prefix.ScaleBoundary))
                    {
                        // Reached when both are set. The number is not looked at: the prefix
                        // qualifies as long as the interval from SetScaleInterval is at least its
                        // boundary.
                        distance = value;
                        prefixFound = prefix;
                    }
                }
                else if (value > distance)
                {
                    // Moving to a larger scaled value is never blocked by boundaries; this is how
                    // the first prefix is taken from the starting distance of 0.
                    distance = value;
                    prefixFound = prefix;
                }
            }
            return prefixFound;
        }

        /// <summary>
        /// Picks the largest-scale prefix among those FindPrefix chooses for each non-zero number,
        /// and falls back to the choice for zero when no number is non-zero.
        /// </summary>
        public PhysicalUnitPrefix FindPrefix(params double[] numbers)
        {
            PhysicalUnitPrefix bestPrefix = new PhysicalUnitPrefix();

            foreach (var number in numbers)
            {
                if (number != 0.0)
                {
                    var numberBestPrefix = FindPrefix(number);
                    if (numberBestPrefix.Scale > bestPrefix.Scale)
                    {
                        bestPrefix = numberBestPrefix;
                    }
                }
            }

            if (bestPrefix.Scale == 0.0)
            {
                return FindPrefix(0.0);
            }
            return bestPrefix;
        }


        /// <summary>
        /// Matches unit against the symbols, first with ordinal equality and then ignoring case. It
        /// succeeds only when exactly one symbol matches in the first pass that finds any, and it
        /// returns the stored prefix, not the caller's text.
        /// </summary>
        public bool TryFindPrefix(string unit, out PhysicalUnitPrefix physicalUnitPrefix)
        {
            // On failure the out value may still hold the last candidate seen, so callers should
            // use it only when true is returned.
            physicalUnitPrefix = PhysicalUnitPrefix.Empty;
            if (String.IsNullOrEmpty(unit))
            {
                return false;
            }

            int count = 0;
            foreach (var prefixSymbol in _prefixes)
            {
                // Symbols longer than unit are skipped, so a shortened form such as "k" does not
                // find "kHz". TryParse has no such check and does accept abbreviations.
                if (unit.Length >= prefixSymbol.Symbol.Length)
                {
                    if ((prefixSymbol.Symbol.Length == unit.Length) &&
                            (prefixSymbol.Symbol.Equals(unit)))
                    {
                        count++;
                        physicalUnitPrefix = prefixSymbol;
                    }
                    else if (prefixSymbol.Symbol.StartsWith(unit))
                    {
                        count++;
                        physicalUnitPrefix = prefixSymbol;
                    }
                }
            }

            if (count == 1)
            {
                return true;
            }

            // Two or more exact-case matches, for example from a repeated symbol, make the text
            // ambiguous, and the method stops without trying the case-insensitive pass.
            if (count > 1)
            {
                return false;
            }

            count = 0;
            // Case-insensitive retry: "khz" finds "kHz" with Hertz, but in a unit that has both
            // "mHz" and "MHz", "mhz" matches two symbols and fails.
            unit = unit.ToLower();
            foreach (var prefixSymbol in _prefixes)
            {
                if (unit.Length >= prefixSymbol.Symbol.Length)
                {
                    if ((prefixSymbol.Symbol.Length == unit.Length) &&
                            (prefixSymbol.Symbol.ToLower().Equals(unit)))
                    {
                        count++;
                        physicalUnitPrefix = prefixSymbol;
                    }
                    else if (prefixSymbol.Symbol.ToLower().StartsWith(unit))
                    {
                        count++;
                        physicalUnitPrefix = prefixSymbol;
                    }
                }
            }

            if (count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses a string containing a number and possibly a unit into a <see cref="Quantity"/>."/>.
        /// <para>
        /// This method operates on strings of the following (regex) pattern:
        /// <![CDATA[ \s*(?<number>[-+.,eE0-9]+)+\s*(?<unit>\w*) ]]>
        /// </para>
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="quantity">When this method returns, contains a <see cref="Quantity"/> equivalent to the number contained in s.</param>
        /// <returns>A bool value that is true if the cast succeed, false otherwise.</returns>
        public bool TryParseQuantity(string s, out Quantity quantity)
        {
            // Uses the invariant culture, so "." is the decimal separator. NumberStyles.Float does
            // not allow thousands separators, so "1,5" is rejected.
            return TryParseQuantity(s, out quantity, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a string containing a number (with a specific <paramref name="formatProvider"/>)
        /// and possibly a unit into a <see cref="Quantity"/>."/>.
        /// <para>
        /// This method operates on strings of the following (regex) pattern:
        /// <![CDATA[ \s*(?<number>[-+.,eE0-9]+)+\s*(?<unit>\w*) ]]>
        /// </para>
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="quantity">When this method returns, contains a <see cref="Quantity"/> equivalent to the number contained in s.</param>
        /// <param name="formatProvider"></param>
        /// <returns>A bool value that is true if the cast succeed, false otherwise.</returns>
        public bool TryParseQuantity(string s, out Quantity quantity, IFormatProvider formatProvider)
        {
            quantity = Quantity.Empty;

            Match match = _regex.Match(s);
            if (!match.Success)
                return false;

            double number;
            if (!double.TryParse(match.Groups["number"].ToString(), NumberStyles.Float, formatProvider, out number))
                return false;

            var unit = match.Groups["unit"].ToString();
            // With no unit text the number is taken as it is. A custom unit passes
            // CustomQuantityName to Quantity instead of an empty string.
            if (unit == "")
            {
                if (QuantityName != QuantityName.Custom)
                {
                    quantity = new Quantity(number, QuantityName, "");
                }
                else
                {
                    quantity = new Quantity(number, QuantityName.Custom, CustomQuantityName);
                }
                return true;
            }

            PhysicalUnitPrefix prefix;
            if (TryFindPrefix(unit, out prefix))
            {
                // The number stays in the unit the text named and is not converted to the base.
                // The stored unit is the matched symbol, so "khz" is stored as "kHz".
                QuantityInfo info = new QuantityInfo(QuantityName, CustomQuantityName, prefix.Symbol);
                quantity = new Quantity(number, info);
                return true;
            }
            // Unit text that matches no symbol, or more than one, fails the whole parse.
            return false;
        }


        /// <summary>
        /// Parses a string containing a number and possibly a unit into its <see cref="double"/> counterpart.
        /// <para>
        /// This method operates on strings of the following (regex) pattern:
        /// <![CDATA[ \s*(?<number>[-+.,eE0-9]+)+\s*(?<unit>\w*) ]]>
        /// </para>
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="number">When this method returns, contains the double equivalent to the number contained in s.</param>
        /// <returns>A bool value that is true if the cast succeed, false otherwise.</returns>
        public bool TryParse(string s, out double number)
        {
            // Unlike TryParseQuantity, this converts the result to the base unit: "2.5 kHz" with
            // Hertz gives 2500.
            return TryParse(s, out number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a string containing a number (with a specific <paramref name="formatProvider"/>) and possibly a unit into its <see cref="double"/> counterpart.
        /// <para>
        /// This method operates on strings of the following (regex) pattern:
        /// <![CDATA[ \s*(?<number>[-+.,eE0-9]+)+\s*(?<unit>\w*) ]]>
        /// </para>
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="number">When this method returns, contains the double equivalent to the number contained in s.</param>
        /// <param name="formatProvider"></param>
        /// <returns>A bool value that is true if the cast succeed, false otherwise.</returns>
        public bool TryParse(string s, out double number, IFormatProvider formatProvider)
        {
            number = 0;

            Match match = _regex.Match(s);
            if (!match.Success)
                return false;

            double doubleNumber;
            if (!double.TryParse(match.Groups["number"].ToString(), NumberStyles.Float, formatProvider, out doubleNumber))
                return false;

            var unit = match.Groups["unit"].ToString();
            if (unit == "")
            {
                // No unit text means the number is taken to be in base units already.
                number = doubleNumber;
                return true;
            }

            int count = 0;
            foreach (var prefix in _prefixes)
            {
                // An exact ordinal match wins at once, before any abbreviation is considered. For
                // a unit with symbols "mm", "m" and "km", the text "m" therefore resolves to "m"
                // instead of being ambiguous with "mm".
                if (prefix.Symbol.Equals(unit))
                {
                    number = doubleNumber * prefix.Scale;
                    return true;
                }
            }

            // Abbreviation pass: any symbol that begins with the text counts. With Time, "mi"
            // finds only "min" (60 times the number), while "m" finds both "ms" and "min" and
            // fails.
            foreach (var prefix in _prefixes)
            {
                if (prefix.Symbol.StartsWith(unit))
                {
                    count++;
                    number = doubleNumber * prefix.Scale;
                }
            }

            if (count == 1)
            {
                return true;
            }

            // Ambiguous text fails, and number keeps the last candidate's value rather than being
            // reset.
            if (count > 1)
            {
                return false;
            }


            count = 0;
            // The case-insensitive abbreviation pass runs only when the exact-case pass found
            // nothing.
            unit = unit.ToLower();
            foreach (var prefix in _prefixes)
            {
                if (prefix.Symbol.ToLower().StartsWith(unit))
                {
                    count++;
                    number = doubleNumber * prefix.Scale;
                }
            }

            if (count == 1)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// A case-insensitive exact lookup that returns the first matching symbol's Scale, or NaN
        /// when none matches. Because the SI table is ascending, in a unit holding both "mHz" and
        /// "MHz" any casing of either returns 1E-3.
        /// </summary>
        public double FindScale(string unit)
        {
            foreach (var prefix in _prefixes)
            {
                if (prefix.Symbol.Equals(unit, StringComparison.OrdinalIgnoreCase))
                {
                    return prefix.Scale;
                }
            }
            return Double.NaN;
        }

        public override string ToString()
        {
            // A custom unit shows both the enum value and the custom name, for example "Custom ->
            // Name [s]".
            if (QuantityName == QuantityName.Custom)
            {
                return String.Format("{0} -> {1} [{2}]", QuantityName, CustomQuantityName, BaseUnit);
            }
            return String.Format("{0} [{1}]", QuantityName, BaseUnit);
        }
    }
}
