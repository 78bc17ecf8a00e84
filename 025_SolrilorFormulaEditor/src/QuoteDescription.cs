/*
 * Holds two quote positions, where -1 means unset.
 */
namespace Solrilor.FormulaEditor
{
	public class QuoteDescription
	{
		#region fields

		private int _Quote0 = -1;
		private int _Quote1 = -1;
		#endregion

		#region constructors

		public QuoteDescription()
		{
		}

		public QuoteDescription(int Quote0, int Quote1)
		{
			_Quote0 = Quote0;
			_Quote1 = Quote1;
		}
		
		#endregion

		#region properties

		public int Quote0
		{
			get { return _Quote0; }
			set { _Quote0 = value; }
		}

		public int Quote1
		{
			get { return _Quote1; }
			set { _Quote1 = value; }
		} 
		
		/// <summary>
		/// True only when both positions are set, so (3, 7) is open but (3, -1) is not.
		/// </summary>
		public bool IsOpenQuote
		{
			get
			{ 
				if (Quote0 == -1 || Quote1 == -1)
				{
					return false;
				}

				return true;
			}
		}

		#endregion
	}
}
