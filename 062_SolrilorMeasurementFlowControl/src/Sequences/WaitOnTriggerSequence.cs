/*
 * Blocks until TpcSystemHolder raises NewBlock after the task began. BeforeTaskBegin subscribes
 * and clears the event, and the handler sets it. Execute waits with the worker's cancellation
 * token and then clears the event. AfterTaskFinished and Dispose unsubscribe.
 */
using System.Threading;

using Solrilor.TransPC.Devices;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class WaitOnTriggerSequence : AbstractSequence
    {
        private ManualResetEventSlim _reset = new ManualResetEventSlim(false);

        public WaitOnTriggerSequence()
            : base("waitontrigger", Resource.SeqWaitOnTrigger)
        {

        }

        private void TpcSystemHolder_NewBlock(object sender, System.EventArgs e)
        {
            _reset.Set();
        }

        public override void Dispose()
        {
            TpcSystemHolder.NewBlock -= TpcSystemHolder_NewBlock;
            base.Dispose();
        }

        public override void BeforeTaskBegin(TaskContext context)
        {
            TpcSystemHolder.NewBlock += TpcSystemHolder_NewBlock;
            _reset.Reset();
        }

        public override void Execute(TaskContext context)
        {
            _reset.Wait(context.Worker.TokenSource.Token);
            context.CheckForCancellation();
            // Cleared after each wait, so a later run of this step, for example inside a loop,
            // needs a new block. A block arriving before Execute already satisfies the wait.
            _reset.Reset();
        }

        public override void AfterTaskFinished(TaskContext context)
        {
            TpcSystemHolder.NewBlock -= TpcSystemHolder_NewBlock;
        }
    }

}
