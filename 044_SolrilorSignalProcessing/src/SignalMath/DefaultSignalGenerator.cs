/*
 * Computes the value of a periodic test signal at a given time: a sine, square, triangle or
 * sawtooth with unit peak, then scaled by Amplitude and shifted by Offset. Frequency is in cycles
 * per time unit and Phase is in degrees. DutyCycle, used only by the square shape, is a percentage
 * of one period.
 */
namespace Solrilor.SignalProcessing.SignalMath
{
    using System;

    public class DefaultSignalGenerator
    {
        public DefaultSignalGenerator(SignalType signalType, double amplitude, double frequency, double phase, double offset)
        {
            this.SignalType = signalType;
            this.Amplitude = amplitude;
            this.Frequency = frequency;
            this.Phase = phase;
            this.Offset = offset;
            // Duty cycle defaults to 50 percent, an even square wave; the six-argument constructor
            // overrides it after this one runs.
            this.DutyCycle = 50;
        }

        public DefaultSignalGenerator(SignalType signalType, double amplitude, double frequency, double phase, double offset, double dutyCycle) : this(signalType, amplitude, frequency, phase, offset)
        {
            this.DutyCycle = dutyCycle;
        }

        #region Member

        public SignalType SignalType { get; }

        public double Amplitude { get; }

        public double Frequency { get; }

        public double Phase { get; }

        public double Offset { get; }

        public double DutyCycle { get; }

        #endregion

        #region Methods

        public double GetValue(double time)
        {
            double wert = 0;
            // Position in cycles: one unit per period, with Phase converted from degrees, so a
            // phase of 90 adds 0.25.
            double normAbs = this.Frequency * time + this.Phase / 360.0;

            switch (this.SignalType)
            {
                case SignalType.Sine:
                    wert = (float)Math.Sin(normAbs * 2 * Math.PI);
                    break;

                case SignalType.Square:
                    double timePeriod = 1.0 / this.Frequency;
                    double pulsePeriod = this.DutyCycle / 100.0;
                    double pulseTime = timePeriod * pulsePeriod;

                    double xTime = this.Phase / 360.0 * timePeriod + time;

                    long period = (long)(xTime / timePeriod);

                    // Remainder within the current period; the first DutyCycle percent of each
                    // period gives +1 and the rest gives -1. Example: Frequency 10 and DutyCycle
                    // 25 give a period of 0.1 and a pulse of 0.025, so time 0.02 yields 1 and time
                    // 0.05 yields -1.
                    if ((xTime - period * timePeriod) <= pulseTime)
                    {
                        wert = 1;
                    }
                    else
                    {
                        wert = -1;
                    }
                    break;

                case SignalType.Triangle:
                    // Triangle in phase with the sine: normAbs 0 gives 0, 0.25 gives 1 and 0.75
                    // gives -1.
                    wert = 1 - 4 * (float)Math.Abs(Math.Round(normAbs - 0.25) - (normAbs - 0.25));
                    break;

                case SignalType.Sawtooth:
                    // Ramp that rises through each cycle and jumps at half cycles: normAbs 0 gives
                    // 0, 0.25 gives 0.5, 0.49 gives 0.98 and 0.5 drops to -1.
                    wert = 2 * ((normAbs) - (float)Math.Floor(normAbs + 0.5));
                    break;
            }

            // A SignalType with no case leaves wert at 0, so only Offset is returned.
            return this.Amplitude * wert + this.Offset;
        }

        #endregion
    }
}
