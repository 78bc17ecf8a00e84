/*
 * Carries the nodes selected for a drag; a handler supplies Data and Effects, and Handled is true
 * exactly when Data is non-null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Solrilor.Controls.Table {
	using Nodes;
	public class DragDropDataEventArgs : EventArgs {
		public DragDropDataEventArgs(IList<Node> selectedNodes) {
			SelectedNodes = selectedNodes;
		}
		public bool Handled { get { return Data != null; } }
		public object Data { get; set; }
		public DragDropEffects Effects { get; set; }
		public IList<Node> SelectedNodes { get; }
	}
}
