/*
 * Describes one input by its index, stored in the dictionary under the key "Index", the same key
 * BoardInfo uses for a board's index.
 */
using Solrilor.Utils.Collections;

namespace Solrilor.Devices.Finder
{
    public class InputInfo : EquatableDictionary<InputInfo>
    {
        public InputInfo()
        { }

        public InputInfo(int inputIndex)
        {
            Add("Index", inputIndex);
        }

        public int Index
        {
            get => TryGetValue<int>("Index");
            set => TrySetValue("Index", value);
        }
    }
}
