using System.Collections.Generic;

namespace Solrilor.MeasurementFlowControl
{
	/// <summary>
	/// One sequence plus additional information about it.
	/// </summary>
	public class SequenceRecord
	{
		/// <summary>
		/// The name is always read live from the wrapped sequence, and the parameter list is stored
		/// by reference, not copied.
		/// </summary>
		public SequenceRecord(AbstractSequence sequence, List<SequenceParameter> parameters)
		{
			_sequenceItem = sequence;
			Parameters = parameters;
		}

		#region Properties
		
		/// <summary>
		/// Name delegated to <see cref="AbstractSequence.Name"/>
		/// </summary>
		public string Name
		{
			get
			{
				return _sequenceItem.Name;
			}
		}

		/// <summary>
		/// Read/Write value of Property Parameters.
		/// </summary>
		public List<SequenceParameter> Parameters
		{
			get { return _parameters; }
			private set { _parameters = value; }
		}

		#endregion
		
		#region Methods
		
		public override string ToString()
		{
			return string.Format("Sequence: {0}", Name);
		}
		#endregion

		#region Fields

		private AbstractSequence _sequenceItem;
		/// <summary>
		/// The initializer is replaced by the constructor argument, so Parameters is null when null
		/// is passed in.
		/// </summary>
		private List<SequenceParameter> _parameters = new List<SequenceParameter>();
		#endregion
	}
}
