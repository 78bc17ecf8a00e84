
/*
 * Holds one waveform request as public fields: the calculation type, T0 and DT, Yf and Yc, analog
 * and digital masks, block number, trigger time, dual-block flag and waveform ID. Most fields are
 * readonly; IsRighmostSample and WaveformID stay writable, and IsRighmostSample is not set here,
 * so it starts false.
 */
namespace Solrilor.DataSources
{
	public class RequestInfo
	{
		public readonly double T0;
		public readonly double DT;
		public readonly double Yc;
		public readonly double Yf;
		public readonly double TriggerTime;
		public readonly int AnalogMask;
		public readonly int DigitalMask;
		public readonly int BlockNr;
		public readonly bool IsDualBlock;
		public bool IsRighmostSample;
		public readonly CalculationType type;
		public string WaveformID;

		/// <summary>
		/// As in RequestFFTInfo, yf precedes yc here.
		/// </summary>
		public RequestInfo(CalculationType type, double t0, double dt, double yf, double yc, int analogMask, int digitalMask, int blockNr, double triggerTime, bool isDualBlock, string WaveformID)
		{
			this.type = type;
			T0 = t0;
			IsDualBlock = isDualBlock;
			BlockNr = blockNr;
			DT = dt;
			Yf = yf;
			Yc = yc;
			AnalogMask = analogMask;
			DigitalMask = digitalMask;
			this.WaveformID = WaveformID;
			TriggerTime = triggerTime;
		}
	}
}
