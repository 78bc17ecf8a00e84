/*
 * Event data for a ZipContainer rename, carrying the container, the previous path and the new
 * path. The private setters mean these three values are fixed once the constructor has run.
 */
using System;

namespace Solrilor.Utils.Compression
{
	public class ZipContainerRenamedEventArgs : System.EventArgs
	{
		private string _oldFilepath;
		private string _filepath;
		private ZipContainer _zipContainer;

		public ZipContainerRenamedEventArgs(ZipContainer container, string oldFilepath, string filepath)
		{
			ZipContainer = container;

			this.OldFilepath = oldFilepath;
			this.Filepath = filepath;
		}

		public string Filepath
		{
			get { return _filepath; }
			private set { _filepath = value; }
		}

		public string OldFilepath
		{
			get { return _oldFilepath; }
			private set { _oldFilepath = value; }
		}

		public ZipContainer ZipContainer
		{
			get { return _zipContainer; }
			private set { _zipContainer = value; }
		}
	}
}
