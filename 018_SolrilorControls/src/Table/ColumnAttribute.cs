using System;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for ColumnAttribute.
	/// </summary>
	public class ColumnAttribute : Attribute {
		// Default constructor
		public ColumnAttribute() {
		}
	}
}
