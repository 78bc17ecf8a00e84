/*
 * Holds lists of column widths as plain data: each ColumnWidthDescriptions pairs a description
 * string with a list of DIP widths, and TableColumnWidths collects several of them.
 */
using System.Collections.Generic;
using Solrilor.Utils.GDI;

namespace Solrilor.Controls.Table {
	public class TableColumnWidths {
		private List<ColumnWidthDescriptions> _columnWidths = new List<ColumnWidthDescriptions>();

		public TableColumnWidths() {
		}
		public TableColumnWidths(List<ColumnWidthDescriptions> columnWidths) {
			// The given list itself is stored, so later changes the caller makes to it are seen
			// here; passing null replaces the empty default.
			this.ColumnWidths = columnWidths;
		}

		public List<ColumnWidthDescriptions> ColumnWidths {
			get { return this._columnWidths; }
			set { this._columnWidths = value; }
		}
	}

	public class ColumnWidthDescriptions {
		private string _description;
		private List<DIP> _dips = new List<DIP>();

		public ColumnWidthDescriptions() {
		}

		public ColumnWidthDescriptions(string description) {
			this.Description = description;
		}

		public ColumnWidthDescriptions(string description, List<DIP> dips)
			: this(description) {
			this.Dips = dips;
		}

		public string Description {
			get { return this._description; }
			set { this._description = value; }
		}
		public List<DIP> Dips {
			get { return this._dips; }
			set { this._dips = value; }
		}
	}
}
