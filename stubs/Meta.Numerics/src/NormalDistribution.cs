// Stand-in for Meta.Numerics.Statistics.Distributions.NormalDistribution (Meta.Numerics is not
// served): computed by MathNet.Numerics' normal distribution.
using MathNet.Numerics.Distributions;

namespace Meta.Numerics.Statistics.Distributions
{
    /// <summary>Normal distribution with a mean and a standard deviation.</summary>
    public class NormalDistribution
    {
        private readonly Normal _normal;

        public NormalDistribution(double mu, double sigma)
        {
            _normal = new Normal(mu, sigma);
        }

        /// <summary>P(X &lt;= x).</summary>
        public double LeftProbability(double x) => _normal.CumulativeDistribution(x);

        public double ProbabilityDensity(double x) => _normal.Density(x);

        /// <summary>The x with LeftProbability(x) = p.</summary>
        public double InverseLeftProbability(double p) => _normal.InverseCumulativeDistribution(p);
    }
}
