using Solrilor.SignalProcessing.VirtualArray;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Solrilor.ScalarTables
{
    /// <summary>
    /// Use this for implementation of IExternScalarTableElements.
    /// </summary>
    public class DefaultExternScalarElements : IExternScalarTableElements
    {
        #region Fields

        /// <summary>
        /// Created once per instance and returned by the Font property each time, so every caller
        /// shares this same object.
        /// </summary>
        private Font _font = new Font("Arial", 10.0f);

        #endregion

        #region IExternScalarTableElements

        /// <summary>
        /// Returns the first WaveformDisplay with the name provided by name.
        /// </summary>
        /// <param name="name">The unique name of the WaveformDisplay</param>
        /// <returns>The WaveformDisplay or null if not found.</returns>
        public Plots.WaveformDisplay GetWaveformDisplayByName(string name)
        {
            // No waveform views exist in this default set, so every name lookup comes back empty.
            return null;
        }

        /// <summary>
        /// The number of digits used to round the scalar values.
        /// </summary>
        public int NDigits { get => 3; set { } }

        /// <summary>
        /// Show engineering numbers (e. g. 0.0123 -> 12.300E-3) for number representations.
        /// </summary>
        public bool EngineeringMode { get => false; set { } }

        /// <summary>
        /// The setters here and on NDigits and EngineeringMode discard the value, so reading always
        /// gives these fixed defaults.
        /// </summary>
        public Utils.NumberFormattingMode NumberFormat { get => Utils.NumberFormattingMode.Number; set { } }

        public bool UseTraceColorForScalarFunctionBackground => true;

        /// <summary>
        /// Read on each access, so it follows whatever culture the calling thread has at that
        /// moment.
        /// </summary>
        public CultureInfo GetCurrentCulture => Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// Returns the WaveformDisplays that are available.
        /// </summary>
        /// <param name="control">The control that needs the WaveformDisplays.</param>
        public IEnumerable<Plots.WaveformDisplay> GetWaveformDisplays(Control control) { yield break; }

        /// <summary>
        /// The font used for some fields within scalar tables.
        /// </summary>
        public Font Font { get => _font; }

        /// <summary>
        /// Don't use it. Used internally only.
        /// </summary>
        public double CalculateScalarResult(string name, string formulaFilepath, VirtualArray<double> data, out string unit)
        {
            // NaN with an empty unit signals that no scalar result can be computed here.
            unit = "";
            return double.NaN;
        }

        /// <summary>
        /// Don't use it. Used internally only.
        /// </summary>
        public double[] ScaleValues(object parsedFormula, double[] data) { return null; }

        public bool UseVectorGraphics => true;

        public bool ShowMarkerPositions => false;

        /// <summary>
        /// No variables are known, so the value is null and the unit empty for any name.
        /// </summary>
        public object GetVariableValue(string variableName, out string unit)
        {
            unit = "";
            return null;
        }
        #endregion
    }
}
