/*
 * Turns analog prototype filter sections into digital IIR coefficient sets. Bessel, Butter and
 * Cheby each build an array of APT pairs (a, b), one per prototype factor 1 + a·s + b·s², from a
 * fixed table, a cosine formula or a ripple formula rescaled to a half-power point at 1.
 * CoefFromAPT then maps every pair through a prewarped bilinear transform into an IIRCoef for
 * lowpass, highpass, bandpass or bandstop. Frequencies are in cycles per sample, so they must stay
 * between 0 and 0.5, where tan(π·f) is finite. besselC and besselIx are read-only tables, and Test
 * runs each path with fixed inputs.
 */
using System;
using EvroTo.NumericalLibrary.Analysis;

#pragma warning disable IDE1006 // Naming Styles

namespace Solrilor.SignalProcessing.SignalMath
{
    /// <summary>
    /// One digital section: a holds the numerator taps and b the denominator taps. CoefFromAPT
    /// always sets b[0] to 1. Both arrays have 3 taps, or 5 for band filters built from a
    /// second-order prototype factor.
    /// </summary>
    internal struct IIRCoef
    {
        public readonly DoubleDouble[] a;
        public readonly DoubleDouble[] b;

        /// <summary>
        /// Keeps the given array references themselves, so later writes to those arrays show
        /// through this struct.
        /// </summary>
        public IIRCoef
        (
            DoubleDouble[] a, 
            DoubleDouble[] b
        )
        {
        this.a = a;
        this.b = b;
        }

        /// <summary>
        /// Reads (order + 1) / 2 table sections, so orders 5 and 6 both give 3. Order 0 gives an
        /// empty result, since the loop never runs.
        /// </summary>
        public static IIRCoef[] Bessel
        (
            FilterType filterType,
            double frequency,
            double bandwidth,
            int order
        )
        {
            var apt = new APT[(order + 1) / 2];

            for (int k = 0; k < (apt).Length; k++)
            {
                apt[k] = APT.Bessel(order, k);
            }

            return CoefFromAPT(apt, filterType, frequency, bandwidth);
        }

        public static IIRCoef[] Butter
        (
            FilterType filterType,
            double frequency,
            double bandwidth,
            int order
        )
        {
            var apt = new APT[(order + 1) / 2];

            for (int k = 0; k < (apt).Length; k++)
            {
                apt[k] = APT.Butter(order, k);
            }
            return CoefFromAPT(apt, filterType, frequency, bandwidth);
        }

        /// <summary>
        /// rippleDB is the passband ripple in decibels. APT.Cheby also sets the section count and
        /// the cutoff scaling.
        /// </summary>
        public static IIRCoef[] Cheby
        (
            FilterType filterType,
            double frequency,
            double bandwidth,
            int order,
            double rippleDB
        )
        {
            return CoefFromAPT(APT.Cheby(order, rippleDB), filterType, frequency, bandwidth);

        }

