/*
 * Describes one trigger with its block, channel, waveforms and time metadata, works out its
 * x-position on screen, and orders triggers by trigger time.
 */
using System;
using System.Collections.Generic;
using Solrilor.MeasurementMetaData;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.Plots
{
    public class TriggerDescription : IComparable
    {
        public TriggerDescription(int blockNr)
        {
            BlockNr = blockNr;
        }

        public string ChannelName { get; set; } = "";

        public List<TpcWaveformBase> Waveforms { get; set; } = new List<TpcWaveformBase>();

        public string BlockDescritpion { get; set; }

        public int ClusterNumber { get; set; }

        public bool ECRDualMode { get; set; }

        public bool IsTriggerVisible { get; set; }

        public bool IsFile { get; set; }

        public int BlockNr { get; set; }

        public TimeMetaData TimeMetaData { get; set; }

        public TimeBaseMode BaseMode { get; set; }

        public float TriggerScreenPos
        {
            get
            {
                // With no waveforms the result is NaN. Otherwise the first waveform's plot axis,
                // which must be a TransAsAxis, supplies the offset and scaling. For example,
                // offset 0.5 and scaling 0.001 with TriggerSample 200 give 0.7 seconds, which the
                // waveform's axis then maps to a screen position.
                if (Waveforms.Count == 0) return float.NaN;
                var waveform = Waveforms[0];
                double offset, scaling;

                (waveform.Plot.GetXAxis() as TransAsAxis).GetXAxisScaling(this.TimeMetaData, out offset, out scaling);

                return (float)(waveform.XAxis.ToScreen(offset + (TimeMetaData.TriggerSample * scaling)));
            }
        }

        public TransAsAxis XAxis { get; set; }

        public int CompareTo(object obj)
        {
            if (obj is TriggerDescription)
            {
                TriggerDescription instance = (TriggerDescription)obj;
                // Triggers sort by ascending trigger time, and any object that is not a
                // TriggerDescription compares as equal.
                return TimeMetaData.TriggerTimeSeconds.CompareTo(instance.TimeMetaData.TriggerTimeSeconds);
            }
            return 0;
        }
    }
}
