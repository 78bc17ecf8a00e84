/*
 * A device holding a list of board entries that starts empty.
 */
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Connectors
{
	internal class VhmInternalDevice
	{
		List<VhmInternalBoard> _boards = new List<VhmInternalBoard>();

		public List<VhmInternalBoard> Boards
		{
			get
			{
				return _boards;
			}
			private set
			{
				_boards = value;
			}
		}
	}
}
