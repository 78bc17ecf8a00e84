/*
 * Pairs a data-reduction type with a factor. Both are fixed at construction and can only be read
 * afterwards.
 */
using Solrilor.Utils;

namespace Solrilor.DataSources
{
    public class RedInfo
    {
        private DataReductionType _dataReductionType;
        private int _dataReductionFactor;
        public RedInfo(DataReductionType dataReductionType, int dataReductionFactor)
        {
            _dataReductionType = dataReductionType;
            _dataReductionFactor = dataReductionFactor;
        }

        public DataReductionType DataReductionType {
            get { return _dataReductionType; }
        }
        public int DataReductionFactor
        {
            get { return _dataReductionFactor; }
        }
        /// <summary>
        /// Factor 0 is what CheckBlock returns for a block outside every range, unlike the factor 1
        /// it gives for unrestricted inputs.
        /// </summary>
        public static RedInfo dontSave = new RedInfo(DataReductionType.NoReduction,0);
    }
}
