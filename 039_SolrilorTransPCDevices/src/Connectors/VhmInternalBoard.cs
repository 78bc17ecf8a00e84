/*
 * A board holding a list of input entries that starts empty.
 */
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Connectors
{
	internal class VhmInternalBoard
	{
		List<VhmInternalInput> _inputs = new List<VhmInternalInput>();

		public List<VhmInternalInput> Inputs
		{
			get
			{
				return _inputs;
			}
			private set
			{
				_inputs = value;
			}
		}
	}
}
