/*
 * Holds a mutable Min/Max range, set from two bounds, from an interval's First and Last, or by
 * default to -1 and 1.
 */
using System.Linq;

namespace Solrilor.Plots {
    public class Domain {
        public double Min;
        public double Max;

        public Domain(double min, double max) {
            Min = min;
            Max = max;
        }
        public Domain() {
            Min = -1.0;
            Max = 1.0;
        }

        public Domain(Graph.Misc.Interval<double> domain) : this(domain.First, domain.Last) { }
    }
}
