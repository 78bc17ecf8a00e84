
namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Request for user defined memory data from recording areas.
	/// </summary>
	public class UserDefinedDataRequest : AbstractDataRequest
	{
		/// <summary>
		/// This flag makes sure scaling is applied to the shared array at most once. Without it,
		/// every call to Data would apply the factor and constant again.
		/// </summary>
		private bool _scaled = false;
		private DataType _DataType;
		private RecordedDataBlock _block;

		/// <summary>
		/// Creates a new request for user defined memory data.
		/// </summary>
		/// <param name="block">The recorded data block.</param>
		/// <param name="startSample">The start index.</param>
		/// <param name="numberOfSamples">The number of samples.</param>
		/// <param name="dataType">Specifies whether the results should be represented as raw data or physical units</param>
		public UserDefinedDataRequest(RecordedDataBlock block, long startSample, int numberOfSamples, DataType dataType)
			: base(block.Input.Board.Device.SystemDeviceIndex, block.Input.Board.BoardIndex, block.Input.InputIndex, block.TMetaData.InternalBlockNr, startSample, numberOfSamples, numberOfSamples, false)
		{
			_block = block;
			_DataType = dataType;
		}

		/// <summary>
		/// Gets the results.
		/// </summary>
		public double[] Data
		{
			get
			{
				// On error, or before the array is allocated, Data returns an empty array instead
				// of throwing.
				if (Error != TpcAccess.Enumerations.ErrorCode.None)
				{
					return new double[0];
				}
				if(dataArray == null)
				{
					return new double[0];
				}
				if(!_scaled)
				{
					if(_DataType == DataType.PhysicalUnit)
					{
						// The array is scaled in place: physical = raw * factor + constant. For
						// example, with factor 2 and constant 1, a raw 3.0 becomes 7.0.
						double[] data = (double[])dataArray;
						double factor = _block.YMetaData.VoltToPhysicalFactor;
						double constant = _block.YMetaData.VoltToPhysicalConstant;
						for(int i = 0 ; i < data.Length ; i++)
						{
							data[i] = data[i] * factor + constant;
						}
					}
					_scaled = true;
				}
				return (double[])dataArray;
			}
		}

		internal override void AllocateDataArray()
		{
			base.AllocateDataArray();
			// The result buffer holds ResultLength doubles. The base class is told ResultLength
			// equals numberOfSamples.
			dataArray = new double[this.ResultLength];
		}
	}
}
