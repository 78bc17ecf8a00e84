using Solrilor.Plots;
using System.Windows.Forms;
using Solrilor.ScalarTables;
using Solrilor.TransPC.Devices;
using Solrilor.Utils;

namespace Solrilor.DigitalAnalogReadouts
{
    /// <summary>
    /// Kinds of readout; LevelReadout differs from AnalogReadout by filling the scale rather than
    /// marking a point.
    /// </summary>
    public enum AbstractReadoutType {
        DigitalReadout,
        AnalogReadout,

        /// <summary>
        /// Аналоговое табло, которое показывает результат не как точку на шкале, а как заполнение шкалы.
        /// </summary>
        LevelReadout,
    }
    /// <summary>
    /// Callback that recalculates the value a readout shows; takes and returns nothing.
    /// </summary>
    public delegate void CalculateScalar();
}
