/*
 * Ends the application by passing the task context to QuitApplication on the IMfcExternals held by
 * the global context.
 */
namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class QuitApplicationSequence : AbstractSequence
    {
        public QuitApplicationSequence()
            : base("quitapplication", Resource.SeqQuitApplication)
        {

        }

        public override void Execute(TaskContext context)
        {
            IMfcExternals mfcExternals = context.GlobalContext.MfcExternals;
            mfcExternals.QuitApplication(context);
        }
    }
}
