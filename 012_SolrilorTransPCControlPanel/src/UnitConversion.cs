using System;

namespace Solrilor.TransPC.ControlPanel
{
    public class UnitConversion
    {
        private double factor;
        private double constant;
        private string unit;
        private double scaleMin;
        private double scaleMax;

        public UnitConversion(double factor, double constant, string unit, 
            double scaleMin, double scaleMax)
        {
            this.factor = factor;
            this.constant = constant;
            this.unit = unit;
            this.scaleMin = scaleMin;
            this.scaleMax = scaleMax;
        }

        public double Factor
        {
            get
            {
                return factor;
            }
            set
            {
                factor = value;
            }
        }

        public double Constant
        {
            get
            {
                return constant;
            }
            set
            {
                constant = value;
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        public double ScaleMin
        {
            get
            {
                return scaleMin;
            }
            set
            {
                scaleMin = value;
            }
        }

        public double ScaleMax
        {
            get
            {
                return scaleMax;
            }
            set
            {
                scaleMax = value;
            }
        }

        public double Convert(double x)
        {
            // Linear mapping: with factor 2 and constant 10, an input of 5 gives 20, and
            // `ConvertInverse` of 20 gives back 5.
            return x * factor + constant;
        }

        public double ConvertInverse(double y)
        {
            // With a factor of 0 the double division yields infinity or NaN instead of throwing.
            return (y - constant) / factor;
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a base instance.
            if (obj == null || obj.GetType() != GetType())
                return false; // not valid type
            UnitConversion other = (UnitConversion)obj;
            // The scale bounds are left out of the comparison, so two conversions that differ only
            // in range count as equal.
            return factor == other.factor && constant == other.constant && 
                Object.Equals(unit, other.Unit);
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that `Equals` compares, with a null unit adding 0, so
            // equal objects produce equal hashes.
            return factor.GetHashCode() ^ constant.GetHashCode() ^ (unit != null ? unit.GetHashCode() : 0);
        }
    }
}
