/*
 * Blocks until recording hardware reports that its trigger is armed. With the cluster option set,
 * it polls the first board of one cluster number. Otherwise it polls every cluster in use until
 * any of them, while recording, is armed or has already triggered. Both modes sleep 50 ms per pass
 * and check for cancellation, which is the only way out while nothing becomes armed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class WaitOnArmed : AbstractSequence
    {
        public const string ClusterNrParameter = "clusterNr";
        public const string UseClusterNrParameter = "useClusterNr";

        public WaitOnArmed()
            : base("waitonarmed", Resource.WaitOnArmed)
        {
            
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument nrParameter = AddParameter(ClusterNrParameter, 0, new IntegerConstraint(ClusterNrParameter), false, false);
            nrParameter.LabelText = Resource.ClusterNr;
            SequenceArgument useCluserParameter = AddParameter(UseClusterNrParameter, false, new BoolConstraint(UseClusterNrParameter), false, false);
            useCluserParameter.LabelText = Resource.UseClusterNr;
        }

        public override void Execute(TaskContext context)
        {
            bool useCluster = GetParameter(UseClusterNrParameter).BoolValue;
            if (useCluster)
            {
                int nr = GetParameter(ClusterNrParameter).IntegerValue;
                IList<Board> enumerable = TransPC.Devices.TpcSystemHolder.TheTpcSystem.GetBoardsWithClusterNr(nr);
                // With no board carrying that cluster number there is nothing to wait on, so the
                // step returns at once.
                if (enumerable.Count <= 0)
                {
                    return;
                }
                Board board = enumerable[0];
                TriggerState triggerState = board.RecordingStatus.TriggerState;
                // Only NotArmed keeps waiting; any other state, including a trigger that has
                // already occurred, ends the wait.
                while (triggerState == TriggerState.NotArmed)
                {
                    context.Sleep50ms();
                    context.CheckForCancellation();
                    triggerState = board.RecordingStatus.TriggerState;
                }
            }
            else
            {
                // nonArmed turns true once a recording cluster reports Armed or TriggerOccurred.
                // Clusters with no status, or not recording, are skipped, so if none is recording
                // the loop runs until cancelled.
                bool nonArmed = false;
                while (!nonArmed)
                {
                    foreach (int clusterNumber in TpcSystemHolder.TheTpcSystem.GetClusterNrsInUse())
                    {
                        RecordingStatus recordingStatus =
                            TpcSystemHolder.TheTpcSystem.GetRecordingStatusOfCluster(clusterNumber);
                        if (recordingStatus == null || recordingStatus.RecordingState != RecordingState.Recording)
                            continue;

                        switch (recordingStatus.TriggerState)
                        {
                            case TriggerState.NotArmed:
                                break;

                            case TriggerState.Armed:
                                nonArmed = true;
                                break;

                            case TriggerState.TriggerOccurred:
                                nonArmed = true;
                                break;
                        }
                    }

                    // This runs even on the pass that found an armed cluster, so in this mode the
                    // step always waits at least 50 ms.
                    context.Sleep50ms();
                    context.CheckForCancellation();
                }
            }
        }
    }

}
