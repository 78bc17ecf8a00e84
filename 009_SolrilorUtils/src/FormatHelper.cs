/*
 * Formats an integer as decimal, binary or uppercase hexadecimal text, with an optional 0b or 0x
 * prefix; the two-argument overload always adds the prefix. For 10 this gives "10", "0b1010" or
 * "0xA".
 */
using System;

namespace Solrilor.Utils
{
    public class FormatHelper
    {
        public static string ConvertToNumberSystem(int number, NumberSystem format)
        {
            return ConvertToNumberSystem(number, format, true);
        }

        public static string ConvertToNumberSystem(int number, NumberSystem format, bool withPrefix)
        {
            string value = "";
            switch (format)
            {
                case NumberSystem.Decimal:
                    value = number.ToString();
                    break;
                case NumberSystem.Binary:
                    if (withPrefix)
                    {
                        // Negative numbers print as their 32-bit two's complement, so -1 becomes
                        // 32 ones here and FFFFFFFF in hexadecimal.
                        value = string.Format("0b{0}", Convert.ToString(number, 2));
                    }
                    else
                    {
                        value = Convert.ToString(number, 2);
                    }
                    break;
                case NumberSystem.Hexadecimal:
                    if (withPrefix)
                    {
                        value = string.Format("0x{0}", number.ToString("X"));
                    }
                    else
                    {
                        value = number.ToString("X");
                    }
                    break;
                // Any other enum value falls back to plain decimal.
                default:
                    value = number.ToString();
                    break;
            }
            return value;
        }
    }
}
