using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
	internal class TpcInputRawData : IDataSource<int>
	{
		private readonly Input _input;
		private readonly int _blockNr;
		private readonly long _length;

		/// <summary>
		/// This number reflects the nr of the measurement at the moment when an instance of this class was created.
		/// The calculation engine is using a FFTVirtualArrayBackingStore instance as a data store (per instance given)
		/// These instances are  asked for data again and again while recalculating the fft.  The data in _Input is 
		/// not updated/replaced before the __Cache.GetRawDataBuffer is called. This makes the entire recalculation
		/// action valid from the point of _input to the point where data is not updated on a per block basis (an atimic action)
		/// </summary>
		private readonly int _measurementNumber;

		private Func<bool> _abortFunc;
		private bool _fixedLength = true;

		public TpcInputRawData(Input input, int blockNr)
		{
			_input = input;
			_blockNr = blockNr;
			// For a block number that does not exist, the length stays 0, so every GetBuffer call
			// is out of range.
			if (blockNr < input.RecordedBlocks.Count)
			{
				RecordedDataBlock recording = input.RecordedBlocks[blockNr];
				TMetaData timeMetaData = recording.TMetaData;
				if (timeMetaData != null)
				{
					_length = timeMetaData.BlockLength;
				}
			}
			_measurementNumber = input.TransPCSystem.Status.MeasurementNumber;
		}

		public Input Input
		{
			get { return _input; }
		}

		public int BlockNr
		{
			get { return _blockNr; }
		}

		public long Length
		{
			get
			{
				if (FixedLength)
				{
					return _length;
				}
				if (_blockNr < _input.RecordedBlocks.Count)
				{
					RecordedDataBlock recording = _input.RecordedBlocks[_blockNr];
					TMetaData timeMetaData = recording.TMetaData;
					if (timeMetaData != null)
					{
						return timeMetaData.BlockLength;
					}
					return 0;
				}
				return 0;
			}
		}

		public bool FixedLength
		{
			get { return _fixedLength; }
			set { _fixedLength = value; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public long CacheSize
		{
			get { return TpcInputDataCache.TheCache.MaximumSize; }
		}

		public Func<bool> AbortFunction
		{
			get { return _abortFunc; }
			set { _abortFunc = value; }
		}

		public void Dispose()
		{
		}

		public VirtualArrayBuffer<int> GetBuffer(long index)
		{
			if (index < 0)
				throw new IndexOutOfRangeException("index must not be negative");
			if (index >= Length)
				throw new IndexOutOfRangeException("index exceeds range of data");

			ShouldAbort();

			// If a newer measurement has replaced the input's data since construction, reading
			// fails instead of mixing blocks from different measurements.
			if (_input.TransPCSystem.Status.MeasurementNumber != _measurementNumber)
			{
				throw new TransPCException(ErrorCode.DS_CannotGetRawDataBufferBecauseTransPCMeasurementChangedAfterCreation);
			}

			return TpcInputDataCache.TheCache.GetRawDataBuffer(_input, _blockNr, index);
		}

		private void ShouldAbort()
		{
			if (AbortFunction != null && AbortFunction.Invoke())
			{
				throw new OperationCanceledException();
			}
		}
	}
}
