using System;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for IgnorePropertyAttribute.
	/// </summary>
	public class IgnorePropertyAttribute : Attribute {
		// Default constructor
		public IgnorePropertyAttribute() {
		}
	}
}
