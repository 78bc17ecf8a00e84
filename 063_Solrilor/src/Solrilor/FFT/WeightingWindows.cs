/*
 * Multiplies time samples in place by a weighting window and reports the window's mean and
 * mean-square value as TFFTWindowInfo. A window is either a sum of cosines given by a coefficient
 * array, evaluated with a rotating sine/cosine recurrence, or any function of a position from 0 to
 * 1. Both forms place sample i at (i+0.5)/n, which matches the angle used by WSumCosine.
 * TaylorWinCoeff derives such cosine coefficients for a requested side-lobe level.
 */
using System;
using EvroTo.NumericalLibrary;

namespace Solrilor.FFT
{
    /// <summary>Vereinfachung in der Programmierung des Zugriffs auf die Gewichtungsfenster</summary> 
    static class WeightingWindows
    {
        /// <summary>Delegate zum Aufruf der Fensterfunktionen</summary> 
        public delegate double TFFTWindowFunc(double x);

        /// <summary>
        ///  Iteriert über eine Folge von Maximally flat coefficients (sum of cosine windows).
        /// </summary>
        /// <param name="data">Werte im Zeitbereich</param>
        /// <param name="coeff">Koeffizienten</param>
        /// <returns>Struct TFFTWindowInfo mit Intw und Intw2</returns>
        public static TFFTWindowInfo ApplySumCosineWindow(double[] data, double[] coeff)
        {
            // Weights data in place. coeff must hold at least two entries, because coeff[1] is
            // always read.
            double intw;
            double intw2;
            int j;
            int k;
            int n;
            double x;
            double y;
            double sx;
            double ds;
            n = data.Length;
            // Empty data skips the weighting, but the window info is still returned.
            if (n > 0)
            {
                double dt = 2.0 * Math.PI / n;
                sx = Math.Sin(dt);
                double sh = Math.Sin(0.5 * dt);
                // ds equals cos(dt)-1, written as -2·sin²(dt/2) to avoid the cancellation that
                // cos(dt)-1 suffers for small dt.
                ds = -2.0 * sh * sh;
                // Weighting runs outward from the middle: j walks left, k walks right, and each
                // mirrored pair shares one weight.
                j = n / 2 - 1;
                if ((n & 1) != 0)
                {
                    // ungerade Länge: der mittlere Wert erhält die Summe der Koeffizienten
                    double w = coeff[0];
                    for (int l = 1; l <= coeff.Length - 1; l++)
                        w = w + coeff[l];
                    // For n = 7: j = 2, so the middle index 3 gets the full coefficient sum, and
                    // the first pair (2, 4) starts at angle dt.
                    data[j + 1] = w * data[j + 1];
                    k = j + 2;
                    x = sx;
                    y = ds + 1.0;
                }
                else
                {
                    // For n = 8 there is no middle sample: pair (3, 4) starts at dt/2 and the edge
                    // ends at 3.5·dt = 7π/8.
                    k = j + 1;
                    x = Math.Sin(dt / 2.0);
                    y = Math.Cos(dt / 2.0);
                }
                // Winkel wird je Schritt per Additionstheorem um dt weitergedreht
                for (; j >= 0; j--, k++)
                {
                    // s and c start at sin θ and cos θ for this pair. Each inner step applies
                    // angle addition to reach cos(lθ) for coefficient l.
                    double s = x;
                    double c = y;
                    double w = coeff[0] + coeff[1] * c;
                    for (int l = 2; l <= coeff.Length - 1; l++)
                    {
                        double t = c * y - s * x;
                        s = c * x + s * y;
                        c = t;
                        w = w + coeff[l] * c;
                    }
                    data[j] = w * data[j];
                    data[k] = w * data[k];
                    // Rotates (x, y) by dt for the next pair, using sx = sin(dt) and ds =
                    // cos(dt)-1.
                    double x2 = y * ds - x * sx + y;
                    x = y * sx + x * ds + x;
                    y = x2;
                }
            }
            // The mean and mean square come from the coefficients, not the samples: a0 and a0²
            // plus half the sum of the other squared coefficients. Hann {0.5, 0.5} gives 0.5 and
            // 0.375.
            intw = coeff[0];
            intw2 = 0;
            for (j = 1; j <= coeff.Length - 1; j++)
                intw2 = intw2 + coeff[j] * coeff[j];
            intw2 = coeff[0] * coeff[0] + intw2 / 2.0;
            return new TFFTWindowInfo(intw, intw2);
        }

