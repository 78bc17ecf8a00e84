namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    /// <summary>
    /// Defines the type of constraints.
    /// </summary>
    public enum ArgumentType
    {
        /// <summary>
        /// No type.
        /// </summary>
        None,

        /// <summary>
        /// String type.
        /// </summary>
        String,

        /// <summary>
        /// Number type.
        /// </summary>
        Number
    }

    /// <summary>
    /// Defines the type of file constraints.
    /// </summary>
    public enum FileConstraintType
    {
        /// <summary>
        /// Layout file.
        /// </summary>
        Layout,

        /// <summary>
        /// Hardware settings file.
        /// </summary>
        HardwareSettings,

        /// <summary>
        /// Formula file.
        /// </summary>
        Formula,

        /// <summary>
        /// Color settings file.
        /// </summary>
        ColorSettings
    }
}
