/*
 * Per-selection metadata holding a unique identifier and a border flag. It gets the shared
 * ElementInfoContainer from the service locator so identifiers can be kept unique across all
 * registered selections. Setting Identifier turns an empty value into "Misc", runs it through
 * ChooseName, copies the result into a waveform display's title, and raises IdentifierChanged.
 */
using System;
using System.Windows.Forms;

using Solrilor.Documentation.Design;

using Solrilor.Documentation.ResizingComponents;
using Solrilor.Plots;
using Solrilor.Utils.Services;

namespace Solrilor.Documentation.Elements {
	public class ResizableInfo {
		private string _identifier;
		private bool _enableBorder;

		private ResizableSelection _selection;
		private ElementInfoContainer _infoContainer;

		public ResizableInfo(ResizableSelection selection, ServiceLocator serviceLocator) {
			_selection = selection;
			// The Identifier setter calls into this container, so it must be available before any
			// identifier is set.
			_infoContainer = (ElementInfoContainer)serviceLocator.GetService(typeof(ElementInfoContainer));
		}

		public ResizableInfo(ResizableSelection selection, bool enableBorder, ServiceLocator serviceLocator)
			: this(selection, serviceLocator) {
			this.EnableBorder = enableBorder;
		}

		public event EventHandler IdentifierChanged;

		protected void RaiseIdentifierChangedEvent() {
			var handler = this.IdentifierChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}

		public string Identifier {
			get { return _identifier; }
			set {
				// Setting an identical value is a no-op. A change of case alone is not: if this
				// info is registered as "Plot", setting "PLOT" finds its own name already taken
				// and yields "PLOT 2".
				if (_identifier != null && _identifier.Equals(value)) {
					return;
				}
				if (String.IsNullOrEmpty(value)) {
					value = "Misc";
				}
				_identifier = _infoContainer.ChooseName(value);
				if (_selection.ChildControl is WaveformDisplay) {
					var display = (WaveformDisplay)_selection.ChildControl;
					display.Title = _identifier;
				}
				this.RaiseIdentifierChangedEvent();
			}
		}

		public bool EnableBorder {
			get { return _enableBorder; }
			set {
				// The child control is refreshed so the border change appears immediately.
				if (_enableBorder == value) {
					return;
				}
				_enableBorder = value;
				this.Selection.ChildControl.Refresh();
			}
		}

		public ResizableSelection Selection { get { return _selection; } }

		public ElementInfoContainer InfoContainer { get { return _infoContainer; } }
	}

}
