namespace Solrilor.SignalProcessing.Waveform
{
    /// <summary>
    ///     This interface describes a translator between the sample space an time space
    /// </summary>
    /// <example>
    ///     A time axis is used to convert sample indices into times.
    /// </example>
    /// <example>
    ///     A sequence axis is used to convert sample indices into sequence time values.
    /// </example>
    /// <example>
    ///     One composition axis forms the first half of slice and the second one the rest of
    ///     the slice. To convert a set of slice times to a plain time axis an axis translator
    ///     is used.
    /// </example>
    public interface IAxisTranslator
    {
        ///<summary>
        ///Samplerate in Hertz
        ///</summary>
        double Samplerate { get; }

        // =============================================================================================================
        #region Query Members  
        // =============================================================================================================

        /// <summary>
        /// The left-most sample index
        /// </summary>
        double TBegin { get; }

        /// <summary>
        /// The right-most sample index
        /// </summary>
        double TEnd { get; }

        #endregion

        // =============================================================================================================
        #region Conversions   
        // =============================================================================================================

        /// <summary>
        /// Translates the given sample index into a time
        /// </summary>
        /// <param name="sample"></param>
        /// <returns></returns>
        double ToTime(double sample);

        /// <summary>
        /// Translates the given time into a sample index
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        double ToSample(double time);

        #endregion

        // =============================================================================================================
        #region Coercion  
        // =============================================================================================================

        /// <summary>
        /// Slices the axis to the given time range
        /// </summary>
        /// <param name="tStart"></param>
        /// <param name="tEnd"></param>
        /// <returns></returns>
        IAxisTranslator SliceTime(double tStart, double tEnd);

        /// <summary>
        /// Slices the axis to the given sample range
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        IAxisTranslator SliceSamples(double start, double end);

        #endregion
    }
}
