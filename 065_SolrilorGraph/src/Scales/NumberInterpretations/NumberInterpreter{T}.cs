using Solrilor.Graph.Mappings;


namespace Solrilor.Graph.Scales.NumberInterpretations
{
	/// <summary>
	/// Provides a base class for number interpreters working with a typed interpretation of numbers.
	/// </summary>
	public abstract class NumberInterpreter<T> : AbstractNumberInterpreter
	{
		/// <summary>
		/// Gets numeric value of interpretation.
		/// </summary>
		/// <param name="interpretation"></param>
		/// <returns></returns>
		public abstract double InterpretationToNumber(T interpretation);

		/// <summary>
		/// Gets interpretation with the given numeric value.
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		public abstract T NumberToInterpretation(double number);
	}
}
