using System.Collections.Generic;
using Solrilor.Utils;
using Solrilor.TransPC.Devices.Connectors;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// This class will maintain all data for a cluster. It will use a poll technique to
    /// obtain new metadata and last published metadata.
    /// </summary>
    internal class NonEcrClusterRecordingState : ClusterRecordingState
    {
        /// <summary>
        /// All boards in the cluster share this one metadata list. _knownBoards tracks which boards
        /// have already queued their block-zero fetch.
        /// </summary>
        MetaDataList _metaData;
        Dictionary<Board, int> _knownBoards = new Dictionary<Board, int>();

        protected internal NonEcrClusterRecordingState(TransPCSystem system, int clusterNr, OperationModeBits om)
            : base(system, clusterNr, om)
        {
            _metaData = new MetaDataList(system, clusterNr);
        }

        public override bool HasNewBlocks
        {
            get
            {
                lock (mutex)
                {
                    return _metaData.HasNewData;
                }
            }
            set
            {
                lock (mutex)
                { 
                    _metaData.HasNewData = value;
                }
            }
        }

        public override void Disable()
        {
            lock(mutex)
            {
                _knownBoards.Clear();
                _knownBoards = new Dictionary<Board, int>();
                _metaData.Clear();
                // The new list gets cluster number -1, not the original cluster number.
                _metaData = new MetaDataList(System, -1);
            }
        }

        public override void SetBoardStatus(Board board, RawDeviceStatus.BoardStatus status, out bool recStateChanged, out bool newMeasScope)
        {
            base.SetBoardStatus(board, status, out recStateChanged, out newMeasScope);

            //Note that this function will be called for every board in the same cluster.
            RawDeviceStatus.BoardStatus? stat1 = Status == null || Status.Length == 0 ? default(RawDeviceStatus.BoardStatus?) : Status[0];
            

            if ( stat1 != status || !_knownBoards.ContainsKey(board))
            {
                recStateChanged = true;
                bool blockCounterChanged;

                if (!stat1.HasValue)
                {
                    blockCounterChanged = status.BlockCounter > 0;
                }
                else
                {
                    var sOld = stat1.Value;
                    blockCounterChanged = sOld.BlockCounter != status.BlockCounter;

                    recStateChanged = sOld.RecordingState != status.RecordingState ||
                      sOld.TriggerState != status.TriggerState || 
                      blockCounterChanged ||
                      sOld.DataLostCounter != status.DataLostCounter ||
                      sOld.BlockLostCounter != status.BlockLostCounter;
                }

                Status = new RawDeviceStatus.BoardStatus?[] { status };

                if (IsScopeMode())
                {
                    //If there are no meta data or if the board is seen for the first time
                    //We have to fetch block 0 an any potential new blocks
                    if (_metaData.InternalCount == 0 || !_knownBoards.ContainsKey(board) )
                    {
                        MetaDataFetchJob job = new MetaDataFetchJob(board, 0, 0);
                        _pMetaDataFetchQueue.Enqueue(job);
                        if (!_knownBoards.ContainsKey(board))
                        {
                            _knownBoards.Add(board, 1);

                        }
                    }
                    //Hmm, my meta data list has something in it...
                    else if (blockCounterChanged)
                    {
                        //... and there are new blocks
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
                    //Check if we need to fetch block zero. This needs to be done everytime a new recording has been started,
                    //because transpc client needs to have an updated start timestamp.
                    if (_metaData.InternalCount > 0)
                    {
                        var mdff1 = _metaData[0];
                        if (mdff1.IsGrowing)
                        {
                            MetaDataFetchJob job = new MetaDataFetchJob(board, 0, 0);
                            _pMetaDataFetchQueue.Enqueue(job);
                        }
                    }

                    //Is there new blocks to fetch?
                    if (blockCounterChanged && status.BlockCounter > _metaData.InternalCount)
                    {
                        MetaDataFetchJob job = new MetaDataFetchJob(board, _metaData.InternalCount, status.BlockCounter -1);
                        _pMetaDataFetchQueue.Enqueue(job);
                    }
                }
            } 
        }

        public override MetaDataList GetBlocksCollection(Input input)
        {
            return _metaData;
        }

        public override int GetTotalRecordedBlocks()
        {
            var status = Status == null || Status.Length == 0 ? default(RawDeviceStatus.BoardStatus?) : Status[0];

            return status == null ? 0 : status.Value.BlockCounter;
        }

        public override long GetTotalRecordedSamples()
        {
            var status = Status == null || Status.Length == 0 ? default(RawDeviceStatus.BoardStatus?) : Status[0];

            return status == null ? 0 : status.Value.DataCounter;
        }

        public override int GetTotalDataLosses()
        {
            var status = Status == null || Status.Length == 0 ? default(RawDeviceStatus.BoardStatus?) : Status[0];

            return status == null ? 0 : status.Value.BlockLostCounter;
        }

        protected override bool DispatchMetaData(MetaDataFetchJob job)
        {
            bool changed = false;

            //Did when have a result?
            if (job.BlockFrom == 0 && job.BlockTo == 0 && _metaData.InternalCount > 0)
            {
                //Did we have a block zero before
                //workaround for TransPC2-1142
                //Always update block zero on scope recording, since file size is determined by block length in metadata, and file size is used to determine progress in TransPC Visualizer.
                if (job.Result.Length > 0 && (IsScopeMode() || _metaData[0].BlockLength != job.Result[0].BlockLength || _metaData[0].IsGrowing != job.Result[0].IsGrowing))
                {
                    var val = job.Result[0];
                    if (IsScopeMode())
                        val.TriggerTimeSeconds = 0;
                    _metaData.SetBlockZero(val);
                    changed = true;
                }
            }
            else
            {
                bool ignoreValue = false;
                // In scope mode a range starting at 0 is taken as a following block: its trigger
                // time is zeroed, and a first entry of length 0 discards the whole result.
                if (job.BlockFrom == 0 && IsScopeMode())
                {
                    //Workaround for TransPC2-819:
                    //This is a hack to make DE aware of the fact that this is no block zero, but
                    //reall a block 1 that is coming in in scope mode.
                    //The real fix would be to implement proper sequence numbering and use it throughout the system.
                    if (job.Result.Length > 0 && job.Result[0] != null)
                    {
                        job.Result[0].TriggerTimeSeconds = 0;
                        if (job.Result[0].BlockLength == 0)
                            ignoreValue = true;
                    }
                }
                if (!ignoreValue)
                {
                    _metaData.AddRange(job.Result);
                    changed = true;
                }
            }
            //fix for TransPC2-769
            //To support dual and continuous we need to throw NewBlock event.
            //However, in TD mode, we should only throw event when we sent block zero.
            if(IsDualMode() || IsContinuousMode())
            {
                if (job.BlockFrom == 0 && job.BlockTo == 0 && _metaData.InternalCount > 0)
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
            return _metaData.MakeChangesPublic();
        }
    }
}