        /// <summary>
        /// Returns one IIRCoef per prototype section, in the same order. A section with b == 0 is
        /// the first-order factor 1 + a·s.
        /// </summary>
        private static IIRCoef[] CoefFromAPT
        (
            APT[] apt,
            FilterType filterType,
            double frequency,
            double bandwidth
        )
        {
            var coefs = new IIRCoef[apt.Length];

            for (int i = 0; i < apt.Length; i++)
            {
                var a = apt[i].a;
                var b = apt[i].b;

                switch (filterType)
                {
                    case FilterType.LowPass:
                        {
                            // Prewarped bilinear constant. For frequency 0.1, tan(0.314) ≈ 0.325,
                            // so c ≈ 3.078.
                            DoubleDouble c = (DoubleDouble)(1.0 / Math.Tan(Math.PI * frequency));
                            // d divides every tap so the first denominator tap is exactly 1. With
                            // a = 1.3617, b = 0.618 and c ≈ 3.078, d ≈ 1/11.045 ≈ 0.0905. Both
                            // numerator and denominator then sum to 4d, which gives unity gain at
                            // DC (z = 1).
                            DoubleDouble d = (DoubleDouble)1 /
                                (1.0 + a * c + b * c * c);
                            // When b is 0, numerator and denominator share the factor (1 + z⁻¹).
                            // That pole and zero at z = -1 cancel, so the three-tap section acts
                            // as first order.
                            coefs[i] = new IIRCoef
                            (
                                new DoubleDouble[] { 1d * d, 2.0 * d, 1d * d },
                                new DoubleDouble[] { (DoubleDouble)1, 2.0 * (1.0 - b * c * c) * d, (1.0 - a * c + b * c * c) * d}
                            );
                            break;
                        }
                    case FilterType.HighPass:
                        {
                            DoubleDouble c = (DoubleDouble)(1.0 / Math.Tan(Math.PI * frequency));
                            // The highpass substitution swaps the roles of b and c², so the
                            // normalizer becomes b + a·c + c². Numerator and denominator, with
                            // alternating signs, both sum to 4c²·d, which gives unity gain at z =
                            // -1.
                            DoubleDouble d = (DoubleDouble)1 /
                                (b + a * c + c * c);
                            var x = c * c * d;
                            coefs[i] = new IIRCoef
                            (
                                new DoubleDouble[] { x, - 2.0 * x, x },
                                new DoubleDouble[] { (DoubleDouble)1, 2.0 * (b - c * c) * d, (b - a * c + c * c) * d}
                            );
                            break;
                        }
                    case FilterType.BandPass:
                        {
                            // Band edges are prewarped separately. e is the warped width and bw
                            // the geometric-mean centre. Frequency 0.1 with bandwidth 0.01 gives
                            // f1 = 0.095, f2 = 0.105, c ≈ 0.308, d ≈ 0.342, e ≈ 0.035 and bw ≈
                            // 0.325. f1 must stay above 0 for Math.Sqrt to get a nonnegative
                            // product.
                            double f1 = frequency - bandwidth / 2;
                            double f2 = frequency + bandwidth / 2;
                            double c = Math.Tan(Math.PI * f1);
                            double d = Math.Tan(Math.PI * f2);
                            double e = d - c;
                            double bw = Math.Sqrt(c * d);

                            DoubleDouble aa = (DoubleDouble)(1.0 / bw);

                            // A first-order factor becomes one biquad with numerator cc·(1 -
                            // z⁻²)/dc, which puts its zeros at z = 1 and z = -1. Dividing by dc
                            // makes the first denominator tap 1.
                            if (b == (DoubleDouble)0)
                            {
                                DoubleDouble bc = bw / e * a;
                                DoubleDouble cc = aa / bc;
                                DoubleDouble dc = 1.0 + aa / bc + aa * aa; 
                                coefs[i] = new IIRCoef
                                (
                                    new DoubleDouble[] { cc / dc, (DoubleDouble)0, -cc / dc},
                                    new DoubleDouble[] { (DoubleDouble)1, 2.0 * (1.0 - aa * aa) / dc, (1.0 - aa / bc + aa * aa) / dc }
                                );
                            }
                            else
                            {
                                // A second-order factor becomes one five-tap section with
                                // numerator ff·(1 - z⁻²)²/gg. The tap polynomials are written in
                                // Horner form in aa, and gg equals the first denominator
                                // polynomial, so that tap is exactly 1.
                                DoubleDouble bb = (DoubleDouble)(e / bw);
                                DoubleDouble cc = a * bb / b;
                                DoubleDouble dd = bb * bb / b;
                                DoubleDouble ee = 2.0 + dd;
                                DoubleDouble ff = dd * aa * aa; 
                                DoubleDouble gg = 1.0 + aa * (cc + aa * (ee + aa * (cc + aa * 1.0)));
                                coefs[i] = new IIRCoef
                                (
                                    new DoubleDouble[] { ff / gg, (DoubleDouble)0, - 2.0 * ff / gg, (DoubleDouble)0, ff / gg },
                                    new DoubleDouble[] { (DoubleDouble)1, (4.0 + aa * (2.0 * cc + aa * (0.0 + aa * (-2.0 * cc + aa * -4.0)))) / gg, (6.0 + aa * (0.0 + aa * (-2.0 * ee + aa * (0.0 + aa * 6.0)))) / gg, (4.0 + aa * (-2.0 * cc + aa * (0.0 + aa * (2.0 * cc + aa * -4.0)))) / gg, (1.0 + aa * (-cc + aa * (ee + aa * (-cc + aa * 1.0)))) / gg }
                                );
                            }
                            break;
                        }
                    case FilterType.BandStop:
                        {
                            // Same prewarped edges, width and centre as the bandpass case.
                            double f1 = frequency - bandwidth / 2;
                            double f2 = frequency + bandwidth / 2;
                            double c = Math.Tan(Math.PI * f1);
                            double d = Math.Tan(Math.PI * f2);
                            double e = d - c;
                            double bw = Math.Sqrt(c * d);
                            DoubleDouble aa = (DoubleDouble)(1.0 / bw);

                            if (b == (DoubleDouble)0)
                            {
                                // Unlike the bandpass case, bc divides by a here. The middle tap
                                // ec/dc appears in both numerator and denominator.
                                DoubleDouble bc = (DoubleDouble)(bw / e) / a;
                                DoubleDouble cc = 1.0 + aa * aa;
                                DoubleDouble dc = 1.0 + aa / bc + aa * aa;
                                DoubleDouble ec = 2.0 * (1.0 - aa * aa) ;
                                coefs[i] = new IIRCoef
                                (
                                    new DoubleDouble[] { cc / dc, ec / dc, cc / dc },
                                    new DoubleDouble[] { (DoubleDouble)1, ec / dc, (1.0 - aa / bc + aa * aa) / dc }
                                );
                            }
                            else
                            {
                                // The numerator taps equal the square of (1 + aa²) + 2(1 -
                                // aa²)·z⁻¹ + (1 + aa²)·z⁻², the first-order bandstop numerator.
                                // That gives a double notch that depends only on aa, not on a or
                                // b.
                                DoubleDouble bb = (DoubleDouble)(e / bw);
                                DoubleDouble cc = a * bb;
                                DoubleDouble dd = 2.0 + bb * bb * b;
                                DoubleDouble ee = 1.0 + aa * (cc + aa * (dd + aa * (cc + aa * 1.0)));
                                coefs[i] = new IIRCoef
                                (
                                    new DoubleDouble[] { (1.0 + aa * (0.0 + aa * (2.0 + aa * (0.0 + aa * 1.0)))) / ee, (4.0 + aa * (0.0 + aa * (0.0 + aa * (0.0 + aa * -4.0)))) / ee, (6.0 + aa * (0.0 + aa * (-4.0 + aa * (0.0 + aa * 6.0)))) / ee, (4.0 + aa * (0.0 + aa * (0.0 + aa * (0.0 + aa * -4.0)))) / ee, (1.0 + aa * (0.0 + aa * (2.0 + aa * (0.0 + aa * 1.0)))) / ee },
                                    new DoubleDouble[] { (DoubleDouble)1, (4.0 + aa * (2.0 * cc + aa * (0.0 + aa * (-2.0 * cc + aa * -4.0)))) / ee, (6.0 + aa * (0.0 + aa * (-2.0 * dd + aa * (0.0 + aa * 6.0)))) / ee, (4.0 + aa * (-2.0 * cc + aa * (0.0 + aa * (2.0 * cc + aa * -4.0)))) / ee, (1.0 + aa * (-cc + aa * (dd + aa * (-cc + aa * 1.0)))) / ee }
                                );
                            }
                            break;
                        }
                    // Any FilterType value other than the four handled ones throws.
                    default: throw new ArgumentOutOfRangeException($"{nameof(filterType)}");
                }

            }

            return coefs;
        }


