using System;
using System.Text;

namespace Solrilor.Utils
{
	/// <summary>
	/// Conversions of device IDs, e.g. the decimal ID of a recorder into its MAC address.
	/// </summary>
	public static class ValueConverter
	{
		/// <summary>
		/// The whole value as upper-case hex with bits / 4 digits, e.g. 255 with 16 bits gives "00FF".
		/// Bits above the given width are dropped.
		/// </summary>
		public static string DoubleToHex(double value, int bits)
		{
			ulong number = (ulong)value;
			if (bits < 64)
				number &= (1UL << bits) - 1;
			return number.ToString("X" + (bits / 4));
		}

		/// <summary>
		/// Twelve hex digits as a MAC address, e.g. "0050C2123456" gives "00-50-C2-12-34-56".
		/// </summary>
		public static string HexTo48BitMacAddress(string hex)
		{
			hex = hex.PadLeft(12, '0');
			StringBuilder sb = new StringBuilder();
			for (int i = hex.Length - 12; i < hex.Length; i += 2)
			{
				if (sb.Length > 0)
					sb.Append('-');
				sb.Append(hex, i, 2);
			}
			return sb.ToString();
		}
	}
}
