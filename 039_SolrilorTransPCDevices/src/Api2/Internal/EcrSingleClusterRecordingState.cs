using System.Collections.Generic;
using Solrilor.Utils;
using Solrilor.TransPC.Devices.Connectors;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// This class will maintain all data for a cluster. It will use a poll technique to
    /// obtain new metadata and last published metadata.
    /// </summary>
    internal class EcrSingleClusterRecordingState : ClusterRecordingState
    {
        Dictionary<Input, MetaDataList> _inputMetaData;
        MetaDataList[] _deviceMetaData;
        Dictionary<Input, IList<Input>> _associations;

        /// <summary>
        /// One device metadata list and one status slot per system device, indexed by DeviceIndex.
        /// Per-input lists are created on demand by GetBlocksCollection.
        /// </summary>
        protected internal EcrSingleClusterRecordingState(TransPCSystem system, int clusterNr, OperationModeBits om)
            : base(system, clusterNr, om)
        {
            _inputMetaData = new Dictionary<Input, MetaDataList>();
            _deviceMetaData = new MetaDataList[system.Devices.Count];
            for (int i = 0; i < _deviceMetaData.Length; i++)
            {
                _deviceMetaData[i] = new MetaDataList(system, clusterNr);
            }
            Status = new RawDeviceStatus.BoardStatus?[system.Devices.Count];
            _associations = new Dictionary<Input,IList<Input>>();
        }

        public override bool HasNewBlocks
        {
            get
            {
                //In ECR single, the work method can never know if there are new blocks or not, so always return true
                //to force the work method to always check for new blocks.
                return true;
            }
            set
            {
                //Do nothing here, since it isn't used by ecr single.
            }
        }

        public override void SetBoardStatus(Board board, RawDeviceStatus.BoardStatus status, out bool recStateChanged, out bool newMeasScope)
        {
            base.SetBoardStatus(board, status, out recStateChanged, out newMeasScope);

            if (System.Status.HasMeasurement)
            {
                CheckAssociations(board);
            }

            //Check if state has changed
            int devIdx = board.Device.DeviceIndex;
            // Status is kept per device, so each board's status is compared with the last one
            // stored for its device.
            if (Status[devIdx] != status)
            {
                //Check if block counter has changed
                bool brdCtrChanged;
                // With no earlier status, a nonzero block counter counts as new blocks and the
                // recording state always counts as changed.
                if (!Status[devIdx].HasValue)
                {
                    brdCtrChanged = status.BlockCounter > 0;   
                    recStateChanged = true;
                }
                else
                {
                    var sOld = Status[devIdx].Value;
                    brdCtrChanged = sOld.BlockCounter != status.BlockCounter;
                    recStateChanged = sOld.RecordingState != status.RecordingState ||
                        sOld.TriggerState != status.TriggerState ||
                        brdCtrChanged ||
                        sOld.DataLostCounter != status.DataLostCounter ||
                        sOld.BlockLostCounter != status.BlockLostCounter;
                }

                Status[devIdx] = status;

                //Check if we need to fetch block zero. This needs to be done every time the recording state
                //changes, because to transpc client the start time needs to be updated for each new recording.
                var metaDataList = _deviceMetaData[devIdx];
                // While block zero is still growing it is fetched again on each status change, so
                // its contents stay current.
                if (metaDataList.InternalCount > 0)
                {
                    var mdff1 = metaDataList[0];
                    if (mdff1.IsGrowing)
                    {
                        MetaDataFetchJob job = new MetaDataFetchJob(board, 0, 0);
                        _pMetaDataFetchQueue.Enqueue(job);
                    }
                }

                //Is there new internal blocks to fetch?
                if (brdCtrChanged && status.BlockCounter > metaDataList.InternalCount)
                {
                    MetaDataFetchJob job = new MetaDataFetchJob(board, metaDataList.InternalCount, status.BlockCounter - 1);
                    _pMetaDataFetchQueue.Enqueue(job);
                }
            }
        }

        public override int GetTotalRecordedBlocks()
        {
            if (Status == null)
            {
                return 0;
            }
            int val = 0;
            foreach (var status in Status)
            {
                if (status.HasValue)
                    val += status.Value.BlockCounter;
            }
            return val;
        }

        public override long GetTotalRecordedSamples()
        {
            if (Status == null)
            {
                return 0;
            }
            long val = 0;
            foreach (var status in Status)
            {
                if (status.HasValue)
                    val += status.Value.DataCounter;
            }
            return val;
        }

        public override int GetTotalDataLosses()
        {
            if (Status == null)
            {
                return 0;
            }
            int val = 0;
            foreach (var status in Status)
            {
                if (status.HasValue)
                    val += status.Value.BlockLostCounter;
            }
            return val;
        }

        public override MetaDataList GetBlocksCollection(Input input)
        {
            lock (mutex)
            {
                if (_inputMetaData.ContainsKey(input))
                    return _inputMetaData[input];

                var newCollection = new MetaDataList(System, _pClusterNr);
                _inputMetaData.Add(input, newCollection);
                return newCollection;
            }
        }

        public override void Disable()
        {
            lock (mutex)
            {
                foreach (var kv in _inputMetaData)
                {
                    kv.Value.Clear();
                }
                _inputMetaData = new Dictionary<Input, MetaDataList>();
            }
        }

        protected override bool DispatchMetaData(MetaDataFetchJob job)
        {
            bool changed = false;

            int devIdx = job.Board.Device.DeviceIndex;
            MetaDataList metaDataList = _deviceMetaData[devIdx];

            // A 0..0 job on a list that already has entries is a block-zero refresh. It replaces
            // block zero in the device list and, if that changed, in every input list.
            if (job.BlockFrom == 0 && job.BlockTo == 0 && metaDataList.InternalCount > 0 && job.Result.Length > 0)
            {
                changed = metaDataList.SetBlockZero(job.Result[0]);
                if (changed)
                {
                    lock (mutex)
                    {
                        foreach (var kv in _inputMetaData)
                        {
                            kv.Value.SetBlockZero(job.Result[0]);
                        }
                    }
                }
            }
            else
            {
                //First add data to all device meta data lists
                

                metaDataList.AddRange(job.Result);

                //Second, update input meta data lists.
                lock(mutex)
                {
                    foreach (var md in job.Result)
                    {
                        // ECR single-channel blocks go to the input given by the board address and
                        // input number, and to the inputs associated with it.
                        if (md.IsEcrSingleChannel)
                        {
                            Input i = System.Devices[devIdx].Boards[ServiceConnector.BoardIndexToChar(md.EcrBoardAddress)].Inputs[md.EcrInputNumber];
                        
                            AddToInputAndAssociated(_inputMetaData, _associations, i, md);
                            
                            changed = true;
                        }
                        else
                        {
                            //Non ecr solution! Add meta data for all input meta data lists
                            foreach (var kv in _inputMetaData)
                            {
                                kv.Value.Add(md);
                            }
                            changed = true;
                        }
                    }
                }
            }
            
            //fix for TransPC2-769
            //To support dual and continuous we need to throw NewBlock event.
            //However, in TD mode, we should only throw event when we sent block zero.
            if (IsDualMode() || IsContinuousMode())
            {
                if (job.BlockFrom == 0 && job.BlockTo == 0 && metaDataList.InternalCount > 0 && job.Result.Length > 0)
                {
                    //Send event only if main data list has changed and if it is no longer growing
                    if (changed && !job.Result[0].IsGrowing)
                    {
                        RaiseNewBlockEvent();
                    }
                }
                else
                {
                    //Send event if we have a change.
                    if (changed)
                        RaiseNewBlockEvent();
                }
            }
            else if (changed)
                RaiseNewBlockEvent();

            return changed;
        }

        public override bool MakeChangesPublic()
        {
            bool retVal = false;
            lock (mutex)
            {
                foreach (var kv in _inputMetaData)
                {
                    retVal |= kv.Value.MakeChangesPublic();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds the association lists of each input, in ECR single mode only. Returning at the
        /// first input already known skips the rest of the board, on the assumption that a board's
        /// inputs are always registered together.
        /// </summary>
        private void CheckAssociations(Board board)
        {
            if (!IsEcrSingleMode())
                return;

            foreach (var input in board.Inputs)
            {
                if (_associations.ContainsKey(input))
                    return;

                var assList = input.GetMetaDataAssociatedChannels();
                Input[] inputList = new Input[assList.Count];
                for (int i = 0; i < assList.Count; i++)
					{
					    AssociatedChannel assc = assList[i];
					    inputList[i] = board.Device.Boards[assc.BoardAddress].Inputs[assc.InputNumber];
					}
                _associations.Add(input, inputList);
            }
        }
    }
}
