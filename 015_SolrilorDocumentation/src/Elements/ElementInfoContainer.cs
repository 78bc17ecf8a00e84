/*
 * Keeps two lookup tables keyed by UI wrapper objects: one maps waveform displays to their display
 * info, the other maps resizable selections to their resizable info. Callers attach info once per
 * key, read it back, and remove it. Lookups return null for unknown keys. ChooseName scans the
 * identifiers of every registered resizable info to build a name that is unique regardless of
 * case. FinishUpdating walks the registered selections so each child control can finish its
 * pending display-name setup, and for waveform displays also its data-source setup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Solrilor.Documentation.ResizingComponents;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.Utils.Services;

namespace Solrilor.Documentation.Elements {
	public class ElementInfoContainer {
		private Dictionary<WaveformDisplay, WaveformDisplayInfo> _displayContainer = new Dictionary<WaveformDisplay, WaveformDisplayInfo>();
		private Dictionary<ResizableSelection, ResizableInfo> _resizableContainer = new Dictionary<ResizableSelection, ResizableInfo>();

		public ElementInfoContainer() {
		}

		/// <summary>
		/// Copies the keys into a new list on each call, so the returned read-only collection does
		/// not follow later attach or remove calls.
		/// </summary>
		public ReadOnlyCollection<ResizableSelection> ResizableItems {
			get {
				var list = new List<ResizableSelection>();
				var keys = _resizableContainer.Keys;
				foreach (var key in keys) {
					list.Add(key);
				}
				return new ReadOnlyCollection<ResizableSelection>(list);
			}
		}

		/// <summary>
		/// Tries the prefix itself, then "prefix 2", "prefix 3" and so on, returning the first
		/// candidate that no registered info uses when case is ignored. For example, if "Plot" and
		/// "plot 2" are taken, the prefix "Plot" gives "Plot 3". A null or empty prefix becomes
		/// "Misc". Identifiers of every registered info count, including the caller's own if it is
		/// registered.
		/// </summary>
		public string ChooseName(string prefix) {
			if (String.IsNullOrEmpty(prefix)) {
				prefix = "Misc";
			}
			int index = 1;
			string name = prefix;
			while (true) {
				bool contains = false;
				var keys = _resizableContainer.Keys;
				foreach (ResizableSelection key in keys) {
					ResizableInfo resizableInfo = _resizableContainer[key];
					// Infos whose identifier is still null are skipped. Both sides are lowercased
					// before comparing.
					if (resizableInfo.Identifier != null && resizableInfo.Identifier.ToLower().Equals(name.ToLower())) {
						contains = true;
						break;
					}
				}
				if (!contains) {
					return name;
				}
				index++;
				name = prefix + " " + index.ToString();
			}
		}

		/// <summary>
		/// The concrete types are tested before the interface, so a control that matches an earlier
		/// branch is never also handled by the interface branch. Controls that match no branch are
		/// left alone.
		/// </summary>
		public void FinishUpdating() {
			var keys = _resizableContainer.Keys;
			foreach (ResizableSelection key in keys) {
				if (key.ChildControl is WaveformDisplay) {
					WaveformDisplay display = (WaveformDisplay)key.ChildControl;
					display.FinishSetDisplayName();
					display.FinishSetXYDataSources();
				}
				else if (key.ChildControl is ScalarFunctionTable_A) {
					var elem = (ScalarFunctionTable_A)key.ChildControl;
					elem.FinishSetDisplayName();
				}
				else if (key.ChildControl is ScalarFunctionTable_B) {
					var elem = (ScalarFunctionTable_B)key.ChildControl;
					elem.FinishSetDisplayName();
				}
				else if (key.ChildControl is HarmonicsTable) {
					var elem = (HarmonicsTable)key.ChildControl;
					elem.FinishSetDisplayName();
				}
				else if (key.ChildControl is IResizableSelectionElement) {
					var elem = (IResizableSelectionElement)key.ChildControl;
					elem.FinishSetDisplayName();
				}
			}
		}

		/// <summary>
		/// The first attach for a display wins; later attaches for the same key are silently
		/// ignored instead of throwing as Dictionary.Add would.
		/// </summary>
		public void AttachWaveformDisplayInfo(WaveformDisplay display, WaveformDisplayInfo infos) {
			if (_displayContainer.ContainsKey(display)) {
				return;
			}
			_displayContainer.Add(display, infos);
		}

		public void RemoveWaveformDisplayInfo(WaveformDisplay display) {
			_displayContainer.Remove(display);
		}

		public WaveformDisplayInfo GetWaveformDisplayInfo(WaveformDisplay display) {
			if (_displayContainer.ContainsKey(display)) {
				return _displayContainer[display];
			}
			return null;
		}

		/// <summary>
		/// Same first-attach-wins rule as for waveform displays.
		/// </summary>
		public void AttachResizableInfo(ResizableSelection display, ResizableInfo infos) {
			if (_resizableContainer.ContainsKey(display)) {
				return;
			}
			_resizableContainer.Add(display, infos);
		}

		public void RemoveResizableInfo(ResizableSelection selection) {
			_resizableContainer.Remove(selection);
		}

		public ResizableInfo GetResizableInfo(ResizableSelection selection) {
			if (_resizableContainer.ContainsKey(selection)) {
				return _resizableContainer[selection];
			}
			return null;
		}

		/// <summary>
		/// Does a linear search by ChildControl equality and returns the first matching selection,
		/// or null when none matches.
		/// </summary>
		public ResizableSelection GetResizableSelection(System.Windows.Forms.Control childControl) {
			var keys = _resizableContainer.Keys;
			foreach (ResizableSelection key in keys) {
				if (key.ChildControl.Equals(childControl)) {
					return key;
				}
			}
			return null;
		}
	}

}
