using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Orders texts as people read them: runs of digits compare as numbers, so "file2" comes before
    /// "file10"; letters compare without regard to case.
    /// </summary>
    public class NaturalSortComparer<T> : IComparer<T>
    {
        private static readonly Regex _parts = new Regex(@"\d+|\D+");

        public int Compare(T x, T y)
        {
            MatchCollection a = _parts.Matches(Convert.ToString(x) ?? "");
            MatchCollection b = _parts.Matches(Convert.ToString(y) ?? "");
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                string pa = a[i].Value, pb = b[i].Value;
                int result = char.IsDigit(pa[0]) && char.IsDigit(pb[0])
                    ? CompareNumbers(pa, pb)
                    : string.Compare(pa, pb, StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                    return result;
            }
            return a.Count.CompareTo(b.Count);
        }

        private static int CompareNumbers(string a, string b)
        {
            a = a.TrimStart('0');
            b = b.TrimStart('0');
            return a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
        }
    }
}
