/*
 * Carries a pending frequency edit to event handlers: the edit unit and clock frequency are fixed
 * at construction, while EditValue has a public setter so a handler can replace the value it
 * received.
 */
using System;

namespace Solrilor.TransPC.ControlPanel
{
    public class FrequencyControlValueChangingEventArgs : EventArgs
    {
        private readonly FrequencyEditUnit editUnit;
        private double editValue;
        private readonly double clockFrequency;

        public FrequencyEditUnit EditUnit { get { return editUnit; } }

        public double EditValue { get { return editValue; } set { editValue = value; } }
        public double ClockFrequency { get { return clockFrequency; } }

        public FrequencyControlValueChangingEventArgs(FrequencyEditUnit editUnit, double editValue, double clockFrequency)
        {
            this.editUnit = editUnit;
            this.editValue = editValue;
            this.clockFrequency = clockFrequency;
        }
    }
}
