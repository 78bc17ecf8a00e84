namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Defines the type of a value.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// No type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Number type.
        /// </summary>
        Number = 1,

        /// <summary>
        /// String type.
        /// </summary>
        String = 2
    }
}
