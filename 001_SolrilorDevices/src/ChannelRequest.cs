/*
 * Holds a board index, a length and an open property dictionary. Equality is decided only by
 * comparing hash codes, which come from BoardIndex alone.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Devices
{
    public class ChannelRequest : IEquatable<ChannelRequest>
    {
        public ChannelRequest() { }
        public ChannelRequest(int boardIndex, int length)
        {
            BoardIndex = boardIndex;
            Length = length;
        }

        public int BoardIndex { get; set; }
        public int Length { get; set; }
        public Dictionary<string, object> Properties { get; set; }
            = new Dictionary<string, object>();

        public bool Equals(ChannelRequest other)
        {
            if (other == null)
            {
                return false;
            }

            // Requests with the same BoardIndex count as equal even when Length or Properties
            // differ, so (2, 100) equals (2, 500).
            int hashA = GetHashCode();
            int hashB = other.GetHashCode();
            return hashA == hashB;
        }

        public override int GetHashCode()
        {
            return BoardIndex.GetHashCode();
        }
    }
}
