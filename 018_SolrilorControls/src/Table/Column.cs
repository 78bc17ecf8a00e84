/*
 * Holds the settings of one table column and pushes display changes to the TablePanel reached
 * through Control. Setters that affect drawing store the new value and then call Refresh, which
 * repaints that panel; the remaining settings are only stored. Visible and SortType also raise
 * events that carry this column. A counter shared by SuspendEvents and ResumeEvents silences both
 * the repaint and the events while it is above zero, so a caller can change several properties and
 * then pair each SuspendEvents with one ResumeEvents.
 */
using System.Drawing;
using System;
using System.ComponentModel;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Events;
using static Solrilor.Controls.Table.TableControl;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for Column.
	/// </summary>
	public class Column : ISuspendEvents {
		/// <summary>
		/// Raised after Visible actually changes and after the repaint is requested, unless events
		/// are suspended.
		/// </summary>
		public event EventHandler<ColumnEventArgs> VisibilityChanged;
		/// <summary>
		/// Raised on every SortType assignment, including one that assigns the current value,
		/// unless events are suspended.
		/// </summary>
		public event EventHandler<ColumnEventArgs> SortingTypeChanged;

		private bool _autoSize;
		private bool _fixedSize;
		private string _dataPropertyName;
		private bool _adaptHeightToContent;
		private TablePanel _control;
		/// <summary>
		/// Nesting depth of SuspendEvents calls; while above zero, both events and Refresh are
		/// skipped, and changes made meanwhile raise nothing once it drops back to zero.
		/// </summary>
		private int _suspendEventCount;
		private SortType _sortType;
		private bool _rowEdit = true;
		private string _name = "";
		/// <summary>
		/// Lower bound that the Width setter clamps to; changing it later does not re-clamp a width
		/// already stored.
		/// </summary>
		private DIP _minColumnWidth = (DIP)10f;
		private DIP _width = (DIP)100f;
		private bool _drawHeader = true;
		private bool _visible = true;
		private ContentAlignment _textAlignment = ContentAlignment.MiddleCenter;
		private PropertyDescriptor _propertyDescriptor;


		/// <summary>
		/// Constructor of Column.
		/// </summary>
		public Column() {
		}
		/// <summary>
		/// Constructor for Column.
		/// </summary>
		/// <param name="columnName"></param>
		public Column(string columnName) {
			this._name = columnName;
		}
		/// <summary>
		/// Constructor for Column.
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="rowEdit"></param>
		public Column(string columnName, bool rowEdit)
			: this(columnName) {
			this._rowEdit = rowEdit;
		}
		/// <summary>
		/// Constructor for Column.
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="rowEdit"></param>
		/// <param name="fixedSize"></param>
		public Column(string columnName, bool rowEdit, bool fixedSize)
			: this(columnName, rowEdit) {
			// Goes through the property setter, which only stores the value and requests no
			// repaint.
			this.FixedSize = fixedSize;
		}

		[Category("Properties")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FixedSize {
			get { return this._fixedSize; }
			set { this._fixedSize = value; }
		}

		[Category("Properties")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool AutoSize {
			get { return this._autoSize; }
			set { this._autoSize = value; }
		}

		[Category("Properties")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataPropertyName {
			get { return this._dataPropertyName; }
			set { this._dataPropertyName = value; }
		}

		/// <summary>
		/// Summary description for RowEdit.
		/// </summary>
		[Category("Properties")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool RowEdit {
			get { return this._rowEdit; }
			set { this._rowEdit = value; }
		}

		/// <summary>
		/// Summary description for Text.
		/// </summary>
		[Category("Properties")]
		[DefaultValue("")]
		[Browsable(true)]
		[Localizable(true)]
		public string Name {
			get { return this._name; }
			set {
				// Assigning the current name returns early with no repaint.
				if (this._name.Equals(value)) {
					return;
				}
				this._name = value;
				this.Refresh();
			}
		}

		[Category("Properties")]
		[DefaultValue(10f)]
		[Browsable(true)]
		[Localizable(true)]
		public DIP MinColumnWidth {
			get { return this._minColumnWidth; }
			set { this._minColumnWidth = value; }
		}
		/// <summary>
		/// Summary description for ColumnWidth
		/// </summary>
		[Category("Properties")]
		[DefaultValue(100f)]
		[Browsable(true)]
		[Localizable(true)]
		public DIP Width {
			get { return this._width; }
			set {
				// Equal values return before clamping, so reassigning the same width causes no
				// repaint.
				if (this._width.DIPValue == value.DIPValue) {
					return;
				}
				// Both sides are compared after conversion to int; with MinColumnWidth 10, setting
				// 4 stores 10 and still requests a repaint.
				if ((int)value < (int)this.MinColumnWidth) {
					value = this.MinColumnWidth;
				}
				this._width = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// Summary description for DrawHeader.
		/// </summary>
		[Category("Properties")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool DrawHeader {
			get { return this._drawHeader; }
			set {
				if (this._drawHeader == value) {
					return;
				}
				this._drawHeader = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// Summary description for Visibled.
		/// </summary>
		[Category("Properties")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool Visible {
			get { return this._visible; }
			set {
				if (this._visible == value) {
					return;
				}
				this._visible = value;
				// The repaint is requested before VisibilityChanged listeners are notified.
				this.Refresh();
				this.RaiseVisibilityChangedEvent();
			}
		}
		[Category("Properties")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool AdaptHeightToContent {
			get { return this._adaptHeightToContent; }
			set {
				if (this._adaptHeightToContent == value) {
					return;
				}
				this._adaptHeightToContent = value;
				this.Refresh();
			}
		}
		/// <summary>
		/// 文字位置を取得、設定します。
		/// </summary>
		[Category("Properties")]
		[Browsable(true)]
		public ContentAlignment TextAlignment {
			get { return this._textAlignment; }
			set {
				if (this._textAlignment == value) {
					return;
				}
				this._textAlignment = value;
				this.Refresh();
			}
		}


		/// <summary>
		/// Summary description for Control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TablePanel Control {
			// Panel that Refresh repaints; none of the constructors set it, so until it is
			// assigned, changes are only stored.
			get { return this._control; }
			set { this._control = value; }
		}
		/// <summary>
		/// Default value is SortType.None
		/// </summary>
		[DefaultValue(SortType.None)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SortType SortType {
			get { return this._sortType; }
			set {
				this._sortType = value;
				this.RaiseSortingTypeChangedEvent();
			}
		}
		/// <summary>
		/// 参照先のPropertyDescriptorを取得/設定する
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal PropertyDescriptor PropertyDescriptor {
			get { return this._propertyDescriptor; }
			set { this._propertyDescriptor = value; }
		}

		protected void RaiseVisibilityChangedEvent() {
			if (this._suspendEventCount > 0) {
				return;
			}
			if (this.VisibilityChanged != null) {
				this.VisibilityChanged(this, new ColumnEventArgs(this));
			}
		}

		protected void RaiseSortingTypeChangedEvent() {
			if (this._suspendEventCount > 0) {
				return;
			}
			if (this.SortingTypeChanged != null) {
				this.SortingTypeChanged(this, new ColumnEventArgs(this));
			}
		}

		/// <summary>
		///  None => Ascending => Descending => Ascending ...
		/// </summary>
		public void ToggleSort() {
			// Each call raises SortingTypeChanged once through the SortType setter; any value
			// other than None and Ascending falls through to Ascending, so toggling never returns
			// to None.
			if (this.SortType == SortType.None) {
				this.SortType = SortType.Ascending;
			} else if (this.SortType == SortType.Ascending) {
				this.SortType = SortType.Descending;
			} else {
				this.SortType = SortType.Ascending;
			}
		}

		protected void Refresh() {
			// Skips the repaint while this column's events are suspended or while the panel has
			// suspended drawing.
			if (this._suspendEventCount > 0 || (this.Control != null && this.Control.DrawingSuspended)) {
				return;
			}
			if (this.Control != null) {
				this.Control.Refresh();
			}
		}

		#region ISuspendEvents メンバ
		/// <summary>
		/// Each call must be matched by one ResumeEvents; two nested suspends need two resumes.
		/// </summary>
		public void SuspendEvents() {
			this._suspendEventCount++;
		}

		public void ResumeEvents() {
			ResumeEvents(false);
		}

		public void ResumeEvents(bool fireLastEvent) {
			ResumeEvents(fireLastEvent, false);
		}

		public void ResumeEvents(bool fireLastEvent, bool resumeImmediately) {
			// At zero nothing happens, so extra resumes cannot drive the counter negative.
			if (this._suspendEventCount == 0) {
				return;
			}
			if (resumeImmediately) {
				// Drops all nesting levels at once; for example, after three SuspendEvents calls,
				// a single call with resumeImmediately true re-enables refresh and events.
				this._suspendEventCount = 0;
			} else {
				this._suspendEventCount--;
			}
		}
		#endregion
	}
}
