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
    /// Which part of the displayed data a save or export takes: everything, the range between
    /// the cursors, or the visible (zoomed) x range. The names after the first three are the
    /// dialog's names of the same choices.
    /// </summary>
    public enum FileSaveType
    {
        All = 0,
        DisplayedArea = 1,
        ZoomedOut = 2,

        Everything = All,
        BetweenCursors = DisplayedArea,
        VisibleSection = ZoomedOut,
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
