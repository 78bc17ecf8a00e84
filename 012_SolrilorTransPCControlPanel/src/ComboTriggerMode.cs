/*
 * Wraps one trigger mode value so it can be placed in a combo box and shown by its display text.
 * The constructor stores the mode, `TriggerMode` hands it back when the selection is read, and
 * `ToString` looks up the resource text shown in the list.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Combo Item for TriggerMode
    /// </summary>
    public class ComboTriggerMode
    {
        /// <summary>
        /// Set only in the constructor; nothing in the class changes it afterwards.
        /// </summary>
        private TriggerModeEnumeration _mode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mode"></param>
        public ComboTriggerMode(TriggerModeEnumeration mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Returns the wrapped trigger mode
        /// </summary>
        public TriggerModeEnumeration TriggerMode
        {
            get
            {
                return _mode;
            }
        }

        /// <summary>
        /// Returns the text representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each of the sixteen listed modes maps to its own resource string, so adding a mode
            // to the enumeration also needs a case here for it to get a text.
            switch (_mode)
            {
                case TriggerModeEnumeration.Slope:
                    return ResTpcControls.ComboSlope;
                case TriggerModeEnumeration.Window:
                    return ResTpcControls.ComboWindow;
                case TriggerModeEnumeration.Pulse_Longer_T:
                    return ResTpcControls.ComboPulseLonger;
                case TriggerModeEnumeration.Pulse_Shorter_T:
                    return ResTpcControls.ComboPulseShorter;
                case TriggerModeEnumeration.Pulse_NotEqual:
                    return ResTpcControls.ComboPulseNotEqual;
                case TriggerModeEnumeration.Pulse_Equal:
                    return ResTpcControls.ComboPulseEqual;
                case TriggerModeEnumeration.Delay_Longer_T:
                    return ResTpcControls.ComboDelayLonger;
                case TriggerModeEnumeration.Delay_Shorter_T:
                    return ResTpcControls.ComboDelayShorter;
                case TriggerModeEnumeration.Delay_Equal:
                    return ResTpcControls.ComboDelayEqual;
                case TriggerModeEnumeration.Delay_NotEqual:
                    return ResTpcControls.ComboDelayNotEqual;
                case TriggerModeEnumeration.Period_Longer_T:
                    return ResTpcControls.ComboPeriodLonger;
                case TriggerModeEnumeration.Period_Shorter_T:
                    return ResTpcControls.ComboPeriodShorter;
                case TriggerModeEnumeration.Period_Equal:
                    return ResTpcControls.ComboPeriodEqual;
                case TriggerModeEnumeration.Period_NotEqual:
                    return ResTpcControls.ComboPeriodNotEqual;
                case TriggerModeEnumeration.State:
                    return ResTpcControls.ComboState;
                case TriggerModeEnumeration.SlewRate:
                    return ResTpcControls.ComboSlewRate;
                // A mode with no case gives null instead of a text.
                default:
                    return null;
            }
        }
    }
}
