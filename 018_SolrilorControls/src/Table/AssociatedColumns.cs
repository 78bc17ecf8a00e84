/*
 * Keeps a ColumnCollection tied to a TableControl's panel and passes column events on to its own
 * listeners. The collection's ListChanged handler gives each incoming column the current
 * TablePanel as its Control and subscribes to its visibility and sort-type events; removal and
 * clearing undo both. A sort change on one column resets the others before
 * ColumnSortingTypeChanged is raised. Changes that affect drawing call Refresh, which does nothing
 * until a TableControl is set. Setting IsMainColumn or TableControl registers this instance as the
 * table's MainAssociatedColumns and unmarks the previous holder.
 */
using System.ComponentModel;
using Solrilor.Controls.Table.Collections;
using Solrilor.Utils.Collections;

namespace Solrilor.Controls.Table
{
    public class AssociatedColumns
    {
        /// <summary>
        /// Assigns through the Columns setter, so the ListChanged handler is attached to the empty
        /// collection from the start.
        /// </summary>
        public AssociatedColumns()
        {
            Columns = new ColumnCollection();
        }

        #region Columns
        public event System.EventHandler<ColumnEventArgs> ColumnVisibilityChanged;
        public event System.EventHandler<ColumnEventArgs> ColumnSortingTypeChanged;

        /// <summary>
        /// The null check covers the case of no subscribers; listeners get this instance as sender,
        /// not the column that changed.
        /// </summary>
        protected void RaiseColumnVisibilityChangedEvent(ColumnEventArgs args)
        {

            if (ColumnVisibilityChanged != null)
            {
                ColumnVisibilityChanged.Invoke(this, args);
            }
        }

        protected void RaiseColumnSortingTypeChangedEvent(ColumnEventArgs args)
        {
            if (ColumnSortingTypeChanged != null)
            {
                ColumnSortingTypeChanged.Invoke(this, args);
            }
        }

        #endregion
        #region Private stuff
        /// <summary>
        /// Redraws only while a TableControl is attached; before that, property changes are only
        /// stored.
        /// </summary>
        private void Refresh()
        {
            if (TablePanel != null)
            {
                TablePanel.Refresh();
            }
        }


		/// <summary>
		/// Wires columns as they enter the collection and unwires them as they leave, so only
		/// columns currently held can raise events here. Added and Set give the column the panel
		/// and both subscriptions; AddItemRange does the same for each column in e.Items. Removed
		/// and Cleared set Control to null and unsubscribe; Cleared walks e.Items, the columns that
		/// were taken out.
		/// </summary>
		private void ColumnAssociatedTypeCollection_ListChanged(object sender, ListChangedEventArgs<Column> e)
		{
			switch (e.ChangeType)
			{
				case ChangeType.Added:
				case ChangeType.Set:
					// TablePanel is null while no TableControl is set; the TableControl setter
					// later hands the panel to every column already held.
					e.Item.Control = TablePanel;
					e.Item.VisibilityChanged += Item_VisibilityChanged;
					e.Item.SortingTypeChanged += Item_SortingTypeChanged;
					Refresh();
					break;

				case ChangeType.AddItemRange:
					foreach (Column col in e.Items)
					{
						col.VisibilityChanged += Item_VisibilityChanged;
						col.SortingTypeChanged += Item_SortingTypeChanged;
						col.Control = TablePanel;
					}
					break;

				case ChangeType.Removed:
					e.Item.Control = null;
					e.Item.VisibilityChanged -= Item_VisibilityChanged;
					e.Item.SortingTypeChanged -= Item_SortingTypeChanged;
					Refresh();
					break;

				case ChangeType.Cleared:
					foreach (Column col in e.Items)
					{
						col.Control = null;
						col.VisibilityChanged -= Item_VisibilityChanged;
						col.SortingTypeChanged -= Item_SortingTypeChanged;
					}
					Refresh();
					break;
			}
		}

        private void Item_VisibilityChanged(object sender, ColumnEventArgs e)
        {
            RaiseColumnVisibilityChangedEvent(e);
        }

        /// <summary>
        /// Allows at most one sorted column. Every column other than e.Column is set to
        /// SortType.None, between SuspendEvents and ResumeEvents(false) calls, and then a single
        /// ColumnSortingTypeChanged is raised. Example: with columns A, B and C where A is sorted
        /// and C's sort type changes, A and B end at None, C keeps its new value and listeners are
        /// notified once.
        /// </summary>
        private void Item_SortingTypeChanged(object sender, ColumnEventArgs e)
        {
            foreach (Column column in Columns)
            {
                column.SuspendEvents();

                if (!column.Equals(e.Column))
                {
                    column.SortType = SortType.None;
                }

                column.ResumeEvents(false);
            }

            RaiseColumnSortingTypeChangedEvent(e);
        }
        #endregion

        #region Fields

        bool _isMainColumn = false;
        TableControl _table;
        ColumnCollection _columns;
		bool _enableColumnHeader;
		bool _enableAlternatingBackColor;
        string _name;

        #endregion
        #region Properties

        [Category("Properties")]
        [Browsable(true)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }




        /// <summary>
        /// Starts at -1 through its field; it is hidden from the property grid and not written by
        /// the designer serializer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        private int _level = -1;


