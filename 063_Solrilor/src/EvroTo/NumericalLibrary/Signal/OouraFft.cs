using System;

namespace EvroTo.NumericalLibrary.Signal
{
    /// <summary>
    /// Complex FFT of a power-of-2 length, in place on interleaved re/im doubles:
    /// X[k] = sum_j x[j] * exp(isgn * 2 pi i j k / n), not normalised (isgn -1 forward, +1 backward).
    /// </summary>
    public static class OouraFft
    {
        /// <summary>Transforms n2 / 2 complex values starting at a[ofs].</summary>
        /// <param name="n2">Number of doubles, twice the number of complex values.</param>
        public static void cdft(int n2, int isgn, double[] a, int ofs)
        {
            Transform(n2 / 2, isgn, a, ofs, null);
        }

        /// <summary>
        /// Radix-2 decimation in time; twiddle holds cos/sin of 2 pi k / n for k &lt; n / 2, or is
        /// null to compute them here.
        /// </summary>
        internal static void Transform(int n, int isgn, double[] a, int ofs, double[] twiddle)
        {
            // Bit-reversed order first, so the butterflies can work in place.
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j |= bit;
                if (i < j)
                {
                    int p = ofs + 2 * i, q = ofs + 2 * j;
                    double t = a[p]; a[p] = a[q]; a[q] = t;
                    t = a[p + 1]; a[p + 1] = a[q + 1]; a[q + 1] = t;
                }
            }

            for (int len = 2; len <= n; len <<= 1)
            {
                int half = len >> 1;
                int step = n / len;
                for (int k = 0; k < half; k++)
                {
                    double wr, wi;
                    if (twiddle != null)
                    {
                        wr = twiddle[2 * k * step];
                        wi = isgn * twiddle[2 * k * step + 1];
                    }
                    else
                    {
                        double arg = isgn * 2.0 * Math.PI * k / len;
                        wr = Math.Cos(arg);
                        wi = Math.Sin(arg);
                    }
                    for (int i = k; i < n; i += len)
                    {
                        int p = ofs + 2 * i, q = p + 2 * half;
                        double tr = a[q] * wr - a[q + 1] * wi;
                        double ti = a[q] * wi + a[q + 1] * wr;
                        a[q] = a[p] - tr;
                        a[q + 1] = a[p + 1] - ti;
                        a[p] += tr;
                        a[p + 1] += ti;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The transform of <see cref="OouraFft.cdft"/>, keeping the twiddle factors of the last
    /// length for the next call.
    /// </summary>
    public class OouraFftTable
    {
        private double[] _twiddle;

        public void cdft(int n2, int isgn, double[] a, int ofs)
        {
            int n = n2 / 2;
            if (_twiddle == null || _twiddle.Length != n)
            {
                _twiddle = new double[n];
                for (int k = 0; k < n / 2; k++)
                {
                    double arg = 2.0 * Math.PI * k / n;
                    _twiddle[2 * k] = Math.Cos(arg);
                    _twiddle[2 * k + 1] = Math.Sin(arg);
                }
            }
            OouraFft.Transform(n, isgn, a, ofs, _twiddle);
        }
    }
}
