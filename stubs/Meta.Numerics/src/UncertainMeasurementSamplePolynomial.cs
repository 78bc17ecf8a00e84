// Stand-in for Meta.Numerics.Statistics.UncertainMeasurementSample (Meta.Numerics is not served):
// the weighted polynomial fit, done by MathNet.Numerics' weighted least squares.
using System.Linq;
using MathNet.Numerics;

namespace Meta.Numerics.Statistics
{
    /// <summary>Measurements y(x) of a number x with an uncertainty on each y.</summary>
    public class UncertainMeasurementSample : UncertainMeasurementSample<double>
    {
        /// <summary>
        /// Fits a0 + a1 x + ... + a[order] x^order, each point weighted by 1/dy²; the parameters
        /// come lowest power first.
        /// </summary>
        public FitResult FitToPolynomial(int order)
        {
            double[] coefficients = Fit.PolynomialWeighted(_x.ToArray(), _y.ToArray(), _dy.Select(d => 1.0 / (d * d)).ToArray(), order);
            return new FitResult(new ParameterCollection(coefficients.Select(c => new Parameter(new UncertainValue(c, double.NaN))).ToList()));
        }
    }
}
