using System;

namespace Solrilor.TpcFiles
{
	/// <summary>
	/// Exception for invalid files.
	/// </summary>
	public class InvalidTpcFileException : ApplicationException
	{
		/// <summary>
		/// Constructs an instance with a default message.
		/// </summary>
		public InvalidTpcFileException():base("Invalid TPC file.")
		{
		}
	}

}
