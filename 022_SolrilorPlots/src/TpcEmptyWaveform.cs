/*
 * Represents a waveform with no data: Y lookups return empty arrays, OnGetData returns null, and
 * both block indexes are -1.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.DataSources;
using Solrilor.Utils;
using Solrilor.GlobalRecordingLogs;
using Solrilor.MeasurementMetaData;
using Solrilor.Controls;

namespace Solrilor.Plots
{
    public class TpcEmptyWaveform : TpcWaveformBase
    {
        public override double[] GetYFromX(double x)
        {
            return new double[0];
        }

        public override double[] GetYFromX(double x, int blockNr)
        {
            return new double[0];
        }

        protected override List<AbstractTimeData> OnGetData()
        {
            return null;
        }

        public override void GetBlockIndexes(out int blockStart, out int blockEnd)
        {
            // Both bounds are -1, which marks that no block exists.
            blockStart = blockEnd = -1;
        }
    }

}
