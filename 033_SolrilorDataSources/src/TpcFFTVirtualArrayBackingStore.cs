/*
 * Exposes an in-memory double array through the CacheDataSource base, which is constructed with
 * 32768; Length and Read are answered straight from that array.
 */
namespace Solrilor.DataSources
{
	internal class TpcFFTVirtualArrayBackingStore : SignalProcessing.VirtualArray.CacheDataSource<double>
	{
		int _DeviceAddress;
		char _BoardAddress;
		int _InputAddress;
		double[] _data;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		public TpcFFTVirtualArrayBackingStore(int DeviceAddress, char BoardAddress, int InputAddress, double[] data)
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
			for (int i = 0; i < count; ++i)
			{
				// Copies count values starting at index; the caller must keep index + count within
				// the array length, or the array access throws.
				buffer[i] = _data[index + i];
			}
		}

		public override void Dispose()
		{
			// nothing to do here..
		}
	}

}
