/*
 * A start and an end value sharing one unit and quantity, converted and compared the same way as
 * QuantityPoint. Each base-value or conversion call looks up the unit set through
 * PhysicalUnitManager.Instance. A value maps to base as v * Scale + Constant and back as (base -
 * Constant) / Scale. Start and End are not checked for order, and both go through the same
 * mapping, so a range keeps its direction when converted.
 */
using System;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// A value type with the same split as QuantityPoint: Equals compares the raw
    /// fields, while == compares Start and End converted to base units.
    /// </summary>
    public struct QuantityRange : IEquatable<QuantityRange>
    {
        /// <summary>
        /// Returned by a failed Convert, so a failed conversion reads as 0, 0 with no unit.
        /// </summary>
        public static readonly QuantityRange Empty = new QuantityRange(0, 0, QuantityName.None, "");


        public QuantityRange(double start, double end, QuantityName quantityName, string unit)
        {
            Start = start;
            End = end;
            // The custom name is empty here; use the QuantityInfo constructor for a custom
            // quantity.
            QuantityInfo = new QuantityInfo(quantityName, "", unit);
        }

        public QuantityRange(double start, double end, QuantityInfo quantityInfo)
        {
            Start = start;
            End = end;
            QuantityInfo = quantityInfo;
        }


        public double Start { get; set; }

        public double End { get; set; }


        public QuantityName QuantityName
        {
            get
            {
                // default(QuantityRange) has a null QuantityInfo, hence the check.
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
                // Empty when no unit set is registered for this QuantityInfo, or when its BaseUnit
                // is null.
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                if (physicalUnit == null)
                {
                    return "";
                }
                return physicalUnit.BaseUnit ?? "";
            }
        }


        public double StartBaseValue
        {
            get
            {
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                PhysicalUnitPrefix prefix;
                // An unknown quantity or unit text leaves Start as it is, so such ranges are
                // compared by their raw numbers in ==.
                if ((physicalUnit != null) && physicalUnit.TryFindPrefix(Unit, out prefix))
                {
                    return Start * prefix.Scale + prefix.Constant;
                }
                return Start;
            }
        }

        public double EndBaseValue
        {
            get
            {
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                PhysicalUnitPrefix prefix;
                if ((physicalUnit != null) && physicalUnit.TryFindPrefix(Unit, out prefix))
                {
                    return End * prefix.Scale + prefix.Constant;
                }
                return End;
            }
        }

        // -------------

        public string StartFormatNumber(string unit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false)
        {
            var newQuantity = Convert(unit);
            // showUnit decides whether the requested unit text is passed to StringUtils. On a
            // failed conversion the value printed is 0.
            return StringUtils.NumberToString(newQuantity.Start, mode, nrOfDigits, showUnit ? unit : "");
        }

        public string EndFormatNumber(string unit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false)
        {
            var newQuantity = Convert(unit);
            return StringUtils.NumberToString(newQuantity.End, mode, nrOfDigits, showUnit ? unit : "");
        }

        public string StartEndFormatNumber(string unit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false)
        {
            var newQuantity = Convert(unit);
            if (showUnit)
            {
                // The unit is appended once, after the second number, so both ends share it.
                return StringUtils.NumberToString(newQuantity.Start, mode, nrOfDigits) + ", " + StringUtils.NumberToString(newQuantity.End, mode, nrOfDigits) + " " + unit;
            }
            return StringUtils.NumberToString(newQuantity.Start, mode, nrOfDigits) + ", " + StringUtils.NumberToString(newQuantity.End, mode, nrOfDigits);
        }

        // -------------

        public QuantityRange Convert(string unit)
        {
            QuantityRange quantity;
            if (TryConvert(unit, out quantity))
            {
                return quantity;
            }
            return Empty;
        }

        public bool TryConvert(string unit, out QuantityRange range)
        {
            range = Empty;
            PhysicalUnitPrefix oldPrefix;
            PhysicalUnitPrefix newPrefix;
            PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);

            // TryFindPrefix needs the whole symbol, so both the stored Unit and the target unit
            // must match a symbol exactly or, failing that, when case is ignored.
            if (physicalUnit != null && physicalUnit.TryFindPrefix(Unit, out oldPrefix))
            {
                if (physicalUnit != null && physicalUnit.TryFindPrefix(unit, out newPrefix))
                {
                    // Calculate the range to base and save to buffer
                    var baseStart = Start * oldPrefix.Scale + oldPrefix.Constant;
                    // Trace: Start 0.5 and End 2 in "s" stay 0.5 and 2 in base; converting to "ms"
                    // gives 500 and 2000, stored with the symbol "ms".
                    var baseEnd = End * oldPrefix.Scale + oldPrefix.Constant;
                    // Calculate the range to new
                    range = new QuantityRange((baseStart - newPrefix.Constant) / newPrefix.Scale, (baseEnd - newPrefix.Constant) / newPrefix.Scale, QuantityName, newPrefix.Symbol);
                    return true;
                }
                return false;
            }
            
            return false;
        }

        // -------------

        public string ToString(bool showUnit)
        {
            if (showUnit)
            {
                return ToString();
            }
            // Formats both numbers with the current culture and without the unit.
            return String.Format("{0}, {1}", Start, End);
        }

        public override string ToString()
        {
            return Start.ToString() + ", " + End.ToString() + " " + Unit;
        }
        
        public override bool Equals(object obj)
        {
            if (!(obj is QuantityRange))
            {
                return false;
            }
            return Equals((QuantityRange)obj);
        }

        /// <summary>
        /// Compares the raw fields Start, End and QuantityInfo.
        /// </summary>
        public bool Equals(QuantityRange other)
        {
            // Unlike QuantityPoint.Equals, this makes no hash pre-check, but the result is the
            // same.
            return Start.Equals(other.Start) && End.Equals(other.End) && object.Equals(QuantityInfo, other.QuantityInfo);
        }

        public override int GetHashCode()
        {
            var ret = Start.GetHashCode();
            ret = ret * 7 + End.GetHashCode();

            if (QuantityInfo != null)
            {
                // A null QuantityInfo contributes nothing, matching Equals, where two null infos
                // count as equal.
                ret = ret * 7 + QuantityInfo.GetHashCode();
            }

            return ret;
        }



        public static bool operator ==(QuantityRange left, QuantityRange right)
        {
            // Example: 0.5 to 2 in "s" and 500 to 2000 in "ms" are == when the manager knows both
            // units, yet Equals is false because the raw fields differ.
            double lStart = left.StartBaseValue;
            double lEnd = left.EndBaseValue;

            double rStart = right.StartBaseValue;
            double rEnd = right.EndBaseValue;

            return (lStart == rStart) && (lEnd == rEnd);
        }

        public static bool operator !=(QuantityRange left, QuantityRange right)
        {
            // Spelled out separately; it is true whenever either end differs in base units,
            // including when an end is NaN.
            double lStart = left.StartBaseValue;
            double lEnd = left.EndBaseValue;

            double rStart = right.StartBaseValue;
            double rEnd = right.EndBaseValue;

            return (lStart != rStart) || (lEnd != rEnd);
        }
    }
}
