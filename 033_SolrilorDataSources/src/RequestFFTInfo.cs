/*
 * Carries the parameters of a spectrum request as public fields: DF, the Yf and Yc values, the
 * analog channel mask, name, physical unit, start date, and the FFT weighting window, amplitude
 * scaling and axis mode. The second constructor takes a DisplayAxis and forwards it, cast to int,
 * as the block argument of the first.
 */
using System;

namespace Solrilor.DataSources
{
	[Serializable]
	public class RequestFFTInfo
	{
		public double DF;
		public double Yc;
		public double Yf;
		public int AnalogMask;
		public bool IsDualBlock;
		public string Name;
		public string PhysUnit;
		public FFT.TFFTWeightingWindow WeightingWindow;
		public FFT.FFTAmplitudeScaling AmplitudeScale;
		public TransAsFFTAxisMode FFTYAxisMode;
		public DateTime StartDate;

        /// <summary>
        /// The parameters take yf before yc, the reverse of the field order, so positional callers
        /// must pass them in this order.
        /// </summary>
        public RequestFFTInfo(double df, double yf, double yc, int analogMask, int block, string name, string physUnit, DateTime startDate, FFT.TFFTWeightingWindow WeightingWindow, FFT.FFTAmplitudeScaling AmplitudeScale, TransAsFFTAxisMode FFTYAxisMode)
        {
            DF = df;
            StartDate = startDate;
            PhysUnit = physUnit;
            Name = name;
            Yf = yf;
            Yc = yc;
            AnalogMask = analogMask;
            this.WeightingWindow = WeightingWindow;
            this.AmplitudeScale = AmplitudeScale;
            this.FFTYAxisMode = FFTYAxisMode;
        }

        /// <summary>
        /// The form the formula editor (025) calls for stored spectra, naming the part (amplitude
        /// or phase) instead of the block.
        /// </summary>
        public RequestFFTInfo(double df, double yf, double yc, int analogMask, DisplayAxis axis, string name, string physUnit, DateTime startDate, FFT.TFFTWeightingWindow WeightingWindow, FFT.FFTAmplitudeScaling AmplitudeScale, TransAsFFTAxisMode FFTYAxisMode)
            : this(df, yf, yc, analogMask, (int)axis, name, physUnit, startDate, WeightingWindow, AmplitudeScale, FFTYAxisMode)
        {
        }
	}
}
