/*
 * A read-only list of boards that can also be looked up by board address character. Lookup by
 * character is refused when the boards may come from more than one device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.TransPC.Devices.Api2
{
    public class BoardCollection : ReadOnlyCollection<Board>
    {
        bool fromMultipleDevices;

        internal BoardCollection(IList<Board> list, bool fromMultipleDevices)
            : base(list)
        {
            this.fromMultipleDevices = fromMultipleDevices;
        }

        /// <summary>
        /// A linear search that returns the first board whose address matches, or null if none
        /// does. The flag check comes first, because with boards from several devices two of them
        /// can share a character.
        /// </summary>
        public Board this[char boardAddress]
        {
            get
            {
                if (fromMultipleDevices)
                    throw new InvalidOperationException(ResApi2.TheBoardCollectionContainsBoardsFromMultipleDevicesThereCanBeMultipleBoardsWithTheSameBoardAddressCharacterTheResultIsAmbiguous );

                foreach (Board b in this.Items)
                    if (b.BoardAddress == boardAddress)
                        return b;

                return null;
            }
        }
    }
}