        /// <summary>
        /// Accepts any value and does nothing with it. Test passes each result here so every
        /// computed value has a use.
        /// </summary>
        private static void NoOpt<T>(T x) { }

        /// <summary>
        /// Calls every APT builder and every CoefFromAPT branch with fixed inputs.
        /// </summary>
        private static void Test() // for AOT compiler
        {
            var s1 = APT.Butter(5, 0);
            var s2 = APT.Butter(5, 1);
            var s3 = APT.Butter(5, 2);
            var s4 = APT.Butter(6, 0);
            var s5 = APT.Butter(6, 1);
            var s6 = APT.Butter(6, 2);

            var s7 = APT.Cheby(5, 3.0);
            var s8 = APT.Cheby(6, 2.0);

            // b is nonzero here, so the band cases take their five-tap branches.
            var s9 = new APT[] { new APT((DoubleDouble)1.3617, (DoubleDouble)0.6180)};
            var s10 = CoefFromAPT(s9, FilterType.LowPass, 0.1, 0.0);
            var s11 = CoefFromAPT(s9, FilterType.HighPass, 0.1, 0.0);
            var s12 = CoefFromAPT(s9, FilterType.BandPass, 0.1, 0.01);
            var s13 = CoefFromAPT(s9, FilterType.BandStop, 0.1, 0.01);

            // b is 0 here, which reaches the first-order band branches.
            var s14 = new APT[] { new APT((DoubleDouble)5.6333776013, (DoubleDouble)0.0) };
            var s15 = CoefFromAPT(s14, FilterType.BandPass, 0.1, 0.01);
            var s16 = CoefFromAPT(s14, FilterType.BandStop, 0.1, 0.01);

            NoOpt(s1);
            NoOpt(s2);
            NoOpt(s3);
            NoOpt(s4);
            NoOpt(s5);
            NoOpt(s6);
            NoOpt(s7);
            NoOpt(s8);
            NoOpt(s10);
            NoOpt(s11);
            NoOpt(s12);
            NoOpt(s13);
            NoOpt(s15);
            NoOpt(s16);
        }
        /// <summary>
        /// Analog prototype factor 1 + a·s + b·s². A b of 0 marks a first-order factor.
        /// </summary>
        private struct APT
        {
            public readonly DoubleDouble a;
            public readonly DoubleDouble b;

