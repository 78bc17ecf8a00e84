using System;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// EventArgs for when column properties change.
	/// </summary>
	public class ColumnEventArgs : EventArgs {
		/// <summary>
		/// Column object that associated to changed event.
		/// </summary>
		private Column _column;
		/// <summary>
		/// Constructor initialize Column information.
		/// </summary>
		/// <param name="column"></param>
		public ColumnEventArgs(Column column) {
			// The column is fixed here; the private setter stops handlers from changing which
			// column the event reports.
			this.Column = column;
		}
		/// <summary>
		/// Summary description for Column property.
		/// </summary>
		public Column Column {
			get { return this._column; }
			private set { this._column = value; }
		}
	}
}
