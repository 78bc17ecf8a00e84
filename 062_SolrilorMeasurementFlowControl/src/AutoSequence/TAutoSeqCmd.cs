/*
 * Lists the 32 command tokens an auto sequence can hold, from loading settings, layout and
 * formulas to recording, saving, looping, calculating and quitting.
 */
namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    /// <summary>
    /// A token.
    /// </summary>
    public enum TAutoSeqCmd
    {
        /// <summary>
        /// As the first member with no explicit value, this is 0, the default of an unassigned
        /// TAutoSeqCmd.
        /// </summary>
        AutoSequenceEmpty,

        AutoSequenceLoadSet,

        AutoSequenceLoadLayout,

        AutoSequenceLoadFormula,

        AutoSequenceStartRec,

        AutoSequenceTrigger,

        AutoSequenceStopRec,

        AutoSequenceWaitOnEOR,

        AutoSequencePause,

        AutoSequenceDelay,

        AutoSequenceSave,

        AutoSequencePrint,

        AutoSequenceLoopStart,

        AutoSequenceRestart,

        AutoSequenceCalculate,

        AutoSequenceComment,

        AutoSequenceQuit,

        AutoSequenceBeep,

        AutoSequenceReadouts,

        AutoSequenceCallProg,

        AutoSequenceSaveRecMem,

        AutoSequenceRepeat,

        AutoSequenceNext,

        AutoSequenceStorePlotWin,

        AutoSequenceStoreBitmap,

        AutoSequenceAutocal,

        AutoSequenceIncOffs,

        AutoSequenceEnableExtStart,

        AutoSequenceDisableExtStart,

        AutoSequenceWaitOnEndOfCalc,

        AutoSequenceSaveTps5,

        /// <summary>
        /// Value 31, since each member counts up by one; inserting a member earlier shifts the
        /// numbers of all later members.
        /// </summary>
        AutoSequenceStoreSnapshot
    }
}
