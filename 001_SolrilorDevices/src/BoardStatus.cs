/*
 * Holds board properties copied key by key from a dictionary, plus per-input statuses that are
 * folded into the hash.
 */
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.Devices
{
    public class BoardStatus : EquatableDictionary<BoardStatus>
    {
        public BoardStatus(IDictionary<string, object> properties, List<InputStatus> inputs)
        {
            foreach(var key in properties.Keys)
            {
                Add(key, properties[key]);
            }
                
            Inputs = inputs;
        }

        public List<InputStatus> Inputs { get; } = new List<InputStatus>();

        protected override int IncludeIntoHashCode(int currentHashCode)
        {
            // Inputs can be null because the constructor assigns the caller's list as given.
            if (Inputs != null)
            {
                foreach (var input in Inputs)
                {
                    // Input order matters here: starting at 1 with hashes 5 then 7 gives
                    // (1*3+5)*3+7 = 31.
                    currentHashCode = currentHashCode * 3 + input.GetHashCode();
                }
            }

            return currentHashCode;
        }
    }
}