            #region Bessel

            /// <summary>
            /// Holds 30 pairs. Each order's sections are stored consecutively at the offsets in
            /// besselIx.
            /// </summary>
            static readonly APT[] besselC = new APT[]{
            new APT( 1.0,  0.0),

            new APT( 1.3617,  0.618), 
            new APT( 0.756,  0.0), 

            new APT( 0.9996,  0.4772),
            new APT( 1.3397,  0.4889),
            new APT( 0.7743,  0.389),

            new APT( 0.6656,  0.0),
            new APT( 1.1402,  0.4128),
            new APT( 0.6216,  0.3245),
            new APT( 1.2217,  0.3887),
            new APT( 0.9686,  0.3505),

            new APT( 0.5131,  0.2756),
            new APT( 0.5937,  0.0),
            new APT( 1.0944,  0.3395),
            new APT( 0.8304,  0.3011),
            new APT( 0.4332,  0.2381),
            new APT( 1.1112,  0.3162),
            new APT( 0.9754,  0.2979),
            new APT( 0.7202,  0.2621),
            new APT( 0.3728,  0.2087),

            new APT( 0.5386,  0.0),
            new APT( 1.0244,  0.2834),
            new APT( 0.871,  0.2636),
            new APT( 0.632,  0.2311),
            new APT( 0.3257,  0.1854),
            new APT( 1.0215,  0.265),
            new APT( 0.9393,  0.2549),
            new APT( 0.7815,  0.2351),
            new APT( 0.5604,  0.2059),
            new APT( 0.2883,  0.1665)
            };

            /// <summary>
            /// Each offset adds the previous order's (order + 1) / 2 sections: +1, +1, +2, +2, +3,
            /// +3, +4, +4, +5. Order 10 therefore reads entries 25 to 29.
            /// </summary>
            static readonly int[] besselIx = new int[] { 0, 1, 2, 4, 6, 9, 12, 16, 20, 25 };

            /// <summary>
            /// besselIx[order - 1] is where that order's sections start in besselC. Order 3 starts at 2
            /// and reads (0.756, 0) and (0.9996, 0.4772). Only orders 1 to 10 have an entry, and
            /// index must stay below (order + 1) / 2.
            /// </summary>
            public static APT Bessel(int order, int index) => besselC[besselIx[order - 1] + index];
            #endregion

            #region Butter
            /// <summary>
            /// For odd orders, index 0 is the real-pole factor (1, 0), and other indices give a =
            /// 2·cos(k·π/order). Order 5 yields a ≈ 1.618 and 0.618.
            /// </summary>
            public static APT Butter(int order, int index)
            {
                if (order % 2 != 0)
                {
                    if (index == 0)
                        return new APT(1.0, 0.0);
                    else
                        return new APT(2 * Math.Cos(index * Math.PI / order), 1.0);
                }
                else
                {
                    // For even orders, pole angles sit halfway between those steps. Order 4 yields
                    // a ≈ 1.848 and 0.765.
                    return new APT(2 * Math.Cos((2 * index + 1) * Math.PI * 0.5 / order), 1.0);
                }
            }
            #endregion

