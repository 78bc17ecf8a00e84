/*
 * Adapts an existing VirtualArray<double> to the CacheDataSource base, which is constructed with
 * 32768, by forwarding Length and Read to that array.
 */
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.DataSources
{
	public class TpcMemoryArrayBackingStore : SignalProcessing.VirtualArray.CacheDataSource<double>
	{
		int _DeviceAddress;
		char _BoardAddress;
		int _InputAddress;
		VirtualArray<double> _data;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		public TpcMemoryArrayBackingStore(int DeviceAddress, char BoardAddress, int InputAddress, VirtualArray<double> data)
				: base(32768)
		{
			_DeviceAddress = DeviceAddress;
			_BoardAddress = BoardAddress;
			_InputAddress = InputAddress;
			_data = data;
		}

		public override long Length
		{
			get { return _data.Length; }
		}

		protected override void Read(long index, double[] buffer, int count)
		{
			// The counter is a long so that index + i stays a long index into the VirtualArray;
			// buffer still receives exactly count entries.
			for (long i = 0; i < count; ++i)
			{
				buffer[i] = _data[index + i];
			}
		}

		public override void Dispose()
		{
			// nothing to do here..
		}
	}
}
