/*
 * Event data carrying the affected content file and a Cancel flag. ZipContentFile.Save stops when
 * a BeforeSaving handler sets Cancel, unless IgnoreCheck is on.
 */
using System;

namespace Solrilor.Utils.Compression
{
	public class ZipContentArgs : System.EventArgs
	{
		private bool _cancel;

		private IContentFile _zipContentFile;

		public ZipContentArgs(IContentFile zipContentFile)
		{
			ZipContentFile = zipContentFile;
		}

		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		public IContentFile ZipContentFile
		{
			get { return _zipContentFile; }
			private set { _zipContentFile = value; }
		}
	}
}
