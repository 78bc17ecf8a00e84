/*
 * Carries how one input's raw samples are laid out, together with the linear coefficients that
 * turn them into volts or physical units. The conversion methods mask each raw value with
 * AnalogMask, clearing every bit outside the analog field, then compute value times factor plus
 * constant. Setters are internal, so the values are filled within this assembly and are read-only
 * to other callers.
 */
namespace Solrilor.TransPC.Devices.Api2
{
    public class YMetaData
    {
        private bool inputActive;

        /// <summary>
        /// Bits of a raw sample that carry the analog value; a zero mask makes every conversion
        /// return just the constant.
        /// </summary>
        private int analogMask;

        private int markerMask;

        private int numberOfMarkerBits;

        private int resolutionInBits;

        private int bytesPerSample;

        // conversion parameter from bins to voltage and back
        private double binToVoltFactor;

        private double binToVoltConstant;

        // conversion parameter from bins to physical units and back
        private double binToPhysicalFactor;

        private double binToPhysicalConstant;

        // conversion parameter from voltage to physical units and back
        private double voltToPhysicalFactor;

        private double voltToPhysicalConstant;

        public bool InputActive
        {
            get
            {
                return this.inputActive;
            }
            internal set
            {
                this.inputActive = value;
            }
        }
        public int AnalogMask
        {
            get
            {
                return this.analogMask;
            }
            internal set
            {
                this.analogMask = value;
            }
        }
        public int MarkerMask
        {
            get
            {
                return this.markerMask;
            }
            internal set
            {
                this.markerMask = value;
            }
        }
        public int NumberOfMarkerBits
        {
            get
            {
                return this.numberOfMarkerBits;
            }
            internal set
            {
                this.numberOfMarkerBits = value;
            }
        }
        public int ResolutionInBits
        {
            get
            {
                return this.resolutionInBits;
            }
            internal set
            {
                this.resolutionInBits = value;
            }
        }
        public int BytesPerSample
        {
            get
            {
                return this.bytesPerSample;
            }
            internal set
            {
                this.bytesPerSample = value;
            }
        }
        public double BinToVoltFactor
        {
            get
            {
                return this.binToVoltFactor;
            }
            internal set
            {
                this.binToVoltFactor = value;
            }
        }
        public double BinToVoltConstant
        {
            get
            {
                return this.binToVoltConstant;
            }
            internal set
            {
                this.binToVoltConstant = value;
            }
        }
        public double BinToPhysicalFactor
        {
            get
            {
                return this.binToPhysicalFactor;
            }
            internal set
            {
                this.binToPhysicalFactor = value;
            }
        }
        public double BinToPhysicalConstant
        {
            get
            {
                return this.binToPhysicalConstant;
            }
            internal set
            {
                this.binToPhysicalConstant = value;
            }
        }
        public double VoltToPhysicalFactor
        {
            get
            {
                return this.voltToPhysicalFactor;
            }
            internal set
            {
                this.voltToPhysicalFactor = value;
            }
        }
        public double VoltToPhysicalConstant
        {
            get
            {
                return this.voltToPhysicalConstant;
            }
            internal set
            {
                this.voltToPhysicalConstant = value;
            }
        }

        /// <summary>
        /// Example: raw 0x1234 with mask 0x0FFF keeps 0x234, which is 564; with factor 0.01 and
        /// constant -5 the result is 0.64.
        /// </summary>
        public double ConvertRawToVolt(int rawData)
        {
            int data = rawData & this.analogMask;
            return data * this.binToVoltFactor + this.binToVoltConstant;
        }

        /// <summary>
        /// Returns a new array of the same length, so an empty input gives an empty result.
        /// </summary>
        public double[] ConvertRawToVolt(int[] rawData)
        {
            int length = rawData.Length;
            double[] converted = new double[length];
            for (int i = 0; i < length; ++i)
            {
                int data = rawData[i] & this.analogMask;
                converted[i] = data * this.binToVoltFactor + this.binToVoltConstant;
            }
            return converted;
        }

        /// <summary>
        /// Same masking as ConvertRawToVolt but with the physical-unit coefficients; the
        /// volt-to-physical pair is not used by these methods.
        /// </summary>
        public double ConvertRawToPhysicalUnit(int rawData)
        {
            int data = rawData & this.analogMask;
            return data * this.binToPhysicalFactor + this.binToPhysicalConstant;
        }

        public double[] ConvertRawToPhysicalUnit(int[] rawData)
        {
            int length = rawData.Length;
            double[] converted = new double[length];
            for (int i = 0; i < length; ++i)
            {
                int data = rawData[i] & this.analogMask;
                converted[i] = data * this.binToPhysicalFactor + this.binToPhysicalConstant;
            }
            return converted;
        }
    }
}
