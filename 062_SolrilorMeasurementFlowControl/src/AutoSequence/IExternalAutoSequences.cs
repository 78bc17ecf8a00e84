/*
 * Declares how the hosting application supplies eleven auto-sequence steps. Each method takes a
 * TASRec and returns an AbstractSequence for one operation, such as loading a formula, layout or
 * settings, printing, saving, recording, storing a page or snapshot, or waiting on EOR.
 */
namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    /// <summary>
    /// Defines auto sequences that are provided by the hosting application.
    /// </summary>
    public interface IExternalAutoSequences
    {
        AbstractSequence GetLoadFormula(TASRec rec);

        AbstractSequence GetLoadLayout(TASRec rec);

        AbstractSequence GetLoadSettings(TASRec rec);

        AbstractSequence GetPrint(TASRec rec);

        AbstractSequence GetStoreReadouts(TASRec rec);

        AbstractSequence GetSave(TASRec rec);

        AbstractSequence GetSaveSpectrum(TASRec rec);

        AbstractSequence GetStartRecording(TASRec rec);

        AbstractSequence GetStorePage(TASRec rec);

        AbstractSequence GetStoreSnapshot(TASRec rec);

        AbstractSequence GetWaitOnEOR(TASRec rec);
    }
}