        /// <summary>
        /// The early return on an unchanged value avoids registering and redrawing again. Turning
        /// it on makes this instance the table's MainAssociatedColumns once a TableControl is set.
        /// Turning it off only clears the flag, because InitializeMainAssociatedColumns then
        /// returns early and the table keeps its reference.
        /// </summary>
        [Category("Properties")]
        public bool IsMainColumn
        {
            get
            {
                return _isMainColumn;
            }
            set
            {
                if (_isMainColumn == value) return;

                _isMainColumn = value;
                InitializeMainAssociatedColumns();
                Refresh();
            }
        }

        /// <summary>
        /// Assigning the same table again does nothing. A new table hands its panel to every column
        /// already held, then main-column registration is retried, which covers IsMainColumn having
        /// been set before the table. Setting null clears the table, and the columns keep the panel
        /// they had.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TableControl TableControl
        {
            get { return _table; }
            set
            {
                if (_table != null && _table.Equals(value)) return;

                _table = value;

                if (_table != null)
                {
                    foreach (Column col in Columns)
                    {
                        col.Control = _table.Table;
                    }
                }

                InitializeMainAssociatedColumns();
            }
        }


        /// <summary>
        /// Read through TableControl.Table on every access; null while no table is set.
        /// </summary>
        [Browsable(false)]
        public TableControl.TablePanel TablePanel
        {
            get
            {
                if (TableControl != null)
                {
                    return TableControl.Table;
                }

                return null;
            }
        }

        private string _associatedType = "";

        [Category("Properties")]
        [DefaultValue("")]
        [Browsable(true)]
        public string AssociatedType
        {
            get
            {
                return _associatedType;
            }
            set
            {
                _associatedType = value;
            }
        }

            private string _associatedAssembly = "";

        [Category("Properties")]
        [DefaultValue("")]
        [Browsable(true)]
        public string AssociatedAssembly
        {
            get
            {
                return _associatedAssembly;
            }
            set
            {
                _associatedAssembly = value;
            }
        }

        private string _bindingNodeObjectTypeOf = "Solrilor.Controls.Table.Nodes.Node";

        [Category("Properties")]
        [DefaultValue("Solrilor.Controls.Table.Node")]
        [Browsable(true)]
        public string NodeBindingType
        {
            get
            {
                return _bindingNodeObjectTypeOf;
            }
            set
            {
                _bindingNodeObjectTypeOf = value;
            }
        }

        private string _nodeBindingAssembly = "Solrilor.Controls";

        [Category("Properties")]
        [DefaultValue("")]
        [Browsable(true)]
        public string NodeBindingAssembly
        {
            get
            {
                return _nodeBindingAssembly;
            }
            set
            {
                _nodeBindingAssembly = value;
            }
        }



        private int _mouseSelectionStartsFrom = int.MaxValue;

        [Category("Properties")]
        [DefaultValue(1)]
        [Browsable(true)]
        public int MouseSelectionStartsFrom
        {
            get
            {
                return _mouseSelectionStartsFrom;
            }
            set
            {               
                _mouseSelectionStartsFrom = value;
            }
        }

        [Category("Properties")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool EnableColumnHeader
        {
			get => _enableColumnHeader;
			set
			{
				// Redraws only on a real change, as EnableAlternatingBackColor does.
				if (_enableColumnHeader == value) return;
				_enableColumnHeader = value;
				Refresh();
			}
        }

		/// <summary>
		/// Content serialization makes the designer write out the columns inside the collection.
		/// The old collection is unsubscribed before the swap so that its later changes no longer
		/// reach this instance. Columns already inside the new collection are not wired here; only
		/// later list changes reach the handler.
		/// </summary>
		[Category("Data")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColumnCollection Columns
		{
			get => _columns;
			set
			{
				if (_columns != null)
				{
					_columns.ListChanged -= ColumnAssociatedTypeCollection_ListChanged;
				}

				_columns = value;

				if (_columns != null)
				{
					_columns.ListChanged += ColumnAssociatedTypeCollection_ListChanged;
				}
			}
		}

		[Category("Properties")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool EnableAlternatingBackColor
        {
			get => _enableAlternatingBackColor;
			set
			{
				if (_enableAlternatingBackColor == value) return;
				_enableAlternatingBackColor = value;
				Refresh();
			}
        }

        #endregion

        #region Private stuff
        /// <summary>
        /// Makes this the only main instance of its table. The previous holder's flag is cleared
        /// through the field, not the property, so that its setter does not run registration or
        /// Refresh on it. Example: A is main on table T; setting B.IsMainColumn to true sets A's
        /// flag to false and T.MainAssociatedColumns to B. ReferenceEquals skips the unmarking when
        /// this instance already holds the role.
        /// </summary>
        private void InitializeMainAssociatedColumns()
        {
            if (TableControl == null || !IsMainColumn) return;

            if (TableControl.MainAssociatedColumns != null && !ReferenceEquals(TableControl.MainAssociatedColumns, this))
            {
                TableControl.MainAssociatedColumns._isMainColumn = false;
            }

            TableControl.MainAssociatedColumns = this;
        }



        #endregion


    }
}
