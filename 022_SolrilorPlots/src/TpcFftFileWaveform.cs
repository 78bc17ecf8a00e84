/*
 * Shows an FFT of one channel from one measurement in a file. It builds a chain from a file source
 * to an FFT source and keeps the FFT end as DataSource. The file details (path, indexes, channel
 * name, error text) are read back through the first link of that chain, falling back to -1 or an
 * empty string when it is missing. Clone, file replacement, the file definition and the
 * description are all rebuilt from those values.
 */
using System;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.DataSources;

namespace Solrilor.Plots
{
    public class TpcFftFileWaveform : TpcFftWaveformBase
    {
        public TpcFftFileWaveform(string filePath, int measurementIndex, int channelIndex)
        {
            // A negative measurement or channel index leaves the waveform without a data source.
            if (measurementIndex < 0 || channelIndex < 0)
            {
                this.DataSource = null;
                return;
            }

            this.DataSource = CreateDataSource(filePath, measurementIndex, channelIndex);
        }

        /// <summary>
        /// The file source feeds the FFT source as its linked drain, and only the FFT source is
        /// returned.
        /// </summary>
        private WaveformDataSource CreateDataSource(string filePath, int measurementIndex, int channelIndex)
        {
            var dataSource = new Tpc5FileDataSource(filePath, measurementIndex, channelIndex);
            var fftDataSource = new TpcFFTDataSource(TpcWaveformBase.ExternDisplayElements.MainGuiSyncCtx);
            dataSource.SetLinkedDataDrain(fftDataSource);
            return fftDataSource;
        }

        private Tpc5FileDataSource FileDataSource
        {
            get
            {
                // CreateDataSource stores the FFT end of the chain; the file source is its first
                // link.
                return (Tpc5FileDataSource)this.DataSource.FirstLinkedDataSource;
            }
        }

        public override TpcWaveformBase Clone()
        {
            // The clone gets a fresh file-to-FFT chain for the same file, measurement and channel,
            // then takes the display settings from this waveform's description.
            TpcFftFileWaveform waveClone = new TpcFftFileWaveform(this.FilePath, this.MeasurementIndex, this.ChannelIndex);

            WaveformDescription connol = this.GetDescription();
            waveClone.SetProperties(connol);

            return waveClone;
        }

        public override bool GloballyReplaceFile(string sourceFile, string destFile)
        {
            // The comparison ignores case through ToLower. On a match, the chain is rebuilt for
            // destFile with the same measurement and channel; otherwise the base class decides.
            if (sourceFile.ToLower() == this.FilePath.ToLower())
            {
                this.DataSource = CreateDataSource(destFile, MeasurementIndex, ChannelIndex);
                return true;
            }
            else
            {
                return base.GloballyReplaceFile(sourceFile, destFile);
            }
        }

        /// <summary>
        /// Returns null only for a null channel name; the empty-string fallback still produces a
        /// definition.
        /// </summary>
        public Tpc5FileDef GetFileDef()
        {
            if (this.ChannelName == null)
            {
                return null;
            }
            return new Tpc5FileDef(this.FilePath, this.MeasurementIndex, this.ChannelIndex, this.ChannelName, this.DataSource);
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            return GlobalBlockConf.GetShowBlockForFile(this.FilePath, this.MeasurementIndex, this.ChannelIndex,
                                                   blockNr);
        }

        public Tpc5FileHandle File
        {
            get
            {
                return this.FileDataSource != null ? FileDataSource.File : null;
            }
        }

        private int MeasurementIndex
        {
            get
            {
                return this.FileDataSource != null ? FileDataSource.MeasurementIndex : -1;
            }
        }

        private int ChannelIndex
        {
            get
            {
                return this.FileDataSource != null ? FileDataSource.ChannelIndex : -1;
            }
        }

        private string FilePath
        {
            get
            {
                return this.FileDataSource != null ? FileDataSource.FilePath : "";
            }
        }

        private string ChannelName
        {
            get
            {
                return this.FileDataSource != null ? FileDataSource.ChannelName : "";
            }
        }

        private String ErrorText
        {
            get
            {
                return this.FileDataSource != null ? FileDataSource.ErrorText : "";
            }
        }

        /// <summary>
        /// A disposed waveform gives an empty description. Otherwise the description records the
        /// file location and the FFT type, with no marker, and takes ReferenceID and MathType from
        /// the last linked source when there is one.
        /// </summary>
        public override WaveformDescription GetDescription()
        {
            if (Disposed)
            {
                return new WaveformDescription();
            }
            var connol = base.GetDescription();
            connol.FilePath = this.FilePath;
            connol.MeasurementIndex = this.MeasurementIndex;
            connol.ChannelIndex = this.ChannelIndex;
            connol.WaveformType = WaveformType.FFT;
            connol.ShowMarker = false;
            if (this.LastLinkedDataSource != null)
            {
                connol.ReferenceID = LastLinkedDataSource.UniqueDataSourceID;
                connol.MathType = LastLinkedDataSource.MathType;
            }
            return connol;
        }

        public override string LegendText
        {
            get
            {
                if (Disposed)
                {
                    return "";
                }

                // With no open file, the legend shows the source's error text.
                if (this.File == null)
                {
                    return this.ErrorText;
                }
                string legendText;
                string shownFilePath;
                // Paths starting with expr lose every occurrence of expr\. Other paths show only
                // the file name, giving for example data.tpc5[0,2] or Ch1 (data.tpc5[0,2]).
                if (FilePath != null && FilePath.StartsWith("expr", StringComparison.OrdinalIgnoreCase))
                {
                    //located on expr\\ 
                    shownFilePath = FilePath.Replace(@"expr\", "");
                }
                else
                {
                    shownFilePath = System.IO.Path.GetFileName(FilePath);
                }
                if (ChannelName == null)
                {
                    legendText = string.Format("{0}[{1},{2}]", shownFilePath, this.MeasurementIndex, this.ChannelIndex);
                }
                else
                {
                    legendText = string.Format("{3} ({0}[{1},{2}])", shownFilePath, this.MeasurementIndex, this.ChannelIndex, ChannelName);//shown in graphical legend
                }
                return legendText;
            }
        }
    }
}
