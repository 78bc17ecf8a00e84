/*
 * One scaled symbol of a unit: a value v in this symbol equals v * Scale + Constant in base units,
 * which is how the quantity types convert. ScaleBoundary and ScaleInterval steer
 * PhysicalUnit.FindPrefix, with NaN meaning unset.
 */
using System;

namespace Solrilor.Utils.Units
{
    public struct PhysicalUnitPrefix
    {
        /// <summary>
        /// Default value: Symbol is null and Scale is 0, while ScaleBoundary and ScaleInterval are
        /// 0 rather than NaN, so this value counts as having both set.
        /// </summary>
        public static readonly PhysicalUnitPrefix Empty = new PhysicalUnitPrefix();

        // -------------

        public string Symbol { get; }
        public double Scale { get; }

        public double Constant { get; }

        public double ScaleBoundary { get; }

        /// <summary>
        /// The only settable member; a write to a copy of the struct changes only that copy.
        /// </summary>
        public double ScaleInterval { get; set; }

        public Dimension[] Dimensions { get; }

        // -------------

        public PhysicalUnitPrefix(string symbol, double scale)
            : this(symbol, scale, 0, double.NaN)
        {
        }

        public PhysicalUnitPrefix(string symbol, double scale, double constant)
            : this(symbol, scale, constant, double.NaN)
        {
        }

        public PhysicalUnitPrefix(string symbol, double scale, double constant, double scaleBoundary)
            :this(symbol, scale, constant, scaleBoundary, null)
        {
        }

        public PhysicalUnitPrefix(string symbol, double scale, double constant, double scaleBoundary, Dimension[] dimensions)
        {
            Symbol = symbol;
            Scale = scale;
            Constant = constant;
            ScaleBoundary = scaleBoundary;
            ScaleInterval = double.NaN;
            Dimensions = dimensions;
        }

        public static PhysicalUnitPrefix From(string symbol, double scale, params Dimension[] dimensions)
        {
            return new PhysicalUnitPrefix(symbol, scale, 0, double.NaN, dimensions);
        }

        public override string ToString()
        {
            return String.Format("Symbol: {0} | Scale {1}", Symbol, Scale);
        }
    }
}