        /// <summary>
        /// Sum-of-cosines window function
        /// </summary>
        /// <param name="coeff">window function coefficient of order k</param>
        /// <param name="x">parameter 0 .. 1</param>
        /// <returns></returns>
        public static double WSumCosine(double[] coeff, double x)
        {
            double result;
            double s;
            double c;
            double w;
            double th;
            double u;
            // x = 0.5 gives θ = 0 and the sum of all coefficients. x = 0 or 1 gives θ = ±π, the
            // alternating sum, which is 0 for Hann.
            th = Math.PI * (2 * x - 1);
            s = Math.Sin(th);
            c = Math.Cos(th);
            u = s;
            w = c;
            result = coeff[0] + coeff[1] * w;
            for (int i = 2; i <= coeff.Length - 1; i++)
            {
                // Angle addition advances w to cos(iθ) without calling Cos again.
                th = w * c - u * s;
                u = w * s + u * c;
                w = th;
                result = result + coeff[i] * w;
            }
            return result;
        }

        /// <summary>
        /// Multiplies each sample by winFunc at its midpoint position and accumulates the mean and
        /// mean square. For a triangle with n = 4 the weights are 0.25, 0.75, 0.75, 0.25, giving
        /// 0.5 and 0.3125.
        /// </summary>
        public static TFFTWindowInfo ApplyWindow(double[] data, WeightingWindows.TFFTWindowFunc winFunc)
        {
            double intw = 0.0;
            double intw2 = 0.0;
            int dataLength = data.Length;
            if (dataLength > 0)
            {
                double Dx = 1.0 / dataLength;
                for (int i = 0; i <= dataLength -1; i++)
                {
                    double Y = winFunc(((i + 0.5)) * Dx);
                    data[i] = data[i] * Y;
                    intw = intw + Y;
                    intw2 = intw2 + Y * Y;
                }
            }
            // Empty data reports the neutral info (1, 1) instead of dividing by zero.
            if (dataLength == 0)
                return new TFFTWindowInfo(1.0, 1.0);
            else
                return new TFFTWindowInfo(intw / dataLength, intw2 / dataLength);
        }

        /// <summary>coeffHann</summary>
        public static readonly double[] wCoeffHann = new double[] { 0.5, 0.5 };
        /// <summary>coeffHamming</summary>
        public static readonly double[] wCoeffHamming = new double[] { 0.54, 0.46 };
        /// <summary>coeffBlackman</summary>
        public static readonly double[] wCoeffBlackman = new double[] { 0.42, 0.5, 0.08 };

        /// <summary> Blackman–Nuttall window </summary> 
        public static readonly double[] wCoeffNuttall = new double[] { 0.355768, 0.487396, 0.144232, 0.012604 };
        /// <summary>coeffFlatTop2</summary>
        public static readonly double[] wCoeffFlatTop2 = new double[] { 0.28235, 0.52105, 0.19659 };
        /// <summary>coeffFlatTop3</summary>
        public static readonly double[] wCoeffFlatTop3 = new double[] { 0.241096, 0.460841, 0.255381, 0.041872 };
        /// <summary>coeffFlatTop4</summary>
        public static readonly double[] wCoeffFlatTop4 = new double[] { 0.209671, 0.407331, 0.281225, 0.092669, 0.009104 };
        /// <summary>coeffTaylor60</summary>
        public static readonly double[]  wCoeffTaylor60 = new double[] { 0.46979160648, 0.4897086008, 0.040543436437, 0.00046498453306, -0.00089292984937,
		0.00063096192603, -0.00039727029523, 0.00023660292287, -0.00013197019847, 6.6200331699E-5,
		-2.7248084479E-5, 7.0249981132E-6}; // [11..0]	
        /// <summary>coeffTaylor80</summary>
        public static readonly double[]  wCoeffTaylor80 = new double[] { 0.40987520229, 0.49726668004, 0.091629538934, 0.0011747429958, 2.8285040313E-5, 6.6896112991E-5,
		-8.0865998033E-5, 7.0758365573E-5, -5.6300382963E-5, 4.2878214708E-5, -3.1677796476E-5, 2.2686692688E-5,
		-1.5592228864E-5, 1.005086136E-5, -5.7617932293E-6, 2.4786542281E-6 }; // [15..0]

