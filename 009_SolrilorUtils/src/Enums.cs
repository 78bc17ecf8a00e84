namespace Solrilor.Utils
{
    /// <summary>
    /// How DataReductionEngine reduces samples. The values are ordinals shared with combo box
    /// indexes, formula arguments and the remote interface; the names after the first four are
    /// other spellings used by callers.
    /// </summary>
    public enum DataReductionType
    {
        /// <summary>No reduction.</summary>
        None = 0,
        /// <summary>Keeps every factor-th sample.</summary>
        Skip = 1,
        /// <summary>Averages factor samples into one.</summary>
        Average = 2,
        /// <summary>Keeps the minimum and the maximum of factor samples.</summary>
        MinMax = 3,

        NoReduction = None,
        off = None,
        Cut = Skip,
        Min_Max = MinMax,
    }

    /// <summary>
    /// Byte order of binary data. Little and Big are other names of LittleEndian and BigEndian.
    /// </summary>
    public enum Endianness
    {
        LittleEndian,
        BigEndian,

        Little = LittleEndian,
        Big = BigEndian,
    }

    /// <summary>
    /// Base in which FormatHelper writes a number.
    /// </summary>
    public enum NumberSystem
    {
        Decimal,
        Binary,
        Hexadecimal,
    }

    /// <summary>
    /// Kind of update asked for by UpdateHelper.CheckForUpdate; the name is posted to the update
    /// server.
    /// </summary>
    public enum UpdateType
    {
        none,
        mandatory,
    }
}
