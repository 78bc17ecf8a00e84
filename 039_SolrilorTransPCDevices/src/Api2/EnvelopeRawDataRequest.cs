namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Request for raw, i.e. unscaled envelope data.
	/// </summary>
	public class EnvelopeRawDataRequest : AbstractDataRequest
	{
		private EnvelopeRawData _envelope = null;

		/// <summary>
		/// Creates a new request for raw envelope data.
		/// </summary>
		/// <param name="block">The recording block to read the data from.</param>
		/// <param name="startSample">The start index.</param>
		/// <param name="numberOfSamples">The number of overall samples the envelope contains.</param>
		/// <param name="numberOfMinMaxPairs">The number of min-max-pairs.</param>
		public EnvelopeRawDataRequest(RecordedDataBlock block, long startSample, long numberOfSamples, int numberOfMinMaxPairs)
			: base(block.Input.Board.Device.SystemDeviceIndex, block.Input.Board.BoardIndex, block.Input.InputIndex, block.TMetaData.InternalBlockNr, startSample, numberOfSamples, numberOfMinMaxPairs*2, true)
		{}

		/// <summary>
		/// Gets the retreived envelope data if available.
		/// </summary>
		/// <exception cref="TransPCException">Thrown, if the ErrorCode of a request is not 'None'.</exception>
		public EnvelopeRawData Data
		{
			get
			{
				// The null check comes before the error check. A request with no data therefore
				// returns an empty envelope even when Error is set.
				if (dataArray == null && _envelope == null)
				{
					return new EnvelopeRawData(new int[0]);
				}
				if (Error != TpcAccess.Enumerations.ErrorCode.None)
				{
					throw new TransPCException(Error);
				}
				if (_envelope == null)
				{
					// This is built once and dataArray is released. Later calls return the cached
					// _envelope.
					_envelope = new EnvelopeRawData((int[])dataArray);
					this.dataArray = null;
				}
				return _envelope;
			}
		}
		
		internal override void AllocateDataArray()
		{
			base.AllocateDataArray();
			// Int buffer of numberOfMinMaxPairs * 2 entries, one min and one max per pair.
			dataArray = new int[this.ResultLength];
		}
	}
}
