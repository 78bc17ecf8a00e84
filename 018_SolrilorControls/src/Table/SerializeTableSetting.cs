/*
 * Plain settings objects: a named group of column descriptions, each giving an identifier, width,
 * visibility and sort order. The reorder dialog finds a group by Name and rebuilds Columns in the
 * user's chosen order.
 */
using System.Collections.Generic;
using Solrilor.Utils.GDI;

namespace Solrilor.Controls.Table {
	public class AssociatedColumnsDescription {
		private string _name;
		/// <summary>
		/// Starts empty, so columns can be added without assigning a list first.
		/// </summary>
		private List<TableColumnDescription> _columns = new List<TableColumnDescription>();

		public string Name {
			get { return this._name; }
			set { this._name = value; }
		}
		public List<TableColumnDescription> Columns {
			get { return this._columns; }
			set { this._columns = value; }
		}
	}

	public class TableColumnDescription {
		private string _identifier;
		private DIP _columnWidth;
		private bool _visible;
		private SortType _sortType;

		public string Identifier {
			get { return this._identifier; }
			set { this._identifier = value; }
		}
		public DIP Width {
			get { return this._columnWidth; }
			set { this._columnWidth = value; }
		}
		public bool Visible {
			get { return this._visible; }
			set { this._visible = value; }
		}
		public SortType SortType {
			get { return this._sortType; }
			set { this._sortType = value; }
		}
	}
}
