/*
 * Wraps a range/offset control in a dialog drawing element for one input channel. The constructor
 * builds the control once, routes its range-and-offset requests to
 * ChannelBox.CallSetRangeAndOffset, and docks it to fill the element. Assigning Waveform loads
 * that input's amplifier offset, range and coupling into the control and colors the border with
 * the input's color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Controls;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Scope
{
    public class ChannelBoxDialog : DialogDrawing
    {
        private InputColorItem _InputItem;
        private RangeOffsetControl _RangeOffsetControl;
        
        public ChannelBoxDialog(ChannelDialog dialog)
            : base()
        {
            _RangeOffsetControl = new RangeOffsetControl(dialog, new CallSetRangeAndOffset(ChannelBox.CallSetRangeAndOffset));
            _RangeOffsetControl.BackColor = Color.Black;

            Controls.Add(new KeyValuePair<Control, ControlInfo>(_RangeOffsetControl, new ControlInfo(new PointF(0, 0), Solrilor.Graph.Layout.DockStyle.Fill, 10)));
            this.BubbleEvent = true;
        }

        public InputColorItem Waveform
        {
            get
            {
                return _InputItem;
            }
            set
            {
                _InputItem = value;
                // A null item is stored, but the control values and border color of the previous
                // input stay in place.
                if (_InputItem == null) {
                    return;
                }

                Input input = _InputItem.InputObject;
                _RangeOffsetControl.SetDialog(input);
                // The int cast drops any fractional part, so an offset of 12.7 percent shows as
                // 12.
                _RangeOffsetControl.Offset = (int)input.AmplifierSettings.OffsetPercent;
                _RangeOffsetControl.Range = input.AmplifierSettings.RangeVolt;
                _RangeOffsetControl.Coupling = input.AmplifierSettings.InputCoupling;

                this.BorderColor = _InputItem.InputColor;
            }
        }

        public RangeOffsetControl RangeOffsetControl
        {
            get
            {
                return _RangeOffsetControl;
            }
        }
    }
}
