/*
 * A pair of numbers sharing one unit and quantity, with conversion between the symbols of that
 * quantity. Every base-value or conversion call looks up the unit set through
 * PhysicalUnitManager.Instance by QuantityInfo. A value is taken to base as v * Scale + Constant
 * and back as (base - Constant) / Scale. The formatting helpers convert first and then hand the
 * numbers to StringUtils.
 */
using System;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// A value type, so the setters change only the copy being used. Equals and == follow different
    /// rules: Equals compares the raw fields, while == compares values in base units.
    /// </summary>
    public struct QuantityPoint : IEquatable<QuantityPoint>
    {
        /// <summary>
        /// Also the result of a failed Convert, so a failed conversion reads as 0, 0 with no unit.
        /// </summary>
        public static readonly QuantityPoint Empty = new QuantityPoint(0, 0, QuantityName.None, "");


        public QuantityPoint(double x, double y, QuantityName quantityName, string unit)
        {
            X = x;
            Y = y;
            // The custom name is passed as empty here, so this constructor cannot carry a custom
            // quantity.
            QuantityInfo = new QuantityInfo(quantityName, "", unit);
        }


        public QuantityPoint(double x, double y, QuantityInfo quantityInfo)
        {
            X = x;
            Y = y;
            QuantityInfo = quantityInfo;
        }


        public double X { get; set; }

        public double Y { get; set; }


        public QuantityName QuantityName
        {
            get
            {
                // QuantityInfo is null in default(QuantityPoint), hence the check.
                if (QuantityInfo == null)
                {
                    return QuantityName.None;
                }
                return QuantityInfo.QuantityName;
            }
        }

        public QuantityInfo QuantityInfo { get; set; }

        public string Unit
        {
            get
            {
                if (QuantityInfo == null)
                {
                    return "";
                }
                return QuantityInfo.Unit;
            }
        }

        public string BaseUnit
        {
            get
            {
                // Empty when no unit set is registered for this QuantityInfo.
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                if (physicalUnit == null)
                {
                    return "";
                }
                return physicalUnit.BaseUnit ?? "";
            }
        }

        public double XBaseValue
        {
            get
            {
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                PhysicalUnitPrefix prefix;
                // Falls back to the raw X when the quantity or its unit text is unknown, so two
                // points with unknown units are compared by their raw numbers in ==.
                if ((physicalUnit != null) && physicalUnit.TryFindPrefix(Unit, out prefix))
                {
                    return X * prefix.Scale + prefix.Constant;
                }
                return X;
            }
        }

        public double YBaseValue
        {
            get
            {
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                PhysicalUnitPrefix prefix;
                if ((physicalUnit != null) && physicalUnit.TryFindPrefix(Unit, out prefix))
                {
                    return Y * prefix.Scale + prefix.Constant;
                }
                return Y;
            }
        }

        // -------------

        public string XFormatNumber(string unit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false)
        {
            // A failed conversion yields Empty, so the text shows 0 instead of signalling an
            // error.
            var newQuantity = Convert(unit);
            return StringUtils.NumberToString(newQuantity.X, mode, nrOfDigits, showUnit ? unit : "");
        }

        public string YFormatNumber(string unit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false)
        {
            var newQuantity = Convert(unit);
            return StringUtils.NumberToString(newQuantity.Y, mode, nrOfDigits, showUnit ? unit : "");
        }

        public string XYFormatNumber(string unit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false)
        {
            var newQuantity = Convert(unit);
            if (showUnit)
            {
                return StringUtils.NumberToString(newQuantity.X, mode, nrOfDigits) + ", " + StringUtils.NumberToString(newQuantity.Y, mode, nrOfDigits) + " " + unit;
            }
            return StringUtils.NumberToString(newQuantity.X, mode, nrOfDigits) + ", " + StringUtils.NumberToString(newQuantity.Y, mode, nrOfDigits);
        }

        public QuantityPoint Convert(QuantityInfo info)
        {
            return Convert(info.Unit);
        }

        public QuantityPoint Convert(string unit)
        {
            QuantityPoint quantity;
            if (TryConvert(unit, out quantity))
            {
                return quantity;
            }
            return Empty;
        }

        public bool TryConvert(string unit, out QuantityPoint quantity)
        {
            quantity = Empty;
            PhysicalUnitPrefix oldPrefix;
            PhysicalUnitPrefix newPrefix;
            PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);

            // The current unit must be found first. TryFindPrefix needs the full symbol, so an
            // abbreviated Unit fails here.
            if (physicalUnit != null && physicalUnit.TryFindPrefix(Unit, out oldPrefix))
            {
                if (physicalUnit != null && physicalUnit.TryFindPrefix(unit, out newPrefix))
                {
                    // Calculate the range to base and save to buffer
                    var baseX = X * oldPrefix.Scale + oldPrefix.Constant;
                    // Trace: X = 2 in "ms" (scale 1E-3) becomes 0.002 in base, and converting to
                    // "μs" (scale 1E-6) gives 2000. With an old scale of 1 and constant of 10, and
                    // a new scale of 2 and constant of 0, X = 5 gives 15 in base and then 7.5.
                    var baseY = Y * oldPrefix.Scale + oldPrefix.Constant;
                    // Calculate the range to new
                    quantity = new QuantityPoint((baseX - newPrefix.Constant) / newPrefix.Scale, (baseY - newPrefix.Constant) / newPrefix.Scale, QuantityName, newPrefix.Symbol);
                    return true;
                }
                return false;
            }

            return false;
        }

        // -------------

        public override string ToString()
        {
            return X.ToString() + ", " + Y.ToString() + " " + Unit;
        }
        
        public override bool Equals(object obj)
        {
            if (!(obj is QuantityPoint))
            {
                return false;
            }
            return Equals((QuantityPoint)obj);
        }

        /// <summary>
        /// Compares the raw fields X, Y and QuantityInfo.
        /// </summary>
        public bool Equals(QuantityPoint other)
        {
            // Hash codes are compared first as a quick reject. Equal fields always produce equal
            // hash codes, so this does not change the result.
            var thisHashCode = GetHashCode();
            var otherHashCode = other.GetHashCode();

            return thisHashCode == otherHashCode && X.Equals(other.X) && Y.Equals(other.Y)
                && object.Equals(QuantityInfo, other.QuantityInfo);
        }

        public override int GetHashCode()
        {
            var ret = X.GetHashCode();
            // Multiplying by 7 before adding makes the order of X and Y matter. A null
            // QuantityInfo adds nothing.
            ret = ret * 7 + Y.GetHashCode();

            if (QuantityInfo != null)
            {
                ret = ret * 7 + QuantityInfo.GetHashCode();
            }

            return ret;
        }



        public static bool operator ==(QuantityPoint left, QuantityPoint right)
        {
            // Example: (1, 1) in "s" and (1000, 1000) in "ms" are == when the manager knows both
            // units, because both reach 1 in base units, even though Equals is false.
            double lX = left.XBaseValue;
            double lY = left.YBaseValue;

            double rX = right.XBaseValue;
            double rY = right.YBaseValue;

            return (lX == rX) && (lY == rY);
        }

        public static bool operator !=(QuantityPoint left, QuantityPoint right)
        {
            // Written out rather than as !(left == right), with the same result for ordinary
            // numbers. NaN coordinates make == false and != true.
            double lX = left.XBaseValue;
            double lY = left.YBaseValue;

            double rX = right.XBaseValue;
            double rY = right.YBaseValue;

            return (lX != rX) || (lY != rY);
        }
    }
}
