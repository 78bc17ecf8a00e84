namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Базов клас за всички криви, които предстои да бъдат нанесени.
    /// </summary>
    public abstract class AbstractCurveData
    {
        /// <summary>
        /// Derived classes return the data range through min and max, which callers can use to fit
        /// axis scales.
        /// </summary>
        public abstract void GetXRange(out double min, out double max);
        public abstract void GetYRange(out double min, out double max);
        object _tag;


        /// <summary>
        /// Атрибут, където може да се определи всякакъв обект от вида на tag.
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
            set {
                _tag = value;
            }
        }
    }
}
