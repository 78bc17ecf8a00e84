/*
 * Holds static lookup data for auto-sequence commands: a list of the command values that take a
 * parameter, and an array of display names for the commands. HasParam answers membership by
 * scanning that list, so a new command that takes a parameter must be added to asCmdWithParam.
 */
using System.Collections.Generic;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    internal static class AutoSeq0
    {
        /// <summary>
        /// HasParam reports any command not listed here as taking no parameter; the list is mutable
        /// and shared by every caller.
        /// </summary>
        public static readonly List<TAutoSeqCmd> asCmdWithParam = new List<TAutoSeqCmd>
		{
			TAutoSeqCmd.AutoSequenceStartRec,
			TAutoSeqCmd.AutoSequencePause,
			TAutoSeqCmd.AutoSequenceSave,
			TAutoSeqCmd.AutoSequenceDelay,
			TAutoSeqCmd.AutoSequenceComment,
			TAutoSeqCmd.AutoSequenceLoadSet,
			TAutoSeqCmd.AutoSequenceLoadLayout,
			TAutoSeqCmd.AutoSequenceLoadFormula,
			TAutoSeqCmd.AutoSequenceReadouts,
			TAutoSeqCmd.AutoSequenceCallProg,
			TAutoSeqCmd.AutoSequenceRepeat,
			TAutoSeqCmd.AutoSequencePrint,
			TAutoSeqCmd.AutoSequenceSaveRecMem,
			TAutoSeqCmd.AutoSequenceStorePlotWin,
			TAutoSeqCmd.AutoSequenceStoreBitmap,
			TAutoSeqCmd.AutoSequenceIncOffs,
			TAutoSeqCmd.AutoSequenceSaveTps5,
            TAutoSeqCmd.AutoSequenceStoreSnapshot
		};

        internal static string[] AutoSequenceCmdStr = new string[]
		{
			"",
			"Load Settings",
			"Load Layout",
			"Load Formula",
			"Start Recording",
			"Trigger",
			"Stop Recording",
			"Wait on EOR",
			"Pause",
			"Delay",
			"Save",
			"Print",
			"Loop Start",
			"Restart",
			"Calculate",
			"Comment",
			"Quit Application",
			"Beep",
			"Store Readouts",
			"Call",
			"StoreRecMem",
			"Repeat",
			"Next",
			"Store Page",
			"Store Bitmap",
			"Autocalibration",
			"IncOffs",
			"Enable External Start",
			"Disable External Start",
			"Wait for Calculations",
            "Save Spectrum (*.tps5)",
            "Store Snapshot"
		};

        /// <summary>
        /// Linear Contains over the 18-entry list; a command value that is missing from it yields
        /// false.
        /// </summary>
        public static bool HasParam(TAutoSeqCmd cmd)
        {
            return asCmdWithParam.Contains(cmd);
        }
    }
}
