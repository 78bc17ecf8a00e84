namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Request for raw, i.e. unscaled sample data from a single channel.
	/// </summary>
	public class RawDataRequest : AbstractDataRequest
	{
		/// <summary>
		/// Creates a new request for raw sample data.
		/// </summary>
		/// <param name="block">The recording block the data shall be read from.</param>
		/// <param name="startSample">The start index.</param>
		/// <param name="numberOfSamples">The number of samples to be read.</param>
		public RawDataRequest(RecordedDataBlock block, long startSample, int numberOfSamples)
			: base(block.Input.Board.Device.SystemDeviceIndex, block.Input.Board.BoardIndex, block.Input.InputIndex, block.TMetaData.InternalBlockNr, startSample, numberOfSamples, numberOfSamples, false)
		{}
		/// <summary>
		/// Gets the retreived raw data if available.
		/// </summary>
		/// <exception cref="TransPCException">Thrown, if the ErrorCode of a request is not 'None'.</exception>
		public int[] Data
		{
			get
			{
				// Unlike the scaled requests, this one throws on error instead of returning an
				// empty array.
				if (Error != TpcAccess.Enumerations.ErrorCode.None)
				{
					throw new TransPCException(Error);
				}
				if (dataArray == null)
				{
					return new int[0];
				}
				return (int[])dataArray;
			}
		}

		internal override void AllocateDataArray()
		{
			base.AllocateDataArray();
			dataArray = new int[this.ResultLength];
		}
	}
}
