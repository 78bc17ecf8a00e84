using System.Collections.Generic;
using Solrilor.DataSources;
using Solrilor.ScalarTables.Common;

namespace Solrilor.ScalarTables.ScalarTableB {
	/// <summary>
	/// Saved description of one scalar function; the ID is stored but not taken from the current
	/// state.
	/// </summary>
	public class ScalarFunctionDesc {
		#region Public Variables

		public SFuncID						ID;						// Saved
		public string						Name;					// Saved ← Current
		public string						Abbreviation;			// Saved ← Current
		public string						Unit;					// Saved ← Current
		public int							Cursor1;				// Saved ← Current
		public int							Cursor2;				// Saved ← Current
		public ScalarFunctionParameterDesc	PrimaryTrace;			// Saved ← Current
		public List<ScalarFunctionParameterDesc>	Parameters;		// Saved ← Current

		#endregion
	}

	/// <summary>
	/// Value is untyped, so readers must cast to the type the parameter expects. BaseLine and
	/// Hysteresis follow TraceDescription, where NaN means automatic.
	/// </summary>
	public class ScalarFunctionParameterDesc {
		public string			Name;					// Saved ← Current
		public string			Unit;					// Saved ← Current
		public object			Value;					// Saved ← Current
		public WaveformDescription	WaveformDesc;		// Saved
		public double			BaseLine;				// Saved
		public double			Hysteresis;				// Saved
	}
}
