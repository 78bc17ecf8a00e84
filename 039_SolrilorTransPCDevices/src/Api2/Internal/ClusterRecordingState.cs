/*
 * Tracks the recording state and block metadata of one cluster of inputs. It is an abstract base,
 * and CreateNew picks the subclass from the device's GPS settings and the operation mode. Callers
 * feed board status into SetBoardStatus, where subclasses queue MetaDataFetchJob items.
 * DoMetaDataUpdateWork then drains that queue in order, runs each job against the current
 * measurement number and hands the result to DispatchMetaData. Fetched metadata stays hidden until
 * MakeChangesPublic publishes it, and only then can AllMetaDataFetched compare published block
 * counts with the expected ones. Subclasses share the status array, the fetch queue and the mutex.
 */
using Solrilor.TpcAccess.Enumerations;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    internal abstract class ClusterRecordingState
    {
        /// <summary>
        /// One nullable entry per slot chosen by the subclass, where a null entry means no status
        /// has arrived for that slot yet. A null array counts as not active and as both stopped and
        /// aborted.
        /// </summary>
        private RawDeviceStatus.BoardStatus?[] _status;

        private TransPCSystem _system;

        protected int _pClusterNr;

        /// <summary>
        /// Used as a set of boards that have reported status; the int value is always 1 and is
        /// never read.
        /// </summary>
        private Dictionary<Board, int> _boards;

        /// <summary>
        /// Last known operation mode; the OperationMode getter refreshes it and keeps it when the
        /// system reports no mode.
        /// </summary>
        private OperationModeBits _operationMode;

        /// <summary>
        /// Subclass SetBoardStatus fills this queue and DoMetaDataUpdateWork empties it, handling
        /// jobs in enqueue order.
        /// </summary>
        protected MetaDataFetchQueue _pMetaDataFetchQueue;

        /// <summary>
        /// Guards the per-input metadata collections in subclasses; a thread already holding it may
        /// lock it again without blocking.
        /// </summary>
        protected readonly object mutex = new object();

        protected ClusterRecordingState(TransPCSystem system, int clusterNumber, OperationModeBits modeBits)
        {
            this._system = system;
            // Goes through the private setter, which only stores the value; the getter may later
            // replace it with the system's current mode.
            this.OperationMode = modeBits;
            this._pClusterNr = clusterNumber;
            this._pMetaDataFetchQueue = new MetaDataFetchQueue();
            this._boards = new Dictionary<Board, int>();
        }

        protected RawDeviceStatus.BoardStatus?[] Status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }

        /// <summary>
        /// Publishes pending metadata of the cluster's lists and returns true when any list
        /// changed; until then AllMetaDataFetched sees the old published counts.
        /// </summary>
        public abstract bool MakeChangesPublic();

        /// <summary>
        /// Adds the metadata of an ECR single-channel block to the input it names and to the inputs
        /// associated with it. Inputs without a collection, or whose associations are not yet
        /// built, are skipped.
        /// </summary>
        protected static void AddToInputAndAssociated(Dictionary<Input, MetaDataList> inputMetaData, Dictionary<Input, IList<Input>> associations, Input input, TMetaData md)
        {
            MetaDataList list;
            if (inputMetaData.TryGetValue(input, out list))
                list.Add(md);

            IList<Input> associatedInputs;
            if (associations.TryGetValue(input, out associatedInputs))
            {
                foreach (Input associated in associatedInputs)
                {
                    if (inputMetaData.TryGetValue(associated, out list))
                        list.Add(md);
                }
            }
        }

        public TransPCSystem System
        {
            get
            {
                return this._system;
            }
        }

        public virtual bool HasNewBlocks
        {
            get;
            set;
        }

        public event EventHandler NewBlock;

        protected void RaiseNewBlockEvent()
        {
            // Handlers run synchronously on the caller's thread, which for the GPS subclass is the
            // thread running DoMetaDataUpdateWork.
            if (this.NewBlock != null)
            {
                this.NewBlock(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True as soon as any board with a status is Armed or Active; entries without status are
        /// skipped, and a null array gives false.
        /// </summary>
        public virtual bool IsRecordingActive()
        {
            if (this.Status == null)
            {
                return false;
            }
            foreach (RawDeviceStatus.BoardStatus? status in this.Status)
            {
                if (status.HasValue)
                {
                    if (status.Value.RecordingState == RecordingState.Armed || status.Value.RecordingState == RecordingState.Active)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each board with a status overwrites the result, so the last such board decides, and Idle
        /// or Aborted gives true. A null array gives true, while an array holding only empty
        /// entries gives false.
        /// </summary>
        public virtual bool IsRecordingAborted()
        {
            bool result = this._status == null;
            if (this._status != null)
            {
                for (int i = 0; i < this._status.Length; i++)
                {
                    if (this._status[i].HasValue)
                    {
                        RawDeviceStatus.BoardStatus a = this._status[i].Value;
                        result = (a.RecordingState == RecordingState.Idle || a.RecordingState == RecordingState.Aborted);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as IsRecordingAborted but also accepts Stopped, so Idle, Stopped or Aborted
        /// on the last board with a status gives true.
        /// </summary>
        public virtual bool IsRecordingStopped()
        {
            bool result = this._status == null;
            if (this._status != null)
            {
                for (int i = 0; i < this._status.Length; i++)
                {
                    if (this._status[i].HasValue)
                    {
                        RawDeviceStatus.BoardStatus a = this._status[i].Value;
                        result = (a.RecordingState == RecordingState.Idle || a.RecordingState == RecordingState.Stopped || a.RecordingState == RecordingState.Aborted);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Compares each input's published block count (MetaDataList.Count, not the internal count)
        /// with what the time base mode expects. With no measurement (negative number) it returns
        /// true at once and isGrowing stays false. isGrowing is only set in the GPS modes, when an
        /// input's first block is still growing.
        /// </summary>
        public bool AllMetaDataFetched(out bool isGrowing)
        {
            bool allGot = true;
            int measNr = this._system.Status.MeasurementNumber;
            IList<Input> inputs = this._system.GetInputsWithClusterNr(this._pClusterNr, true);
            isGrowing = false;
            if (measNr >= 0)
            {
                TimeBaseMode mode = this.TimeBaseMode;
                switch (mode)
                {
                    case TimeBaseMode.Scope:
                        for (int j = 0; j < inputs.Count; j++)
                        {
                            Input inp = inputs[j];
                            // In the GPS subclass this creates an empty list for an input not seen
                            // before, so the check also registers inputs that later dispatches
                            // will fill.
                            MetaDataList mdl = this.GetBlocksCollection(inp);
                            // Scope mode holds exactly one block per input; counts of 1, 1 and 2
                            // make allGot false.
                            allGot &= (mdl.Count == 1);
                        }
                        break;
                    case TimeBaseMode.EventRecorder:
                        for (int j = 0; j < inputs.Count; j++)
                        {
                            Input inp = inputs[j];
                            // The double parameter is truncated to int, and an input is complete
                            // when its block count equals this recording length.
                            int pret = (int)inp.GetParameter(TpcAccess.Enumerations.Parameter.PhysicalRecordingLength);
                            MetaDataList mdl = this.GetBlocksCollection(inp);
                            allGot &= mdl.Count == pret;
                        }
                        break;
                    case TimeBaseMode.GPSEventRecorder:
                        for (int j = 0; j < inputs.Count; j++)
                        {
                            Input inp = inputs[j];
                            MetaDataList mdl = this.GetBlocksCollection(inp);
                            // The && stops before mdl[0] is read when the count is not 1; for an
                            // empty list the indexer would return null.
                            allGot &= (mdl.Count == 1) && !mdl[0].IsGrowing;
                            isGrowing |= (mdl.Count > 0 && mdl[0].IsGrowing);
                        }
                        break;
                    case TimeBaseMode.ZBSegmentationEventRecorder:
                    case TimeBaseMode.ZBSegmentationScope:
                        for (int j = 0; j < inputs.Count; j++)
                        {
                            Input inp = inputs[j];
                            MetaDataList mdl = this.GetBlocksCollection(inp);
                            // Segmentation modes expect one block per positive trigger event in
                            // the run.
                            int pret = (int)inp.GetParameter(TpcAccess.Enumerations.Parameter.PositiveTriggerEventsInRun);
                            allGot &= mdl.Count == pret;
                        }
                        break;
                    case TimeBaseMode.ZBSegmentationGPSEventRecorder:
                    case TimeBaseMode.ZBSegmentationGPSScope:
                        for (int j = 0; j < inputs.Count; j++)
                        {
                            Input inp = inputs[j];
                            MetaDataList mdl = this.GetBlocksCollection(inp);
                            int pret = (int)inp.GetParameter(TpcAccess.Enumerations.Parameter.PositiveTriggerEventsInRun);
                            // With pret 0 and an empty list, mdl[0] is null, so the input counts
                            // as complete.
                            allGot &= (mdl.Count == pret) && (mdl[0] == null || !mdl[0].IsGrowing);
                            isGrowing |= (mdl.Count > 0 && mdl[0].IsGrowing);
                        }
                        break;
                    default:
                        // Any time base mode not listed above throws.
                        throw new NotImplementedException();
                }
            }
            return allGot;
        }

        /// <summary>
        /// Chooses the GPS variant when the first input of the first board of the first device
        /// reports GPSAlwaysActive as 1.0, or when that device's sync link is NotDetected.
        /// Otherwise ECR single mode gives EcrSingleClusterRecordingState and every other mode
        /// gives NonEcrClusterRecordingState. A null system, or one without devices, boards or
        /// inputs, skips the GPS test.
        /// </summary>
        public static ClusterRecordingState CreateNew(TransPCSystem TPCSystem, int ClusterNumber, OperationModeBits ModeBits)
        {
            bool gpsDev = false;
            if (TPCSystem != null && TPCSystem.Devices.Count > 0 && TPCSystem.Devices[0].Boards.Count > 0 && TPCSystem.Devices[0].Boards[0].Inputs.Count > 0)
            {
                try
                {
                    gpsDev = TPCSystem.Devices[0].Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.GPSAlwaysActive) == 1.0;
                    gpsDev |= TPCSystem.Devices[0].Info.SyncLinkMode == Api2.SyncLinkMode.NotDetected;
                }
                catch (Exception)
                {
                    gpsDev = false;
                }
            }
            if (gpsDev == true)
            {
                return new GPSClusterRecordingState(TPCSystem, ClusterNumber, ModeBits);
            }
            else if (IsEcrSingleMode(ModeBits) == true)
            {
                return new EcrSingleClusterRecordingState(TPCSystem, ClusterNumber, ModeBits);
            }
            else
            {
                return new NonEcrClusterRecordingState(TPCSystem, ClusterNumber, ModeBits);
            }
        }

        /// <summary>
        /// The base part only records the board and clears both flags; the GPS override calls it
        /// first and then sets the flags itself.
        /// </summary>
        public virtual void SetBoardStatus(Board board, RawDeviceStatus.BoardStatus status, out bool recStateChanged, out bool newMeasScope)
        {
            this._boards[board] = 1;

            recStateChanged = false;
            newMeasScope = false;
        }

        public abstract int GetTotalRecordedBlocks();

        public abstract long GetTotalRecordedSamples();

        public abstract int GetTotalDataLosses();

        public abstract MetaDataList GetBlocksCollection(Input input);

        public bool IsScopeMode()
        {
            // Scope is encoded as all basic mode bits cleared.
            return (this.OperationMode & OperationModeBits.BasicModeMask) == 0;
        }

        public bool IsEcrSingleMode()
        {
            return IsEcrSingleMode(this.OperationMode);
        }

        public bool IsContinuousMode()
        {
            return (this.OperationMode & OperationModeBits.BasicModeMask) == OperationModeBits.Continuous;
        }

        public bool IsDualMode()
        {
            // Dual needs the EventRecorder basic mode plus the Dual flag; the flag alone in
            // another basic mode gives false.
            return ((this.OperationMode & OperationModeBits.BasicModeMask) == OperationModeBits.EventRecorder && (this.OperationMode & OperationModeBits.Dual) != 0);
        }

        /// <summary>
        /// Each read asks the system for the cluster's current TimeBaseMode and caches it cast to
        /// OperationModeBits; the two enums are converted by numeric value. When the system reports
        /// no mode, the cached value from the constructor or the last read is returned.
        /// </summary>
        public OperationModeBits OperationMode
        {
            get
            {
                TimeBaseMode? mode = this._system.GetOperationMode(this._pClusterNr);
                if (mode.HasValue)
                {
                    OperationModeBits newMode = (OperationModeBits)mode;
                    if (this._operationMode != newMode)
                    {
                        this._operationMode = newMode;
                    }
                }
                return this._operationMode;
            }
            private set
            {
                this._operationMode = value;
            }
        }

        /// <summary>
        /// Converts back by numeric value, so every read reflects a fresh system query through
        /// OperationMode.
        /// </summary>
        public TimeBaseMode TimeBaseMode
        {
            get
            {
                return (TimeBaseMode)this.OperationMode;
            }
        }

        /// <summary>
        /// Drains the whole queue, fetching each job with the current measurement number and
        /// dispatching its result in FIFO order. Returns true if any dispatch changed data. The
        /// order matters because the GPS subclass rejects non-scope jobs that do not continue where
        /// the previous one ended.
        /// </summary>
        public bool DoMetaDataUpdateWork()
        {
            bool dataChanged = false;
            while (this._pMetaDataFetchQueue.Count != 0)
            {
                MetaDataFetchJob job = this._pMetaDataFetchQueue.Dequeue();
                job.Invoke(this._system.Status.MeasurementNumber);
                dataChanged |= this.DispatchMetaData(job);
            }
            return dataChanged;
        }

        protected abstract bool DispatchMetaData(MetaDataFetchJob job);

        public abstract void Disable();

        private IList<Input> GetAllInputs()
        {
            List<Input> ret = new List<Input>();
            foreach (KeyValuePair<Board, int> boards in this._boards)
            {
                Board bo = boards.Key;
                ret.AddRange(bo.Inputs);
            }
            return ret;
        }

        /// <summary>
        /// ECR single mode is the EventRecorder basic mode without the MultiChannel flag.
        /// </summary>
        private static bool IsEcrSingleMode(OperationModeBits om)
        {
            bool ecrSingle = (om & OperationModeBits.BasicModeMask) == OperationModeBits.EventRecorder &&
                             (om & OperationModeBits.MultiChannel) == 0;
            return ecrSingle;
        }
    }
}
