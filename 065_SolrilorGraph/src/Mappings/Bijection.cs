/*
 * Defines an abstract two-way mapping of doubles between a space A and a space B. Subclasses
 * supply the scalar MapAToB, MapBToA and Copy, and the array overloads reuse the scalar maps
 * element by element.
 */
using System.Linq;

namespace Solrilor.Graph.Mappings
{
	/// <summary>
	///  basisklasse
	/// </summary>
    public abstract class Bijection
    {

        protected Bijection()
        {
        }

        public abstract double MapAToB(double x);

        public abstract double MapBToA(double x);

        public virtual double[] MapAToB(double[] x)
        {
            return MapAToB(x, 0, x.Length);
        }

        /// <summary>
        /// Maps the slice x[from] to x[from + length - 1] into a new array indexed from zero; with
        /// from 2 and length 3 it maps x[2], x[3], x[4] into result[0], result[1], result[2].
        /// </summary>
        public virtual double[] MapAToB(double[] x, int from, int length)
        {
            double[] result = new double[length];
            for (int i = 0; i < length; ++i)
                result[i] = MapAToB(x[from + i]);
            return result;
        }

        public virtual double[] MapBToA(double[] x)
        {
            return MapBToA(x, 0, x.Length);
        }

        public virtual double[] MapBToA(double[] x, int from, int length)
        {
            double[] result = new double[length];
            for (int i = 0; i < length; ++i)
                result[i] = MapBToA(x[from + i]);
            return result;
        }

        public abstract Bijection Copy();
    }
}
