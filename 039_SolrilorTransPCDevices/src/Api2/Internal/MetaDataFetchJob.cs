/*
 * Describes a metadata fetch for an inclusive block range from one board. The fetch runs later
 * through the board's connector, and a queued job's range can be widened by merging another job
 * into it.
 */
using System;


namespace Solrilor.TransPC.Devices.Api2.Internal
{
    internal class MetaDataFetchJob
    {
        Board _board;
        int _BlockFrom;
        int _BlockTo;
        TMetaData[] _result;

        public MetaDataFetchJob(Board board, int BlockFrom, int BlockTo)
        {
            _BlockFrom = BlockFrom;
            _BlockTo = BlockTo;
            _board = board;
        }

        public Board Board
        {
            get { return _board; }
        }

        public int BlockFrom
        {
            get { return _BlockFrom; }
        }

        public int BlockTo
        {
            get { return _BlockTo; }
        }

        /// <summary>
        /// Fetches blocks BlockFrom through BlockTo for the given measurement. Result throws until
        /// this call has stored a non-null array.
        /// </summary>
        public void Invoke(int measurementNr)
        {
            _result = _board.Connector.GetTMetaData(_board.Device.SystemDeviceIndex, _board.BoardIndex, _BlockFrom, _BlockTo, measurementNr);      
        }

        public TMetaData[] Result
        {
            get { if (_result == null)
                throw new InvalidOperationException(ResApi2.YouNeedToCallInvokeFirstBeforeYouCanQueryTheMetaData);
                return _result;
            }
        }

      
        /// <summary>
        /// Ranges merge when they overlap or touch. For example, 5-9 and 10-14 merge (9+1 &gt;= 10
        /// and 14+1 &gt;= 5), while 5-9 and 11-14 do not. A job on either side ending at block 0,
        /// such as a block-zero refetch, never merges.
        /// </summary>
        public bool CanBeMergedWith(MetaDataFetchJob other)
        {
            if (_BlockTo == 0 || other.BlockTo == 0)
                return false;

            return _BlockTo + 1 >= other._BlockFrom &&
                   other._BlockTo + 1 >= _BlockFrom;
        }

        /// <summary>
        /// Widens this job's range to cover both jobs.
        /// </summary>
        public void MergeWith(MetaDataFetchJob other)
        {
            _BlockTo = Math.Max(_BlockTo, other._BlockTo);
            _BlockFrom = Math.Min(_BlockFrom, other._BlockFrom);
        }


        public override string ToString()
        {
            return string.Format("MetaDataFetchJob({0}, {1}-{2}", _board.BoardAddress, _BlockFrom, _BlockTo);
        }
    }
}
