/*
 * Holds a start value T0, a step Dt and separate minimum and maximum Y arrays, all set by the
 * constructor. The arrays are kept by reference, and the constructor does not check that they are
 * non-null or of equal length.
 */
namespace Solrilor.Plots
{
    public class TimeValueEnvelopeData
    {
        private double _t0;
        private double _dt;
        private double[] _yMin;
        private double[] _yMax;

        public double T0
        {
            get { return _t0; }
        }

        public double Dt
        {
            get { return _dt; }
        }

        public double[] YMin
        {
            get { return _yMin; }
        }

        public double[] YMax
        {
            get { return _yMax; }
        }

        public TimeValueEnvelopeData(double t0, double dt, double[] yMin, double[] yMax)
        {
            _t0 = t0;
            _dt = dt;
            _yMin = yMin;
            _yMax = yMax;
        }
    }
}
