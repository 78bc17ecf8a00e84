using System;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for ColumnArrayAttribute.
	/// </summary>
	public class ColumnArrayAttribute : Attribute {
		// Default constructor

		public ColumnArrayAttribute() {
		}
	}
}
