/*
 * Keeps block metadata for a cluster when CreateNew detects GPS operation, tracking status and a
 * running block list per device rather than per board. SetBoardStatus compares each new device
 * status with the previous one. It then queues fetch jobs either for block zero, which may still
 * be growing, or for the range of blocks not yet fetched. DispatchMetaData writes each fetched
 * result into the device's list and copies it into the per-input lists of that device, then raises
 * NewBlock. The per-input lists are created by GetBlocksCollection on first request and are
 * published through MakeChangesPublic under the shared mutex.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    internal class GPSClusterRecordingState : ClusterRecordingState
    {
        /// <summary>
        /// Per-input lists handed out by GetBlocksCollection; only inputs already present here
        /// receive dispatched metadata.
        /// </summary>
        private Dictionary<Input, MetaDataList> _inputMetaData;

        /// <summary>
        /// One list per device index holding every fetched block of that device; outside scope mode
        /// its InternalCount is the next block number to fetch.
        /// </summary>
        private MetaDataList[] _deviceMetaData;

        /// <summary>
        /// Maps each input to the inputs that also receive its ECR single-channel metadata;
        /// CheckAssociations builds it per board once a measurement exists.
        /// </summary>
        private Dictionary<Input, IList<Input>> _associations;

        protected internal GPSClusterRecordingState(TransPCSystem system, int clusterNr, OperationModeBits om)
            : base(system, clusterNr, om)
        {
            this._inputMetaData = new Dictionary<Input, MetaDataList>();
            this._deviceMetaData = new MetaDataList[system.Devices.Count];
            for (int i = 0; i < this._deviceMetaData.Length; ++i)
            {
                this._deviceMetaData[i] = new MetaDataList(system, clusterNr);
            }

            // Status is indexed by device index, so all boards of a device share one slot and each
            // report overwrites the previous one.
            this.Status = new RawDeviceStatus.BoardStatus?[system.Devices.Count];

            this._associations = new Dictionary<Input, IList<Input>>();
        }

        public override void SetBoardStatus(Board board, RawDeviceStatus.BoardStatus status, out bool recStateChanged, out bool newMeasScope)
        {
            base.SetBoardStatus(board, status, out recStateChanged, out newMeasScope);

            if (this.System.Status.HasMeasurement == true)
            {
                this.CheckAssociations(board);
            }

            int devIdx = board.Device.DeviceIndex;

            // An equal status means nothing to do, and the flags keep the false values set by the
            // base call.
            if (this.Status[devIdx] != status)
            {
                bool newBlock;
                if (!this.Status[devIdx].HasValue)
                {
                    // First status for this device: any recorded block counts as new, and the
                    // recording state is reported as changed.
                    newBlock = status.BlockCounter > 0;
                    recStateChanged = true;
                }
                else
                {
                    RawDeviceStatus.BoardStatus oldStatus = this.Status[devIdx].Value;
                    newBlock = oldStatus.BlockCounter != status.BlockCounter;
                    // Any change in recording or trigger state, block counter, or either loss
                    // counter is reported to the caller.
                    recStateChanged = oldStatus.RecordingState != status.RecordingState ||
                                      oldStatus.TriggerState != status.TriggerState ||
                                      newBlock ||
                                      oldStatus.DataLostCounter != status.DataLostCounter ||
                                      oldStatus.BlockLostCounter != status.BlockLostCounter;
                }

                this.Status[devIdx] = status;

                MetaDataList exceedingZB = this._deviceMetaData[devIdx];

                // In scope mode every queued job asks for block zero only.
                if (this.IsScopeMode())
                {
                    // Nothing has been fetched for this device yet, so block zero is fetched
                    // whatever the counter says.
                    if (exceedingZB.InternalCount == 0)
                    {
                        MetaDataFetchJob job = new MetaDataFetchJob(board, 0, 0);
                        _pMetaDataFetchQueue.Enqueue(job);
                    }
                    else if (newBlock)
                    {
                        // A block counter back at zero after a change signals a new scope
                        // measurement; the caller is told and no fetch is queued.
                        if (status.BlockCounter == 0)
                        {
                            newMeasScope = true;
                        }
                        else
                        {
                            MetaDataFetchJob job = new MetaDataFetchJob(board, 0, 0);
                            _pMetaDataFetchQueue.Enqueue(job);
                        }
                    }
                }
                else
                {
                    // Outside scope mode a growing block zero is fetched again on every status
                    // change until it stops growing.
                    if (exceedingZB.InternalCount > 0)
                    {
                        // update for exceeding block
                        if (exceedingZB[0].IsGrowing)
                        {
                            MetaDataFetchJob job = new MetaDataFetchJob(board, 0, 0);
                            _pMetaDataFetchQueue.Enqueue(job);
                        }
                    }
                    if (newBlock)
                    {
                        // update for normal blocks
                        if (status.BlockCounter > exceedingZB.InternalCount)
                        {
                            MetaDataFetchJob job = new MetaDataFetchJob(board, exceedingZB.InternalCount, status.BlockCounter - 1);
                            _pMetaDataFetchQueue.Enqueue(job);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always true; assigned values are discarded.
        /// </summary>
        public override bool HasNewBlocks
        {
            get
            {
                return true;
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Sums the block counters of every device with a status; devices without a status add
        /// nothing.
        /// </summary>
        public override int GetTotalRecordedBlocks()
        {
            if (this.Status == null)
            {
                return 0;
            }

            int allBlocks = 0;
            foreach (RawDeviceStatus.BoardStatus? status in this.Status)
            {
                if (status.HasValue)
                {
                    allBlocks += status.Value.BlockCounter;
                }
            }
            return allBlocks;
        }

        /// <summary>
        /// Adds up DataCounter over devices with a status in a long, so totals beyond the int range
        /// still fit.
        /// </summary>
        public override long GetTotalRecordedSamples()
        {
            if (this.Status == null)
            {
                return 0;
            }

            long allSamples = 0;
            foreach (RawDeviceStatus.BoardStatus? status in this.Status)
            {
                if (status.HasValue)
                {
                    allSamples += status.Value.DataCounter;
                }
            }
            return allSamples;
        }

        /// <summary>
        /// Total of BlockLostCounter over devices with a status; DataLostCounter is not included.
        /// </summary>
        public override int GetTotalDataLosses()
        {
            if (this.Status == null)
            {
                return 0;
            }

            int blockOverwrites = 0;
            foreach (RawDeviceStatus.BoardStatus? status in this.Status)
            {
                if (status.HasValue)
                {
                    blockOverwrites += status.Value.BlockLostCounter;
                }
            }
            return blockOverwrites;
        }

        /// <summary>
        /// Creates and registers an empty list on first request, so an input only starts receiving
        /// dispatched metadata after its collection has been asked for.
        /// </summary>
        public override MetaDataList GetBlocksCollection(Input input)
        {
            lock (this.mutex)
            {
                if (this._inputMetaData.ContainsKey(input))
                {
                    return this._inputMetaData[input];
                }
                MetaDataList newMDL = new MetaDataList(this.System, this._pClusterNr);
                this._inputMetaData.Add(input, newMDL);
                return newMDL;
            }
        }

        /// <summary>
        /// Clears every list, which bumps its version so open enumerators throw, then drops them so
        /// later requests get new empty lists. Device lists and associations are kept.
        /// </summary>
        public override void Disable()
        {
            lock (this.mutex)
            {
                foreach (KeyValuePair<Input, MetaDataList> inp in _inputMetaData)
                {
                    inp.Value.Clear();
                }
                this._inputMetaData = new Dictionary<Input, MetaDataList>();
            }
        }

        /// <summary>
        /// Routes a finished fetch job. A (0,0) job whose device list already has entries updates
        /// block zero; any other job appends blocks. Outside scope mode, appended jobs must start
        /// exactly at the device list's InternalCount, or an InvalidOperationException is thrown.
        /// Returns whether data changed and raises NewBlock accordingly.
        /// </summary>
        protected override bool DispatchMetaData(MetaDataFetchJob job)
        {
            bool dataChanged = false;
            int devIdx = job.Board.Device.DeviceIndex;
            MetaDataList exceedingZB = this._deviceMetaData[devIdx];

            if (this.IsScopeMode())
            {
                if (job.BlockFrom == 0 && job.BlockTo == 0 && exceedingZB.InternalCount > 0 && job.Result.Length > 0)
                {
                    // update for exceeding block
                    TMetaData newMetaData = job.Result[0];
                    // In scope mode block zero gets a trigger time of 0 before it is stored.
                    newMetaData.TriggerTimeSeconds = 0;
                    dataChanged = exceedingZB.SetBlockZero(newMetaData);
                    dataChanged = true;

                    if (dataChanged)
                    {
                        List<MetaDataList> mdl = this.GetMetaDataListFromSameDevice(devIdx);
                        foreach (MetaDataList inpMdl in mdl)
                        {
                            inpMdl.SetBlockZero(newMetaData);
                        }
                    }
                }
                else
                {
                    // update for normal blocks
                    bool addRange = true;
                    // fix for meas scope segmentation, the timestamp of zero length blocks are wrong, so overwrite them
                    if (job.BlockFrom == 0 && this.IsScopeMode() && job.Result.Length > 0)
                    {
                        if (job.Result[0] != null)
                        {
                            job.Result[0].TriggerTimeSeconds = 0;

                            // A zero-length first block is added to no list, so the job reports no
                            // change and raises no event.
                            if (job.Result[0].BlockLength == 0)
                            {
                                addRange = false;
                            }
                        }
                    }
                    if (addRange == true)
                    {
                        List<MetaDataList> mdl = this.GetMetaDataListFromSameDevice(devIdx);
                        foreach (MetaDataList inpMdl in mdl)
                        {
                            inpMdl.AddRange(job.Result);
                        }
                        // The device list gets the same blocks, so its InternalCount tracks what
                        // has been fetched.
                        exceedingZB.AddRange(job.Result);
                        dataChanged = true;
                    }
                }
            }
            else
            {
                if (job.BlockFrom == 0 && job.BlockTo == 0 && exceedingZB.InternalCount > 0 && job.Result.Length > 0)
                {
                    // update for exceeding block
                    dataChanged = exceedingZB.SetBlockZero(job.Result[0]);

                    // Outside scope mode block zero keeps its trigger time, and the input lists
                    // are only updated when its length or growing flag changed.
                    if (dataChanged)
                    {
                        List<MetaDataList> mdl = this.GetMetaDataListFromSameDevice(devIdx);
                        foreach (MetaDataList inpMdl in mdl)
                        {
                            inpMdl.SetBlockZero(job.Result[0]);
                        }
                    }
                }
                else
                {
                    // update for normal blocks
                    if (job.BlockFrom != exceedingZB.InternalCount)
                    {
                        // Example: with 3 blocks held, a job starting at block 5 would leave
                        // blocks 3 and 4 missing, so it throws instead of appending.
                        throw new InvalidOperationException(string.Format(ResApi2.SomehowTheMetaDataListUpdateGotOutOfSync01, job.BlockFrom, exceedingZB.InternalCount));
                    }

                    // The device list is extended before the inputs, so the next job's start check
                    // sees the new count.
                    exceedingZB.AddRange(job.Result);

                    if (this.IsEcrSingleMode())
                    {
                        // Held across the whole loop so the per-input lists and the dictionary do
                        // not change while blocks are routed; GetMetaDataListFromSameDevice takes
                        // the same lock again on this thread.
                        lock (this.mutex)
                        {
                            // transfer the meta data of the active input to the other clustered
                            // inputs in its cluster and transfer the meta data of collocated (not
                            // clustered) inputs to the associated inputs in their clusters
                            foreach (TMetaData m in job.Result)
                            {
                                if (m.IsEcrSingleChannel)
                                {
                                    // The block's metadata names its own board and input, so it
                                    // goes to that input and to every input associated with it,
                                    // rather than to all inputs on the device.
                                    Input inp = this.System.Devices[devIdx].Boards[Connectors.ServiceConnector.BoardIndexToChar(m.EcrBoardAddress)].Inputs[m.EcrInputNumber];
                                    AddToInputAndAssociated(this._inputMetaData, this._associations, inp, m);

                                    continue;
                                }

                                // Blocks not tied to one ECR single channel go to every input list
                                // of the device.
                                List<MetaDataList> mdl = this.GetMetaDataListFromSameDevice(devIdx);
                                foreach (MetaDataList inpMdl in mdl)
                                {
                                    inpMdl.Add(m);
                                }
                            }
                        }
                    }
                    else
                    {
                        List<MetaDataList> mdl = this.GetMetaDataListFromSameDevice(devIdx);
                        foreach (MetaDataList inpMdl in mdl)
                        {
                            inpMdl.AddRange(job.Result);
                        }
                    }
                    dataChanged = true;
                }
            }
            // In dual or continuous mode, a block-zero update raises NewBlock only once the block
            // has stopped growing; every other change raises it at once.
            if (IsDualMode() || IsContinuousMode())
            {
                if (job.BlockFrom == 0 && job.BlockTo == 0 && exceedingZB.InternalCount > 0 && job.Result.Length > 0)
                {
                    if (dataChanged && !job.Result[0].IsGrowing)
                    {
                        this.RaiseNewBlockEvent();
                    }
                }
                else
                {
                    if (dataChanged)
                    {
                        this.RaiseNewBlockEvent();
                    }
                }
            }
            else
            {
                if (dataChanged)
                {
                    this.RaiseNewBlockEvent();
                }
            }

            return dataChanged;
        }

        /// <summary>
        /// Selects lists by the input's device index under the mutex and returns a new list, so
        /// callers can iterate it without holding the lock.
        /// </summary>
        private List<MetaDataList> GetMetaDataListFromSameDevice(int devIdx)
        {
            List<MetaDataList> mdls = new List<MetaDataList>();

            lock (this.mutex)
            {
                foreach (KeyValuePair<Input, MetaDataList> inMD in this._inputMetaData)
                {
                    if (inMD.Key.Device.DeviceIndex == devIdx)
                    {
                        mdls.Add(inMD.Value);
                    }
                }
            }
            return mdls;
        }

        /// <summary>
        /// Uses |= rather than || so every list publishes, even after one has already reported a
        /// change.
        /// </summary>
        public override bool MakeChangesPublic()
        {
            bool cur = false;
            lock (this.mutex)
            {
                foreach (KeyValuePair<Input, MetaDataList> input in this._inputMetaData)
                {
                    cur |= input.Value.MakeChangesPublic();
                }
            }
            return cur;
        }

        /// <summary>
        /// Builds associations for each input of the board, resolving each AssociatedChannel to an
        /// input on the same device. It stops at the first input already mapped, because all inputs
        /// of a board are added in one pass.
        /// </summary>
        private void CheckAssociations(Board board)
        {
            foreach (Input inp in board.Inputs)
            {
                if (this._associations.ContainsKey(inp))
                {
                    break;
                }

                IList<AssociatedChannel> chans = inp.GetMetaDataAssociatedChannels();
                Input[] inps = new Input[chans.Count];
                for (int i = 0; i < chans.Count; ++i)
                {
                    AssociatedChannel chan = chans[i];
                    inps[i] = board.Device.Boards[chan.BoardAddress].Inputs[chan.InputNumber];
                }
                this._associations.Add(inp, inps);
            }
        }
    }
}
