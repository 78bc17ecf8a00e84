/*
 * Shows or hides a panel's child controls by the active view mode. Each added child gets a
 * ControlViewMode entry listing the modes in which it stays visible, edited in the designer
 * through the VisibleViewModes extender property. Setting ViewMode, or changing any child's list,
 * runs ChangeViewMode, which sets each child's visibility and tells nested IViewerMode children to
 * update. ViewMode and ViewModes resolve through GetViewerMode to the outermost enclosing viewer,
 * so a tree of nested viewers shares one mode; no repaint follows a mode change here.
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
	/// Реализует панель с возможностью выбора режима отображения ассоциированных элементов управления.
	/// </summary>
	[Designer(typeof(ParentControlDesigner))]
	[ProvideProperty("VisibleViewModes", typeof(Control))]
	public class ViewerPanel : Panel, IExtenderProvider, IViewerMode
	{
		#region Fields

		/// <summary>
		/// Set once in the constructor; it only enables the gray design-time border.
		/// </summary>
		private bool _isDesignMode = false;
		private ViewModeCollection _viewModes = new ViewModeCollection();
		/// <summary>
		/// Local mode; the getter ignores it whenever an enclosing IViewerMode exists.
		/// </summary>
		private string _viewMode = "None";
		private List<ControlViewMode> _controlViewModes = new List<ControlViewMode>();

		#endregion

		#region Constructor

		/// <summary>
		/// Инициализация нового экземпляра класса типа <see cref="ViewerPanel"/>.
		/// </summary>
		public ViewerPanel()
		{
			// No outer spacing when placed inside another layout container.
			this.Margin = new Padding(0);
			 
			this.ControlAdded += _content_ControlAdded;
			this.ControlRemoved += _content_ControlRemoved;
			this.Paint += _content_Paint;

			// Checked in the constructor, so the flag reflects the usage mode at creation time
			// only.
			if(LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				_isDesignMode = true;
		}

		#endregion

		#region Properties & Events

		/// <summary>
		/// Строка с текущим режимом отображения панели и его дочерних элементов управления.
		/// </summary>
		[Browsable(true)]
		[Editor(typeof(StringListBox), typeof(UITypeEditor))]
		public string ViewMode
		{
			get
			{
				// When nested, both the mode and the mode list come from the outermost viewer.
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if(viewerMode.Equals(this))
					return this._viewMode;
				else
					return viewerMode.ViewMode;
			}
			set
			{
				// The root is updated first and re-applies visibility through the whole tree; this
				// panel's field is then updated as well.
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if(!viewerMode.Equals(this))
					viewerMode.ViewMode = value;
				
				if(_viewMode == value)
					return;

				_viewMode = value;

				ChangeViewMode(_viewMode);

				this.RaiseViewModeChangedEvent();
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
				if(viewerMode.Equals(this))
					return this._viewModes;
				else
					return viewerMode.ViewModes;
			}
			set
			{
				var viewerMode = ViewerPanel.GetViewerMode(this);
				if(!viewerMode.Equals(this))
					viewerMode.ViewModes = value;

				if(ReferenceEquals(this._viewModes, value))
					return;

				this._viewModes = value;

				// Each newly assigned collection gets "None", the mode under which every child is
				// shown.
				if(_viewModes != null)
					_viewModes.Add("None");
			}
		}

		/// <summary>
		/// Climbs parents while they implement IViewerMode and returns the topmost one. Example:
		/// viewer C inside viewer B inside viewer A, whose parent is a Form, yields A. Returns null
		/// for null or for a control that is not a viewer.
		/// </summary>
		internal static IViewerMode GetViewerMode(Control control)
		{
			if(control is IViewerMode)
			{
				var result = ViewerPanel.GetViewerMode(control.Parent);
				if(result != null)
					return result;
				return control as IViewerMode;
			}
			return null;
		}

		/// <summary>
		/// Событие, возникающее при изменении активного режима отображения элементов управления.
		/// </summary>
		public event EventHandler ViewModeChanged;

		private void RaiseViewModeChangedEvent()
		{
			if(ViewModeChanged != null)
				ViewModeChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Handlers

		private void _content_ControlAdded(object sender, ControlEventArgs e)
		{
			// Subscribing to the child's list makes later edits re-apply visibility at once; the
			// child is shown until the next ChangeViewMode pass.
			var controlViewMode = new ControlViewMode(e.Control, this.ViewMode);
			_controlViewModes.Add(controlViewMode);
			controlViewMode.ViewModes.ListChanged += ViewModes_ListChanged;
			e.Control.Visible = true;
		}

		private void ViewModes_ListChanged(object sender, ListChangedEventArgs<string> e)
		{
			ChangeViewMode(this.ViewMode);
		}

		private void _content_ControlRemoved(object sender, ControlEventArgs e)
		{
			// Matching is by Equals; detaching the handler stops the removed child's list from
			// triggering updates.
			var item = _controlViewModes.Find(item_ => item_.Control.Equals(e.Control));
			if(item != null)
			{
				item.ViewModes.ListChanged -= ViewModes_ListChanged;
				_controlViewModes.Remove(item);
			}
		}

		private void _content_Paint(object sender, PaintEventArgs e)
		{
			var g = e.Graphics;
			if(_isDesignMode)
			{
				// Width-1 and Height-1 keep the right and bottom edges inside the client area.
				var rect = new Rectangle(0, 0, this.Width-1, this.Height-1);
				g.DrawRectangle(Pens.Gray, rect);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void ChangeViewMode(string viewMode)
		{
			// Layout is suspended so that all visibility changes cause a single layout pass.
			this.SuspendLayout();

			for(int i = 0; i < _controlViewModes.Count; i++)
			{
				var item = _controlViewModes[i];
				// Shown when the mode is "None" in any case, or the child's list has "None" or the
				// mode (case-sensitive). Example: mode "Edit", list {"View"} hides it.
				if(viewMode.Equals("None", StringComparison.OrdinalIgnoreCase) ||
					item.ViewModes.Contains("None") || item.ViewModes.Contains(viewMode))
				{
					item.Control.Visible = true;
				}
				else
				{
					item.Control.Visible = false;
				}

				// Nested viewers re-apply their children using the same root mode.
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
			// A control without an entry yields null here.
			return null;
		}

		/// <summary>
		/// Установить режим отображения дочернего элемента управления.
		/// </summary>
		[TypeConverter(typeof(StringArrayConverter))]
		public void SetVisibleViewModes(Control control, string[] modes)
		{
			var item = _controlViewModes.Find(item_ => item_.Control.Equals(control));
			if(item != null)
			{
				// Clear and each Add raise ListChanged, re-applying visibility after every step;
				// repeated modes are skipped.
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
