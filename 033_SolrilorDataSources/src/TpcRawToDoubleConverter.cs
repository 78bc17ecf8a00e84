/*
 * Turns a source of raw integer samples into doubles by masking each value and applying a linear
 * scale, (raw & mask) * factor + constant. Each GetBuffer miss fetches one integer buffer from the
 * wrapped source and converts all of it. The result goes into a most-recently-used list of at most
 * two buffers, so repeated lookups near the same index skip reconversion. The constructors choose
 * mask and scale from the input's Y metadata, from a single marker bit, or from values passed in.
 */
using System;
using System.Collections.Generic;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
	internal class TpcRawToDoubleConverter : IDataSource<double>
	{
		readonly int _mask;
		readonly double _f;
		readonly double _c;
		const int _MaxBufferCount = 2;
		private readonly List<VirtualArrayBuffer<double>> _buffers = new List<VirtualArrayBuffer<double>>();


		readonly long _length;
		private bool _fixedLength = false;


		private readonly DataType _DataType;
		private readonly IDataSource<int> _DataSource;
		private Func<bool> _abortFunc;

		public TpcRawToDoubleConverter(Input input, int blockNr, DataType dataType)
		{
			_DataSource = new TpcInputRawData(input, blockNr);
			_DataType = dataType;
			_length = _DataSource.Length;
			YMetaData yData = input.GetYMetaData();
			if (yData != null)
			{
				_mask = yData.AnalogMask;
				// YRaw selects the bin-to-physical factor and constant, and any other data type
				// uses bin-to-volt. Without Y metadata, mask, factor and constant stay zero, so
				// every converted value is 0.
				_f = dataType == DataType.YRaw ? yData.BinToPhysicalFactor : yData.BinToVoltFactor;
				_c = dataType == DataType.YRaw ? yData.BinToPhysicalConstant : yData.BinToVoltConstant;
			}
		}

		public TpcRawToDoubleConverter(Input input, int blockNr, int markerNr)
		{
			_DataSource = new TpcInputRawData(input, blockNr);
			_DataType = DataType.YRaw;
			_length = _DataSource.Length;
			YMetaData yData = input.GetYMetaData();
			if (markerNr < 0)
			{
				if (yData != null)
				{
					_mask = yData.AnalogMask | yData.MarkerMask;
				}
				_f = 1;
				_c = 0.0;
			}
			else
			{
				// One marker bit is isolated and divided by its own weight, so each sample becomes
				// 0 or 1; for example, markerNr 3 gives mask 8, and raw 13 gives (13 & 8) * 0.125
				// = 1.
				_mask = 1 << markerNr;
				_f = 1.0 / _mask;
				_c = 0.0;
			}
		}

		public TpcRawToDoubleConverter(IDataSource<int> dataSource, int mask, double factor, double constant)
		{
			_DataSource = dataSource;
			_DataType = DataType.YRaw;
			// Data type is always Raw in this data source.
			_length = dataSource.Length;
			_mask = mask;
			_f = factor;
			_c = constant;
		}

		public long Length
		{
			get { if (FixedLength) { return _length; } else { return _DataSource.Length; } }
		}

		/// <summary>
		/// Setting this also sets it on the wrapped source, so both agree on whether Length is the
		/// value captured at construction or read live.
		/// </summary>
		public bool FixedLength { get { return _fixedLength; } set { _fixedLength = value; _DataSource.FixedLength = value; } }

		public bool IsReadOnly { get { return true; } }

		public VirtualArrayBuffer<double> GetBuffer(long index)
		{
			if (index < 0)
				throw new IndexOutOfRangeException("index must not be negative");
			if (index >= Length)
				throw new IndexOutOfRangeException("index exceeds range of data");

			ShouldAbort();

			foreach (var virtualArrayBuffer in _buffers)
			{
				ShouldAbort();
				// A hit is moved to the end of the list to mark it most recently used; returning
				// right after Remove and Add keeps the foreach from continuing over a changed
				// list.
				if (virtualArrayBuffer != null && virtualArrayBuffer.ContainsDataIndex(index))
				{
					_buffers.Remove(virtualArrayBuffer);
					_buffers.Add(virtualArrayBuffer);
					return virtualArrayBuffer;
				}
			}
			// Remove the oldest buffer if the capacity is exceeded
			if (_buffers.Count >= _MaxBufferCount)
			{
				_buffers.RemoveAt(0);
			}
			var err = _DataSource.GetBuffer(index);
			var arr = new double[err.Length];
			int[] arrErr = err.BufferArray;
			for (int i = 0; i < err.Length; ++i)
			{
				arr[i] = (arrErr[i] & _mask) * _f + _c;
			}

			// The double buffer takes its start index and length from the integer buffer, so it
			// covers exactly the same sample range.
			VirtualArrayBuffer<double> c = new VirtualArrayBuffer<double>(arr, err.StartIndex, err.Length);
			_buffers.Add(c);
			return c;
		}


		public long CacheSize { get { return _DataSource.CacheSize; } }

		private void ShouldAbort()
		{
			if (AbortFunction != null && AbortFunction.Invoke())
			{
				throw new OperationCanceledException();
			}
		}

		// We dont use the dispose because the input data will stay in the input data cache
		// even  if the datasource is gone (closed).
		// and we should not dispose the input (we didnt create it)
		public void Dispose()
		{
		}

		public Func<bool> AbortFunction
		{
			get { return _abortFunc; }
			set { _abortFunc = value; }
		}
	}
}
