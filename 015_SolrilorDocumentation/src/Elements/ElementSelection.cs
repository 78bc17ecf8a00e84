/*
 * Tracks the active element, design panel and paper of a documentation designer, and reports
 * changes to them as events. Setting ActiveElement moves the LocationChanged and SizeChanged
 * forwarding from the old ResizableSelection to the new one. It then works out the active design
 * panel and paper, either from the element's control parents or, for shapes, from the shape's own
 * design panel. Only after that does it raise ActiveElementChanged with the before and after
 * values. Other code raises property, text-selection, location and size events through the public
 * Raise methods. SelectionEventArgs carries the document together with the old and new element.
 */
using System;
using System.Windows.Forms;

using Solrilor.Documentation.Design;

using Solrilor.Documentation.ResizingComponents;
using Solrilor.Documentation.GdiGraphics;

namespace Solrilor.Documentation.Elements {
	public class ElementSelection {
		/// <summary>
		/// While this is true, every ActiveElement assignment is ignored, including the null
		/// assignment made by ClearAllSelections.
		/// </summary>
		private bool _preventChangingActiveElement = false;

		private object _activeElement;
		private PaperControl _activePaper;
		private DesignPanel _activeDesignPanel;

		public ElementSelection() {
		}

		public DesignDocumentation DesignDocumentation { get; internal set; }

		public object ActiveElement {
			get { return _activeElement; }
			set {
				// Assigning the element that is already active does nothing and raises no event.
				// The equality check needs a non-null current element, so assigning null while
				// nothing is active still runs the rest of the setter.
				if ((_activeElement != null && _activeElement.Equals(value)) || this.PreventChangingActiveElement) {
					return;
				}

				object activeBefore = _activeElement;

				// The handlers are unhooked from the previous selection before it is replaced, so
				// it stops forwarding its location and size changes.
				if (_activeElement != null && _activeElement is ResizableSelection) {
					var selection = (ResizableSelection)_activeElement;
					selection.LocationChanged -= new EventHandler(Selection_LocationChanged);
					selection.SizeChanged -= new EventHandler(Selection_SizeChanged);
				}

				_activeElement = value;

				if (_activeElement is ResizableSelection) {
					var selection = (ResizableSelection)_activeElement;
					selection.LocationChanged += new EventHandler(Selection_LocationChanged);
					selection.SizeChanged += new EventHandler(Selection_SizeChanged);
					// Panel and paper are updated only when the parent chain has the expected
					// types; otherwise the previous ones stay active. Their setters raise
					// ActivePanelChanged and ActivePaperChanged before ActiveElementChanged is
					// raised below.
					if (selection.ChildControl.Parent is DesignPanel) {
						var parent = (DesignPanel)selection.ChildControl.Parent;
						ActiveDesignPanel = parent;
						if (parent.Parent is PaperControl) {
							var paperControl = (PaperControl)parent.Parent;
							ActivePaper = paperControl;
						}
					}
				}
				else if (_activeElement is IShape) {
					var graphicsElement = (IShape)_activeElement;
					ActiveDesignPanel = graphicsElement.DesignPanel;
					if (ActiveDesignPanel.Parent is PaperControl) {
						var parent = (PaperControl)ActiveDesignPanel.Parent;
						ActivePaper = parent;
					}
				}

				// The event's sender is the new element, not this selection object.
				RaiseActiveElementChanged(this.DesignDocumentation, activeBefore, _activeElement);
			}
		}

		public PaperControl ActivePaper {
			get { return _activePaper; }
			set {
				// Assigning the same paper again is a no-op. Assigning null while the paper is
				// already null still raises the event.
				if (_activePaper != null && _activePaper.Equals(value)) {
					return;
				}
				_activePaper = value;
				RaiseActivePaperChanged(_activePaper);
			}
		}

		public DesignPanel ActiveDesignPanel {
			get { return _activeDesignPanel; }
			set {
				if (_activeDesignPanel != null && _activeDesignPanel.Equals(value)) {
					return;
				}
				_activeDesignPanel = value;
				RaiseActiveDesignPanelChanged(_activeDesignPanel);
			}
		}

		public bool PreventChangingActiveElement {
			get { return _preventChangingActiveElement; }
			set { _preventChangingActiveElement = value; }
		}

		public event EventHandler ActiveDesignPanelChanged;
		public event EventHandler ActivePaperChanged;
		public event EventHandler<SelectionEventArgs> ActiveElementChanged;
		public event EventHandler ElementPropertyChanged;
		public event EventHandler TextSelectionChanged;
		public event EventHandler SelectionLocationChanged;
		public event EventHandler SelectionSizeChanged;

		/// <summary>
		/// The sender is the new panel, which may be null, rather than this object.
		/// </summary>
		protected void RaiseActiveDesignPanelChanged(DesignPanel activeDesignPanel) {
			var handler = ActiveDesignPanelChanged;
			if (handler != null) {
				handler(activeDesignPanel, EventArgs.Empty);
			}
		}

		protected void RaiseActivePaperChanged(PaperControl activePaper) {
			var handler = this.ActivePaperChanged;
			if (handler != null) {
				handler(activePaper, EventArgs.Empty);
			}
		}

		protected void RaiseActiveElementChanged(DesignDocumentation designDocumentation, object activeElementBefore, object activeElement) {
			var handler = this.ActiveElementChanged;
			if (handler != null) {
				handler(activeElement, new SelectionEventArgs(designDocumentation, activeElementBefore, activeElement));
			}
		}

		public void RaiseElementPropertyChanged(object sender) {
			var handler = this.ElementPropertyChanged;
			if (handler != null) {
				handler(sender, EventArgs.Empty);
			}
		}

		public void RaiseTextSelectionChanged(object sender) {
			var handler = this.TextSelectionChanged;
			if (handler != null) {
				handler(sender, EventArgs.Empty);
			}
		}

		public void RaiseSelectionLocationChanged(object sender) {
			var handler = this.SelectionLocationChanged;
			if (handler != null) {
				handler(sender, EventArgs.Empty);
			}
		}

		public void RaiseSelectionSizeChanged(object sender) {
			var handler = this.SelectionSizeChanged;
			if (handler != null) {
				handler(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Forwards a LocationChanged event from the active ResizableSelection, keeping that
		/// selection as the sender.
		/// </summary>
		private void Selection_LocationChanged(object sender, EventArgs e) {
			RaiseSelectionLocationChanged(sender);
		}

		private void Selection_SizeChanged(object sender, EventArgs e) {
			RaiseSelectionSizeChanged(sender);
		}

		/// <summary>
		/// The panel and paper are cleared first, and each raises its change event. The element is
		/// cleared last, and that step is skipped while PreventChangingActiveElement is set.
		/// </summary>
		public void ClearAllSelections() {
			this.ActiveDesignPanel = null;
			this.ActivePaper = null;
			this.ActiveElement = null;
		}
	}

	/// <summary>
	/// The values are fixed at construction; the setters are private.
	/// </summary>
	public class SelectionEventArgs : EventArgs {
		private object _activeElementBefore;
		private object _activeElement;

		public SelectionEventArgs(DesignDocumentation designDocumentation, object activeElementBefore, object activeElement) {
			this.DesignDocumentation = designDocumentation;
			this.ActiveElementBefore = activeElementBefore;
			this.ActiveElement = activeElement;
		}

		public DesignDocumentation DesignDocumentation { get; }

		public object ActiveElementBefore {
			get { return _activeElementBefore; }
			private set { _activeElementBefore = value; }
		}

		public object ActiveElement {
			get { return _activeElement; }
			private set { _activeElement = value; }
		}
	}

}
