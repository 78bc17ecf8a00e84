/*
 * Event data that carries the SingleFormelEditor that was renamed; it can only be set through the
 * constructor.
 */
namespace Solrilor.FormulaEditor
{
	public class RenamedEventArgs : System.EventArgs
	{
		#region Fields
		private SingleFormelEditor _formelEditor;
		#endregion

		public RenamedEventArgs(SingleFormelEditor formelEditor)
		{
			_formelEditor = formelEditor;
		}

		#region properties

		public SingleFormelEditor FormelEditor
		{
			get { return _formelEditor; }
		}
		#endregion
	}
}
