/*
 * Pairs a reduction type with a factor, where the factor is at least 1 and reads as 1 whenever the
 * type is None.
 */
namespace Solrilor.Utils
{
    public class DataReductionInfo
    {
        public static readonly DataReductionInfo None = new DataReductionInfo(DataReductionType.None, 1);

        private readonly DataReductionType type;

        private readonly int factor;

        public DataReductionInfo(DataReductionType type, int factor)
        {
            // Zero or negative factors become 1, so Factor never falls below 1.
            if (factor <= 0)
                factor = 1;

            this.type = type;
            this.factor = factor;
        }

        public DataReductionType Type
        {
            get
            {
                return this.type;
            }
        }

        public int Factor
        {
            get
            {
                // A None type always reports 1, whatever factor was stored.
                if (this.type == DataReductionType.None)
                    return 1;
                return this.factor;
            }
        }
    }
}
