using System;
using System.Globalization;

namespace GalsaVex
{
	/// <summary>
	/// This class defines a binary data type. The value stated is either zero or one.
	/// </summary>
	public class BinaryNum
	{
		/// <summary>
		/// The binary number.
		/// </summary>
		public bool data;

		public BinaryNum()
		{
            data = false;
		}

        public BinaryNum(bool b)
        {
            data = b;
        }

        static public BinaryNum Parse(string s)
        {
            bool b;
			// Input that is empty or not a whole number gives false; any non-zero integer, such as
			// "-3", gives true.
			if (s.Length > 0)
			{
				int i = 0;
				try
				{
					// Only surrounding spaces are allowed, so "1.0" or "0x1" fail to parse and
					// give false.
					i = Int32.Parse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite);
				}
				catch 
				{
					i = 0;
				}
				b = i != 0;
			}
			else
			{
				b = false;
			}
            return new BinaryNum(b); 
        }

        public override string ToString()
        {
            if (data)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
    }
}
