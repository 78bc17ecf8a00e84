// Stand-in for Meta.Numerics.UncertainValue (Meta.Numerics is not served): a value with its
// standard uncertainty.
namespace Meta.Numerics
{
    /// <summary>A value and its standard uncertainty.</summary>
    public struct UncertainValue
    {
        public UncertainValue(double value, double uncertainty)
        {
            Value = value;
            Uncertainty = uncertainty;
        }

        /// <summary>The best estimate.</summary>
        public double Value { get; }

        /// <summary>The standard deviation of the estimate.</summary>
        public double Uncertainty { get; }
    }
}
