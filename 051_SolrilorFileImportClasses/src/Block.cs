/*
 * Holds one block of a channel's samples in two separate buffers: integer raw values and double
 * values. Each buffer is filled by AddRawData or AddData and read back by GetNextDataRaw or
 * GetNextData. Timing properties read through to a TimeMetaData object, which can be swapped after
 * construction. Each buffer has its own read cursor. The count-only overloads move that cursor
 * forward by the number of values actually returned, so repeated calls walk the buffer in order,
 * while the index overloads read without moving it.
 */
using System;
using System.Collections.Generic;
using Solrilor.FileExport.Ifc;
using Solrilor.MeasurementMetaData;

namespace Solrilor.FileImport.Classes
{
    public class Block :IBlock 
    {
		readonly int _blockNumber;
		long _startSample;
		long _endSample;
		List<int> _blockRawData = new List<int>();
		List<double> _blockData = new List<double>();
		long _nextDataPosition;
		long _nextRawDataPosition;
		readonly Channel _channel;
		TimeMetaData _timeMetaData;

		public Block(Channel channel, int BlockNumber, long startSample, long endSample, TimeMetaData tMetaData)
		{
			_channel = channel;
			_blockNumber = BlockNumber;
			_startSample = startSample;
			_endSample = endSample;
			_timeMetaData = tMetaData;
		}

		public int BlockNr
		{
			get { return _blockNumber; }
		}

		public long StartSample
		{
			get { return _startSample; }
			set { _startSample = value; }
		}

		public long EndSample
		{
			set { _endSample = value; }
		}

		public long BlockLength
		{
			// Both bounds are inclusive, so start 10 and end 19 give a length of 10.
			get { return _endSample - _startSample + 1; }
		}

		public double SampleRateHertz
		{
			get { return _timeMetaData .SampleRateHertz; }
		}

		public DateTime StartTime
		{
			get { return _timeMetaData.StartTime; }
		}

		public double TriggerTimeSeconds
		{
			get { return _timeMetaData.TriggerTimeSeconds; }
		}

		public long TriggerSample
		{
			get { return _timeMetaData.TriggerSample; }
			set { _timeMetaData.TriggerSample = value; }
		}

		public TimeMetaData tMetaData
		{
			set { _timeMetaData = value; }
		}

		public bool HasRawData
		{
			get
			{
				if (_blockRawData != null && _blockRawData.Count > 0)
					return true;
				else
					return false;
			}
		}

		public long ReducedBlockLength
		{
			get { throw new NotImplementedException(); }
		}

		public double ReducedSampleRateHertz
		{
			get { throw new NotImplementedException(); }
		}

		public long ReducedTriggerSample
		{
			get { throw new NotImplementedException(); }
		}

		public int[] GetNextDataRaw(int count)
		{
			// The cursor is long but raw indexes are int, so it is cast here.
			int[] data = GetNextDataRaw((int)_nextRawDataPosition, count);
			_nextRawDataPosition += data.Length;
			return data;
		}

		public int[] GetNextDataRaw(int index, int count)
		{
			// Index and count are clamped into the buffer, so negative or out-of-range requests
			// return a shorter or empty array instead of throwing; with 5 values, index 3 and
			// count 10 give start 3 and length min(10, 2) = 2.
			int start = Math.Min(Math.Max(index, 0), _blockRawData.Count);
			int length = Math.Min(Math.Max(count, 0), _blockRawData.Count - start);
			return _blockRawData.GetRange(start, length).ToArray();
		}

		public double[] GetNextData(int count)
		{
			double[] data = GetNextData(_nextDataPosition, count);
			_nextDataPosition += data.Length;
			return data;
		}

		public double[] GetNextData(long index, int count)
		{
			// The same clamping applies to the double buffer, with the long index clamped before
			// the cast to int.
			int start = (int)Math.Min(Math.Max(index, 0), _blockData.Count);
			int length = Math.Min(Math.Max(count, 0), _blockData.Count - start);
			return _blockData.GetRange(start, length).ToArray();
		}

		public void AddRawData(int[] values)
		{
			// The array overloads replace the whole buffer with a copy, while the single-value
			// overloads append.
			_blockRawData = new List<int>(values);
		}
		public void AddRawData(int value)
		{
			_blockRawData.Add(value);
		}

		public void AddData(double value)
		{
			_blockData.Add(value);
		}

		public void AddData(double[] values)
		{
			_blockData = new List<double>(values);
		}
	}
}
