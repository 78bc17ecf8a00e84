namespace Solrilor.Mathematic
{
    /// <summary>Sign of the exponent of the FFT: -1 forward, +1 backward.</summary>
    public enum FftComputeKind
    {
        kFftForward = -1,
        kFftBackward = 1,
    }
}
