/*
 * Holds a start value T0, a step Dt and an array of Y values, all set by the constructor and
 * read-only afterwards. The array is kept by reference, so callers share it.
 */
namespace Solrilor.Plots
{
    public class TimeValueData
    {
        private double _t0;
        private double _dt;
        private double[] _yValues;

        public double T0
        {
            get { return _t0; }
        }

        public double Dt
        {
            get { return _dt; }
        }

        public double[] YValues
        {
            get { return _yValues; }
        }

        public TimeValueData(double t0, double dt, double[] yValues)
        {
            _t0 = t0;
            _dt = dt;
            _yValues = yValues;
        }
    }
}
