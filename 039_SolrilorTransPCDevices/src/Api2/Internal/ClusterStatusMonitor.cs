/*
 * Groups a device's boards by the cluster number that each status poll reports, keeps one
 * recording state per cluster, and combines the per-cluster answers into device-wide flags and
 * totals. UpdateStatus creates the cluster dictionary on first use, connects each newly seen
 * board's inputs to its cluster's block collection, then passes every board's status to its
 * cluster state. A change handler on the dictionary attaches and detaches the NewBlock relay as
 * states are added and removed, so a cluster's NewBlock is raised again here. ClearMeasurement
 * drops all clusters and known boards, so the next UpdateStatus starts from scratch.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    internal class ClusterStatusMonitor : IDisposable
    {
        TransPCSystem _system;
        /// <summary>
        /// Keyed by cluster number; null until the first UpdateStatus and again after
        /// ClearMeasurement.
        /// </summary>
        DictionaryWithEvents<int, ClusterRecordingState> _clusterData;
        /// <summary>
        /// Boards whose inputs have already been given a block collection; only the key is used,
        /// the value is always 1.
        /// </summary>
        Dictionary<Board, int> _knownBoards;

        public ClusterStatusMonitor(TransPCSystem system)
        {
            _system = system;
            _knownBoards = new Dictionary<Board, int>();
        }

        /// <summary>
        /// True only if every cluster reports new blocks. It is false before the first
        /// UpdateStatus, but true for an empty dictionary. ECR single states always report true, so
        /// they never make this false. The setter writes the flag to every cluster, and ECR single
        /// states ignore it.
        /// </summary>
        internal bool HasEachClusterANewBlock
        {
            get
            {
                if (_clusterData == null)
                    return false;

                foreach (KeyValuePair<int, ClusterRecordingState> kv in _clusterData)
                {
                    if (!kv.Value.HasNewBlocks)
                        return false;
                }
                return true;
            }
            set
            {
                if (_clusterData != null)
                {
                    foreach (KeyValuePair<int, ClusterRecordingState> kv in _clusterData)
                    {
                        kv.Value.HasNewBlocks = value;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes the relay when a state is added, and unsubscribes it for a removed state and
        /// for every state in a cleared batch.
        /// </summary>
        void _clusterData_DictionaryChanged(object sender, DictionaryChangedEventArgs<int, ClusterRecordingState> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Add:
                    ClusterRecordingState crs = e.Value;
                    crs.NewBlock += clusterRec_NewBlock;
                    break;
                case ChangeType.Remove:
                    e.Value.NewBlock -= clusterRec_NewBlock;
                    break;
                case ChangeType.Clear:
                    foreach (int key in e.Items.Keys)
                    {
                        ClusterRecordingState crs2 = e.Items[key];
                        crs2.NewBlock -= clusterRec_NewBlock;
                    }
                    break;
            }
        }

        public event EventHandler NewBlock;
        /// <summary>
        /// Raises this monitor's NewBlock with the cluster's original sender and arguments
        /// unchanged.
        /// </summary>
        private void clusterRec_NewBlock(object sender, EventArgs e)
        {
            if (NewBlock != null)
                NewBlock(sender, e);
        }

        /// <summary>
        /// Only clears the dictionary. Unlike ClearMeasurement, it does not disable the states and
        /// does not set the field to null.
        /// </summary>
        public void Dispose()
        {
            if (_clusterData != null)
            {
                _clusterData.Clear();
            }
        }

        /// <summary>
        /// Disables every cluster state before clearing. It then sets the dictionary to null, so
        /// the next UpdateStatus creates a new one and subscribes the handler again. Resetting
        /// _knownBoards makes every board's inputs take fresh block collections from the new
        /// states.
        /// </summary>
        public void ClearMeasurement()
        {
            if (_clusterData != null)
            {
                foreach (KeyValuePair<int, ClusterRecordingState> kv in _clusterData)
                {
                    ClusterRecordingState crs = kv.Value;
                    crs.Disable();
                }
                _clusterData.Clear();
                _clusterData = null;
            }
            _knownBoards = new Dictionary<Board, int>();
        }

        /// <summary>
        /// Each out flag is the OR over all boards of what their cluster state reported. Both stay
        /// false when the status carries a device error.
        /// </summary>
        public void UpdateStatus(Device device, RawDeviceStatus status, out bool recStateChanged, out bool newMeasScope)
        {
            // This runs before the error check, so even an error poll leaves an empty dictionary
            // in place.
            if (_clusterData == null)
            {
                _clusterData = new DictionaryWithEvents<int, ClusterRecordingState>();
                _clusterData.DictionaryChanged += _clusterData_DictionaryChanged;
            }

            newMeasScope = false;
            recStateChanged = false;

            // A device error skips both loops and leaves board and cluster state as they were.
            if ((DeviceErrorCode)status.DeviceError != DeviceErrorCode.NoError)
                return;

            //First fetch any new boards
            foreach (var board in device.Boards)
            {
                // This runs once per board until ClearMeasurement. It looks up the board's cluster
                // in status.ClusterNumbers by BoardIndex, creates that cluster's state if missing,
                // and points every input at the state's block collection.
                if (!_knownBoards.ContainsKey(board))
                {
                    int brdIdx = board.BoardIndex;
                    // Boards 0 and 1 that both report cluster 3 share the single state stored
                    // under key 3.
                    int cl = status.ClusterNumbers[brdIdx];
                    if (!_clusterData.ContainsKey(cl))
                    {
                        var rd = ClusterRecordingState.CreateNew(_system, cl, status.OperationModes[brdIdx]);
                        _clusterData.Add(cl, rd);
                    }
                    var clusterData = _clusterData[cl];

                    foreach (var channel in board.Inputs)
                    {
                        channel.SetBlocksCollection(clusterData.GetBlocksCollection(channel));
                    }

                    _knownBoards.Add(board, 1);
                }
            }

            // Every board, known or new, passes its part of the status to its cluster's state, so
            // one cluster can receive several boards in a single poll.
            foreach (var board in device.Boards)
            {
                int brdNr = board.BoardIndex;
                int cluster = status.ClusterNumbers[brdNr];
                // The state is also created here when a board's reported cluster number has no
                // entry.
                if (!_clusterData.ContainsKey(cluster))
                {
                    var rd = ClusterRecordingState.CreateNew(_system, cluster, status.OperationModes[brdNr]);
                    _clusterData.Add(cluster, rd);
                }
                var cr = _clusterData[cluster];
                bool boardRecStateChanged;
                bool newMS;
                cr.SetBoardStatus(board, status.Boards[brdNr], out boardRecStateChanged, out newMS);
                //Have we anny interresting status changes?
                recStateChanged |= boardRecStateChanged;
                newMeasScope |= newMS;
            }
        }

        /// <summary>
        /// Runs the metadata work of every cluster. |= does not short-circuit, so later clusters
        /// still run after one returns true.
        /// </summary>
        internal bool DoMetaDataUpdateWork()
        {
            bool retVal = false;
            if (_clusterData != null)
            {
                foreach (var kv in _clusterData)
                {
                    retVal |= kv.Value.DoMetaDataUpdateWork();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Uses the same non-short-circuiting OR, so every cluster publishes its pending changes.
        /// </summary>
        internal bool MakeNewDataPublic()
        {
            bool retVal = false;
            foreach (var kv in _clusterData)
            {
                retVal |= kv.Value.MakeChangesPublic();
            }
            return retVal;
        }

        /// <summary>
        /// Returns false at the first cluster whose metadata is incomplete. Each cluster visited
        /// overwrites isGrowing, so it holds the last checked cluster's value. With no clusters,
        /// isGrowing stays false and the result is true.
        /// </summary>
        internal bool AllMetaDataFetched(out bool isGrowing)
        {
            isGrowing = false;
            if (_clusterData == null)
                return true;

            foreach (var kv in _clusterData)
            {
                if (!kv.Value.AllMetaDataFetched(out isGrowing))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True if any cluster is recording; false when there is no cluster data.
        /// </summary>
        internal bool IsRecordingActive()
        {
            if (_clusterData == null)
                return false;

            foreach (var kv in _clusterData)
            {
                if (kv.Value.IsRecordingActive())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With no cluster data the recording counts as aborted; otherwise one aborted cluster is
        /// enough.
        /// </summary>
        internal bool IsRecordingAborted()
        {
            if (_clusterData == null)
                return true;

            foreach (var kv in _clusterData)
            {
                if (kv.Value.IsRecordingAborted())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Likewise for stopped: true when there is no data or when any cluster has stopped.
        /// </summary>
        internal bool IsRecordingStopped()
        {
            if (_clusterData == null)
                return true;

            foreach (var kv in _clusterData)
            {
                if (kv.Value.IsRecordingStopped())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sums the per-cluster counts; returns 0 before the first UpdateStatus.
        /// </summary>
        internal int GetTotalRecordedBlocks()
        {
            if (_clusterData == null)
                return 0;

            int sum = 0;

            foreach (var kv in _clusterData)
            {
                sum += kv.Value.GetTotalRecordedBlocks();
            }

            return sum;
        }

        /// <summary>
        /// Accumulates in a long, matching the per-cluster return type.
        /// </summary>
        internal long GetTotalRecordedSamples()
        {
            if (_clusterData == null)
                return 0;

            long sum = 0;

            foreach (var kv in _clusterData)
            {
                sum += kv.Value.GetTotalRecordedSamples();
            }

            return sum;
        }

        internal int GetTotalDataLosses()
        {
            if (_clusterData == null)
                return 0;

            int sum = 0;

            foreach (var kv in _clusterData)
            {
                sum += kv.Value.GetTotalDataLosses();
            }

            return sum;
        }
    }
}
