using System;
using System.Collections.Generic;
using System.Threading;
using Solrilor.FFT;

namespace EvroTo.NumericalLibrary.Signal
{
    /// <summary>
    /// Provides multidimensional fast Fourier transforms (FFTs) and discrete cosine/sine transforms (DCTs/DSTs) of types I-IV, which are all inverses of each other.
    /// </summary>
    public class Fft : IFftProvider
    {

        /// <summary>
        /// The static default instance of <see cref="Fft"/>.
        /// </summary>
        public static readonly Fft Default = new Fft();

        /// <summary>
        /// Computes the one-dimensional complex discrete Fourier transform (FFT) of the sequence <paramref name="complexDataIn"/>.
        /// </summary>
        /// <param name="iSign">
        /// 1 is for backward direction, -1 is for forward direction.
        /// </param>
        /// <param name="n">
        /// The number to complex items in <paramref name="complexDataIn"/> and length of the transform to compute.
        /// </param>
        /// <param name="complexDataIn">
        /// The input complex data.
        /// </param>
        /// <param name="complexDataIn_offset">
        /// An offset from the first item of <paramref name="complexDataIn"/>.
        /// </param>
        /// <param name="complexDataOut">
        /// A buffer receiving the output complex data.
        /// May be the same buffer as <paramref name="complexDataIn"/>, in which case the transform is done in place.
        /// </param>
        /// <param name="complexDataOut_offset">
        /// An offset from the first item of <paramref name="complexDataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="complexDataIn"/> or <paramref name="complexDataOut"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when any buffer, including the input buffer, contains a data range that lies outside the buffer, or
        /// if <paramref name="complexDataIn"/> and <paramref name="complexDataOut"/> are the same, but specify an overlapping data range.</exception>
        public void FftComplex(int iSign, int n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            if (complexDataIn == null)
            {
                throw new ArgumentNullException("complexDataIn");
            }
            if (complexDataOut == null)
            {
                throw new ArgumentNullException("complexDataOut");
            }
            // Complex data is interleaved re/im pairs, so n complex items span 2n doubles. For n =
            // 5 the range is 10 doubles.
            int nData = n * 2;
            if (complexDataIn_offset < 0 || (complexDataIn_offset + nData) > complexDataIn.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (complexDataOut_offset < 0 || (complexDataOut_offset + nData) > complexDataOut.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (iSign != 1 && iSign != -1)
            {
                throw new ArgumentOutOfRangeException("iSign", ResFFT.Only1Or1AreAllowed);
            }
            // Identical offsets are allowed and mean an in-place transform. Any other start within
            // nData doubles on either side would overlap the input range and is rejected.
            if (complexDataIn == complexDataOut
                && complexDataIn_offset != complexDataOut_offset
                && complexDataOut_offset < complexDataIn_offset + nData
                && complexDataOut_offset > complexDataIn_offset - nData)
            {
                throw new ArgumentException(ResFFT.TheInputAndOutputDataRangeMustNotOverlap);
            }
            FftComplexImpl(iSign, n, complexDataIn, complexDataIn_offset, complexDataOut, complexDataOut_offset);
        }

        /// <summary>
        /// Takes an array of n complex numbers and creates an array of 2n complex numbers containing the conjugate of the original complex numbers in reverse order appended to
        /// the original numbers.
        /// </summary>
        /// <param name="length">
        /// Length of the original array. The length of the output array is twice <paramref name="length"/>.
        /// </param>
        /// <param name="complexData">
        /// The original complex data.
        /// </param>
        /// <returns>
        /// The input data with conjugates appended.
        /// </returns>
        public double[] AddSymmetryToComplexArray(int length, double[] complexData)
        {
            // A zero length yields an empty array before complexData is touched, so a null array
            // is accepted in this case.
            if (length == 0)
            {
                return new double[0];
            }

            List<double> outData = new List<double>(length * 2);
            outData.AddRange(complexData);

            // An extra zero is inserted at index 1, which shifts every original value after the
            // first one position to the right. The mirrored loops below read from this shifted
            // list.
            outData.Insert(1, 0.0);


            int index = length;
            // Odd and even lengths mirror different numbers of pairs. The even branch first
            // appends a single zero and stops its loop one pair earlier.
            if (length % 2 != 0)
            {
                for (int n = length + 1; n < length * 2; n += 2)
                {
                    // The loop walks index downward by 2 over the shifted data, appending each
                    // pair with its second value negated, which is the conjugate in the appended
                    // half.
                    outData.Add(outData[index - 1]);
                    outData.Add(-outData[index]);
                    index -= 2;
                }
            }
            else
            {
                index = length - 1;

                outData.Add(0.0);

                for (var n = length + 1; n < length * 2 - 1; n += 2)
                {
                    outData.Add(outData[index - 1]);
                    outData.Add(-outData[index]);
                    index -= 2;
                }
            }
            return outData.ToArray();
        }

        /// <summary>
        /// Reverses the operation of <see cref="AddSymmetryToComplexArray"/>.
        /// </summary>
        /// <param name="complexData">
        /// The data with complex symmetry.
        /// </param>
        /// <returns>
        /// The data with symmetry removed.
        /// </returns>
        public double[] RemoveSymmetryOfComplexArray(double[] complexData)
        {
            if (complexData == null || complexData.Length == 0)
            {
                return new double[0];
            }

            List<double> outData = new List<double>();
            outData.AddRange(complexData);

            // Everything from index Length/2 + 1 to the end is dropped, working from the back so
            // earlier indices stay valid. The zero that AddSymmetryToComplexArray inserted at
            // index 1 is removed afterwards.
            for (int n = complexData.Length / 2 + 1, index = complexData.Length - 1; index >= n; index--)
            {
                outData.RemoveAt(index);
            }
            outData.RemoveAt(1);

            return outData.ToArray();
        }

        /// <summary>
        /// Computes the one-dimensional real discrete Fourier transform (FFT) of the sequence <paramref name="data"/>.
        /// </summary>
        /// <param name="iSign">
        /// 1 is for backward direction, -1 is for forward direction.
        /// </param>
        /// <param name="n">
        /// The number to real items of <paramref name="data"/> and length of the transform to compute.
        /// </param>
        /// <param name="data">
        /// The input real data, replaced by the output complex data in packed format.
        /// </param>
        /// <param name="data_offset">
        /// An offset from the first item of <paramref name="data"/>.
        /// </param>
        /// <remarks>
        /// <note>
        /// The buffer receiving the output data must have enough space for n+2 elements (i.e., the buffer must be <code>(nmax/2+1)*2</code> elements large
        /// (where <c>nmax = Math.Max(n, n+2)</c>).
        /// </note>
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="data"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the data range of <paramref name="data"/> lies outside the array.</exception>
        public void FftRealInPlacePacked(int iSign, int n, double[] data, int data_offset)
        {
            // A zero length returns before the null check, so n == 0 with a null buffer does not
            // throw.
            if (n == 0)
            {
                return;
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Only n elements are checked here, even though the packed output described in the
            // remarks may need more room than the input range.
            if (data_offset < 0 || (data_offset + n) > data.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (iSign != 1 && iSign != -1)
            {
                throw new ArgumentOutOfRangeException("iSign", ResFFT.Only1Or1AreAllowed);
            }

            FftRealInPlacePackedImpl(iSign, n, data, data_offset);
        }

        /// <summary>
        /// Computes the one-dimensional forward real discrete Fourier transform (FFT) of the sequence <paramref name="realDataIn"/>.
        /// </summary>
        /// <param name="n">
        /// The number of real items of <paramref name="realDataIn"/> and length of the transform to compute.
        /// </param>
        /// <param name="realDataIn">
        /// The input real data.
        /// </param>
        /// <param name="realDataIn_offset">
        /// An offset from the first item of <paramref name="realDataIn"/>.
        /// </param>
        /// <param name="complexDataOut">
        /// A buffer receiving the output complex data.
        /// </param>
        /// <param name="complexDataOut_offset">
        /// An offset from the first item of <paramref name="complexDataOut"/>.
        /// </param>
        /// <remarks>
        /// <note>
        /// The buffer receiving the output data must have enough space for n+2 elements (i.e., the buffer must be <code>(nmax/2+1)*2</code> elements large
        /// (where <c>nmax = Math.Max(n, n+2)</c>).
        /// </note>
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="realDataIn"/> or <paramref name="complexDataOut"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when any buffer, including the input buffer, contains a data range that lies outside the buffer, or
        /// if <paramref name="realDataIn"/> and <paramref name="complexDataOut"/> are the same, but specify an overlapping data range.</exception>
        public void FftRealForward(int n, double[] realDataIn, int realDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            if (n == 0)
            {
                return;
            }
            if (realDataIn == null)
            {
                throw new ArgumentNullException("realDataIn");
            }
            if (complexDataOut == null)
            {
                throw new ArgumentNullException("complexDataOut");
            }

            // The half spectrum of n real points holds n/2 + 1 complex values. For n = 6 that is 4
            // values, or 8 doubles; for n = 5 it is 3 values, or 6 doubles.
            int nOut = (n / 2 + 1) * 2;
            if (realDataIn_offset < 0 || (realDataIn_offset + n) > realDataIn.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (complexDataOut_offset < 0 || (complexDataOut_offset + nOut) > complexDataOut.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            // Here the overlap test compares the two ranges by their own lengths, n for the input
            // and nOut for the output, because the lengths differ.
            if (realDataIn == complexDataOut
                && realDataIn_offset != complexDataOut_offset
                && complexDataOut_offset < realDataIn_offset + n
                && complexDataOut_offset + nOut > realDataIn_offset)
            {
                throw new ArgumentException(ResFFT.TheInputAndOutputDataRangeMustNotOverlap);
            }

            FftRealForwardImpl(n, realDataIn, realDataIn_offset, complexDataOut, complexDataOut_offset);
        }

        /// <summary>
        /// Computes the one-dimensional real discrete Fourier transform (FFT) of the sequence <paramref name="complexDataIn"/>.
        /// </summary>
        /// <param name="n">
        /// The number of real items of <paramref name="realDataOut"/> and length of the transform to compute.
        /// </param>
        /// <param name="complexDataIn">
        /// The input complex data.
        /// </param>
        /// <param name="complexDataIn_offset">
        /// An offset from the first item of <paramref name="complexDataIn"/>.
        /// </param>
        /// <param name="realDataOut">
        /// A buffer receiving the output real data.
        /// </param>
        /// <param name="realDataOut_offset">
        /// An offset from the first item of <paramref name="realDataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="complexDataIn"/> or <paramref name="realDataOut"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when any buffer, including the input buffer, contains a data range that lies outside the buffer, or
        /// if <paramref name="complexDataIn"/> and <paramref name="realDataOut"/> are the same, but specify an overlapping data range.</exception>
        public void FftRealBackward(int n, double[] complexDataIn, int complexDataIn_offset, double[] realDataOut, int realDataOut_offset)
        {
            if (n == 0)
            {
                return;
            }
            if (complexDataIn == null)
            {
                throw new ArgumentNullException("complexDataIn");
            }
            if (realDataOut == null)
            {
                throw new ArgumentNullException("realDataOut");
            }

            // The input half spectrum has the same size nOut has in FftRealForward, (n/2 + 1) * 2
            // doubles.
            int nIn = (n / 2 + 1) * 2;
            if (complexDataIn_offset < 0 || (complexDataIn_offset + nIn) > complexDataIn.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (realDataOut_offset < 0 || (realDataOut_offset + n) > realDataOut.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (complexDataIn == realDataOut
                && complexDataIn_offset != realDataOut_offset
                && realDataOut_offset < complexDataIn_offset + nIn
                && realDataOut_offset + n > complexDataIn_offset)
            {
                throw new ArgumentException(ResFFT.TheInputAndOutputDataRangeMustNotOverlap);
            }


            FftRealBackwardImpl(n, complexDataIn, complexDataIn_offset, realDataOut, realDataOut_offset);
        }

        /// <summary>
        /// Computes the one-dimensional discrete cosince transform (DCT) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DCT to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="dataIn"/> or <paramref name="dataOut"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when any buffer, including the input buffer, contains a data range that lies outside the buffer, or
        /// if <paramref name="dataIn"/> and <paramref name="dataOut"/> are the same, but specify an overlapping data range.</exception>
        public void Dct(int type, int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (dataIn == null)
            {
                throw new ArgumentNullException("dataIn");
            }
            if (dataOut == null)
            {
                throw new ArgumentNullException("dataOut");
            }
            if (dataIn_offset < 0 || (dataIn_offset + n) > dataIn.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (dataOut_offset < 0 || (dataOut_offset + n) > dataOut.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (type < 1 || type > 4)
            {
                throw new ArgumentOutOfRangeException("type", ResFFT.OnlyDCTTypeIIIIIIAndIVAreSupported);
            }
            // The overlap test mirrors the one in FftComplex, with n real items instead of 2n
            // doubles.
            if (dataIn == dataOut && dataIn_offset != dataOut_offset
                && dataOut_offset < dataIn_offset + n && dataOut_offset > dataIn_offset - n)
            {
                throw new ArgumentException(ResFFT.TheInputAndOutputDataRangeMustNotOverlap);
            }
            // DCT-I needs at least two points. An empty request returns quietly, while n == 1
            // throws.
            if (type == 1 && n < 2)
            {
                if (n == 0)
                {
                    return;
                }

                throw new ArgumentException(ResFFT.NMustBe2);
            }

            switch (type)
            {
                case 1: Dct1Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
                case 2: Dct2Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
                case 3: Dct3Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
                case 4: Dct4Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete sine transform (DST) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DST to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="dataIn"/> or <paramref name="dataOut"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when any buffer, including the input buffer, contains a data range that lies outside the buffer, or
        /// if <paramref name="dataIn"/> and <paramref name="dataOut"/> are the same, but specify an overlapping data range.</exception>
        public void Dst(int type, int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (dataIn == null)
            {
                throw new ArgumentNullException("dataIn");
            }
            if (dataOut == null)
            {
                throw new ArgumentNullException("dataOut");
            }
            if (dataIn_offset < 0 || (dataIn_offset + n) > dataIn.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (dataOut_offset < 0 || (dataOut_offset + n) > dataOut.Length)
            {
                throw new ArgumentException(ResFFT.SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray);
            }
            if (type < 1 || type > 4)
            {
                throw new ArgumentOutOfRangeException("type", ResFFT.OnlyDSTTypeIIIIIIAndIVAreSupported);
            }
            if (dataIn == dataOut && dataIn_offset != dataOut_offset
                && dataOut_offset < dataIn_offset + n && dataOut_offset > dataIn_offset - n)
            {
                throw new ArgumentException(ResFFT.TheInputAndOutputDataRangeMustNotOverlap);
            }

            switch (type)
            {
                case 1: Dst1Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
                case 2: Dst2Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
                case 3: Dst3Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
                case 4: Dst4Impl(n, dataIn, dataIn_offset, dataOut, dataOut_offset); break;
            }
        }

        /// <summary>
        /// Computes the one-dimensional complex discrete Fourier transform (FFT) of the sequence <paramref name="complexDataIn"/>.
        /// </summary>
        /// <param name="iSign">
        /// 1 is for backward direction, -1 is for forward direction.
        /// </param>
        /// <param name="n">
        /// The number to complex items in <paramref name="complexDataIn"/> and length of the transform to compute.
        /// </param>
        /// <param name="complexDataIn">
        /// The input complex data.
        /// </param>
        /// <param name="complexDataIn_offset">
        /// An offset from the first item of <paramref name="complexDataIn"/>.
        /// </param>
        /// <param name="complexDataOut">
        /// A buffer receiving the output complex data.
        /// May be the same buffer as <paramref name="complexDataIn"/>, in which case the transform is done in place.
        /// </param>
        /// <param name="complexDataOut_offset">
        /// An offset from the first item of <paramref name="complexDataOut"/>.
        /// </param>
        protected virtual void FftComplexImpl(int iSign, int n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            // Lengths 0 and 1 are handled directly. Length 1 is a plain copy of one complex value,
            // and length 0 writes nothing.
            if (n <= 1)
            {
                if (n > 0)
                {
                    complexDataOut[complexDataOut_offset] = complexDataIn[complexDataIn_offset];
                    complexDataOut[complexDataOut_offset + 1] = complexDataIn[complexDataIn_offset + 1];
                }
            }
            else if (IsPowerOf2(n))
            {
                Power2Fft(iSign, n, complexDataIn, complexDataIn_offset, complexDataOut, complexDataOut_offset);
            }
            else
            {
                ChirpFft(iSign, n, complexDataIn, complexDataIn_offset, complexDataOut, complexDataOut_offset);
            }
        }

        /// <summary>
        /// Computes the one-dimensional real discrete Fourier transform (FFT) of the sequence <paramref name="data"/>.
        /// </summary>
        /// <param name="iSign">
        /// 1 is for backward direction, -1 is for forward direction.
        /// </param>
        /// <param name="n">
        /// The number to real items of <paramref name="data"/> and length of the transform to compute.
        /// </param>
        /// <param name="data">
        /// The input real data, replaced by the output complex data in packed format.
        /// </param>
        /// <param name="data_offset">
        /// An offset from the first item of <paramref name="data"/>.
        /// </param>
        /// <remarks>
        /// <note>
        /// The buffer receiving the output data must have enough space for n+2 elements (i.e., the buffer must be <code>(nmax/2+1)*2</code> elements large
        /// (where <c>nmax = Math.Max(n, n+2)</c>).
        /// </note>
        /// </remarks>
        protected virtual void FftRealInPlacePackedImpl(int iSign, int n, double[] data, int data_offset)
        {
            // iSign == -1 selects the forward packed real transform. Note that the even branch
            // then calls the complex routine with +1, so the two sign conventions are opposite
            // here.
            if (iSign == -1)
            {
                if (n < 2)
                {
                    return;
                }
                else if (IsEven(n))
                {
                    // For even n, the n reals are treated as n/2 complex values and transformed in
                    // place. The interleave step then separates out the real spectrum.
                    FftComplexImpl(1, n / 2, data, data_offset, data, data_offset);
                    RealFftInterleaveInPlace(1, n, data, data_offset);
                }
                else
                {
                    // For odd n, the input is widened into a complex buffer with zero imaginary
                    // parts and a full complex FFT is run. The result is then packed back into n
                    // slots.
                    double[] tmp = new double[2 * n];
                    for (var i = 0; i < n; ++i)
                    {
                        tmp[2 * i] = data[data_offset + i];
                    }
                    FftComplexImpl(-1, n, tmp, 0, tmp, 0);

                    // The packed layout is tmp[0], the DC real part, followed by the values from
                    // tmp[2] onward. The imaginary part of DC, which is zero, is left out so that
                    // n slots suffice.
                    data[data_offset] = tmp[0];
                    for (var i = 1; i < n; ++i)
                    {
                        data[data_offset + i] = tmp[i + 1];
                    }
                }
            }
            else
            {
                if (n < 2)
                {
                    return;
                }
                else if (IsEven(n))
                {
                    // The inverse order undoes the forward steps: first de-interleave, then run
                    // the half-length complex FFT.
                    RealFftInterleaveInPlace(-1, n, data, data_offset);
                    FftComplexImpl(-1, n / 2, data, data_offset, data, data_offset);
                }
                else
                {
                    // The packed half spectrum is expanded into a full Hermitian spectrum by
                    // writing each value at i and its conjugate at n-i. Only the real parts of the
                    // inverse are then kept.
                    double[] tmp = new double[2 * n];
                    tmp[0] = data[data_offset];
                    for (var i = 1; i <= n / 2; ++i)
                    {
                        tmp[2 * i] = data[data_offset + 2 * i - 1];
                        tmp[2 * i + 1] = data[data_offset + 2 * i];
                        tmp[2 * (n - i)] = data[data_offset + 2 * i - 1];
                        tmp[2 * (n - i) + 1] = -data[data_offset + 2 * i];
                    }
                    FftComplexImpl(1, n, tmp, 0, tmp, 0);
                    for (var i = 0; i < n; ++i)
                    {
                        data[data_offset + i] = tmp[2 * i];
                    }
                }
            }
        }




        /// <summary>
        /// Computes the one-dimensional forward real discrete Fourier transform (FFT) of the sequence <paramref name="realDataIn"/>.
        /// </summary>
        /// <param name="n">
        /// The number of real items of <paramref name="realDataIn"/> and length of the transform to compute.
        /// </param>
        /// <param name="realDataIn">
        /// The input real data.
        /// </param>
        /// <param name="realDataIn_offset">
        /// An offset from the first item of <paramref name="realDataIn"/>.
        /// </param>
        /// <param name="complexDataOut">
        /// A buffer receiving the output complex data.
        /// </param>
        /// <param name="complexDataOut_offset">
        /// An offset from the first item of <paramref name="complexDataOut"/>.
        /// </param>
        /// <remarks>
        /// <note>
        /// The buffer receiving the output data must have enough space for n+2 elements (i.e., the buffer must be <code>(nmax/2+1)*2</code> elements large
        /// (where <c>nmax = Math.Max(n, n+2)</c>).
        /// </note>
        /// </remarks>
        protected virtual void FftRealForwardImpl(int n, double[] dataIn, int dataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            if (n < 2)
            {
                if (n == 1)
                {
                    complexDataOut[complexDataOut_offset] = dataIn[dataIn_offset];
                    complexDataOut[complexDataOut_offset + 1] = 0;
                }
            }
            else if (IsEven(n))
            {
                // tmp holds the n/2 complex results, which is n doubles. The interleave then
                // writes (n/2 + 1) complex values straight to the output.
                double[] tmp = new double[n];
                FftComplex(1, n / 2, dataIn, dataIn_offset, tmp, 0);
                RealFftInterleaveOutOfPlace(1, n, tmp, 0, complexDataOut, complexDataOut_offset);
            }
            else
            {
                double[] tmp = new double[2 * n];
                for (var i = 0; i < n; ++i)
                {
                    tmp[2 * i] = dataIn[dataIn_offset + i];
                }
                // This goes through the public FftComplex, so argument checks run again on the
                // temporary buffer.
                FftComplex(-1, n, tmp, 0, tmp, 0);

                for (var i = 0; i <= n / 2; ++i)
                {
                    complexDataOut[complexDataOut_offset + 2 * i] = tmp[2 * i];
                    complexDataOut[complexDataOut_offset + 2 * i + 1] = tmp[2 * i + 1];
                }
                // The imaginary part of DC is zeroed explicitly, because rounding in the chirp
                // path can leave a tiny nonzero value there.
                complexDataOut[complexDataOut_offset + 1] = 0;
            }
        }

        /// <summary>
        /// Computes the one-dimensional real discrete Fourier transform (FFT) of the sequence <paramref name="complexDataIn"/>.
        /// </summary>
        /// <param name="n">
        /// The number of real items of <paramref name="realDataOut"/> and length of the transform to compute.
        /// </param>
        /// <param name="complexDataIn">
        /// The input complex data.
        /// </param>
        /// <param name="complexDataIn_offset">
        /// An offset from the first item of <paramref name="complexDataIn"/>.
        /// </param>
        /// <param name="realDataOut">
        /// A buffer receiving the output real data.
        /// </param>
        /// <param name="realDataOut_offset">
        /// An offset from the first item of <paramref name="realDataOut"/>.
        /// </param>
        protected virtual void FftRealBackwardImpl(int n, double[] complexDataIn, int complexDataIn_offset, double[] dataOut, int dataOut_offset)
        {
            // n == 1 is odd, so it takes the else branch: the loop does nothing and the single
            // output is the real DC value.
            if (IsEven(n))
            {
                RealFftInterleaveOutOfPlace(-1, n, complexDataIn, complexDataIn_offset, dataOut, dataOut_offset);
                // In the even case dataOut receives n doubles, which act as the n/2 complex values
                // for the in-place inverse.
                FftComplex(-1, n / 2, dataOut, dataOut_offset, dataOut, dataOut_offset);
            }
            else
            {
                double[] tmp = new double[2 * n];
                tmp[0] = complexDataIn[complexDataIn_offset];
                for (var i = 1; i <= n / 2; ++i)
                {
                    tmp[2 * i] = complexDataIn[complexDataIn_offset + 2 * i];
                    tmp[2 * i + 1] = complexDataIn[complexDataIn_offset + 2 * i + 1];
                    tmp[2 * (n - i)] = complexDataIn[complexDataIn_offset + 2 * i];
                    tmp[2 * (n - i) + 1] = -complexDataIn[complexDataIn_offset + 2 * i + 1];
                }
                FftComplex(1, n, tmp, 0, tmp, 0);

                for (var i = 0; i < n; ++i)
                {
                    dataOut[dataOut_offset + i] = tmp[2 * i];
                }
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete cosince transform (DCT) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DCT to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dct1Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n < 2)
            {
                throw new ArgumentException(ResFFT.NMustBe2);
            }

            if (n < 4)
            {
                if (n == 2)
                {
                    double sum = 0.5 * (dataIn[dataIn_offset] + dataIn[dataIn_offset + 1]);
                    dataOut[dataOut_offset + 1] = 0.5 * (dataIn[dataIn_offset] - dataIn[dataIn_offset + 1]);
                    dataOut[dataOut_offset] = sum;
                }
                else
                {
                    double t0 = 0.5 * (dataIn[dataIn_offset] + dataIn[dataIn_offset + 2]);
                    double t1 = 0.5 * (dataIn[dataIn_offset] - dataIn[dataIn_offset + 2]);
                    dataOut[dataOut_offset] = t0 + dataIn[dataIn_offset + 1];
                    dataOut[dataOut_offset + 2] = t0 - dataIn[dataIn_offset + 1];
                    dataOut[dataOut_offset + 1] = t1;
                }
            }
            else
            {
                // Mirroring the input about both ends gives an even sequence of length 2n - 2. For
                // n = 4 that is 6 values: x0 x1 x2 x3 x2 x1.
                int nTmp = 2 * n - 2;
                double[] tmp = new double[nTmp];
                tmp[0] = dataIn[dataIn_offset];
                for (var i = 1; i < n; ++i)
                {
                    tmp[i] = dataIn[dataIn_offset + i];
                    tmp[2 * n - 2 - i] = dataIn[dataIn_offset + i];
                }

                FftRealInPlacePackedImpl(-1, tmp.Length, tmp, 0);

                dataOut[dataOut_offset] = 0.5 * tmp[0];
                for (var i = 1; i < n; ++i)
                {
                    // Odd packed slots hold the real parts of bins 1 to n-1, since slot 2i-1 is
                    // the real part of bin i. The final 0.5 compensates for the doubled mirrored
                    // length.
                    dataOut[dataOut_offset + i] = 0.5 * tmp[2 * i - 1];
                }
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete cosince transform (DCT) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DCT to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dct2Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n < 2)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset];
                }
            }
            else
            {
                double[] tmp = new double[n];

                // Evens are placed at the front and odds in reverse at the back. For n = 5: tmp =
                // x0 x2 x4 x3 x1.
                for (var i = 0; i < n / 2; ++i)
                {
                    tmp[i] = dataIn[dataIn_offset + 2 * i];
                    tmp[n - 1 - i] = dataIn[dataIn_offset + 2 * i + 1];
                }
                if ((n & 1) != 0) // Ooura: n % 2 == 1
                {
                    tmp[n / 2] = dataIn[dataIn_offset + n - 1];
                }

                FftRealInPlacePackedImpl(-1, tmp.Length, tmp, 0);

                dataOut[dataOut_offset] = tmp[0];
                // theta is half the angular step, and yr/yi start at cos(theta)/sin(theta). wi and
                // xr drive a stable trig recurrence of the form y *= e^{i theta}, with the update
                // written as an increment to limit rounding error.
                double theta = 0.5 * Math.PI / n; // Ooura: 0.25 * Math.PI / n;
                double wr = Math.Sin(0.5 * theta);
                double wi = -2.0 * wr * wr;
                double xr = Math.Sin(theta);
                double yr = wi + 1.0;
                double yi = xr;
                for (var i = 1; i < n / 2; ++i)
                {
                    dataOut[dataOut_offset + i] = tmp[2 * i - 1] * yr + tmp[2 * i] * yi;
                    dataOut[dataOut_offset + n - i] = tmp[2 * i - 1] * yi - tmp[2 * i] * yr;
                    // The recurrence drifts as errors accumulate. Every 64 steps it is reseeded
                    // from exact cos/sin of (i+1)*theta.
                    if (i % 64 == 0) // Every 64 iterations reset the values
                    {
                        yr = Math.Cos((i + 1) * theta);
                        yi = Math.Sin((i + 1) * theta);
                    }
                    else // Compute the next values
                    {
                        double tmp2 = yr;
                        yr += tmp2 * wi - yi * xr;
                        yi += yi * wi + tmp2 * xr;
                    }
                }
                if ((n & 1) != 0) // Ooura: n % 2 == 1
                {
                    // For odd n, the middle bin pair sits at packed slots n-2 and n-1. For even n,
                    // only the Nyquist real value at slot n-1 exists.
                    dataOut[dataOut_offset + n / 2] = tmp[n - 2] * yr + tmp[n - 1] * yi;
                    dataOut[dataOut_offset + n / 2 + 1] = tmp[n - 2] * yi - tmp[n - 1] * yr;
                }
                else
                {
                    dataOut[dataOut_offset + n / 2] = tmp[n - 1] * yr;
                }
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete cosince transform (DCT) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DCT to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dct3Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n < 2)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset] * 0.5;
                }
            }
            else
            {
                double theta = 0.5 * Math.PI / n; // Ooura: 0.25 * Math.PI / n;
                double wr = Math.Sin(0.5 * theta);
                double wi = -2.0 * wr * wr;
                double xr = Math.Sin(theta);
                double yr = wi + 1.0;
                double yi = xr;
                var tmp = new double[n];
                tmp[0] = dataIn[dataIn_offset];
                for (var i = 1; i < n / 2; ++i)
                {
                    // The pre-twiddle builds the packed spectrum that the inverse real FFT below
                    // expects. The 2*i < n guard keeps the imaginary slot in range.
                    tmp[2 * i - 1] = dataIn[dataIn_offset + i] * yr + dataIn[dataIn_offset + n - i] * yi;
                    if (2 * i < n)
                    {
                        tmp[2 * i] = dataIn[dataIn_offset + i] * yi - dataIn[dataIn_offset + n - i] * yr;
                    }
                    if (i % 64 == 0) // Every 64 steps reset the values
                    {
                        yr = Math.Cos((i + 1) * theta);
                        yi = Math.Sin((i + 1) * theta);
                    }
                    else // Compute the new values
                    {
                        double tmpr = yr;
                        yr += tmpr * wi - yi * xr;
                        yi += yi * wi + tmpr * xr;
                    }
                }
                if ((n & 1) != 0) // Ooura: n % 2 == 1
                {
                    int idx = n / 2;
                    tmp[n - 2] = dataIn[dataIn_offset + idx] * yr + dataIn[dataIn_offset + n - idx] * yi;
                    tmp[n - 1] = dataIn[dataIn_offset + idx] * yi - dataIn[dataIn_offset + n - idx] * yr;
                }
                else
                {
                    // For even n, the Nyquist slot is scaled by sqrt(2), which balances the 0.5
                    // applied after the FFT.
                    tmp[n - 1] = dataIn[dataIn_offset + n / 2] * Math.Sqrt(2.0);
                }

                FftRealInPlacePackedImpl(1, tmp.Length, tmp, 0);

                // This undoes the even/odd reordering used in Dct2Impl: tmp[i] goes to position
                // 2i, and tmp[n-1-i] goes to position 2i+1.
                for (var i = 0; i < n / 2; ++i)
                {
                    dataOut[dataOut_offset + 2 * i] = 0.5 * tmp[i];
                    dataOut[dataOut_offset + 2 * i + 1] = 0.5 * tmp[n - 1 - i];
                }
                if ((n & 1) != 0) // Ooura: n % 2 == 1
                {
                    dataOut[dataOut_offset + n - 1] = 0.5 * tmp[n / 2];
                }
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete cosince transform (DCT) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DCT to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dct4Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n <= 2)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset] * Math.Sqrt(0.5);
                }
                else if (n == 2)
                {
                    // With theta = pi/8, this is the closed form of the 2-point DCT-IV, using
                    // cos(pi/8) and cos(3pi/8).
                    double theta = 0.125 * Math.PI;
                    double wr = Math.Cos(theta);
                    double wi = Math.Cos(3 * theta);
                    double xr = dataIn[dataIn_offset];
                    double xi = dataIn[dataIn_offset + 1];
                    dataOut[dataOut_offset] = xr * wr + xi * wi;
                    dataOut[dataOut_offset + 1] = xr * wi - xi * wr;
                }
            }
            else if (IsEven(n))
            {
                Dct4Even(n, dataIn, dataIn_offset, dataOut, dataOut_offset);
            }
            else
            {
                Dct4Odd(n, dataIn, dataIn_offset, dataOut, dataOut_offset);
            }
        }

        private void Dct4Odd(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            // Odd-length DCT-IV is reduced to a length-n real FFT. Inputs are gathered at step 4
            // with sign flips, and the index k wraps through the mirrored periods 0..4n of the
            // extended sequence.
            double[] tmp = new double[n];
            int j = 0;
            int idx = dataIn_offset;
            int m = n / 2;
            int k = m;
            for (; k < n; k += 4, ++j)
            {
                tmp[j] = dataIn[idx + k];
            }
            idx = dataIn_offset + 2 * n - 1;
            for (; k < 2 * n; k += 4, ++j)
            {
                tmp[j] = -dataIn[idx - k];
            }
            idx = dataIn_offset - 2 * n;
            for (; k < 3 * n; k += 4, ++j)
            {
                tmp[j] = -dataIn[idx + k];
            }
            idx = dataIn_offset + 4 * n - 1;
            for (; k < 4 * n; k += 4, ++j)
            {
                tmp[j] = dataIn[idx - k];
            }
            idx = dataIn_offset - 4 * n;
            // Once k has passed 4n, the remaining entries are taken from the next period, offset
            // by -4n.
            for (; j < n; k += 4, ++j)
            {
                tmp[j] = dataIn[idx + k];
            }

            // This is the public checked entry point, so n and the tmp bounds are validated again.
            FftRealInPlacePacked(-1, n, tmp, 0);

            // We move the ops here to compensate for the missing 1/sqrt(2) factor
            double osqrt2 = 1.0 / Math.Sqrt(2.0);
            j = m;
            dataOut[dataOut_offset + j] = tmp[0] * osqrt2;
            // The sign of the middle output depends on bit 1 of m + 1, following the
            // quarter-period pattern of the gather above.
            if ((j + 1 & 2) != 0)
            {
                dataOut[dataOut_offset + j  ] = -dataOut[dataOut_offset + j];
            }
            int jm = 1;
            for (k = 1; k <= m; k += 2, ++jm)
            {
                var x = tmp[2 * k - 1];
                var y = tmp[2 * k];
                if ((jm & 1) == 0)
                {
                    x = -x;
                }
                if ((jm + 1 & 2) == 0)
                {
                    x = -x;
                    y = -y;
                }
                dataOut[dataOut_offset + jm - 1] = (x + y) * osqrt2;
                int jmm = n - jm;
                if ((jmm - m & 1) != 0)
                {
                    dataOut[dataOut_offset + jmm] = -(x - y) * osqrt2;
                }
                else
                {
                    dataOut[dataOut_offset + jmm] = (x - y) * osqrt2;
                }
            }
            // k has overshot m by one step. It is pulled back to the last odd value at or below m
            // before the descending half.
            k--;
            if (k > m)
            {
                k -= 2;
            }
            while (k > 0)
            {
                var x = tmp[2 * k - 1];
                var y = tmp[2 * k];
                if ((jm & 1) != 0)
                {
                    x = -x;
                }
                if ((jm + 1 & 2) != 0)
                {
                    x = -x;
                    y = -y;
                }
                dataOut[dataOut_offset + jm - 1] = (x + y) * osqrt2;
                int jmm = n - jm;
                if ((jmm - m & 1) != 0)
                {
                    dataOut[dataOut_offset + jmm] = -(x - y) * osqrt2;
                }
                else
                {
                    dataOut[dataOut_offset + jmm] = (x - y) * osqrt2;
                }
                k -= 2;
                jm++;
            }
        }

        private void Dct4Even(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            double[] tmp = new double[n];
            // Inputs are folded into sums and differences of neighbouring pairs. The ends are
            // doubled so that the DCT-III below, with its 0.5 scaling, lands on the same
            // magnitude.
            tmp[0] = dataIn[dataIn_offset] * 2;
            tmp[n / 2] = dataIn[dataIn_offset + n - 1] * 2;
            for (var k = 1; k < n / 2; ++k)
            {
                int kk = dataIn_offset + 2 * k;
                tmp[n - k] = dataIn[kk - 1] - dataIn[kk];
                tmp[k] = dataIn[kk - 1] + dataIn[kk];
            }

            // Dct3Impl2 works on two interleaved half-length DCT-III problems at once, in the
            // halves data[0..n/2) and data[n/2..n).
            Dct3Impl2(tmp);

            for (var k = n / 2 + 1; k < n; k += 2)
            {
                tmp[k] = -tmp[k];
            }

            // Permute

            for (int k = n / 2, j = n - 1; k < j; ++k, --j)
            {
                double tmpd = tmp[k];
                tmp[k] = tmp[j];
                tmp[j] = tmpd;
            }

            double theta = 0.5 * Math.PI / n; // Ooura: 0.25 * Math.PI / n;
            double wr = Math.Sin(0.5 * theta);
            double wi = -2.0 * wr * wr;
            double xr = Math.Sin(theta);
            // theta is halved again so the output rotation uses the odd multiples (2k+1)*theta.
            // The reseed therefore uses (2k+3)*theta.
            theta *= 0.5;
            var sin_theta = Math.Sin(theta);
            var cos_theta = Math.Cos(theta);
            for (var k = 0; k < n / 2; ++k)
            {
                dataOut[dataOut_offset + k] = tmp[k] * cos_theta + tmp[n - 1 - k] * sin_theta;
                dataOut[dataOut_offset + n - 1 - k] = tmp[k] * sin_theta - tmp[n - 1 - k] * cos_theta;
                if (k % 64 == 0)
                {
                    cos_theta = Math.Cos((2 * k + 3) * theta);
                    sin_theta = Math.Sin((2 * k + 3) * theta);
                }
                else
                {
                    double sos_theta_tmp = cos_theta;
                    cos_theta = cos_theta * wi - sin_theta * xr + cos_theta;
                    sin_theta = sin_theta * wi + sos_theta_tmp * xr + sin_theta;
                }
            }
        }

        // Auxillary function for DCT-IV. Workaround to create the same results as Ooura's DCT-IV is using DCT-III.
        private void Dct3Impl2(double[] data)
        {
            // n here is half the array length. Both halves are packed into one complex FFT of
            // length n, with the first half as real parts and the second half as imaginary parts.
            int n = data.Length / 2;
            double theta = 0.5 * Math.PI / n; // Ooura: 0.25 * Math.PI / n;
            double wr = Math.Sin(0.5 * theta);
            double wi = -2.0 * wr * wr;
            double xr = Math.Sin(theta);
            double yr = wi + 1.0;
            double yi = xr;
            double[] tmp = new double[2 * n];
            tmp[0] = data[0];
            tmp[1] = data[n];
            for (var i = 1; i < n / 2; ++i)
            {
                double di1 = data[i] * yr + data[n - i] * yi;
                double di2 = data[n + i] * yi - data[n + n - i] * yr;
                tmp[2 * i + 0] = di1 - di2;
                tmp[2 * (n - i) + 0] = di1 + di2;
                di1 = data[n + i] * yr + data[n + n - i] * yi;
                di2 = data[i] * yi - data[n - i] * yr;
                tmp[2 * i + 1] = di1 + di2;
                tmp[2 * (n - i) + 1] = di1 - di2;
                if (i % 64 == 0)
                {
                    yr = Math.Cos((i + 1) * theta);
                    yi = Math.Sin((i + 1) * theta);
                }
                else
                {
                    double tmpi = yr;
                    yr += tmpi * wi - yi * xr;
                    yi += yi * wi + tmpi * xr;
                }
            }
            if ((n & 1) != 0)// Ooura: n % 2 == 1
            {
                int i = n / 2;
                double di1 = data[i] * yr + data[n - i] * yi;
                double di2 = data[i] * yi - data[n - i] * yr;
                double di3 = data[n + i] * yr + data[n + n - i] * yi;
                double di4 = data[n + i] * yi - data[n + n - i] * yr;
                tmp[n - 1] = di1 - di4;
                tmp[n + 0] = di2 + di3;
                tmp[n + 1] = di1 + di4;
                tmp[n + 2] = -di2 + di3;
            }
            else
            {
                // The middle element of each half is scaled by sqrt(2), which balances the 0.5
                // output scaling as in Dct3Impl.
                tmp[n + 0] = data[n / 2] * Math.Sqrt(2.0);
                tmp[n + 1] = data[n + n / 2] * Math.Sqrt(2.0);
            }

            FftComplex(1, n, tmp, 0, tmp, 0);
            var j = 2 * n - 2;
            // Even outputs come from the front of the spectrum and odd outputs from the back, read
            // via j - i. This separates the two packed transforms.
            for (var i = 0; i < n - 1; i += 2)
            {
                data[i + 0] = tmp[i + 0] * 0.5;
                data[i + 1] = tmp[j - i] * 0.5;
                data[n + i + 0] = tmp[i + 1] * 0.5;
                data[n + i + 1] = tmp[j - i + 1] * 0.5;
            }
            if ((n & 1) != 0)// Ooura: n % 2 == 1
            {
                data[n - 1] = tmp[n - 1] * 0.5;
                data[n + n - 1] = tmp[n] * 0.5;
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete sine transform (DST) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DST to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dst1Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            // n == 2 uses the closed form with sin(pi/3) = sqrt(3)/2.
            if (n < 3)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset];
                }
                if (n == 2)
                {
                    double k = Math.Sqrt(3.0) / 2.0;
                    double sum = k * (dataIn[dataIn_offset] + dataIn[dataIn_offset + 1]);
                    dataOut[dataOut_offset + 1] = k * (dataIn[dataIn_offset] - dataIn[dataIn_offset + 1]);
                    dataOut[dataOut_offset] = sum;
                }
            }
            else
            {
                // An odd extension of length 2n + 2 is built: zero, x, zero, -x reversed. For n =
                // 3 it is 0 x0 x1 x2 0 -x2 -x1 -x0.
                double[] tmp = new double[2 * n + 2];
                for (var i = 0; i < n; ++i)
                {
                    tmp[i + 1] = dataIn[dataIn_offset + i];
                    tmp[2 * n + 1 - i] = -dataIn[dataIn_offset + i];
                }
                FftRealInPlacePackedImpl(-1, tmp.Length, tmp, 0);
                for (var i = 0; i < n; ++i)
                {
                    // In packed layout the imaginary part of bin i+1 is at slot 2i+2. The -0.5
                    // accounts for the sign and the doubled length.
                    dataOut[dataOut_offset + i] = -0.5 * tmp[2 * i + 2];
                }
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete sine transform (DST) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DST to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dst2Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n < 2)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset];
                }
            }
            else
            {
                // A DST is computed as a DCT of the sign-alternated input, followed by reversing
                // the output. This runs in place on dataOut, so dataIn is read only by CopyDst.
                CopyDst(n, dataIn, dataIn_offset, dataOut, dataOut_offset);
                Dct2Impl(n, dataOut, dataOut_offset, dataOut, dataOut_offset);
                Reverse(n, dataOut, dataOut_offset);
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete sine transform (DST) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DST to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dst3Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n < 2)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset] * 0.5;
                }
            }
            else
            {
                // For DST-III the order is the reverse of DST-II: reverse first, then apply the
                // DCT-III, then alternate the signs.
                ReverseCopy(n, dataIn, dataIn_offset, dataOut, dataOut_offset);
                Dct3Impl(n, dataOut, dataOut_offset, dataOut, dataOut_offset);
                CopyDst(n, dataOut, dataOut_offset, dataOut, dataOut_offset);
            }
        }

        /// <summary>
        /// Computes the one-dimensional discrete sine transform (DST) of the real sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DST to compute.
        /// </param>
        /// <param name="n">
        /// The number of items in <paramref name="dataIn"/> and <paramref name="dataOut"/> and the length of the transform to compute.
        /// </param>
        /// <param name="dataIn">
        /// The real input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// The real output data.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the firs item of <paramref name="dataOut"/>.
        /// </param>
        protected virtual void Dst4Impl(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n < 2)
            {
                if (n == 1)
                {
                    dataOut[dataOut_offset] = dataIn[dataIn_offset] * Math.Sqrt(0.5);
                }
            }
            else
            {
                CopyDst(n, dataIn, dataIn_offset, dataOut, dataOut_offset);
                Dct4Impl(n, dataOut, dataOut_offset, dataOut, dataOut_offset);
                Reverse(n, dataOut, dataOut_offset);
            }
        }

        /// <summary>
        /// Returns true if <paramref name="n"/> is a power of 2.
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        protected static bool IsPowerOf2(int n)
        {
            // This also returns true for 0 and for int.MinValue. FftComplexImpl only calls it when
            // n > 1.
            return (n & (n - 1)) == 0;
        }

        /// <summary>
        /// Returns true is <paramref name="n"/> is an even number.
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        protected static bool IsEven(int n)
        {
            return (n & 0x1) == 0;
        }

        private static void CopyDst(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            // When the source and target are the same range, only the odd slots need their sign
            // flipped. Otherwise even slots are copied and odd slots are negated.
            if (dataIn == dataOut && dataIn_offset == dataOut_offset)
            {
                for (var i = 1; i < n; i += 2)
                {
                    dataIn[dataIn_offset + i] = -dataIn[dataIn_offset + i];
                }
            }
            else
            {
                for (var i = 0; i < n - 1; i += 2)
                {
                    dataOut[dataOut_offset + i + 0] = dataIn[dataIn_offset + i + 0];
                    dataOut[dataOut_offset + i + 1] = -dataIn[dataIn_offset + i + 1];
                }
                if (!IsEven(n))
                {
                    dataOut[dataOut_offset + n - 1] = dataIn[dataIn_offset + n - 1];
                }
            }
        }

        private static void ReverseCopy(int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (dataIn == dataOut && dataIn_offset == dataOut_offset)
            {
                Reverse(n, dataIn, dataIn_offset);
            }
            else
            {
                for (var i = 0; i < n; ++i)
                {
                    dataOut[dataOut_offset + n - 1 - i] = dataIn[dataIn_offset + i];
                }
            }
        }

        private static void Reverse(int n, double[] data, int data_ofs)
        {
            for (int i = 0, j = n - 1; j > i; i++, j--)
            {
                var tmp = data[data_ofs + i];
                data[data_ofs + i] = data[data_ofs + j];
                data[data_ofs + j] = tmp;
            }
        }

        private bool SetUseTables(bool useTables)
        {
            bool useTables_old = this.useTables;
            this.useTables = useTables;

            // Turning tables off drops both caches, so the next transform rebuilds or skips them.
            if (!useTables)
            {
                this.fftTbl = null;
                this.sinCosTbl = null;
            }

            return useTables_old;
        }

        private void Power2Fft(int iSign, int n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            bool isSame = complexDataIn == complexDataOut && complexDataIn_offset == complexDataOut_offset;
            if (!isSame)
            {
                for (var i = 0; i < 2 * n; ++i)
                {
                    complexDataOut[complexDataOut_offset + i] = complexDataIn[complexDataIn_offset + i];
                }
            }
            if (this.useTables)
            {
                if (this.fftTbl == null)
                {
                    this.fftTbl = new OouraFftTable();
                }
                // The length passed here is in doubles, 2n, not in complex items. The table object
                // is created lazily and reused while useTables stays on.
                this.fftTbl.cdft(2 * n, iSign, complexDataOut, complexDataOut_offset);
            }
            else
            {
                OouraFft.cdft(2 * n, iSign, complexDataOut, complexDataOut_offset);
            }
        }

        private void ChirpFft(int iSign, int n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            if (n <= 1)
            {
                return;
            }

            // The padded length must be at least 2n - 1, so the linear convolution does not wrap.
            // For n = 5 the padded length is 16.
            int n2 = (int)IntegerFunctions.NextPowerOf2(2 * n - 1);
            try
            {
                double[] in2 = new double[2 * n2];
                double[] out2 = new double[2 * n2];

                // The chirp table depends only on n. It is rebuilt whenever its length does not
                // match 2n.
                if (sinCosTbl == null || sinCosTbl.Length != 2 * n)
                {
                    sinCosTbl = new double[2 * n];

                    sinCosTbl[0] = 1;
                    sinCosTbl[1] = 0;

                    double theta = Math.PI / n;
                    int mod2n = 2 * n;
                    long base_k = 0;
                    if ((n & 1) == 0) // Ooura: n % 2 == 0
                    {
                        for (var k = 2; k <= n; k += 2)
                        {
                            // base_k accumulates k^2 mod 2n by adding consecutive odd numbers,
                            // which avoids both overflow and large arguments to cos/sin. For n = 4
                            // the values are 1 and 4, giving angles pi/4 and pi.
                            base_k += k - 1;
                            if (base_k >= mod2n)
                            {
                                base_k -= mod2n;
                            }

                            double arg = theta * base_k;
                            double ck = Math.Cos(arg);
                            double sk = Math.Sin(arg);
                            sinCosTbl[k] = ck;
                            sinCosTbl[k + 1] = sk;
                            sinCosTbl[mod2n - k + 0] = ck;
                            sinCosTbl[mod2n - k + 1] = sk;
                        }
                    }
                    else
                    {
                        for (var k = 2; k < n; k += 2)
                        {
                            base_k += k - 1;
                            if (base_k >= mod2n)
                            {
                                base_k -= mod2n;
                            }

                            double arg = theta * base_k;
                            double ck = Math.Cos(arg);
                            double sk = Math.Sin(arg);
                            sinCosTbl[k] = ck;
                            sinCosTbl[k + 1] = sk;
                            // For odd n the mirrored half takes the opposite sign, because the
                            // chirp's periodicity differs from the even case.
                            sinCosTbl[mod2n - k + 0] = -ck;
                            sinCosTbl[mod2n - k + 1] = -sk;
                        }
                    }
                }

                int j = 2 * (n - 1);

                for (var i = 0; i < 2 * n; i += 2)
                {
                    double c = sinCosTbl[i];
                    // The chirp sign follows iSign, so one table serves both directions.
                    double s = sinCosTbl[i + 1] * iSign;
                    in2[i + 0] = complexDataIn[complexDataIn_offset + i] * c - complexDataIn[complexDataIn_offset + i + 1] * s;
                    in2[i + 1] = complexDataIn[complexDataIn_offset + i] * s + complexDataIn[complexDataIn_offset + i + 1] * c;

                    // The conjugate chirp is placed symmetrically around index j = 2(n-1), so that
                    // the circular convolution lines up with the output read from j onward.
                    out2[j + i + 0] = c;
                    out2[j + i + 1] = -s;
                    out2[j - i + 0] = c;
                    out2[j - i + 1] = -s;
                }
                Power2Fft(-1, n2, in2, 0, in2, 0);
                Power2Fft(-1, n2, out2, 0, out2, 0);

                for (var i = 0; i < 2 * n2; i += 2)
                {
                    double tmp = in2[i] * out2[i] - in2[i + 1] * out2[i + 1];
                    out2[i + 1] = in2[i + 1] * out2[i + 0] + in2[i + 0] * out2[i + 1];
                    out2[i] = tmp;
                }
                Power2Fft(1, n2, out2, 0, out2, 0);

                // The padded inverse is unnormalized, so the result is divided by the padded
                // length.
                double renorm = 1.0 / n2;
                j = 2 * (n - 1);
                for (var i = 0; i < 2 * n; i += 2)
                {
                    double c = sinCosTbl[i];
                    double s = sinCosTbl[i + 1] * iSign;
                    complexDataOut[complexDataOut_offset + i + 0] = renorm * (c * out2[j] - s * out2[j + 1]);
                    complexDataOut[complexDataOut_offset + i + 1] = renorm * (s * out2[j] + c * out2[j + 1]);
                    j += 2;
                }

                // The table is kept only when table mode is on, which the multidimensional entry
                // points set.
                if (!useTables)
                {
                    sinCosTbl = null;
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
        }

        private static void RealFftInterleaveInPlace(int iSign, int n, double[] data, int data_offset)
        {
            int n2 = n / 2;
            // theta carries the direction through its sign. The twiddles rotate pairs k and n2-k
            // of the half-length complex result.
            double theta = Math.PI / (n2 * iSign);
            double renorm = 0.5 * iSign;
            double wr = Math.Sin(0.5 * theta);
            double wi = -2.0 * wr * wr;
            double xr = Math.Sin(theta);
            double yr = wi + 1.0;
            double yi = xr;

            if (iSign > 0)
            {
                int k = 2;
                int kk = (n2 - 1) * 2;
                double x = data[data_offset + 1];
                double x2 = data[data_offset + kk + 1];
                for (var i = 1; i <= n / 4; ++i)
                {
                    double x0 = 0.5 * (data[data_offset + k] + data[data_offset + kk]);
                    double x1 = 0.5 * (data[data_offset + k + 1] - x2);
                    double y1 = renorm * (data[data_offset + k + 1] + x2);
                    double y0 = -renorm * (data[data_offset + k] - data[data_offset + kk]);
                    double tmpd = yr * y1 - yi * y0;
                    double tmpd2 = yr * y0 + yi * y1;
                    data[data_offset + k - 1] = x0 + tmpd;
                    data[data_offset + k + 0] = -(x1 + tmpd2);
                    // x2 saves the old value at kk-1 before that slot is overwritten. The next
                    // iteration reads it as the imaginary part for its kk.
                    x2 = data[data_offset + kk - 1];
                    data[data_offset + kk - 1] = x0 - tmpd;
                    data[data_offset + kk + 0] = x1 - tmpd2;

                    if (i % 64 == 0) // Every 64 steps reset the values
                    {
                        yr = Math.Cos((i + 1) * theta);
                        yi = Math.Sin((i + 1) * theta);
                    }
                    else // Compute new values
                    {
                        double tmpi = yr;
                        yr += tmpi * wi - yi * xr;
                        yi += yi * wi + tmpi * xr;
                    }
                    k += 2;
                    kk -= 2;
                }
                double x3 = data[data_offset];
                // In the forward direction, the DC and Nyquist real values end up at slot 0 and
                // slot n-1.
                data[data_offset + 0] = x3 + x;
                data[data_offset + 2 * n2 - 1] = x3 - x;
            }
            else
            {
                renorm = -2.0 * renorm;
                int k = 2;
                int kk = (n2 - 1) * 2;
                double x = data[data_offset + 2 * n2 - 1];
                double x2 = data[data_offset + k - 1];
                for (var i = 1; i <= n / 4; ++i)
                {
                    double x0 = x2 + data[data_offset + kk - 1];
                    double x1 = -(data[data_offset + k] - data[data_offset + kk]);
                    double y1 = renorm * (data[data_offset + k] + data[data_offset + kk]);
                    double y0 = renorm * (x2 - data[data_offset + kk - 1]);
                    double tmpd = yr * y1 - yi * y0;
                    double tmpd2 = yr * y0 + yi * y1;
                    x2 = data[data_offset + k + 1];
                    data[data_offset + k + 0] = x0 + tmpd;
                    data[data_offset + k + 1] = x1 + tmpd2;
                    // When k meets kk at the centre pair, the mirrored write would repeat the same
                    // slots, so the loop stops.
                    if (k == kk)
                    {
                        break;
                    }
                    data[data_offset + kk + 0] = x0 - tmpd;
                    data[data_offset + kk + 1] = -x1 + tmpd2;

                    if (i % 64 == 0) // Every 64 steps reset the values
                    {
                        yr = Math.Cos((i + 1) * theta);
                        yi = Math.Sin((i + 1) * theta);
                    }
                    else // Compute the new values
                    {
                        double tmpi = yr;
                        yr += tmpi * wi - yi * xr;
                        yi += yi * wi + tmpi * xr;
                    }
                    k += 2;
                    kk -= 2;
                }
                double x3 = data[data_offset];
                data[data_offset + 0] = x3 + x;
                data[data_offset + 1] = x3 - x;
            }
        }

        private static void RealFftInterleaveOutOfPlace(int isign, int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            int n2 = n / 2;
            double theta = Math.PI / (n2 * isign);
            double renorm = 0.5 * isign;
            double wr = Math.Sin(0.5 * theta);
            double wi = -2.0 * wr * wr;
            double xr = Math.Sin(theta);
            double yr = wi + 1.0;
            double yi = xr;

            if (isign > 0)
            {
                int k = 2;
                int kk = (n2 - 1) * 2;
                for (var i = 1; i <= n / 4; ++i)
                {
                    double x0 = 0.5 * (dataIn[dataIn_offset + k] + dataIn[dataIn_offset + kk]);
                    double x1 = 0.5 * (dataIn[dataIn_offset + k + 1] - dataIn[dataIn_offset + kk + 1]);
                    double y1 = renorm * (dataIn[dataIn_offset + k + 1] + dataIn[dataIn_offset + kk + 1]);
                    double y0 = -renorm * (dataIn[dataIn_offset + k] - dataIn[dataIn_offset + kk]);
                    double tmpd = yr * y1 - yi * y0;
                    double tmpd2 = yr * y0 + yi * y1;
                    dataOut[dataOut_offset + k + 0] = x0 + tmpd;
                    dataOut[dataOut_offset + k + 1] = -(x1 + tmpd2);
                    dataOut[dataOut_offset + kk + 0] = x0 - tmpd;
                    dataOut[dataOut_offset + kk + 1] = -(-x1 + tmpd2);

                    if (i % 64 == 0) // Every 64 steps reset the values
                    {
                        yr = Math.Cos((i + 1) * theta);
                        yi = Math.Sin((i + 1) * theta);
                    }
                    else // Compute the new values
                    {
                        double tmp = yr;
                        yr = yr * wi - yi * xr + yr;
                        yi = yi * wi + tmp * xr + yi;
                    }
                    k += 2;
                    kk -= 2;
                }
                // The out-of-place form writes DC and Nyquist as full complex values with zero
                // imaginary parts, at slot 0 and slot n.
                dataOut[dataOut_offset + 0] = dataIn[dataIn_offset + 0] + dataIn[dataIn_offset + 1];
                dataOut[dataOut_offset + 1] = 0;
                dataOut[dataOut_offset + 2 * n2 + 0] = dataIn[dataIn_offset + 0] - dataIn[dataIn_offset + 1];
                dataOut[dataOut_offset + 2 * n2 + 1] = 0;
            }
            else
            {
                renorm = -2.0 * renorm;
                int k = 2;
                int kk = (n2 - 1) * 2;
                for (var i = 1; i <= n / 4; ++i)
                {
                    double x0 = dataIn[dataIn_offset + k + 0] + dataIn[dataIn_offset + kk + 0];
                    double x1 = -(dataIn[dataIn_offset + k + 1] - dataIn[dataIn_offset + kk + 1]);
                    double y1 = renorm * (dataIn[dataIn_offset + k + 1] + dataIn[dataIn_offset + kk + 1]);
                    double y0 = renorm * (dataIn[dataIn_offset + k + 0] - dataIn[dataIn_offset + kk + 0]);
                    double tmpd = yr * y1 - yi * y0;
                    double tmpd2 = yr * y0 + yi * y1;
                    dataOut[dataOut_offset + k + 0] = x0 + tmpd;
                    dataOut[dataOut_offset + k + 1] = x1 + tmpd2;
                    if (k == kk)
                    {
                        break;
                    }
                    dataOut[dataOut_offset + kk + 0] = x0 - tmpd;
                    dataOut[dataOut_offset + kk + 1] = -x1 + tmpd2;

                    if (i % 64 == 0) // Every 64 steps reset the values
                    {
                        yr = Math.Cos((i + 1) * theta);
                        yi = Math.Sin((i + 1) * theta);
                    }
                    else // Compute the new values
                    {
                        double tmp = yr;
                        yr = yr * wi - yi * xr + yr;
                        yi = yi * wi + tmp * xr + yi;
                    }
                    k += 2;
                    kk -= 2;
                }
                // In the inverse direction, Nyquist is read from slot n, where the forward pass
                // put it.
                double x2 = dataIn[dataIn_offset + 2 * n2];
                double x3 = dataIn[dataIn_offset];
                dataOut[dataOut_offset + 0] = x3 + x2;
                dataOut[dataOut_offset + 1] = x3 - x2;
            }
        }

        /// <summary>
        /// Computes the complex discrete Fourier transform (FFT) in the specified dimensions of the complex sequence <paramref name="complexDataIn"/>.
        /// </summary>
        /// <param name="iSign">
        /// 1 is for backward direction, -1 is for forward direction.
        /// </param>
        /// <param name="n">
        /// An array containing the lengths of each dimensions.
        /// </param>
        /// <param name="complexDataIn">
        /// The input complex data.
        /// </param>
        /// <param name="complexDataIn_offset">
        /// An offset from the first item of <paramref name="complexDataIn"/>.
        /// </param>
        /// <param name="complexDataOut">
        /// A buffer receiving the output complex data.
        /// May be the same buffer as <paramref name="complexDataIn"/>, in which case the transform is done in place.
        /// </param>
        /// <param name="complexDataOut_offset">
        /// An offset from the first item of <paramref name="complexDataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="n"/> is null.</exception>
        public void FftComplex(int iSign, int[] n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }

            int nDim = n.Length;
            if (nDim == 0)
            {
                throw new ArgumentException(ResFFT.DimensionArrayMustNotHaveLength0, "n");
            }
            if (nDim == 1)
            {
                FftComplexImpl(iSign, n[0], complexDataIn, complexDataIn_offset, complexDataOut, complexDataOut_offset);
            }
            else
            {
                // Multidimensional transforms always work in place on the output. A separate input
                // is first copied over in full, as the product of the lengths, times 2.
                if (complexDataIn != complexDataOut || complexDataIn_offset != complexDataOut_offset)
                {
                    int nData = 2;
                    for (int i = 0; i < nDim; ++i)
                    {
                        nData *= n[i];
                    }
                    for (int i = 0; i < nData; ++i)
                    {
                        complexDataOut[complexDataOut_offset + i] = complexDataIn[complexDataIn_offset + i];
                    }
                }

                // Tables are forced on while many same-length transforms run, and the previous
                // setting is restored even if one of them throws.
                var oldUseTables = this.SetUseTables(true);
                try
                {
                    FftMultiDimRecurse(iSign, n, nDim, complexDataOut, complexDataOut_offset, true);
                }
                finally
                {
                    this.SetUseTables(oldUseTables);
                }
            }
        }

        /// <summary>
        /// Computes the real discrete Fourier transform (FFT) in the specified dimensions of the sequence <paramref name="realDataIn"/>.
        /// </summary>
        /// <param name="n">
        /// An array containing the lengths of each dimension.
        /// </param>
        /// <param name="realDataIn">
        /// The input real data.
        /// </param>
        /// <param name="realDataIn_offset">
        /// An offset from the first item of <paramref name="realDataIn"/>.
        /// </param>
        /// <param name="complexDataOut">
        /// A buffer receiving the output complex data.
        /// </param>
        /// <param name="complexDataOut_offset">
        /// An offset from the first item of <paramref name="complexDataOut"/>.
        /// May not be the same buffer as <paramref name="realDataIn"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="n"/> or <paramref name="realDataIn"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when any buffer contains a data range that lies outside the buffer, or
        /// if <paramref name="realDataIn"/> and <paramref name="complexDataOut"/> are the same, but specify an overlapping data range.</exception>
        public void FftRealForward(int[] n, double[] realDataIn, int realDataIn_offset, double[] complexDataOut, int complexDataOut_offset)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }

            if (realDataIn == complexDataOut && realDataIn_offset == complexDataOut_offset)
            {
                throw new ArgumentException(ResFFT.InPlaceRealFFTIsNotSupportedForMultipleDimensions);
            }

            int nDim = n.Length;
            if (nDim == 0)
            {
                throw new ArgumentException(ResFFT.DimensionArrayMustNotHaveLength0, "n");
            }
            if (nDim == 1)
            {
                FftRealForward(n[0], realDataIn, realDataIn_offset, complexDataOut, complexDataOut_offset);
            }
            else
            {
                // nData is the number of rows along the first dimension. Each row of n[0] reals is
                // padded to (n[0]/2 + 1) complex values so that it can be transformed in place.
                int nData = 1;
                for (int i = 1; i < nDim; ++i)
                {
                    nData *= n[i];
                }

                int nFullComplexDataOut = 2 * (n[0] / 2 + 1);
                int kk = realDataIn_offset;
                int jj = complexDataOut_offset;
                for (int i = 0; i < nData; ++i)
                {
                    for (int j = 0; j < n[0]; ++j)
                    {
                        complexDataOut[jj++] = realDataIn[kk++];
                    }
                    for (int j = n[0]; j < nFullComplexDataOut; ++j)
                    {
                        complexDataOut[jj++] = 0;
                    }
                }

                var oldUseTables = this.SetUseTables(true);
                try
                {
                    FftRealForwardMultiDimRecurse(n, nDim, complexDataOut, complexDataOut_offset, true);
                }
                finally
                {
                    this.SetUseTables(oldUseTables);
                }
            }
        }

        /// <summary>
        /// Computes the complex discrete Fourier transform (FFT) in the specified dimensions of the complex sequence <paramref name="complexDataOut"/>.
        /// </summary>
        /// <param name="n">
        /// An array containing the lengths of each dimension.
        /// </param>
        /// <param name="complexDataIn">
        /// The input complex data.
        /// </param>
        /// <param name="complexDataIn_offset">
        /// An offset from the first item of <paramref name="complexDataIn"/>.
        /// </param>
        /// <param name="realDataOut">
        /// A buffer receiving the output real data.
        /// </param>
        /// <param name="realDataOut_offset">
        /// An offset from the first item of <paramref name="realDataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="n"/> is null.</exception>
        public void FftRealBackward(int[] n, double[] complexDataIn, int complexDataIn_offset, double[] realDataOut, int realDataOut_offset)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }

            if (complexDataIn == realDataOut && complexDataIn_offset == realDataOut_offset)
            {
                throw new ArgumentException(ResFFT.InPlaceRealFFTIsNotSupportedForMultipleDimensions);
            }

            int nDim = n.Length;
            if (nDim == 0)
            {
                throw new ArgumentException(ResFFT.DimensionArrayMustNotHaveLength0, "n");
            }
            if (nDim == 1)
            {
                FftRealBackward(n[0], complexDataIn, complexDataIn_offset, realDataOut, realDataOut_offset);
            }
            else
            {
                int nData = 2 * (n[0] / 2 + 1);
                for (int i = 1; i < nDim; ++i)
                {
                    nData *= n[i];
                }
                // The input is copied to a scratch buffer because the recursion overwrites its
                // complex input with intermediate results.
                double[] fftData = new double[nData];
                for (int i = 0; i < nData; ++i)
                {
                    fftData[i] = complexDataIn[complexDataIn_offset + i];
                }

                var oldUseTables = this.SetUseTables(true);
                try
                {
                    FftRealBackwardMultiDimRecurse(n, nDim, fftData, 0, realDataOut, realDataOut_offset, true);
                }
                finally
                {
                    this.SetUseTables(oldUseTables);
                }
            }
        }

        /// <summary>
        /// Computes the discrete cosine transform (DCT) of the specified type in the specified dimensions of the sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DCT to compute.
        /// </param>
        /// <param name="n">
        /// An array containing the lengths of each dimension.
        /// </param>
        /// <param name="dataIn">
        /// The input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// A buffer receiving the output data.
        /// May be the same buffer as <paramref name="dataIn"/>, in which case the transform is done in place.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the first item of <paramref name="dataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="n"/> is null.</exception>
        public void Dct(int type, int[] n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }

            int nDim = n.Length;
            if (nDim == 0)
            {
                throw new ArgumentException(ResFFT.DimensionArrayMustNotHaveLength0, "n");
            }
            if (nDim == 1)
            {
                Dct(type, n[0], dataIn, dataIn_offset, dataOut, dataOut_offset);
            }
            else
            {
                if (dataIn != dataOut || dataIn_offset != dataOut_offset)
                {
                    int dataLength = 1;
                    for (int i = 0; i < nDim; ++i)
                    {
                        dataLength *= n[i];
                    }
                    for (int i = 0; i < dataLength; ++i)
                    {
                        dataOut[dataOut_offset + i] = dataIn[dataIn_offset + i];
                    }
                }

                var oldUseTables = this.SetUseTables(true);
                try
                {
                    DctDstMultiDimRecurse(
                        (nPts, data, data_offset) =>
                        {
                            this.Dct(type, nPts, data, data_offset, data, data_offset);
                        },
                        n, nDim, dataOut, dataOut_offset, true);
                }
                finally
                {
                    this.SetUseTables(oldUseTables);
                }
            }
        }

        /// <summary>
        /// Computes the discrete sine transform (DST) of the specified type in the specified dimensions of the sequence <paramref name="dataIn"/>.
        /// </summary>
        /// <param name="type">
        /// The type of DST to compute.
        /// </param>
        /// <param name="n">
        /// An array containing the lengths of each dimension.
        /// </param>
        /// <param name="dataIn">
        /// The input data.
        /// </param>
        /// <param name="dataIn_offset">
        /// An offset from the first item of <paramref name="dataIn"/>.
        /// </param>
        /// <param name="dataOut">
        /// A buffer receiving the output data.
        /// May be the same buffer as <paramref name="dataIn"/>, in which case the transform is done in place.
        /// </param>
        /// <param name="dataOut_offset">
        /// An offset from the first item of <paramref name="dataOut"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown when either <paramref name="n"/> is null.</exception>
        public void Dst(int type, int[] n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }

            int nDim = n.Length;
            if (nDim == 0)
            {
                throw new ArgumentException(ResFFT.DimensionArrayMustNotHaveLength0, "n");
            }
            if (nDim == 1)
            {
                Dst(type, n[0], dataIn, dataIn_offset, dataOut, dataOut_offset);
            }
            else
            {
                if (dataIn != dataOut || dataIn_offset != dataOut_offset)
                {
                    int dataLength = 1;
                    for (int i = 0; i < nDim; ++i)
                    {
                        dataLength *= n[i];
                    }
                    for (int i = 0; i < dataLength; ++i)
                    {
                        dataOut[dataOut_offset + i] = dataIn[dataIn_offset + i];
                    }
                }

                var oldUseTables = this.SetUseTables(true);
                try
                {
                    DctDstMultiDimRecurse(
                        (nPts, data, data_offset) =>
                        {
                            this.Dst(type, nPts, data, data_offset, data, data_offset);
                        },
                        n, nDim, dataOut, dataOut_offset, true);
                }
                finally
                {
                    this.SetUseTables(oldUseTables);
                }
            }
        }

        private void FftMultiDimRecurse(int iSign, int[] n, int nDim, double[] data, int data_offset, bool useThreads)
        {
            if (nDim == 1)
            {
                this.FftComplexImpl(iSign, n[0], data, data_offset, data, data_offset);
                return;
            }

            // The last dimension is treated as the slowest one. First every slice of the lower
            // dimensions is transformed, and then each column along the last axis.
            int nPts = n[nDim - 1];
            int stride = 1;
            for (int i = 0; i < nDim - 1; ++i)
            {
                stride *= n[i];
            }

            for (int i = 0; i < nPts; ++i)
            {
                this.FftMultiDimRecurse(iSign, n, nDim - 1, data, data_offset + i * stride * 2, false);
            }

            double[] tmpData = new double[4 * nPts * 2];
            int nStrides = stride;
            // Columns are handled four at a time. Adjacent columns are contiguous in memory, so
            // one strided gather reads up to four of them.
            for (int i = 0; i < nStrides; i += 4)
            {
                int nRows = Math.Min(4, nStrides - i);

                // Copy input
                CopyFromCplx(data, data_offset + i * 2, nRows, nPts, stride, tmpData);

                // Do FFT
                this.FftComplexImpl(iSign, nPts, tmpData, 0, tmpData, 0);
                if (nRows > 1)
                {
                    this.FftComplexImpl(iSign, nPts, tmpData, nPts * 2, tmpData, nPts * 2);
                }
                if (nRows > 2)
                {
                    this.FftComplexImpl(iSign, nPts, tmpData, 2 * nPts * 2, tmpData, 2 * nPts * 2);
                }
                if (nRows > 3)
                {
                    this.FftComplexImpl(iSign, nPts, tmpData, 3 * nPts * 2, tmpData, 3 * nPts * 2);
                }

                // Copy output
                CopyToCplx(tmpData, nRows, nPts, stride, data, data_offset + i * 2);
            }
        }

        private void FftRealForwardMultiDimRecurse(int[] n, int nDim, double[] data, int data_offset, bool useThreads)
        {
            if (nDim == 1)
            {
                this.FftRealForwardImpl(n[0], data, data_offset, data, data_offset);
                return;
            }

            int nPts = n[nDim - 1];
            // After the real transform along the first dimension, its rows hold n[0]/2 + 1 complex
            // values, so strides are counted in that reduced width.
            int stride = n[0] / 2 + 1;
            for (int i = 1; i < nDim - 1; ++i)
            {
                stride *= n[i];
            }

            for (int i = 0; i < nPts; ++i)
            {
                this.FftRealForwardMultiDimRecurse(n, nDim - 1, data, data_offset + i * stride * 2, false);
            }

            double[] tmpData = new double[4 * nPts * 2];
            int nStrides = stride;
            for (int i = 0; i < nStrides; i += 4)
            {
                int nRows = Math.Min(4, nStrides - i);

                // Copy input
                CopyFromCplx(data, data_offset + i * 2, nRows, nPts, stride, tmpData);

                // Do FFT
                this.FftComplexImpl(-1, nPts, tmpData, 0, tmpData, 0);
                if (nRows > 1)
                {
                    this.FftComplexImpl(-1, nPts, tmpData, nPts * 2, tmpData, nPts * 2);
                }
                if (nRows > 2)
                {
                    this.FftComplexImpl(-1, nPts, tmpData, 2 * nPts * 2, tmpData, 2 * nPts * 2);
                }
                if (nRows > 3)
                {
                    this.FftComplexImpl(-1, nPts, tmpData, 3 * nPts * 2, tmpData, 3 * nPts * 2);
                }

                // Copy output
                CopyToCplx(tmpData, nRows, nPts, stride, data, data_offset + i * 2);
            }
        }

        private void FftRealBackwardMultiDimRecurse(int[] n, int nDim, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset, bool useThreads)
        {
            if (nDim == 1)
            {
                this.FftRealBackwardImpl(n[0], dataIn, dataIn_offset, dataOut, dataOut_offset);
                return;
            }

            int nPts = n[nDim - 1];
            int stride = n[0] / 2 + 1;
            for (int i = 1; i < nDim - 1; ++i)
            {
                stride *= n[i];
            }

            // In the backward direction the order is reversed: columns along the last axis first,
            // then the lower dimensions. The final real transform is done last.
            double[] tmpData = new double[4 * nPts * 2];
            int nStrides = stride;
            for (int i = 0; i < nStrides; i += 4)
            {
                int nRows = Math.Min(4, nStrides - i);

                // Copy input
                CopyFromCplx(dataIn, dataIn_offset + i * 2, nRows, nPts, stride, tmpData);

                // Do FFT
                this.FftComplexImpl(1, nPts, tmpData, 0, tmpData, 0);
                if (nRows > 1)
                {
                    this.FftComplexImpl(1, nPts, tmpData, nPts * 2, tmpData, nPts * 2);
                }
                if (nRows > 2)
                {
                    this.FftComplexImpl(1, nPts, tmpData, 2 * nPts * 2, tmpData, 2 * nPts * 2);
                }
                if (nRows > 3)
                {
                    this.FftComplexImpl(1, nPts, tmpData, 3 * nPts * 2, tmpData, 3 * nPts * 2);
                }

                // Copy output
                CopyToCplx(tmpData, nRows, nPts, stride, dataIn, dataIn_offset + i * 2);
            }

            // Real output slices are nd reals apart, while the complex input slices are stride
            // complex values apart.
            int nd = 1;
            for (int i = 0; i < nDim - 1; ++i)
            {
                nd *= n[i];
            }
            for (int i = 0; i < nPts; ++i)
            {
                this.FftRealBackwardMultiDimRecurse(n, nDim - 1, dataIn, dataIn_offset + i * stride * 2, dataOut, dataOut_offset + i * nd, false);
            }
        }

        private void DctDstMultiDimRecurse(DctDstTransform transform, int[] n, int nDim, double[] data, int data_offset, bool useThreads)
        {
            if (nDim == 1)
            {
                transform(n[0], data, data_offset);
                return;
            }

            int nPts = n[nDim - 1];
            int stride = 1;
            for (int i = 0; i < nDim - 1; ++i)
            {
                stride *= n[i];
            }

            for (int i = 0; i < nPts; ++i)
            {
                this.DctDstMultiDimRecurse(transform, n, nDim - 1, data, data_offset + i * stride, false);
            }

            double[] tmpData = new double[4 * nPts];
            int nStrides = stride;
            for (int i = 0; i < nStrides; i += 4)
            {
                int nRows = Math.Min(4, nStrides - i);

                // Copy input
                CopyFrom(data, data_offset + i, nRows, nPts, stride, tmpData);

                // Do transform
                transform(nPts, tmpData, 0);
                if (nRows > 1)
                {
                    transform(nPts, tmpData, nPts);
                }
                if (nRows > 2)
                {
                    transform(nPts, tmpData, 2 * nPts);
                }
                if (nRows > 3)
                {
                    transform(nPts, tmpData, 3 * nPts);
                }

                // Copy output
                CopyTo(tmpData, nRows, nPts, stride, data, data_offset + i);
            }
        }

        private static void CopyFromCplx(double[] src, int src_ofs, int nRows, int rowLength, int stride, double[] dest)
        {
            for (var i = 0; i < rowLength; ++i)
            {
                // Rows are laid out stride complex values apart. The up to four adjacent columns
                // follow one another at jj, jj+2, jj+4 and jj+6.
                int jj = src_ofs + i * stride * 2;
                dest[2 * i] = src[jj];
                dest[2 * i + 1] = src[jj + 1];
                if (nRows > 1)
                {
                    dest[2 * i + rowLength * 2] = src[jj + 2];
                    dest[2 * i + rowLength * 2 + 1] = src[jj + 3];
                    if (nRows > 2)
                    {
                        dest[2 * i + 2 * rowLength * 2] = src[jj + 4];
                        dest[2 * i + 2 * rowLength * 2 + 1] = src[jj + 5];
                        if (nRows > 3)
                        {
                            dest[2 * i + 3 * rowLength * 2] = src[jj + 6];
                            dest[2 * i + 3 * rowLength * 2 + 1] = src[jj + 7];
                        }
                    }
                }
            }
        }

        private static void CopyToCplx(double[] src, int nRows, int rowLength, int stride, double[] dest, int dest_ofs)
        {
            for (var i = 0; i < rowLength; ++i)
            {
                int jj = dest_ofs + i * stride * 2;
                dest[jj] = src[2 * i];
                dest[jj + 1] = src[2 * i + 1];
                if (nRows > 1)
                {
                    dest[jj + 2] = src[2 * i + rowLength * 2];
                    dest[jj + 3] = src[2 * i + rowLength * 2 + 1];
                    if (nRows > 2)
                    {
                        dest[jj + 4] = src[2 * i + 2 * rowLength * 2];
                        dest[jj + 5] = src[2 * i + 2 * rowLength * 2 + 1];
                        if (nRows > 3)
                        {
                            dest[jj + 6] = src[2 * i + 3 * rowLength * 2];
                            dest[jj + 7] = src[2 * i + 3 * rowLength * 2 + 1];
                        }
                    }
                }
            }
        }

        private static void CopyFrom(double[] src, int src_ofs, int nRows, int rowLength, int stride, double[] dest)
        {
            for (var i = 0; i < rowLength; ++i)
            {
                int jj = src_ofs + i * stride;
                dest[i] = src[jj];
                if (nRows > 1)
                {
                    dest[i + rowLength] = src[jj + 1];
                    if (nRows > 2)
                    {
                        dest[i + 2 * rowLength] = src[jj + 2];
                        if (nRows > 3)
                        {
                            dest[i + 3 * rowLength] = src[jj + 3];
                        }
                    }
                }
            }
        }

        private static void CopyTo(double[] src, int nRows, int rowLength, int stride, double[] dest, int dest_ofs)
        {
            for (var i = 0; i < rowLength; ++i)
            {
                int jj = dest_ofs + i * stride;
                dest[jj] = src[i];
                if (nRows > 1)
                {
                    dest[jj + 1] = src[i + rowLength];
                    if (nRows > 2)
                    {
                        dest[jj + 2] = src[i + 2 * rowLength];
                        if (nRows > 3)
                        {
                            dest[jj + 3] = src[i + 3 * rowLength];
                        }
                    }
                }
            }
        }

        private static int environmentProcessorCount = Environment.ProcessorCount;
        private static readonly bool IsSingleCpuMachine = Environment.ProcessorCount == 1;

        [System.Runtime.InteropServices.DllImport("kernel32", ExactSpelling = true)]
        private extern static void SwitchToThread();

        /// <summary>
        /// On a single CPU spinning cannot make progress, so the time slice is yielded instead.
        /// </summary>
        private static void StallThread()
        {
            if (IsSingleCpuMachine)
            {
                SwitchToThread();
                return;
            }

            Thread.SpinWait(1);
        }

        private OouraFftTable fftTbl;
        private double[] sinCosTbl;
        private bool useTables;

        private delegate void DctDstTransform(int n, double[] data, int data_offset);
    }
}