            #region Cheby
            private static DoubleDouble Sqr(DoubleDouble x) => x * x;


            /// <summary>
            /// Multiplies (1 - b·x²)² + (a·x)², the squared magnitude of each factor at s = j·x.
            /// The product is 1 at x = 0 and equals 2 where the combined denominator has risen by 3
            /// dB.
            /// </summary>
            private static DoubleDouble ChebyF(DoubleDouble x,

                DoubleDouble[] aa, DoubleDouble[] bb)
            {
                DoubleDouble s = (DoubleDouble)1;
                for (int k = 0; k < aa.Length; k++)
                {
                    s = s * (Sqr(1.0 - Sqr(x) * bb[k]) + Sqr(x * aa[k]));
                }
                return s;
            }


            public static APT[] Cheby(int order, double rippleDB)
            {
                var aa = new DoubleDouble[(order + 1) / 2];
                var bb = new DoubleDouble[(order + 1) / 2];

                // rippleDB must be above 0 so e is positive and Asinh(1/e) is finite. For 3 dB, r
                // ≈ 1.413 and e ≈ 0.998.
                DoubleDouble r = DoubleDouble.Pow(10, rippleDB / 20);

                DoubleDouble e = DoubleDouble.Sqrt(Sqr(r) - 1);
                DoubleDouble u;
                
                u = DoubleDouble.Asinh(1 / e) / order;
                if (order % 2 != 0)
                {
                    
                    // For odd orders, slot 0 is the first-order factor, with no s² term.
                    bb[0] = 0;
                    aa[0] = 1 / DoubleDouble.Sinh(u);

                    for (int k = 1; k < aa.Length; k++)
                    {
                        // Odd orders use pole angles k·π/order for k from 1, while even orders use
                        // (2k + 1)·π/(2·order).
                        bb[k] = 1 / (Sqr(DoubleDouble.Cosh(u)) - Sqr(DoubleDouble.Cos(k * DoubleDouble.PI / order))); 
                        aa[k] = 2.0 * bb[k] * DoubleDouble.Sinh(u) * DoubleDouble.Cos(k * DoubleDouble.PI / order);
                    }
                }
                else
                {
                    for (int k = 0; k < aa.Length; k++)
                    {
                        bb[k] = 1 / (Sqr(DoubleDouble.Cosh(u)) -
                            Sqr(DoubleDouble.Cos((2 * k + 1) / 2.0 * DoubleDouble.PI / order)));
                        aa[k] = 2.0 * bb[k] * DoubleDouble.Sinh(u) *
                            DoubleDouble.Cos((2 * k + 1) / 2.0 * DoubleDouble.PI / order);
                    }
                }

                // Both bounds start at 1. x1 doubles until the product reaches 2 and x0 halves
                // until it drops to 2, which brackets the half-power point.
                DoubleDouble x0 = (DoubleDouble)1;
                DoubleDouble x1 = (DoubleDouble)1;
                while (ChebyF(x1, aa, bb) < 2.0)
                    x1 *= 2;
                while (ChebyF(x0, aa, bb) > 2.0)
                    x0 /= 2;

                DoubleDouble xMid;
                while (true)
                {
                    // Bisection: a product above 2 means the crossing lies below xMid. The loop
                    // stops once the product is within 1e-10 of 2.
                    xMid = (x0 + x1) / 2.0;
                    var z = ChebyF(xMid, aa, bb) - 2.0;
                    if (DoubleDouble.Abs(z) < 1e-10)
                        break;
                    else if (z > 0)
                        x1 = xMid;
                    else
                        x0 = xMid;
                }

                // Substituting s → xMid·s scales a by xMid and b by xMid². That moves the
                // half-power point from xMid to 1, so the frequency given to CoefFromAPT is the −3
                // dB point.
                APT[] y = new APT[aa.Length];
                for (int i = 0; i < aa.Length; i++)
                    y[i] = new APT(xMid * aa[i], Sqr(xMid) * bb[i]);

                return y;
            }
            #endregion

            public APT(DoubleDouble a, DoubleDouble b)
            {
                this.a = a;
                this.b = b;
            }
        }


    }


}
