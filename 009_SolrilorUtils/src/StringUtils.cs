using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Solrilor.Utils
{
    /// <summary>
    /// Number formatting by NumberFormattingMode and small string parsing helpers. Numbers are
    /// written with the invariant culture.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Unit text that means "write no unit".
        /// </summary>
        public const string NoUnit = "NoUnit";

        private static readonly string[] SiPrefixes = { "a", "f", "p", "n", "µ", "m", "", "k", "M", "G", "T", "P", "E" };

        public static string NumberToString(this double number, NumberFormattingMode mode, int nDigits)
        {
            return NumberToString(number, mode, nDigits, "");
        }

        /// <summary>
        /// Rounds the number to nDecimals decimals first, then formats it.
        /// </summary>
        public static string NumberToString(this double number, NumberFormattingMode mode, int nDigits, int nDecimals)
        {
            return NumberToString(Math.Round(number, Math.Max(0, Math.Min(15, nDecimals))), mode, nDigits, "");
        }

        /// <summary>
        /// The unit follows after a space; an empty unit or "NoUnit" writes none. With SI the
        /// prefix stands before the unit, e.g. 4700 with 1 digit and "Hz" gives "4.7 kHz".
        /// </summary>
        public static string NumberToString(this double number, NumberFormattingMode mode, int nDigits, string unit)
        {
            return NumberToString(number, mode, nDigits, unit, double.MinValue, double.MaxValue, false);
        }

        /// <summary>
        /// The number with the prefix of the unit chosen among the SI prefixes from minScale to
        /// maxScale, e.g. 0.25 with "s" and both scales 1e-3 gives "250.000ms" (3 digits).
        /// </summary>
        public static string NumberToString(this double number, NumberFormattingMode mode, int nDigits, string unit, double minScale, double maxScale)
        {
            return PhysicalUnit.SIUnit(unit, minScale, maxScale).NumberToString(number, mode, nDigits, true);
        }

        /// <summary>
        /// Numbers below min or above max are written as min or max. trailingZerosSuppression
        /// removes zeros at the end of the decimals.
        /// </summary>
        public static string NumberToString(this double number, NumberFormattingMode mode, int nDigits, string unit, double min, double max, bool trailingZerosSuppression)
        {
            if (unit == null || unit == NoUnit)
                unit = "";
            if (nDigits < 0)
                nDigits = 0;
            if (number < min) number = min;
            if (number > max) number = max;

            if (double.IsNaN(number) || double.IsInfinity(number))
                return Join(number.ToString(CultureInfo.InvariantCulture), "", unit);

            string text;
            string prefix = "";
            switch (mode)
            {
                case NumberFormattingMode.None:
                    text = number.ToString("R", CultureInfo.InvariantCulture);
                    break;
                case NumberFormattingMode.Engineering:
                    text = Engineering(number, nDigits, out int exponent);
                    text += "E" + (exponent < 0 ? "-" : "+") + Math.Abs(exponent).ToString("00", CultureInfo.InvariantCulture);
                    break;
                case NumberFormattingMode.Scientific:
                    text = number.ToString("E" + nDigits, CultureInfo.InvariantCulture);
                    break;
                case NumberFormattingMode.SI:
                    text = Engineering(number, nDigits, out int siExponent);
                    int index = siExponent / 3 + 6;
                    if (index < 0 || index >= SiPrefixes.Length)
                    {
                        text = number.ToString("E" + nDigits, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        prefix = SiPrefixes[index];
                    }
                    break;
                case NumberFormattingMode.General:
                    text = number.ToString(nDigits > 0 ? "G" + nDigits : "G", CultureInfo.InvariantCulture);
                    break;
                case NumberFormattingMode.Auto:
                    double magnitude = Math.Abs(number);
                    text = magnitude == 0 || (magnitude >= 1e-3 && magnitude < 1e6)
                        ? number.ToString("F" + nDigits, CultureInfo.InvariantCulture)
                        : number.ToString("E" + nDigits, CultureInfo.InvariantCulture);
                    break;
                case NumberFormattingMode.LeadingSign:
                    text = number.ToString("+0." + new string('0', nDigits) + ";-0." + new string('0', nDigits) + ";0." + new string('0', nDigits), CultureInfo.InvariantCulture).TrimEnd('.');
                    break;
                default:
                    text = number.ToString("F" + nDigits, CultureInfo.InvariantCulture);
                    break;
            }

            if (trailingZerosSuppression)
                text = SuppressTrailingZeros(text);
            return Join(text, prefix, unit);
        }

        /// <summary>
        /// Mantissa of number times 10^exponent, with exponent a multiple of 3 and the mantissa in
        /// [1, 1000), written with nDigits decimals.
        /// </summary>
        private static string Engineering(double number, int nDigits, out int exponent)
        {
            exponent = 0;
            if (number == 0)
                return 0.0.ToString("F" + nDigits, CultureInfo.InvariantCulture);
            exponent = (int)Math.Floor(Math.Log10(Math.Abs(number)) / 3) * 3;
            double mantissa = number / Math.Pow(10, exponent);
            // Rounding may carry the mantissa up to 1000, e.g. 999.96 with one decimal.
            if (Math.Abs(Math.Round(mantissa, Math.Min(15, nDigits))) >= 1000)
            {
                exponent += 3;
                mantissa /= 1000;
            }
            return mantissa.ToString("F" + nDigits, CultureInfo.InvariantCulture);
        }

        private static string SuppressTrailingZeros(string text)
        {
            int exponentIndex = text.IndexOfAny(new[] { 'E', 'e' });
            string mantissa = exponentIndex >= 0 ? text.Substring(0, exponentIndex) : text;
            string exponent = exponentIndex >= 0 ? text.Substring(exponentIndex) : "";
            if (mantissa.Contains("."))
                mantissa = mantissa.TrimEnd('0').TrimEnd('.');
            return mantissa + exponent;
        }

        private static string Join(string number, string prefix, string unit)
        {
            string suffix = prefix + unit;
            return suffix.Length == 0 ? number : number + " " + suffix;
        }

        /// <summary>
        /// Splits a parameter list at commas or semicolons. Parts in parentheses or double quotes
        /// stay together and lose their outer parentheses or quotes, so "(a,b),c" gives "a,b" and
        /// "c". Parts are trimmed; empty input gives no parts.
        /// </summary>
        public static string[] ParseParameters(string text)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(text))
                return result.ToArray();

            var current = new StringBuilder();
            int depth = 0;
            bool inQuotes = false;
            bool grouped = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    grouped = true;
                    continue;
                }
                if (!inQuotes)
                {
                    if (c == '(')
                    {
                        if (depth++ == 0) { grouped = true; continue; }
                    }
                    else if (c == ')')
                    {
                        if (--depth == 0) continue;
                    }
                    else if ((c == ',' || c == ';') && depth == 0)
                    {
                        AddParameter(result, current, grouped);
                        grouped = false;
                        continue;
                    }
                }
                current.Append(c);
            }
            AddParameter(result, current, grouped);
            return result.ToArray();
        }

        private static void AddParameter(List<string> result, StringBuilder current, bool grouped)
        {
            string value = grouped ? current.ToString() : current.ToString().Trim();
            if (value.Trim().Length > 0 || grouped)
                result.Add(value.Trim());
            current.Clear();
        }

        /// <summary>
        /// Replaces each %name% by resolve(name); a null result becomes empty. "%%" stands for a
        /// single percent sign.
        /// </summary>
        public static string ExpandVariables(string text, Func<string, string> resolve)
        {
            if (text == null)
                return null;
            var result = new StringBuilder();
            int pos = 0;
            while (pos < text.Length)
            {
                int start = text.IndexOf('%', pos);
                int end = start >= 0 ? text.IndexOf('%', start + 1) : -1;
                if (start < 0 || end < 0)
                {
                    result.Append(text, pos, text.Length - pos);
                    break;
                }
                result.Append(text, pos, start - pos);
                string name = text.Substring(start + 1, end - start - 1);
                result.Append(name.Length == 0 ? "%" : resolve(name) ?? "");
                pos = end + 1;
            }
            return result.ToString();
        }

        /// <summary>
        /// Splits a waveform's legend text into its parts. The texts look like "Ch1 (A1)" (name and
        /// input), "Ch1 (run.tpc5[0,1])" or "run.tpc5[0,1] (Ch1)" (name and file channel),
        /// "run.tpc5[0,1]" (file channel only), each of them possibly wrapped in a formula as
        /// "Formula(text)". Any other text is taken as the name.
        /// </summary>
        public static WaveformNameParts ParseWaveformName(string text)
        {
            text = (text ?? "").Trim();
            string formulaName = null;
            Match match = Regex.Match(text, @"^([^\s()\[\]]+)\((.*)\)$");
            if (match.Success && IsBalanced(match.Groups[2].Value))
            {
                formulaName = match.Groups[1].Value;
                text = match.Groups[2].Value.Trim();
            }

            string name = text, bnc = null, file = null;
            if ((match = Regex.Match(text, @"^(.*?)\s*\(([^()]*\[\d+,\d+\])\)$")).Success)
            {
                name = match.Groups[1].Value;
                file = "(" + match.Groups[2].Value + ")";
            }
            else if ((match = Regex.Match(text, @"^(.*\[\d+,\d+\])\s*\((.*)\)$")).Success)
            {
                file = "(" + match.Groups[1].Value + ")";
                name = match.Groups[2].Value;
            }
            else if (Regex.IsMatch(text, @"\[\d+,\d+\]$"))
            {
                file = "(" + text + ")";
                name = "";
            }
            else if ((match = Regex.Match(text, @"^(.*?)\s*(\([^()]*\))$")).Success)
            {
                name = match.Groups[1].Value;
                bnc = match.Groups[2].Value;
            }
            return new WaveformNameParts(name, bnc, file) { FormulaName = formulaName };
        }

        private static bool IsBalanced(string text)
        {
            int depth = 0;
            foreach (char c in text)
            {
                depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                if (depth < 0)
                    return false;
            }
            return depth == 0;
        }

        /// <summary>
        /// The path with a directory separator at its end.
        /// </summary>
        public static string WithDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path) || path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar)
                return path;
            return path + Path.DirectorySeparatorChar;
        }

        public static void SplitLines(string text, ICollection<string> lines)
        {
            SplitLines(text, lines, 0);
        }

        /// <summary>
        /// Adds each line of text to lines, indented by indent spaces. "\r\n", "\n" and "\r" end a
        /// line; a line break at the very end adds no empty line.
        /// </summary>
        public static void SplitLines(string text, ICollection<string> lines, int indent)
        {
            if (string.IsNullOrEmpty(text))
                return;
            string padding = new string(' ', indent);
            string[] parts = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int count = parts.Length;
            if (count > 1 && parts[count - 1].Length == 0)
                count--;
            for (int i = 0; i < count; i++)
                lines.Add(padding + parts[i]);
        }
    }
}
