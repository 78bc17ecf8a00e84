/*
 * Represents one input of a board. Names, types and parameters are read and written through the
 * owning device, and metadata comes from the device's Communicator. A list of RecordedBlock
 * objects mirrors the entries of the shared TimeMetaDataList. The constructor subscribes to that
 * list's change and new-data events, and Dispose removes those subscriptions; until then the list
 * keeps this input referenced and keeps calling its handlers.
 */
using Solrilor.Devices.Finder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.Devices
{

    public class Input : IDisposable
    {
        /// <summary>
        /// Live read-only view of _blocks handed out by Blocks, so callers see later additions and
        /// removals but cannot make them.
        /// </summary>
        private ReadOnlyCollection<RecordedBlock> _readonlyBlocks = null;
        private List<RecordedBlock> _blocks = new List<RecordedBlock>();

        public Input(Board board, InputInfo info, TimeMetaDataList metaDataList)
        {
            Board = board;
            Info = info;
            Index = info.Index; 
            TimeMetaDataList = metaDataList;
            TimeMetaDataList.MetaData.ListChanged += MetaData_ListChanged;
            TimeMetaDataList.NewDataAvailable += TimeMetaDataList_NewDataAvailable;
            _blocks = new List<RecordedBlock>();
            _readonlyBlocks = new ReadOnlyCollection<RecordedBlock>(_blocks);
        }

        public InputInfo Info { get; }

        /// <summary>
        /// Falls back to the input index as text when the device returns a null or empty name, so
        /// input 2 without a name reads "2".
        /// </summary>
        public string Name
        {
            get
            {
                string result = Board.Device.GetParameter(Board.Index, Index, ParameterDefinitions.ChannelName);
                return String.IsNullOrEmpty(result) ? this.Index.ToString() : result;
            }
            set => Board.Device.SetParameter(Board.Index, Index, ParameterDefinitions.ChannelName, value);
        }

        public string ChannelType
        {
            get => Board.Device.GetParameter(Board.Index, Index, ParameterDefinitions.ChannelType);
        }

        public Board Board { get; }

        public TimeMetaDataList TimeMetaDataList { get; }

        public int Index { get; }

        public bool HasRawData { get => Board.Device.Communicator.HasRawData; }

        public bool HasEnvelope { get => Board.Device.Communicator.HasEnvelope; }

        public ReadOnlyCollection<RecordedBlock> Blocks
        {
            get => _readonlyBlocks;
        }

        public event EventHandler NewDataAvailable;

        /// <summary>
        /// Keeps _blocks in step with the metadata list. Added entries become blocks numbered by
        /// the current count, so adding three entries after two existing blocks gives indices 2, 3
        /// and 4.
        /// </summary>
        private void MetaData_ListChanged(object sender, Utils.Collections.ListChangedEventArgs<TimeMetaData> e)
        {
            switch (e.ChangeType)
            {
                case Utils.Collections.ChangeType.ItemAdded:
                case Utils.Collections.ChangeType.AddItemRange:
                    foreach (TimeMetaData metaData in e.Items)
                    {
                        _blocks.Add(new RecordedBlock(this, this.Blocks.Count, metaData));
                    }
                    break;
                // The block of each removed entry goes with it.
                case Utils.Collections.ChangeType.ItemRemoved:
                case Utils.Collections.ChangeType.RemoveItemRange:
                case Utils.Collections.ChangeType.RemoveAll:
                    foreach (TimeMetaData metaData in e.Items)
                    {
                        // Matches by reference to the metadata object. If nothing matches, Find
                        // returns null and Remove leaves the list unchanged, and the remaining
                        // blocks keep their original indices.
                        _blocks.Remove(_blocks.Find(block => block.TimeMetaData == metaData));
                    }
                    break;
                case Utils.Collections.ChangeType.ChangedItem:
                     // Replaces the block at the changed position with one built from the new
                     // item. e.Index must lie within _blocks, or the indexer throws
                     // ArgumentOutOfRangeException.
                     _blocks[e.Index] = new RecordedBlock(this, e.Index, e.Item);
                    break;
                case Utils.Collections.ChangeType.Reset:
                case Utils.Collections.ChangeType.Clear:
                    _blocks.Clear();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Re-raises the list's new-data event with this input as the sender.
        /// </summary>
        private void TimeMetaDataList_NewDataAvailable(object sender, EventArgs e)
        {
            if (NewDataAvailable != null)
                NewDataAvailable.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the handlers added by the constructor; _blocks is left as it is.
        /// </summary>
        public void Dispose()
        {
            TimeMetaDataList.MetaData.ListChanged -= MetaData_ListChanged;
            TimeMetaDataList.NewDataAvailable -= TimeMetaDataList_NewDataAvailable;
        }

        public AmplitudeMetaData GetAmplitudeMetaData()
        {
            return Board.Device.Communicator.GetAmplitudeMetaData(Board.Index, Index);
        }

        public TimeMetaData GetTimeMetaData(int blockNr)
        {
            return Board.Device.Communicator.GetTimeMetaData(Board.Index, Index, blockNr);
        }

        /// <summary>
        /// Wraps the id as a Channel-level parameter with read and write access, and forwards it
        /// with this input's board and index.
        /// </summary>
        public bool SetParameter(string id, string value)
        {
            return Board.Device.SetParameter(Board.Index, Index, new ParameterAccess(id, AccessLevel.Channel), value);
        }

        public string GetParameter(string id)
        {
            return Board.Device.GetParameter(Board.Index, Index, new ParameterAccess(id, AccessLevel.Channel));
        }
    }
}
