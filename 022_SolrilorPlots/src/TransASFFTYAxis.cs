/*
 * Frequency-domain y axis that keeps one saved state per TransAsFFTAxisMode value.
 * InitializeStates creates those states from the current domain with no amplitude scaling, and
 * SaveState stores the current scaling and domain into the state for the current mode. LoadState
 * finds a state by key, applies its mode (which selects log or linear scaling) and its amplitude
 * scaling, then its domain. Each mode or scaling change raises the axis-state-changed event.
 */
using System;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Misc;
using Solrilor.Utils.Command;
using Solrilor.Graph.Drawing;
using Solrilor.FFT;
using Solrilor.DataSources;

namespace Solrilor.Plots
{
    public class TransASFFTYAxis : TransAsAxis
    {
        FFTAmplitudeScaling _FFTAmplitudeScaling;
        /// <summary>
        /// Log is the default mode, matching the logarithmic setting applied in InitializeFFTYAxis.
        /// </summary>
        TransAsFFTAxisMode _FFTYAxisMode = TransAsFFTAxisMode.Log;

        public TransASFFTYAxis(ScaleSide side, Solrilor.Graph.Scales.CartesianAxisScaling axisScaling, CommandStack commandStack,
            Solrilor.Graph.Drawing.DrawingElement ParentElement, TransASPlotBase plot)
            : base(side, axisScaling, commandStack, ParentElement, plot)
        {
            this.InitializeFFTYAxis();
        }

        public TransASFFTYAxis(ScaleSide side, Solrilor.Graph.Scales.CartesianAxisScaling axisScaling,
            BoxLabel label, CommandStack commandStack, Solrilor.Graph.Drawing.DrawingElement ParentElement,
            TransASPlotBase plot)
            : base(side, axisScaling, label, commandStack, ParentElement, plot)
        {
            this.InitializeFFTYAxis();
        }

        /// <summary>
        /// Both constructors call this, leaving a new axis logarithmic with no amplitude scaling.
        /// </summary>
        public void InitializeFFTYAxis()
        {
            this.FFTAmplitudeScaling = FFTAmplitudeScaling.None;
            this.AmplitudeScalingText = FFTAmplitudeScaling.None.ToString();
            this.Logarithmic = true;
        }

        /// <summary>
        /// Every mode state starts with a copy of the current domain, so all modes begin with the
        /// same range.
        /// </summary>
        protected override void InitializeStates()
        {
            this.CurrentState = FFTYAxisMode.ToString();

            foreach (TransAsFFTAxisMode fft in Enum.GetValues(typeof(TransAsFFTAxisMode)))
            {
                AxisState state = new AxisState(fft.ToString());
                state.FftAxisMode = fft;
                state.YScaleModi = (int)(FFTAmplitudeScaling.None);
                state.Domain = new Domain(new Interval<double>(this.AxisScaling.DomainValueHolder.Value.First, this.AxisScaling.DomainValueHolder.Value.Last));
                this.YAxisState.Add(state);
            }
        }

        public FFTAmplitudeScaling FFTAmplitudeScaling
        {
            get { return _FFTAmplitudeScaling; }
            set
            {
                // The displayed scaling text follows the enum name, and listeners are notified on
                // every set, even when the value is unchanged.
                _FFTAmplitudeScaling = value;
                this.AmplitudeScalingText = value.ToString();
                RaiseAxisStateChangedEvent();
            }
        }

        public TransAsFFTAxisMode FFTYAxisMode
        {
            get { return _FFTYAxisMode; }
            set
            {
                _FFTYAxisMode = value;
                // The enum name doubles as the key of the state that SaveState and LoadState use.
                this.CurrentState = _FFTYAxisMode.ToString();
                RaiseAxisStateChangedEvent();
            }
        }

        public override void SaveState()
        {
            // If no state matches the current key, nothing is saved.
            AxisState state = this.GetState(this.CurrentState);
            if (state != null)
            {
                state.YScaleModi = (int)FFTAmplitudeScaling;
                state.Domain = new Domain(this.AxisScaling.DomainValueHolder.Value.First, this.AxisScaling.DomainValueHolder.Value.Last);
            }
        }

        public override void LoadState(string StateKey)
        {
            // CurrentState changes even when no stored state matches the key.
            this.CurrentState = StateKey;

            AxisState state = this.YAxisState.Find(item => item.StateKey.Equals(StateKey));

            // Any exception is swallowed, so a failure can leave the mode and scaling applied but
            // the domain unchanged.
            try
            {
                if (state != null)
                {
                    // The stored integer is cast straight back to the enum.
                    FFTAmplitudeScaling newScaling = (FFTAmplitudeScaling) state.YScaleModi;
                    this.SetFFTYAxisMode(state.FftAxisMode, newScaling);

                    // Zunächst wird die DomäneG gesetzt
                    this.AxisScaling.SetDomain(new Interval<double>(state.Domain.Min, state.Domain.Max));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lin, FFTmVLin and Phase use a linear axis; Log and any unlisted mode use a logarithmic
        /// axis, with the mode forced to Log. Each call raises the state-changed event twice, once
        /// for the mode and once for the scaling.
        /// </summary>
        private void SetFFTYAxisMode(TransAsFFTAxisMode mode, FFTAmplitudeScaling AmplitudeScaling)
        {
            switch (mode)
            {
                case TransAsFFTAxisMode.Lin:
                    this.SetYAxisLogMode(false);
                    this.FFTYAxisMode = mode;
                    this.FFTAmplitudeScaling = AmplitudeScaling;
                    break;
                case TransAsFFTAxisMode.Log:
                    this.SetYAxisLogMode(true);
                    this.FFTYAxisMode = mode;
                    this.FFTAmplitudeScaling = AmplitudeScaling;
                    break;
                case TransAsFFTAxisMode.FFTmVLin:
                    this.SetYAxisLogMode(false);
                    this.FFTYAxisMode = mode;
                    this.FFTAmplitudeScaling = AmplitudeScaling;
                    break;
                case TransAsFFTAxisMode.Phase:
                    this.SetYAxisLogMode(false);
                    this.FFTYAxisMode = mode;
                    this.FFTAmplitudeScaling = AmplitudeScaling;
                    break;
                default:
                    this.SetYAxisLogMode(true);
                    this.FFTYAxisMode = TransAsFFTAxisMode.Log;
                    this.FFTAmplitudeScaling = AmplitudeScaling;
                    break;
            }
        }
    }
}
