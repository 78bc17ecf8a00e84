/*
 * Keeps a device's list of block time metadata in step with the device status, reading each entry
 * from the device's data reader. UpdateNewData rebuilds the whole list when it gets no input
 * differences. Otherwise it updates only the inputs it is given, and the measurement mode from the
 * system status decides whether an entry is replaced or appended. A parallel key list holds the
 * board, input and block of each entry at the same position, and both lists change together under
 * one lock. NewDataAvailable fires after every update.
 */
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;

namespace Solrilor.Devices
{
    /// <summary>
    /// Liste aller TimmeMetaData wird von Device und BoardView aufegrufen 
    /// </summary>
    public class TimeMetaDataList : IDisposable
    {
        #region Fields
        /// <summary>
        /// Used only by the Board property; it does not limit which boards UpdateNewData reads.
        /// </summary>
        int _boardIndex;
        /// <summary>
        /// UpdateNewData holds this lock around every change to both lists, and since it is public,
        /// readers can take it to see the two lists in agreement.
        /// </summary>
        public readonly object _lockMetaData = new object();
        // Board, input and block of each entry in MetaData, at the same position.
        private readonly List<Tuple<int, int, int>> _metaDataKeys = new List<Tuple<int, int, int>>();
        #endregion

        #region properties
        // Hier werden die aktuellen MetaDaten gespeichert
        public ListWithEvents<TimeMetaData> MetaData { get; } = new ListWithEvents<TimeMetaData>();
        public Device Device { get; private set; }
        public Board Board { get { return this.Device.Boards[_boardIndex]; } }
        internal IDataWriterReader DataReader { get { return Device.DataReader; } }
        #endregion

        public event EventHandler NewDataAvailable;

        public TimeMetaDataList(Device device, int boardIndex)
        {
            Device          = device;
            this._boardIndex = boardIndex;
        }

        internal void UpdateNewData(List<InputDataDifference> inputDifferences)
        {
            var status              = Device.Status;
            var measurementSettings = System.Instance.Status.MeasurementSettings;

            lock (_lockMetaData)
            {

                // An empty difference list clears both lists and refills them from every board,
                // input and counted block in Device.Status.
                if (inputDifferences.Count == 0)
                {
                    this.MetaData.Clear();
                    _metaDataKeys.Clear();

                    //Add the complete data 
                    for (int boardIndex = 0; boardIndex < status.Boards.Count; boardIndex++)
                    {
                        var boardStatus = status.Boards[boardIndex];
                        for (int inputIndex = 0; inputIndex < boardStatus.Inputs.Count; inputIndex++)
                        {
                            var inputStatus = boardStatus.Inputs[inputIndex];
                            for (int blockIndex = 0; blockIndex < inputStatus.BlockCounter; blockIndex++)
                            {
                                var tmd = DataReader.GetTimeMetaData(boardIndex, inputIndex, blockIndex);
                                // Blocks for which the reader returns null are left out, so a list
                                // position need not match a block number.
                                if (tmd != null)
                                {
                                    this.MetaData.Add(tmd);
                                    _metaDataKeys.Add(Tuple.Create(boardIndex, inputIndex, blockIndex));
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var diff in inputDifferences)
                    {
                        var inputStatus = status.Boards[diff.BoardIndex].Inputs[diff.InputIndex];

                        int blockAmount = 0;

                        // The mode comes from the system-wide settings, not from the device's own
                        // status.
                        switch (measurementSettings.Mode)
                        {
                            case MeasurementMode.Scope:
                                // Scope reads only block 0, and only once the input has counted a
                                // block; other modes read every counted block, so BlockCounter 3
                                // reads blocks 0, 1 and 2.
                                blockAmount = inputStatus.BlockCounter > 0 ? 1 : 0;

                                break;
                            default:
                                blockAmount = inputStatus.BlockCounter;
                                break;
                        }

                        for (int blockIndex = 0; blockIndex < blockAmount; blockIndex++)
                        {
                            var tmd = DataReader.GetTimeMetaData(diff.BoardIndex, diff.InputIndex, blockIndex);
                            if (tmd != null)
                            {
                                if (measurementSettings.Mode == MeasurementMode.Scope)
                                {
                                    // Scope replaces the entry of this input instead of
                                    // growing the list; Continuous replaces the first entry.
                                    SetMetaData(Tuple.Create(diff.BoardIndex, diff.InputIndex, blockIndex), tmd);
                                    
                                }
                                else if (measurementSettings.Mode == MeasurementMode.Continuous)
                                {
                                    // The entry is marked growing only while the device records
                                    // and was neither aborted nor stopped.
                                    tmd.IsGrowing = Device.IsRecording && !Device.MeasurementAborted && !Device.MeasurementStopped;

                                    // Position 0 is overwritten whichever input the difference
                                    // names, so with several differences the last one read ends up
                                    // in the list.
                                    if (MetaData.Count > 0)
                                    {
                                        MetaData[0] = tmd;
                                        _metaDataKeys[0] = Tuple.Create(diff.BoardIndex, diff.InputIndex, blockIndex);
                                    }
                                    else
                                    {
                                        MetaData.Add(tmd);
                                        _metaDataKeys.Add(Tuple.Create(diff.BoardIndex, diff.InputIndex, blockIndex));
                                    }
                                }
                                else
                                {
                                    // Other modes replace the entry of this board, input and block;
                                    // a block not yet in the list is appended.
                                    SetMetaData(Tuple.Create(diff.BoardIndex, diff.InputIndex, blockIndex), tmd);
                                }
                            }
                        }
                    }
                }
            }
            // Raised after the lock is released, on every call, including calls where no entry
            // changed.
            if (NewDataAvailable != null)
                NewDataAvailable(this, EventArgs.Empty);
        }

        private void SetMetaData(Tuple<int, int, int> key, TimeMetaData tmd)
        {
            // IndexOf relies on Tuple value equality, so a key matches on its three numbers; the
            // search is linear in the list length.
            int index = _metaDataKeys.IndexOf(key);
            if (index >= 0)
            {
                MetaData[index] = tmd;
            }
            else
            {
                MetaData.Add(tmd);
                _metaDataKeys.Add(key);
            }
        }

        public void Dispose()
        {
        }
    }
}
