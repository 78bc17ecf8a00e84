/*
 * Immutable magnitude and phase pair; Goertzel fills its phase in degrees.
 */
namespace Solrilor.Mathematic
{
	public struct GoertzelResult
	{
		public double Magnitude
		{
			get;
		}

		public double Phase
		{
			get;
		}

		public GoertzelResult(double magnitude, double phase)
		{
			Magnitude = magnitude;
			Phase = phase;
		}
	}
}
