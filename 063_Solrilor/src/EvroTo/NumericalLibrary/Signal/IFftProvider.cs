/*
 * Declares a contract for discrete Fourier, cosine and sine transforms over double arrays. Each
 * method reads from an array starting at an offset and writes to an array starting at an offset.
 * Each transform family comes in two overloads: one takes its size as an int n, the other as an
 * int[] n.
 */
namespace EvroTo.NumericalLibrary.Signal
{
    public interface IFftProvider
    {
        // Complex.
        void FftComplex(int iSign, int n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset);
        void FftComplex(int iSign, int[] n, double[] complexDataIn, int complexDataIn_offset, double[] complexDataOut, int complexDataOut_offset);

        // Real.
        void FftRealForward(int n, double[] realDataIn, int realDataIn_offset, double[] complexDataOut, int complexDataOut_offset);
        void FftRealBackward(int n, double[] complexDataIn, int complexDataIn_offset, double[] realDataOut, int realDataOut_offset);
        /// <summary>
        /// Unlike the other real-data methods, this one has a single array and offset for both
        /// input and output. It also takes an iSign argument in place of separate Forward and
        /// Backward methods.
        /// </summary>
        void FftRealInPlacePacked(int iSign, int n, double[] data, int data_offset);
        void FftRealForward(int[] n, double[] realDataIn, int realDataIn_offset, double[] complexDataOut, int complexDataOut_offset);
        void FftRealBackward(int[] n, double[] complexDataIn, int complexDataIn_offset, double[] realDataOut, int realDataOut_offset);

        // DCT/DST.
        void Dct(int type, int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset);
        void Dct(int type, int[] n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset);
        void Dst(int type, int n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset);
        void Dst(int type, int[] n, double[] dataIn, int dataIn_offset, double[] dataOut, int dataOut_offset);
    }
}
