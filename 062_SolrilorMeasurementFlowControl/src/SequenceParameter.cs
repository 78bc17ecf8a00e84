namespace Solrilor.MeasurementFlowControl
{
	/// <summary>
	/// Sequence parameter informations.
	/// </summary>
	public class SequenceParameter
	{
		public SequenceParameter(Constraint constraint)
		{
            Constraint = constraint;
		}

		#region Properties
		
		/// <summary>
		/// <see cref="DataType"/>
		/// </summary>
		public DataType DataType
		{
            get
            {
                // Only string and double constraints map to a data type; any other constraint kind
                // gives DataType.None.
                if (Constraint is StringConstraint)
                {
                    return DataType.String;
                }
                if (Constraint is DoubleConstraint)
                {
                    return DataType.Number;
                }
                return Solrilor.MeasurementFlowControl.DataType.None;               
			}
		}

        /// <summary>
		/// Read/Only value of property Constraint that defines constraints for this parameter.
		/// </summary>
        public Constraint Constraint
        {
            get { return _constraint; }
            private set { _constraint = value; }
        }

		#endregion

		/// <summary>
		/// Validation of parameter.
		/// </summary>
		public bool Validate(string value, bool isOptional)
		{
            // Uses the two-argument Validate overload, which gives no converted value; use
            // SequenceArgument.SetValue to store the converted result.
            return Constraint.Validate(value, isOptional);
		}

		#region Fields

        private Constraint _constraint;


		#endregion
	}
}
