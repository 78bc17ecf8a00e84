/*
 * Names the three ways a frequency can be edited: as frequency, as period, or as divisor.
 */
using Solrilor.Controls;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using System.Windows.Forms;

namespace Solrilor.TransPC.ControlPanel
{
    public enum FrequencyEditUnit
    {
        Frequency,
        Period,
        Divisor
    }
}
