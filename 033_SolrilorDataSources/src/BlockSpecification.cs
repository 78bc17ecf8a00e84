using System;
using System.Text.RegularExpressions;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
    /// <summary>
    /// The block part of a channel selection such as "1A1[2-4:Avg10]": a block range (both ends
    /// inclusive) and the data reduction applied to those blocks.
    /// </summary>
    public class BlockSpecification
    {
        public BlockSpecification(int blkFrom, int blkTo, DataReductionType dataReductionType, int dataReductionFactor)
        {
            BlkFrom = blkFrom;
            BlkTo = blkTo;
            DataReductionType = dataReductionType;
            DataReductionFactor = dataReductionFactor;
        }

        public int BlkFrom { get; private set; }

        public int BlkTo { get; private set; }

        public DataReductionType DataReductionType { get; private set; }

        public int DataReductionFactor { get; private set; }

        public DataReductionInfo ReductionInfo
        {
            get { return new DataReductionInfo(DataReductionType, DataReductionFactor); }
        }

        /// <summary>
        /// Parses "2", "2-4", "2-4:None" or "2-4:Skip5"/"Average5"/"Avg5"/"MinMax5"; a single block
        /// gives a range of one. Anything else gives null.
        /// </summary>
        public static BlockSpecification FromString(string s)
        {
            Match m = RegexPatterns.BlockSpecification.Match(s);
            if (!m.Success || m.Length != s.Length)
            {
                return null;
            }

            int from = int.Parse(m.Groups["blk"].Value);
            int to = m.Groups["blk2"].Success ? int.Parse(m.Groups["blk2"].Value) : from;
            DataReductionType type = DataReductionType.None;
            int factor = 1;
            if (m.Groups["red"].Success && !m.Groups["red"].Value.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                string red = m.Groups["red"].Value;
                type = red.Equals("Avg", StringComparison.OrdinalIgnoreCase) ? DataReductionType.Average : (DataReductionType)Enum.Parse(typeof(DataReductionType), red, true);
                factor = int.Parse(m.Groups["fact"].Value);
            }

            return new BlockSpecification(from, to, type, factor);
        }
    }
}
