using Solrilor.DataSources;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    public class TpcYTWaveform : TpcYTWaveformBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataSource">
        /// Data source from which values are read.
        /// </param>
        public TpcYTWaveform(IYTDataSource dataSource)
            : this(new TpcYTDataSource(dataSource))
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataSource">
        /// Data source from which values are read.
        /// </param>
        public TpcYTWaveform(TpcYTDataSource dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>
        /// The entry is in the legend only while the waveform is visible.
        /// </summary>
        public override bool ShowInLegend => Visible;

        public override string LegendText
        {
            get
            {
                // for point channels (e. g. 'PointOfRealTimeChannelName')
                // we show the "meta data" in the legend because the 'real'
                // name is already written as channel name
                if (DataSource is TpcPointDataSource tpcPointDataSource)
                {
                    return tpcPointDataSource.PointDataSource.Description;
                }
                return DataSource.Name;
            }
        }

        public override bool ActivateAutoscroll => true;

        /// <summary>
        /// The copy reads the same data source and takes over the display settings through the
        /// description.
        /// </summary>
        public override TpcWaveformBase Clone()
        {
            var waveform = new TpcYTWaveform((TpcYTDataSource)DataSource);
            waveform.SetProperties(GetDescription());
            return waveform;
        }
    }
}
