/*
 * A rectangle of X, Y, Width and Height in one unit and quantity, with conversion between the
 * quantity's symbols and a bridge to the WPF Rect type. Positions are converted with the prefix
 * offset, v * Scale + Constant, while Width and Height are converted by scale alone. The ==
 * operator converts both sides to their base unit and compares the resulting Rect values, whereas
 * Equals compares the raw fields.
 */
using System;
using System.Text;
using System.Windows;

namespace Solrilor.Utils.Units
{
    public struct QuantityRectangle : IEquatable<QuantityRectangle>
    {
        public static readonly QuantityRectangle Empty = new QuantityRectangle(0, 0, 0, 0, QuantityName.None, "");

        public QuantityRectangle(double x, double y, double width, double height, QuantityName quantityName, string unit)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            QuantityInfo = new QuantityInfo(quantityName, "", unit);
        }

        public double X { get; set; }

        public double Y { get; set; }

        public QuantityPoint Location
        {
            get
            {
                return new QuantityPoint(X, Y, QuantityInfo);
            }
        }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// The corner opposite Location, taken as X + Width and Y - Height.
        /// </summary>
        public QuantityPoint LocationBR
        {
            get
            {
                return new QuantityPoint(X + Width, Y - Height, QuantityInfo);
            }
        }

        public QuantityInfo QuantityInfo { get; set; }

        public QuantityName QuantityName
        {
            get
            {
                if (QuantityInfo == null)
                {
                    return QuantityName.None;
                }
                return QuantityInfo.QuantityName;
            }
        }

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
                PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);
                if (physicalUnit == null)
                {
                    return "";
                }
                return physicalUnit.BaseUnit ?? "";
            }
        }

        /// <summary>
        /// Built from the raw numbers in the current unit. WPF's Rect constructor throws when Width
        /// or Height is negative.
        /// </summary>
        public Rect Rect
        {
            get
            {
                return new Rect(X, Y, Width, Height);
            }
        }

        // -------------

        public QuantityRectangle Convert(string unit)
        {
            QuantityRectangle quantity;
            if (TryConvert(unit, out quantity))
            {
                return quantity;
            }
            return Empty;
        }

        public bool TryConvert(string unit, out QuantityRectangle quantity)
        {
            quantity = Empty;
            PhysicalUnitPrefix oldPrefix;
            PhysicalUnitPrefix newPrefix;
            PhysicalUnit physicalUnit = PhysicalUnitManager.Instance.GetQuantity(QuantityInfo);

            if (physicalUnit != null && physicalUnit.TryFindPrefix(Unit, out oldPrefix))
            {
                if (physicalUnit != null && physicalUnit.TryFindPrefix(unit, out newPrefix))
                {
                    // Calculate the range to base and save to buffer
                    var baseX = X * oldPrefix.Scale + oldPrefix.Constant;
                    var baseY = Y * oldPrefix.Scale + oldPrefix.Constant;
                    // Calculate the range to base and save to buffer
                    var baseWidth = Width * oldPrefix.Scale;
                    // Width and Height skip Constant because a size is the difference of two
                    // positions, so the offsets cancel. With a scale of 1E-3 and any constant, a
                    // Width of 2 becomes 0.002 in base.
                    var baseHeight = Height * oldPrefix.Scale;
                    // Calculate the range to new
                    quantity = new QuantityRectangle((baseX - newPrefix.Constant) / newPrefix.Scale, (baseY - newPrefix.Constant) / newPrefix.Scale,
                        (baseWidth) / newPrefix.Scale, (baseHeight) / newPrefix.Scale,
                        QuantityName, newPrefix.Symbol);
                    return true;
                }
                return false;
            }

            return false;
        }

        // -------------

        public override bool Equals(object obj)
        {
            if (!(obj is QuantityRectangle))
            {
                return false;
            }
            return Equals((QuantityRectangle)obj);
        }

        public bool Equals(QuantityRectangle other)
        {
            if (X != other.X) return false;
            if (Y != other.Y) return false;
            if (Width != other.Width) return false;
            if (Height != other.Height) return false;
            // Uses QuantityInfo's != operator, which compares references unless QuantityInfo
            // overloads it. The other quantity types use object.Equals at this point.
            if (QuantityInfo != other.QuantityInfo) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(X, Y, Width, Height, QuantityInfo);
        }

        /// <summary>
        /// Grows the rectangle by the same base-unit amount in both directions.
        /// </summary>
        public void Inflate(double sameBaseValue)
        {
            Inflate(sameBaseValue, sameBaseValue);
        }

        public void Inflate(double xBaseValue, double yBaseValue)
        {
            // The amounts are given in base units and are turned into the rectangle's own unit
            // through Quantity.Convert before use.
            var x = new Quantity(xBaseValue, QuantityName, BaseUnit);
            var y = new Quantity(yBaseValue, QuantityName, BaseUnit);

            var newXQ = x.Convert(Unit);
            var newYQ = y.Convert(Unit);
            // Each side moves out by the converted amount, so X drops by it and Width grows by
            // twice it. If 0.001 s converts to 1 ms, a rectangle 10 ms wide becomes 12 ms wide.
            // Because this struct method changes its own instance, calling it on a copy, such as a
            // value read from a property, leaves the original unchanged.
            X -= newXQ.Value;
            Y -= newYQ.Value;
            Width += 2 * newXQ.Value;
            Height += 2 * newYQ.Value;
        }

        // -------------

        public static bool operator ==(QuantityRectangle left, QuantityRectangle right)
        {
            // A side whose conversion fails becomes Empty, whose Rect is all zeros. Converted
            // widths and heights must be non-negative here, since a Rect is built from them.
            QuantityRectangle lbuffer = left.Convert(left.BaseUnit);
            QuantityRectangle rbuffer = right.Convert(right.BaseUnit);

            return lbuffer.Rect == rbuffer.Rect;
        }

        public static bool operator !=(QuantityRectangle left, QuantityRectangle right)
        {
            QuantityRectangle lbuffer = left.Convert(left.BaseUnit);
            QuantityRectangle rbuffer = right.Convert(right.BaseUnit);

            return lbuffer.Rect != rbuffer.Rect;
        }
    }
}
