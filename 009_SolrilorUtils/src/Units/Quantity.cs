/*
 * Quantity is a value type holding a number and a QuantityInfo; unit knowledge comes from the
 * PhysicalUnitManager singleton, looked up by the info's quantity name. Conversion first tries the
 * registered prefixes, using Value * Scale + Constant to reach the base unit and the inverse to
 * leave it, and otherwise falls back to UnitParser. Comparison operators compare base values,
 * while Equals compares value and info exactly. Addition, subtraction and multiplication work on
 * base values and convert the result back into the left operand's unit; a default-constructed
 * struct has a null info, which most members treat as unitless.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Solrilor.Utils.Units
{
    [Serializable]
    [TypeConverter(typeof(QuantityTypeConverter))]
    public struct Quantity : IEquatable<Quantity>
    {
        public Quantity(double value, QuantityName quantityName, string unit)
        {
            Value = value;
            QuantityInfo = new QuantityInfo(quantityName, "", unit);
        }

        public Quantity(double value, string customQuantityName, string unit)
        {
            Value = value;
            QuantityInfo = new QuantityInfo(QuantityName.Custom, customQuantityName, unit);
        }

        /// <summary>
        /// Stores a copy made by QuantityInfo.Copy, so later changes to the caller's info do not
        /// alter this quantity.
        /// </summary>
        public Quantity(double value, QuantityInfo quantityInfo)
        {
            System.Diagnostics.Debug.Assert(quantityInfo != null);
            Value = value;
            QuantityInfo = quantityInfo.Copy();
        }


        public double Value { get; set; }
        public QuantityName QuantityName
        {
            get { return QuantityInfo == null ? QuantityName.None : QuantityInfo.QuantityName; }
        }

        public QuantityInfo? QuantityInfo { get; set; }

        public string Unit
        {
            get
            {
                return QuantityInfo == null ? "" : QuantityInfo.Unit;
            }
        }

        /// <summary>
        /// Empty when there is no info, the name is None, the unit is empty, or the quantity is not
        /// registered.
        /// </summary>
        [XmlIgnore]
        public Dimension[] BaseDimensions
        {
            get
            {
                if (QuantityInfo == null || QuantityInfo.QuantityName == QuantityName.None || 
                    string.IsNullOrEmpty(QuantityInfo.Unit))
                {
                    return Array.Empty<Dimension>();
                }

                var physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                if (physicalUnit == null)
                {
                    return Array.Empty<Dimension>();
                }

                var baseDimensions = physicalUnit.BaseDimensions;
                return baseDimensions ?? Array.Empty<Dimension>();
            }
        }

        /// <summary>
        /// A unit found among the registered prefixes takes that prefix's dimension list; any other
        /// unit text is broken down by UnitParser starting from the base dimensions.
        /// </summary>
        [XmlIgnore]
        public Dimension[] Dimensions
        {
            get
            {
                if (QuantityInfo == null || QuantityInfo.QuantityName == QuantityName.None ||
                    string.IsNullOrEmpty(QuantityInfo.Unit))
                {
                    return Array.Empty<Dimension>();
                }

                var physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                if (physicalUnit == null)
                {
                    return Array.Empty<Dimension>();
                }

                PhysicalUnitPrefix prefix;
                if (physicalUnit.TryFindPrefix(Unit, out prefix))
                {
                    var dimensions = prefix.Dimensions;
                    return dimensions ?? Array.Empty<Dimension>();
                }

                return UnitParser.GetDimensions(BaseDimensions, Unit);
            }
        }

        /// <summary>
        /// Missing info or an unregistered quantity yields "".
        /// </summary>
        public string BaseUnit
        {
            get
            {
                var physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                if (physicalUnit == null)
                    return "";

                System.Diagnostics.Debug.Assert(physicalUnit.BaseUnit != null);
                return physicalUnit.BaseUnit ?? "";
            }
        }

        /// <summary>
        /// A unitless or dimensionless quantity returns Value unchanged. For a known prefix with
        /// Scale 1000 and Constant 0, a Value of 2 gives a base value of 2000.
        /// </summary>
        public double BaseValue
        {
            get
            {
                if (QuantityInfo == null || QuantityInfo.QuantityName == QuantityName.None ||
                    string.IsNullOrEmpty(QuantityInfo.Unit))
                {
                    return Value;
                }

                var physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                PhysicalUnitPrefix prefix;
                if (physicalUnit != null && physicalUnit.TryFindPrefix(Unit, out prefix))
                {
                    return Value * prefix.Scale + prefix.Constant;
                }

                // For now use this "heavy" method since not all units can be found in Physical Units right now
                if (QuantityInfo != null && UnitParser.TryParseV2(this, BaseUnit, out var value))
                {
                    return value.Value;
                }

                // Hard to say what is the best fallback here, but this is probably the best since it indicates that no conversion takes place since the base unit cannot be found
                return Value;
            }
        }

        /// <summary>
        /// Passes double.MinValue and double.MaxValue as the range, and the unit only when showUnit
        /// is set.
        /// </summary>
        public string FormatNumber(NumberFormattingMode mode, int nrOfDigits, bool showUnit = false, bool trailingZerosSuppression = false)
        {
            return StringUtils.NumberToString(
                Value, mode, nrOfDigits,
                showUnit ? Unit : "", double.MinValue, double.MaxValue, trailingZerosSuppression);
        }

        /// <summary>
        /// Formats the value converted into conversionUnit; when conversion fails Convert returns
        /// Empty, so the formatted number is 0.
        /// </summary>
        public string FormatNumber(string conversionUnit, NumberFormattingMode mode, int nrOfDigits, bool showUnit = false, bool trailingZerosSupression = false)
        {
            return StringUtils.NumberToString(
                Convert(conversionUnit).Value, mode, nrOfDigits,
                showUnit ? conversionUnit : "", double.MinValue, double.MaxValue, trailingZerosSupression);
        }

        public Quantity ChangeUnit(Dimension[] combinedSourceName, string destUnit)
        {
            var resultingUnit = UnitParser.ChangeUnit(this, combinedSourceName, destUnit);
            return Convert(resultingUnit);
        }

        public Quantity ChangeUnit(QuantityName sourceName, string destUnit)
        {
            var resultingUnit = UnitParser.ChangeUnit(this, sourceName, destUnit);
            return Convert(resultingUnit);
        }

        /// <summary>
        /// Applies the changes in the dictionary's enumeration order, each on the result of the
        /// previous step.
        /// </summary>
        public Quantity ChangeUnit(Dictionary<QuantityName, string> changeUnits)
        {
            var currentQty = this;

            foreach (var source in changeUnits.Keys)
            {
                var destUnit = changeUnits[source];

                currentQty = currentQty.ChangeUnit(source, destUnit);
            }

            return currentQty;
        }

        public Quantity Convert(QuantityInfo info)
        {
            return Convert(info.Unit);
        }

        /// <summary>
        /// Returns Empty, value 0 with no unit, when the conversion fails.
        /// </summary>
        public Quantity Convert(string unit)
        {
            if (TryConvert(unit, out var result))
            {
                return result;
            }

            return Empty;
        }

        public bool TryConvert(QuantityInfo info, out Quantity quantity)
        {
            return TryConvert(info.Unit, out quantity);
        }

        /// <summary>
        /// When both the current and target units are registered prefixes, the value goes to base
        /// and back: current Scale 1000 and target Scale 1, both Constant 0, turns 2 into 2000 and
        /// then (2000 - 0) / 1 = 2000. The same prefix returns an unchanged copy; anything else is
        /// left to UnitParser.
        /// </summary>
        public bool TryConvert(string unit, out Quantity quantity)
        {
            quantity = Empty;
            if (QuantityInfo == null || string.IsNullOrEmpty(unit))
                return false;

            var physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
            if (physicalUnit != null && physicalUnit.TryFindPrefix(Unit, out var prefix))
            {
                if (physicalUnit != null && physicalUnit.TryFindPrefix(unit, out var sourcePrefix))
                {
                    if(sourcePrefix.Equals(prefix))
                    {
                        quantity = new Quantity(Value, QuantityInfo);
                        return true;
                    }

                    var result = Value * prefix.Scale + prefix.Constant;
                    var newInfo = new QuantityInfo(QuantityName, QuantityInfo.CustomQuantityName, sourcePrefix.Symbol);
                    quantity = new Quantity((result - sourcePrefix.Constant) / sourcePrefix.Scale, newInfo);
                    return true;
                }
            }

            if (UnitParser.TryParseV2(this, unit, out quantity))
            {
                return true;
            }

            return false;
        }

        public string ToString(bool showUnit)
        {
            return showUnit ? ToString() : string.Format("{0}", Value);
        }

        /// <summary>
        /// Prints the matched prefix's symbol when the unit is a registered prefix, otherwise the
        /// stored unit text; the number is formatted with the current culture.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Unit))
            {
                return string.Format("{0}", Value);
            }

            var physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
            if (physicalUnit != null && physicalUnit.TryFindPrefix(Unit, out var prefix))
            {
                return string.Format("{0} {1}", Value, prefix.Symbol);
            }

            return string.Format("{0} {1}", Value, Unit);
        }

        public override bool Equals(object? obj)
        {
            if (!(obj is Quantity))
            {
                return false;
            }

            return Equals((Quantity)obj);
        }

        /// <summary>
        /// Compares the value and the info, so both must match exactly: 1000 m is not Equals to 1
        /// km, although == compares base values and returns true.
        /// </summary>
        public bool Equals(Quantity other)
        {
            // double.Equals treats NaN as equal to NaN, so Quantity.NaN equals itself here
            // although == on it is false.
            return Value.Equals(other.Value) && object.Equals(QuantityInfo, other.QuantityInfo);
        }

        public override int GetHashCode()
        {
            int hashCode = Value.GetHashCode();
            if (QuantityInfo != null)
            {
                hashCode = (hashCode * 7) + QuantityInfo.GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// Splits on single spaces: "5 km" gives value 5 and unit "km", extra tokens are ignored,
        /// and an unparsable number leaves the value at 0. The value is parsed with the current
        /// culture. A unit that no registered quantity recognises yields a dimensionless quantity
        /// with no unit.
        /// </summary>
        public static Quantity Parse(string text)
        {
            var strArr = text.Split(' ');
            double value = 0;
            var unit = "";
            if (strArr.Length >= 1)
            {
                double.TryParse(strArr[0], out value);
            }

            if (strArr.Length >= 2)
            {
                unit = strArr[1];
            }

            if (PhysicalUnitManager.Instance.TryGetQuantityNameFromUnit(unit, out var quantityInfo))
            {
                return new Quantity(value, quantityInfo);
            }

            return new Quantity(value, QuantityName.None, "");
        }

        public Quantity Abs()
        {
            // A null info yields a default struct carrying only the absolute value.
            return QuantityInfo == null ? new Quantity { Value = Math.Abs(Value) } : new Quantity(Math.Abs(Value), QuantityInfo);
        }

        public static readonly Quantity Empty = new Quantity(0, QuantityName.None, "");
        public static readonly Quantity NaN = new Quantity(double.NaN, QuantityName.None, "");

        public static implicit operator Quantity(double value)
        {
            return new Quantity(value, QuantityName.None, "");
        }

        public static implicit operator Quantity(int value)
        {
            return new Quantity(value, QuantityName.None, "");
        }

        /// <summary>
        /// Compares base values only, so 1000 m == 1 km is true when km is registered at Scale
        /// 1000, and two different quantities with equal base values also compare equal.
        /// </summary>
        public static bool operator ==(Quantity left, Quantity right)
        {
            return left.BaseValue == right.BaseValue;
        }

        public static bool operator !=(Quantity left, Quantity right)
        {
            return left.BaseValue != right.BaseValue;
        }

        public static bool operator <=(Quantity left, Quantity right)
        {
            return left.BaseValue <= right.BaseValue;
        }

        public static bool operator >=(Quantity left, Quantity right)
        {
            return left.BaseValue >= right.BaseValue;
        }

        public static bool operator <(Quantity left, Quantity right)
        {
            return left.BaseValue < right.BaseValue;
        }

        public static bool operator >(Quantity left, Quantity right)
        {
            return left.BaseValue > right.BaseValue;
        }

        /// <summary>
        /// The base value in the unit of val; NaN when it cannot be converted back. Without a unit
        /// the base value is kept as it is.
        /// </summary>
        private static Quantity InUnitOf(Quantity val, double baseValue)
        {
            if (string.IsNullOrEmpty(val.Unit))
            {
                return new Quantity(baseValue, val.QuantityName, "");
            }

            // Builds the base value in the base unit and converts it into val's unit. Example: 1
            // km + 500 m gives 1500 base, which converts back to 1.5 km.
            var qty = new Quantity(baseValue, val.QuantityName, val.BaseUnit);
            if (!qty.TryConvert(val.Unit, out var result))
            {
                return NaN;
            }

            return result;
        }

        /// <summary>
        /// Mismatched quantity names give NaN instead of a result.
        /// </summary>
        public static Quantity operator -(Quantity val1, Quantity val2)
        {
            if (val1.QuantityName != val2.QuantityName)
            {
                return NaN;
            }

            return InUnitOf(val1, val1.BaseValue - val2.BaseValue);
        }

        public static Quantity operator +(Quantity val1, Quantity val2)
        {
            if (val1.QuantityName != val2.QuantityName)
            {
                return NaN;
            }

            return InUnitOf(val1, val1.BaseValue + val2.BaseValue);
        }

        public static Quantity operator *(Quantity val1, Quantity val2)
        {
            if (val1.QuantityName != val2.QuantityName)
            {
                return NaN;
            }

            return InUnitOf(val1, val1.BaseValue * val2.BaseValue);
        }

        /// <summary>
        /// The result is a plain dimensionless ratio of base values: 1 km / 500 m gives 2 with no
        /// unit.
        /// </summary>
        public static Quantity operator /(Quantity val1, Quantity val2)
        {
            if (val1.QuantityName != val2.QuantityName)
            {
                return NaN;
            }

            var baseVal1 = val1.BaseValue;
            var baseVal2 = val2.BaseValue;
            return new Quantity(baseVal1 / baseVal2, QuantityName.None, "");
        }
    }
}
