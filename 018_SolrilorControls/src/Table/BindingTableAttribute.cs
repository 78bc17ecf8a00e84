using System;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for BindingTableAttribute.
	/// </summary>
	public class BindingTableAttribute : Attribute {
		// Internal storage of the type reflecting binding objects
		private Type _type;


		/// <summary>
		/// Constructor of BindingTableAttribute.
		/// </summary>
		public BindingTableAttribute(Type type) {
			this._type = type;
		}

		/// <summary>
		/// Reference to the type associated with this object.
		/// </summary>
		public Type BindingObjectTypeOf {
			// Returns the constructor argument as given. It may be null, since nothing checks it.
			get { return this._type; }
		}
	}
}
