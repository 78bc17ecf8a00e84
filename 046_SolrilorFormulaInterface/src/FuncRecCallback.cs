namespace Solrilor.FormulaInterface
{
	/// <summary>
	/// This class is used with RuntimeV5. 
	/// Instances of this class can be used to receive callback events for
	/// function calls.
	/// </summary>
	/// <see cref="TFuncRec.RegisterFunction"/>
	public class FuncRecCallback
	{
		/// <summary>
		/// Name of the function to call.
		/// </summary>
		public string FunctionName { get; private set; } = "";
		/// <summary>
		/// When set to true the next function call can not be executed until the
		/// handler function returns. When set to false the function call is made 
		/// and the calculation is executed in parallel to the handler function.
		/// </summary>
		public bool BlockFormula { get; private set; } = true;

		/// <summary>
		/// Create a callback.
		/// </summary>
		/// <param name="functionName">Name of the function call</param>
		/// <param name="blockFormula">When set to true the calculation waits for the handler function
		/// to return before executing the next function call. When set to false the next
		/// function is called independent of the handler function.</param>
		public FuncRecCallback(string functionName, bool blockFormula)
		{
			// No check is made on the name, so a null or empty name is stored unchanged.
			// blockFormula is stored only; this type does not wait for the handler or run anything
			// in parallel itself.
			FunctionName = functionName;
			BlockFormula = blockFormula;
		}
	}
}
