/*
 * Wraps one board of a Device. The constructor copies the index and BoardType from the BoardInfo
 * and builds one Input per input info, passing this board and the shared TimeMetaDataList to each.
 * Board-level parameter reads and writes go to the Device with this board's index, input 0 and
 * AccessLevel.Board. Dispose disposes every input the constructor created.
 */
using Solrilor.Devices.Finder;
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.Devices
{
    public class Board : IDisposable
    {
        public Board(Device device, BoardInfo info, TimeMetaDataList timeMetaDataList)
        {
            Device = device;
            Info = info;

            // The read-only view wraps _inputs rather than copying it, so inputs added in the loop
            // below still appear through Inputs.
            _readonlyInputs = new ReadOnlyCollection<Input>(_inputs);
            Index = info.Index;

            BoardType = info.TryGetValue<string>("BoardType");

            foreach (var inputInfo in info.Inputs)
            {
                var input = new Input(this, inputInfo, timeMetaDataList);
                _inputs.Add(input);
            }
        }

        private List<Input> _inputs = new List<Input>();
        private ReadOnlyCollection<Input> _readonlyInputs;
        public Device Device { get; }
        public BoardInfo Info { get; }
        public int Index { get; }
        public string BoardType { get; }
        public ReadOnlyCollection<Input> Inputs => _readonlyInputs;

        public void Dispose()
        {
            foreach (var input in Inputs)
            {
                input.Dispose();
            }
        }

        public bool SetParameter(string id, string value)
        {
            // Input index 0 is passed for board-level access, and the Device's result is returned
            // unchanged.
            return Device.SetParameter(Index, 0, new ParameterAccess(id, AccessLevel.Board), value);
        }

        public string GetParameter(string id)
        {
            return Device.GetParameter(Index, 0, new ParameterAccess(id, AccessLevel.Board));
        }
    }
}
