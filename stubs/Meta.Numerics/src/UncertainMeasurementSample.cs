// Stand-in for Meta.Numerics.Statistics.UncertainMeasurementSample<T> and FitResult (Meta.Numerics
// is not served): a weighted non-linear least-squares fit, done by MathNet.Numerics'
// Levenberg-Marquardt minimizer.
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

namespace Meta.Numerics.Statistics
{
    /// <summary>Measurements y(x) with an uncertainty on each y.</summary>
    public class UncertainMeasurementSample<T>
    {
        internal readonly List<T> _x = new List<T>();
        internal readonly List<double> _y = new List<double>();
        internal readonly List<double> _dy = new List<double>();

        /// <summary>Adds the measurement y ± dy at x.</summary>
        public void Add(T x, double y, double dy)
        {
            _x.Add(x);
            _y.Add(y);
            _dy.Add(dy);
        }

        /// <summary>
        /// Fits f(parameters, x) to the sample, starting from the given parameters, each point
        /// weighted by 1/dy². CancellationContext.Context.CheckCancellation is called at every
        /// evaluation of the model.
        /// </summary>
        public FitResult FitToFunction(Func<double[], T, double> function, double[] start)
        {
            if (_x.Count <= start.Length)
                throw new InvalidOperationException("The sample has too few points for the number of parameters.");
            // The minimizer sees the point index as x; the model looks the real x up.
            var indices = Vector<double>.Build.Dense(_x.Count, i => i);
            var y = Vector<double>.Build.DenseOfEnumerable(_y);
            var weights = Vector<double>.Build.DenseOfEnumerable(_dy.Select(d => 1.0 / (d * d)));
            Func<Vector<double>, Vector<double>, Vector<double>> model = (p, xi) =>
            {
                CancellationContext.Context.Check();
                var parameters = p.ToArray();
                return Vector<double>.Build.Dense(xi.Count, i => function(parameters, _x[(int)xi[i]]));
            };
            var objective = ObjectiveFunction.NonlinearModel(model, indices, y, weights);
            var result = new LevenbergMarquardtMinimizer().FindMinimum(objective, Vector<double>.Build.DenseOfArray(start));
            var parametersFound = new List<Parameter>();
            for (int i = 0; i < start.Length; i++)
                parametersFound.Add(new Parameter(new UncertainValue(result.MinimizingPoint[i], result.StandardErrors?[i] ?? double.NaN)));
            return new FitResult(new ParameterCollection(parametersFound));
        }
    }

    /// <summary>The result of a fit.</summary>
    public class FitResult
    {
        internal FitResult(ParameterCollection parameters)
        {
            Parameters = parameters;
        }

        /// <summary>The fitted parameters, in the order of the model's parameter array.</summary>
        public ParameterCollection Parameters { get; }
    }

    /// <summary>The fitted parameters.</summary>
    public class ParameterCollection
    {
        private readonly List<Parameter> _parameters;

        internal ParameterCollection(List<Parameter> parameters)
        {
            _parameters = parameters;
        }

        public int Count => _parameters.Count;

        public Parameter this[int index] => _parameters[index];
    }

    /// <summary>One fitted parameter.</summary>
    public class Parameter
    {
        internal Parameter(UncertainValue estimate)
        {
            Estimate = estimate;
        }

        /// <summary>The estimate with its standard error.</summary>
        public UncertainValue Estimate { get; }
    }
}