        #region Multi-term windows

        /// <summary>
        /// Returns the very first modification of the Dolph-Chebyshev window function coefficients.
        /// </summary>
        /// <param name="sideLobedB">Side lobe attenuation</param>
        /// <param name="numCoeff">Number of coefficients</param>
        /// <returns>Coefficients</returns>
        public static double[] TaylorWinCoeff(double sideLobedB, int numCoeff)
        {
            double[] winCoeff = new double[numCoeff];
            sideLobedB = Math.Abs(sideLobedB);
            // a shrinks exponentially as the requested side-lobe attenuation grows; the sign of
            // sideLobedB is ignored.
            double a = Math.Exp(-0.11512925465 * sideLobedB);
            // Log(1/a + √(1/a² - 1)) is acosh(1/a), so sigma = acosh(1/a)/π.
            double sigma = Math.Log(1 / a + Math.Sqrt(1 / a * (1 / a) - 1)) / Math.PI;
            double sp = Math.Sqrt(numCoeff * numCoeff / (sigma * sigma + (numCoeff - 0.5) * (numCoeff - 0.5)));
            // Index 0 starts at 1 before normalization. With numCoeff = 1 the loop is skipped and
            // the result is {1}.
            winCoeff[0] = 1.0;
            double sum = 1.0;
            for (int k = 1; k <= numCoeff - 1; k++)
            {
                double t = 1.0;
                for (int m = 1; m <= numCoeff - 1; m++)
                    t = t * (1 - k / sp * (k / sp) / (sigma * sigma + (m - 0.5) * (m - 0.5)));
                double den = 1.0;
                for (int m = 1; m <= numCoeff - 1; m++)
                {
                    double fm = k / (double)m;
                    // The factor with m == k is skipped, since it would be zero.
                    if (m != k) den = den * (1 - fm * fm);
                }
                    
                // Odd terms are positive and even terms negative.
                if ((k & 1)!=0) winCoeff[k] = t / den;
                else winCoeff[k] = -t / den; 
                sum = sum + winCoeff[k];
            }
            // Scaling to a coefficient sum of 1 makes the window equal 1 at its centre, where
            // WSumCosine yields the sum of all coefficients.
            sum = 1 / sum;
            for (int k = 0; k <= numCoeff - 1; k++)
                winCoeff[k] = winCoeff[k] * sum;

            return winCoeff;
        }

        #endregion

        #region Triangle- und Welch-Window

        /// <summary>
        /// Dreiecksfenster
        /// </summary>
        /// <param name="x">Parameter</param>
        /// <returns>Triangle window</returns>
        public static double WTriangle(double x)
        {
            // Zero at x = 0 and 1, peak 1 at x = 0.5; x = 0.125 gives 0.25.
            return 1.0 - Math.Abs((2 * x) - 1.0);
        }
        /// <summary>
        /// Welch-Fenster
        /// </summary>
        /// <param name="x">Parameter</param>
        /// <returns>Welch-Window</returns>
        public static double WWelch(double x)
        {
            // A parabola that is zero at both ends; x = 0.25 gives d = -0.5 and a value of 0.75.
            double d = 2.0 * x - 1.0;
            return 1.0 - d * d;
        }

        #endregion
    }
}
