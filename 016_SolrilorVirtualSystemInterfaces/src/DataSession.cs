/*
 * Groups a session identifier with the deferred data packets and board links collected for it,
 * along with the time the data was requested. PropablyOldData reports whether more than ten
 * seconds have passed since that time.
 */
using System;
using System.Collections.Generic;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class DataSession
    {
        private string _sessionId;
        private List<VhmDeferredDataPacket> _dataList = new List<VhmDeferredDataPacket>();
        private List<BoardLink> _links = new List<BoardLink>();
        /// <summary>
        /// Defaults to the local time at construction; assign it again to restart the ten-second
        /// window.
        /// </summary>
        private DateTime _dataTimeRequest = DateTime.Now;
        private const double TIMEOUT = 10.0;

        public DataSession(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId
        {
            get { return _sessionId; }
            private set { _sessionId = value; }
        }

        public List<VhmDeferredDataPacket> DataList
        {
            get { return _dataList; }
            private set { _dataList = value; }
        }

        public List<BoardLink> Links
        {
            get { return _links; }
            private set { _links = value; }
        }

        public DateTime DataTimeRequest
        {
            get { return _dataTimeRequest; }
            set { _dataTimeRequest = value; }
        }

        public bool PropablyOldData()
        {
            DateTime timeNow = DateTime.Now;
            // The comparison is strict: 10.5 seconds after DataTimeRequest gives true, and exactly
            // 10 seconds gives false.
            return ((timeNow - DataTimeRequest).TotalSeconds > TIMEOUT);

        }
    }
}
