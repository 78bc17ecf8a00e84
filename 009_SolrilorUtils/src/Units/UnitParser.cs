using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// Reads compound units such as "N·m", "m/s²" or "V/V/bar" as products of units the
    /// PhysicalUnitManager knows, each raised to an exponent, and converts quantities between
    /// such units. A "/" makes the one factor after it a denominator; "²", "³" or "^n" after a
    /// symbol give its exponent.
    /// </summary>
    internal static class UnitParser
    {
        private class Factor
        {
            public string Symbol;
            public int Exponent;
            public PhysicalUnit Unit;
            public PhysicalUnitPrefix Prefix;
        }

        /// <summary>
        /// Converts quantity to unit. The quantity's own unit table is used where it knows both
        /// units; otherwise both units are read as compound units, which must have the same
        /// dimensions as the quantity. The result keeps the quantity's name.
        /// </summary>
        public static bool TryParseV2(Quantity quantity, string unit, out Quantity result)
        {
            result = Quantity.Empty;
            if (quantity.QuantityInfo == null || string.IsNullOrEmpty(unit))
                return false;

            PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(quantity.QuantityInfo);
            List<Factor> factors;
            PhysicalUnitPrefix prefix;
            double baseValue;
            if (physicalUnit != null && physicalUnit.TryFindPrefix(quantity.Unit, out prefix))
                baseValue = quantity.Value * prefix.Scale + prefix.Constant;
            else if (TryParseFactors(quantity.Unit, out factors))
                baseValue = quantity.Value * Scale(factors);
            else
                return false;

            double value;
            if (physicalUnit != null && physicalUnit.TryFindPrefix(unit, out prefix))
                value = (baseValue - prefix.Constant) / prefix.Scale;
            else if (TryParseFactors(unit, out factors) && SameDimensions(Dimensions(factors), ExpectedDimensions(physicalUnit, quantity.QuantityInfo)))
                value = baseValue / Scale(factors);
            else
                return false;

            result = new Quantity(value, new QuantityInfo(quantity.QuantityName, quantity.QuantityInfo.CustomQuantityName, unit));
            return true;
        }

        /// <summary>
        /// The dimensions of unit, one per factor; baseDimensions when the unit cannot be read.
        /// </summary>
        public static Dimension[] GetDimensions(Dimension[] baseDimensions, string unit)
        {
            List<Factor> factors;
            if (!TryParseFactors(unit, out factors))
                return baseDimensions ?? new Dimension[0];
            return factors.Select(f => new Dimension(new QuantityInfo(f.Unit.QuantityName, f.Unit.CustomQuantityName, f.Symbol), f.Exponent)).ToArray();
        }

        /// <summary>
        /// The quantity's unit with the factor of quantity sourceName written in destUnit, e.g.
        /// "V/Pa" with Pressure and "bar" gives "V/bar". A plain unit of that quantity becomes
        /// destUnit; a unit without such a factor stays as it is.
        /// </summary>
        public static string ChangeUnit(Quantity quantity, QuantityName sourceName, string destUnit)
        {
            if (quantity.QuantityName == sourceName)
                return destUnit;
            List<Factor> factors;
            if (!TryParseFactors(quantity.Unit, out factors))
                return quantity.Unit;
            foreach (Factor factor in factors.Where(f => f.Unit.QuantityName == sourceName))
                factor.Symbol = destUnit;
            return Format(factors);
        }

        /// <summary>
        /// The quantity's unit with the factors matching the source dimensions replaced by one
        /// factor destUnit, e.g. "N·m/s" with Length and Time^-1 and "km/h" gives "N·km/h".
        /// </summary>
        public static string ChangeUnit(Quantity quantity, Dimension[] combinedSourceName, string destUnit)
        {
            List<Factor> factors;
            if (!TryParseFactors(quantity.Unit, out factors))
                return quantity.Unit;
            int first = -1;
            foreach (Dimension dimension in combinedSourceName)
            {
                int index = factors.FindIndex(f => f.Unit.QuantityName == dimension.Info.QuantityName && f.Exponent == dimension.Exponent);
                if (index < 0)
                    return quantity.Unit;
                if (first < 0 || index < first)
                    first = index;
                factors[index] = null;
            }
            if (first < 0)
                return quantity.Unit;
            factors[first] = new Factor { Symbol = destUnit, Exponent = 1 };
            return Format(factors.Where(f => f != null).ToList());
        }

        private static bool TryParseFactors(string unit, out List<Factor> factors)
        {
            factors = new List<Factor>();
            if (string.IsNullOrEmpty(unit))
                return false;

            int sign = 1;
            var symbol = new StringBuilder();
            for (int i = 0; i <= unit.Length; i++)
            {
                char c = i < unit.Length ? unit[i] : '\0';
                if (c == '/' || c == '·' || c == '*' || c == '\0')
                {
                    if (symbol.Length > 0 && !AddFactor(factors, symbol.ToString(), sign))
                        return false;
                    symbol.Clear();
                    sign = c == '/' ? -1 : 1;
                }
                else
                {
                    symbol.Append(c);
                }
            }
            return factors.Count > 0;
        }

        private static bool AddFactor(List<Factor> factors, string text, int sign)
        {
            if (text == "1")
                return true;
            int exponent = 1;
            string symbol = text;
            int caret = text.IndexOf('^');
            if (caret > 0 && int.TryParse(text.Substring(caret + 1), out exponent))
                symbol = text.Substring(0, caret);
            else if (text.EndsWith("²"))
            {
                exponent = 2;
                symbol = text.Substring(0, text.Length - 1);
            }
            else if (text.EndsWith("³"))
            {
                exponent = 3;
                symbol = text.Substring(0, text.Length - 1);
            }

            foreach (PhysicalUnit physicalUnit in PhysicalUnitManager.Instance.GetQuantities())
            {
                foreach (PhysicalUnitPrefix prefix in physicalUnit.Prefixes)
                {
                    if (prefix.Symbol == symbol)
                    {
                        factors.Add(new Factor { Symbol = symbol, Exponent = sign * exponent, Unit = physicalUnit, Prefix = prefix });
                        return true;
                    }
                }
            }
            return false;
        }

        private static double Scale(List<Factor> factors)
        {
            double scale = 1;
            foreach (Factor factor in factors)
                scale *= Math.Pow(factor.Prefix.Scale, factor.Exponent);
            return scale;
        }

        private static Dictionary<string, int> Dimensions(List<Factor> factors)
        {
            var dimensions = new Dictionary<string, int>();
            foreach (Factor factor in factors)
                AddDimension(dimensions, factor.Unit.QuantityName, factor.Unit.CustomQuantityName, factor.Exponent);
            return dimensions;
        }

        private static Dictionary<string, int> ExpectedDimensions(PhysicalUnit physicalUnit, QuantityInfo info)
        {
            var dimensions = new Dictionary<string, int>();
            if (physicalUnit != null && physicalUnit.BaseDimensions != null && physicalUnit.BaseDimensions.Length > 0)
            {
                foreach (Dimension dimension in physicalUnit.BaseDimensions)
                    AddDimension(dimensions, dimension.Info.QuantityName, dimension.Info.CustomQuantityName, dimension.Exponent);
            }
            else
            {
                AddDimension(dimensions, info.QuantityName, info.CustomQuantityName, 1);
            }
            return dimensions;
        }

        private static void AddDimension(Dictionary<string, int> dimensions, QuantityName name, string customName, int exponent)
        {
            string key = name + ":" + customName;
            int current;
            dimensions.TryGetValue(key, out current);
            dimensions[key] = current + exponent;
        }

        private static bool SameDimensions(Dictionary<string, int> a, Dictionary<string, int> b)
        {
            var keys = a.Keys.Union(b.Keys);
            foreach (string key in keys)
            {
                int x, y;
                a.TryGetValue(key, out x);
                b.TryGetValue(key, out y);
                if (x != y)
                    return false;
            }
            return true;
        }

        private static string Format(List<Factor> factors)
        {
            var text = new StringBuilder();
            foreach (Factor factor in factors.Where(f => f.Exponent > 0))
            {
                if (text.Length > 0)
                    text.Append('·');
                text.Append(factor.Symbol).Append(ExponentText(factor.Exponent));
            }
            if (text.Length == 0)
                text.Append('1');
            foreach (Factor factor in factors.Where(f => f.Exponent < 0))
                text.Append('/').Append(factor.Symbol).Append(ExponentText(-factor.Exponent));
            return text.ToString();
        }

        private static string ExponentText(int exponent)
        {
            return exponent == 1 ? "" : exponent == 2 ? "²" : exponent == 3 ? "³" : "^" + exponent;
        }
    }
}
