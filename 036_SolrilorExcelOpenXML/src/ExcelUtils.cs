using System;
using System.Text.RegularExpressions;

namespace Solrilor.ExcelOpenXML
{
    /// <summary>
    /// Helper providing easy to use functionality for working with Excel.  
    /// </summary>
    public class ExcelUtils
    {
        /// <summary>
        /// The regex matching a single cell reference
        /// </summary>
        public static Regex ExcelReference = new Regex(@"^(?<column>[a-zA-Z]*)(?<row>[0-9]*)$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// The regex matching a cell range reference
        /// </summary>
        public static Regex ExcelRange = new Regex(@"^(?<column1>[a-zA-Z]*)(?<row1>[0-9]*)([:](?<type>(row|column))|([:](?<column2>[a-zA-Z]*)(?<row2>[0-9]*)))?$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Gets the name of the column from the column index
        /// </summary>
        /// <param name="columnIndex">The index of the column (first = 1)</param>
        /// <returns>The name of the column (e.g. A, B, AA)</returns>
        public static string GetColumnName(int columnIndex)
        {
            int dividend = columnIndex;
            string columnName = String.Empty;
            while (dividend > 0)
            {
                // Column names are bijective base 26 with no zero digit, hence the subtraction of
                // one. For 28: (27 % 26) = 1 gives "B", then 27 / 26 = 1 gives "A", so the result
                // is "AB".
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            // Zero or a negative index gives an empty string.
            return columnName;
        }

 
        /// <summary>
        /// Gets a number representing of the column from the columname
        /// </summary>
        /// <param name="columnName">The name of the column the get index from</param>
        /// <returns>Number representing the column (first = 1)</returns>
        public static int GetColumnIndex(string columnName)
        {
            columnName = columnName.ToUpper();
            char[] characters = columnName.ToCharArray();
            int result = 0;
            for (int i = 0; i < characters.Length; i++)
            {
                // Each letter is worth 1 to 26 and is weighted by a power of 26. For example, "AB"
                // is 1 × 26 + 2 = 28. The method assumes the name contains only letters A to Z.
                result += (Convert.ToInt32((characters[i]) - 65) + 1) * ((int)Math.Pow(26, characters.Length - 1 - i));
            }
            return result;
        }
    }
}
