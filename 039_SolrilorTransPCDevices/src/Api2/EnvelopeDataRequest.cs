
namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Request for envelope data.
	/// </summary>
	public class EnvelopeDataRequest : AbstractDataRequest
	{
		private EnvelopeData _envelope = null;
		private DataType _DataType;
		private RecordedDataBlock _block;

		/// <summary>
		/// Creates a request for envelope data.
		/// </summary>
		/// <param name="block">The recorded data block.</param>
		/// <param name="startSample">The start index.</param>
		/// <param name="numberOfSamples">The number of samples.</param>
		/// <param name="numberOfMinMaxPairs">Number of minimum maximum pairs.</param>
		/// <param name="dataType">Specifies whether the results should be represented as raw data or physical units</param>
		public EnvelopeDataRequest(RecordedDataBlock block, long startSample, long numberOfSamples, int numberOfMinMaxPairs, DataType dataType)
			: base(block.Input.Board.Device.SystemDeviceIndex, block.Input.Board.BoardIndex, block.Input.InputIndex, block.TMetaData.InternalBlockNr, startSample, numberOfSamples, numberOfMinMaxPairs * 2, true)
		{
			_block = block;
			_DataType = dataType;
		}

		/// <summary>
		/// Gets the envelope results if available.
		/// </summary>
		public EnvelopeData Data
		{
			get
			{
				// On error, or when nothing has been received yet, Data returns an empty envelope.
				if (Error != TpcAccess.Enumerations.ErrorCode.None)
				{
					return new EnvelopeData(new double[0]);
				}
				if(dataArray == null && _envelope == null)
				{
					return new EnvelopeData(new double[0]);
				}
				// The envelope is built once. After that dataArray is null, so later calls return
				// the cached _envelope; the second condition on the line above covers that state.
				if(_envelope == null)
				{
					double[] rawEnvelope = (double[])dataArray;
					if (_DataType == DataType.PhysicalUnit)
					{
						double factor = _block.YMetaData.VoltToPhysicalFactor;
						double constant = _block.YMetaData.VoltToPhysicalConstant;

						// scale the whole envelope to physical units
						for (int idx = 0; idx < rawEnvelope.Length; idx++)
						{
							// Scaling happens in place, before the envelope is built, so it runs
							// only once: value * factor + constant.
							rawEnvelope[idx] = rawEnvelope[idx] * factor + constant;
						}
					}

					_envelope = new EnvelopeData(rawEnvelope);
					// Avoid the unnecessary allocation of the rawEnvelope (~ at least the double of
					// the _envelope's memory size)
					this.dataArray = null;
				}
				return _envelope;
			}
		}

		internal override void AllocateDataArray()
		{
			base.AllocateDataArray();
			dataArray = new double[this.ResultLength];
		}
	}
}
