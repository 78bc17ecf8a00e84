using System;
using System.Linq;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// A class that contains information about a quantity.
    /// This wraps up the information for something either from the predefined quantity names,
    /// or a custom quantity name. Also contains information about what unit this quantities is in.
    /// </summary>
    [Serializable]
    public class QuantityInfo : IEquatable<QuantityInfo>
    {
        /// <summary>
        /// Backing fields are read through getters that map null to an empty string, so both
        /// properties never return null.
        /// </summary>
        private string _unit = "";
        private string _customQuantityName = "";

        /// <summary>
		/// An empty quantity info without quantity name and unit.
		/// </summary>
        public static readonly QuantityInfo Empty = new QuantityInfo(QuantityName.None, "");

        public QuantityInfo()
        {
            QuantityName = QuantityName.None;
            Unit = "";
        }

        public QuantityInfo(QuantityName quantityName, string unit)
        {
            QuantityName = quantityName;
            Unit = unit;
        }

        public QuantityInfo(string customQuantityName, string unit)
        {
            QuantityName = QuantityName.Custom;
            CustomQuantityName = customQuantityName;
            Unit = unit;
        }

        public QuantityInfo(QuantityName quantityName, string customQuantityName, string unit)
        {
            QuantityName = quantityName;
            CustomQuantityName = customQuantityName;
            Unit = unit;
        }

        /// <summary>
        /// The predefined quantity name, or <see cref="QuantityName.Custom"/> for a custom quantity.
        /// </summary>
        public QuantityName QuantityName { get; set; }

        /// <summary>
        /// If the <see cref="QuantityName"/> is set to <see cref="QuantityName.Custom"/>, this will
        /// define what the custom quantity name is.
        /// </summary>
        public string CustomQuantityName
        {
            get { return string.IsNullOrEmpty(_customQuantityName) ? "" : _customQuantityName; }
            set { _customQuantityName = value; }
        }

        public string Unit
        { 
            get { return string.IsNullOrEmpty(_unit) ? "" : _unit; }
            set { _unit = value; }
        }

        public QuantityInfo Copy()
        {
            return new QuantityInfo(QuantityName, CustomQuantityName, Unit);
        }

        /// <summary>
        /// Compares quantity name, custom name and unit exactly. Use IsSameQuantityName to ignore
        /// the unit.
        /// </summary>
        public bool Equals(QuantityInfo? other)
        {
            // this = null is not needed, since that is not possible inside the member. That is always an object

            if (other == null)
            {
                return false;
            }

            if (QuantityName != other.QuantityName)
            {
                return false;
            }

            if (!StringHelper.CompareString(CustomQuantityName, other.CustomQuantityName, StringComparison.Ordinal))
            {
                return false;
            }

            if (!StringHelper.CompareString(Unit, other.Unit, StringComparison.Ordinal))
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object? obj)
        {
            if (!(obj is QuantityInfo))
            {
                return false;
            }

            return Equals((QuantityInfo)obj);
        }

        /// <summary>
        /// Combines the same three fields Equals compares, so equal infos hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(QuantityName, CustomQuantityName, Unit);
        }

        /// <summary>
        /// Shows the custom name in place of the enum name whenever it is not empty.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(CustomQuantityName))
            {
                return string.Format("{0}: {1}", QuantityName, Unit);
            }

            return CustomQuantityName + ": " + Unit;
        }

        /// <summary>
        /// True for the same quantity in different units, for example m and km of Length.
        /// </summary>
        public bool IsSameQuantityName(QuantityInfo other)
        {
            return QuantityName == other.QuantityName &&
                StringHelper.CompareString(CustomQuantityName, other.CustomQuantityName, StringComparison.Ordinal);
        }

        public static bool operator ==(QuantityInfo? lhs, QuantityInfo? rhs)
        {
            // !ReferenceEquals(left, null) is huge here, since we cannot call any member on 'left' itself when it is null!
            bool isLhsNull = lhs is null;
            bool isRhsNull = rhs is null;

            if(isLhsNull && isRhsNull)
            {
                return true;
            }

            if(isLhsNull || isRhsNull)
            {
                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(QuantityInfo? lhs, QuantityInfo? rhs)
        {
            return !(lhs == rhs);
        }
    }
}
