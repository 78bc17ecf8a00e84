using System.Collections.Generic;

namespace Solrilor.ScalarTables.ScalarTableB {
	/// <summary>
	/// Layout and content of one table page, tied to a waveform window by WindowName and
	/// ReferenceID.
	/// </summary>
	public class SFTBPageDescription {
		#region Public Variables

		/// <summary>
		/// WindowName is the name of the WaveformWindow
		/// </summary>
		public string						WindowName;					// Saved ← Current
		/// <summary>
		/// ReferenceID matches the WaveformWindow with
		/// its corresponding Graph. 
		/// </summary>
		public string						ReferenceID;				// Saved ← Current

		#endregion

		#region Public Variables

		/// <summary>
		/// Tells whether the columns or rows are the same
		/// length.
		/// </summary>
		public bool							Vertical;					// Saved ← Current
		/// <summary>
		/// Hold the width of each column
		/// </summary>
		public int[]						VerticalColWidth;			// Saved ← Current
		/// <summary>
		/// Holds the height of each row
		/// </summary>
		public int[]						HorizontalRowHeigths;		// Saved ← Current
		/// <summary>
		/// Indicates whether the graph is visible
		/// </summary>
		public bool							IsActive;					// Saved ← Current

		#endregion

		#region Public Vars

		/// <summary>
		/// Holds all of the cell data
		/// </summary>
		public List<CellData>				CellData;					// Saved ← Current

		#endregion
	}
}
