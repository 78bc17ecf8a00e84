namespace Solrilor.Plots
{
    /// <summary>
    /// Description of one x-Axis.
    /// </summary>
    public class XAxisDescription
    {

        #region Public Members

        /// <summary>
        /// TransAsAxisDomain value.
        /// </summary>
        public Domain Domain;

        /// <summary>
        /// TpcAccess Enumeration for time format.
        /// </summary>
        public int AxisMode;

        #endregion Public Members

    }
}
