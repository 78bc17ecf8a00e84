/*
 * Describes one board: its index is stored as the dictionary entry "Index", while its inputs sit
 * in an ordinary list property outside the dictionary.
 */
using Solrilor.Utils.Collections;
using System.Collections.Generic;

namespace Solrilor.Devices.Finder
{
    public class BoardInfo : EquatableDictionary<BoardInfo>
    {
        public BoardInfo()
        { }

        public BoardInfo(int boardIndex, List<InputInfo> inputs)
        {
            Add("Index", boardIndex);
            Inputs = inputs;
        }

        public int Index
        {
            get => TryGetValue<int>("Index");
            set => TrySetValue("Index", value);
        }

        /// <summary>
        /// Starts as an empty list, which the two-argument constructor replaces with the caller's
        /// list.
        /// </summary>
        public List<InputInfo> Inputs { get; set; } = new List<InputInfo>();
    }
}
