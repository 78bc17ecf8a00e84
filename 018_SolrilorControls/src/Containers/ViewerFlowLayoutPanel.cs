/*
 * Lays out child controls in a flow, shows or hides each child according to the active view mode,
 * and can draw gray vertical separators between visible children. Each added child gets a
 * ControlViewMode entry whose ViewModes list holds the modes in which it stays visible; the
 * designer edits that list through the VisibleViewModes extender property, and any change to it
 * re-runs ChangeViewMode. ViewMode and ViewModes are read from and written through to the
 * outermost enclosing IViewerMode found by ViewerPanel.GetViewerMode, so nested viewers share one
 * mode. ChangeViewMode calls UpdateViewMode on nested viewers to pass the mode downward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Solrilor.Utils.Collections;

namespace Solrilor.Controls.Containers
{
	/// <summary>
	/// Класс, реализующий контейнер элементов управления. Отображает элементы управления в горизонтальном направлении слева направо и справа
	/// налево.
	/// </summary>
	[Designer(typeof(ParentControlDesigner))]
	[ProvideProperty("VisibleViewModes", typeof(Control))]
	public class ViewerFlowLayoutPanel : FlowLayoutPanel, IExtenderProvider, IViewerMode
	{
		#region Fields

		/// <summary>
		/// Set once in the constructor; it only enables the design-time border drawn in the Paint
		/// handler.
		/// </summary>
		private bool _isDesignMode = false;
		private bool _enableSeparators = false;
		/// <summary>
		/// Used only when this panel is the outermost viewer; otherwise the ViewModes property
		/// returns the root's collection.
		/// </summary>
		private ViewModeCollection _viewModes = new ViewModeCollection();
		/// <summary>
		/// Local mode; the getter ignores it whenever an enclosing IViewerMode exists.
		/// </summary>
		private string _viewMode = "None";
		/// <summary>
		/// One entry per child added through ControlAdded, pairing the child with its own list of
		/// modes.
		/// </summary>
		private List<ControlViewMode> _controlViewModes = new List<ControlViewMode>();

		#endregion

		#region Constructor

		/// <summary>
		/// Создание экземпляра класса типа <see cref="ViewerFlowLayoutPanel" />.
		/// </summary>
		public ViewerFlowLayoutPanel()
		{
			// Draws through an off-screen buffer, so repaints with separators do not flicker.
			this.DoubleBuffered = true;
			this.ControlAdded += _content_ControlAdded;
			this.ControlRemoved += _content_ControlRemoved;
			this.Paint += _content_Paint;

			// Checked in the constructor, so the flag reflects the usage mode at creation time
			// only.
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				_isDesignMode = true          ;
		}

		#endregion

		#region Properties & Events

		/// <summary>
		/// Строка с текущим режимом отображения компоновщика и его дочерних элементов управления.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue("None")]
		[Browsable(true)]
		[Editor(typeof(StringListBox), typeof(UITypeEditor))]
		public string ViewMode
		{
			get
			{
				// Resolves to the topmost of the unbroken chain of IViewerMode parents, or to this
				// panel when its parent is not one.
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if (viewerMode.Equals(this))
					return this._viewMode;
				else
					return viewerMode.ViewMode;
			}
			set
			{
				// When nested, the root is updated first; its setter re-applies visibility down
				// the tree, and this panel's own field is then updated too.
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if (!viewerMode.Equals(this))
					viewerMode.ViewMode = value;

				if (_viewMode == value)
					return;

				_viewMode = value;

				// Children are shown or hidden before listeners are notified, so handlers already
				// see the new visibility.
				ChangeViewMode(_viewMode);

				this.RaiseViewModeChangedEvent();

				// Repaints so separators are redrawn between the controls that are now visible.
				this.Refresh();
			}
		}

		/// <summary>
		/// Коллекция с доступными режимами отображения.
		/// </summary>
		[Browsable(true)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public ViewModeCollection ViewModes
		{
			get
			{
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if (viewerMode.Equals(this))
					return this._viewModes;
				else
					return viewerMode.ViewModes;
			}
			set
			{
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if (!viewerMode.Equals(this))
					viewerMode.ViewModes = value;

				// Assigning the same instance again does nothing, so "None" is not appended twice.
				if (ReferenceEquals(this._viewModes, value))
					return;

				this._viewModes = value;

				// Each newly assigned collection gets "None", the mode under which ChangeViewMode
				// shows all children.
				if (_viewModes != null)
					_viewModes.Add("None");
			}
		}

		/// <summary>
		/// Разделитель между элементами управления контейнера.
		/// </summary>
		/// <value>Если свойство установлено в значение <c>true</c>, между элементами добавлены разделители.</value>
		[RefreshProperties (RefreshProperties.Repaint)]
		[DefaultValue (false)]
		[Browsable (true)]
		public bool EnableSeparators
		{
			get { return _enableSeparators; }
			set
			{
				if (_enableSeparators == value)
					return;
				_enableSeparators = value;
				
				// Only current children are changed; the 5-pixel right margin leaves the gap in
				// which the Paint handler draws a separator.
				foreach (Control control in this.Controls)
				{
					if (_enableSeparators)
					{
						control.Margin = new Padding(0, 0, 5, 0);
					}
					else
					{
						control.Margin = new Padding(0, 0, 0, 0);
					}
				}
				this.Refresh();
			}
		}

		/// <summary>
		/// Событие, возникающее при изменении активного режима отображения элементов управления.
		/// </summary>
		public event EventHandler ViewModeChanged;

		private void RaiseViewModeChangedEvent()
		{
			if (ViewModeChanged != null)
				ViewModeChanged(this, EventArgs.Empty);
		}
		
		#endregion

		#region Handlers

		private void _content_ControlAdded(object sender, ControlEventArgs e)
		{
			// Subscribing to the child's list makes later edits re-apply visibility at once.
			var controlViewMode = new ControlViewMode(e.Control, this.ViewMode);
			_controlViewModes.Add(controlViewMode);
			controlViewMode.ViewModes.ListChanged += ViewModes_ListChanged;
			// A new child is visible whatever the active mode until the next ChangeViewMode pass.
			e.Control.Visible = true;

			this.Refresh();
		}

		private void ViewModes_ListChanged(object sender, ListChangedEventArgs<string> e)
		{
			ChangeViewMode(this.ViewMode);
		}

		private void _content_ControlRemoved(object sender, ControlEventArgs e)
		{
			// Matching is by Equals on the control; detaching the handler stops the removed
			// child's list from triggering visibility updates.
			var item = _controlViewModes.Find(item_ => item_.Control.Equals(e.Control));
			if(item != null)
			{
				item.ViewModes.ListChanged -= ViewModes_ListChanged;
				_controlViewModes.Remove(item);
			}
			this.Refresh();
		}

		private void _content_Paint(object sender, PaintEventArgs e)
		{
			var g = e.Graphics;
			if(_isDesignMode)
			{
				// Width-1 and Height-1 keep the right and bottom edges of the border inside the
				// client area.
				var rect = new Rectangle(0, 0, this.Width-1, this.Height-1);
				g.DrawRectangle(Pens.Gray, rect);
			}

			if (!_enableSeparators)
				return;

			// Only visible children are collected, so hidden ones get no separator.
			var list = new List<Control>();
			for(int i = 0; i < this.Controls.Count; i++)
			{
				var c = this.Controls[i];
				if(c.Visible)
					list.Add(c);
			}
			for(int i = 1; i < list.Count; i++)
			{
				Rectangle r1 = list[i - 1].Bounds;
				Rectangle r2 = list[i].Bounds;
				// The line sits midway in the gap: with r1.Right 100 and r2.Left 105, x1 is 100 +
				// (int)2.5 = 102, spanning the height of the right-hand control.
				var x1 = r1.Right + (int) ((r2.Left - r1.Right) / 2.0f);
				var y1 = r2.Top;
				var x2 = x1;
				var y2 = r2.Bottom;
				g.DrawLine(Pens.Gray, x1, y1, x2, y2);
			}
		}

		private void ChangeViewMode(string viewMode)
		{
			// Layout is suspended so that all visibility changes cause a single layout pass.
			this.SuspendLayout();

			for(int i = 0; i < _controlViewModes.Count; i++)
			{
				var item = _controlViewModes[i];
				// A child is shown when the mode is "None" in any letter case, when its list
				// contains "None", or when its list contains the mode, compared case-sensitively.
				// Example: mode "Edit" with list {"View"} hides it; list {"Edit","View"} shows it.
				if(viewMode.Equals("None", StringComparison.OrdinalIgnoreCase) ||
					item.ViewModes.Contains("None") || item.ViewModes.Contains(viewMode))
				{
					item.Control.Visible = true;
				}
				else
				{
					item.Control.Visible = false;
				}

				// Nested viewers re-apply their own children; their ViewMode getter resolves to
				// the same root mode.
				if(item.Control is IViewerMode)
					(item.Control as IViewerMode).UpdateViewMode();
			}

			this.ResumeLayout();
		}

		/// <summary>
		/// Обновить текущий режим отображения контроллера.
		/// </summary>
		public void UpdateViewMode()
		{
			this.ChangeViewMode(this.ViewMode);
		}

		#endregion

		#region IExtenderProvider Members

		/// <summary>
		/// Определяет, может ли данный расширитель расширить заданный объект.
		/// </summary>
		/// <param name="extendee">Расширяемый объект.</param>
		/// <returns>True, если этот объект может расширить extendee, в противном случае - false.</returns>
		public bool CanExtend(object extendee)
		{
			Control c = extendee as Control;
			// Only direct children receive the VisibleViewModes property in the designer.
			return c != null && c.Parent == this;
		}

		/// <summary>
		/// Получить режим отображения дочернего элемента управления.
		/// </summary>
		[DisplayName("VisibleViewModes")]
		[Category("Layout")]
		[Editor(typeof(CheckedStringListBox), typeof(UITypeEditor))]
		[TypeConverter(typeof(StringArrayConverter))]
		public string[] GetVisibleViewModes(Control control)
		{
			var item = _controlViewModes.Find(item_ => item_.Control.Equals(control));
			if(item != null)
				return item.ViewModes.ToArray();
			// A control without an entry reports {"None"}, which ChangeViewMode treats as visible
			// in every mode.
			return new string[] { "None" };
		}

		/// <summary>
		/// Установить режим отображения дочернего элемента управления.
		/// </summary>
		public void SetVisibleViewModes(Control control, string[] modes)
		{
			var item = _controlViewModes.Find(item_ => item_.Control.Equals(control));
			if(item != null)
			{
				// Clear and each Add raise ListChanged, so visibility is re-applied after every
				// step; repeated modes are skipped and a control with no entry is left alone.
				item.ViewModes.Clear();
				foreach(var mode in modes)
				{
					if(!item.ViewModes.Contains(mode))
						item.ViewModes.Add(mode);
				}
			}
		}
		#endregion
	}
}
