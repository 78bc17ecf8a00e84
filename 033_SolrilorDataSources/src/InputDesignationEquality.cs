/*
 * Compares input designations by their four field values, so sets and dictionaries treat separate
 * instances with equal fields as one key.
 */
using System.Collections.Generic;

namespace Solrilor.DataSources
{
    public class InputDesignationEquality : IEqualityComparer<InputDesignation>
    {
        public bool Equals(InputDesignation x, InputDesignation y)
        {
            if (x.DevIx != y.DevIx) return false;
            if (x.Board != y.Board) return false;
            if (x.InputIx != y.InputIx) return false;
            if (x.MathType != y.MathType) return false;

            return true;
        }

        public int GetHashCode(InputDesignation obj)
        {
            // Sums the fields, with the board as its character code. Designations such as device 1
            // input 2 and device 2 input 1 get the same hash, and Equals then tells them apart.
            return (obj.DevIx + obj.Board + obj.InputIx + (int)obj.MathType).GetHashCode();
        }
    }
}
