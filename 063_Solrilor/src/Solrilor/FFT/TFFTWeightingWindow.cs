namespace Solrilor.FFT
{
    /// <summary>Weighting window applied to the samples before the FFT.</summary>
    public enum TFFTWeightingWindow
    {
        Rectangle,
        Hann,
        Hamming,
        Blackman,
        FlatTop,
        Taylor60,
        Taylor80,
        Triangle,
        Welch,
        BlackmanHarris3,
        BlackmanHarris4,

        /// <summary>Name used by the formula functions (025).</summary>
        wwRectangular = Rectangle,
    }
}
