/*
 * Converts between a number and its interpretation with the linear map number * factor + constant
 * and its inverse; a factor of zero makes the inverse return infinity or NaN.
 */
namespace Solrilor.Graph.Scales.NumberInterpretations
{
	using Solrilor.Utils;
	using Solrilor.Graph.Mappings;

	public class ScaledNumberInterpreter : NumberInterpreter
	{
		double factor;
		double constant;

		public ScaledNumberInterpreter(double factor, double constant)
		{
			this.factor = factor;
			this.constant = constant;
		}

		public override double InterpretationToNumber(double interpretation)
		{
			return (interpretation - constant) / factor;
		}

		public override double NumberToInterpretation(double number)
		{
			return number * factor + constant;
		}
	}
}
