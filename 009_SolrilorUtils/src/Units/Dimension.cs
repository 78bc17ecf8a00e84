/*
 * A Dimension pairs a quantity's info with an integer exponent; Equals compares both the info
 * (including its unit) and the exponent, while IsDimensionallyEquivalent ignores the unit, so a
 * length in metres and a length in kilometres with the same exponent are equivalent but not equal.
 */
using System;

namespace Solrilor.Utils.Units
{
    public class Dimension : IEquatable<Dimension>
    {
        /// <summary>
        /// Builds the info from the quantity name and unit; it delegates to the other constructor.
        /// </summary>
        public Dimension(string unit, QuantityName quantityName, int exponent)
            : this(new QuantityInfo(quantityName, unit), exponent)
        {

        }

        public Dimension(QuantityInfo info, int exponent)
        {
            Info = info;
            Exponent = exponent;
        }

        public QuantityInfo Info { get; }
        public int Exponent { get; }

        public override string ToString()
        {
            return $"{Info.ToString()}, Exp: {Exponent}";
        }

        public bool Equals(Dimension? other)
        {
            if (other == null)
            {
                return false;
            }

            if (!Info.Equals(other.Info))
            {
                return false;
            }

            if (Exponent != other.Exponent)
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as Dimension);
        }

        /// <summary>
        /// Combines the same two members that Equals compares, so equal dimensions hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Info, Exponent);
        }

        /// <summary>
        /// Checks quantity name, custom quantity name and exponent, but not the unit. Example:
        /// Length "m" with exponent 2 and Length "km" with exponent 2 return true; the same pair
        /// with exponents 2 and 1 return false.
        /// </summary>
        public bool IsDimensionallyEquivalent(Dimension? dimension)
        {
            if(dimension == null)
            {
                return false;
            }
            
            if(Info.QuantityName != dimension.Info.QuantityName ||
                !StringHelper.CompareString(Info.CustomQuantityName, dimension.Info.CustomQuantityName, StringComparison.Ordinal))
            {
                return false;
            }

            if(Exponent != dimension.Exponent)
            {
                return false;
            }

            return true;
        }

        public static bool operator ==(Dimension? lhs, Dimension? rhs)
        {
            // !ReferenceEquals(left, null) is huge here, since we cannot call any member on 'left' itself when it is null!
            bool isLhsNull = lhs is null;
            bool isRhsNull = rhs is null;

            // Two nulls count as equal, and exactly one null counts as unequal, so Equals is only
            // reached with both sides set.
            if (isLhsNull && isRhsNull)
            {
                return true;
            }

            if (isLhsNull || isRhsNull)
            {
                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(Dimension? lhs, Dimension? rhs)
        {
            return !(lhs == rhs);
        }
    }
}
