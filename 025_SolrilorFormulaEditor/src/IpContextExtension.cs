using System;
using Ip = Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
	/// <summary>
	/// Provides the Formula container context with different extensions.
	/// </summary>
	public static class IpContextExtension
	{
		/// <summary>
		/// Returns the loaded data of one measurement channel of a device which has opended a measurementfile.
		/// </summary>
		/// <param name="deviceNr">Devicenumber of the device: TPC = 1, others = 2 2nd device etc.</param>
		/// <param name="board">Board of a TPC device which wants to access the data: A = TPC-A, etc..
		/// Normally device-driver 1 = A.</param>
		/// <param name="inputNr">InputNr of the TPC module, which </param>
		/// <param name="blockNr">Block Nr which opened the device driver.</param>
		/// <param name="type">Type of the selected channel data: Raw data or data which are calibrated.</param>
		/// <returns>The requested data as IpValue container</returns>
		public static Ip.IpValue GetHardwareChannel(this Ip.IIpContext context, int deviceNr, char board, int inputNr, int blockNr, DataSources.CalculationType type)
		{
			// Dispatch works only when the context object is also an IpValue, and the cast below
			// then also requires it to be an IpContext; any other context throws
			// ArgumentException.
			if (context is Ip.IpValue)
			{
				var ipContext = (IpContext)context;
                return ipContext.GetHardwareChannel(deviceNr, board, inputNr, blockNr, type);
			}
			throw new ArgumentException("No valid context to fetch hardware data");
        }
	}
}
