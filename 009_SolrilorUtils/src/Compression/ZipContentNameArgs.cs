/*
 * Event data for NameChanged holding the name before and after; Name is set only by the
 * constructor, while NameBefore stays writable.
 */
using System;

namespace Solrilor.Utils.Compression
{
	public class ZipContentNameArgs : System.EventArgs
	{
		private string _nameBefore;
		private string _name;

		public ZipContentNameArgs(string nameBefore, string name)
		{
			NameBefore = nameBefore;
			Name = name;
		}

		public string NameBefore
		{
			get { return _nameBefore; }
			set { _nameBefore = value; }
		}

		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}
	}
}
