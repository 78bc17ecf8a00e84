/*
 * Shows as an XY waveform the samples of one measurement and channel read from a file through a
 * Tpc5FileDataSource. The constructor creates that source only when both indices are non-negative;
 * otherwise DataSource stays null, and the private accessors fall back to -1 or empty strings. The
 * legend, description, clone and file-def methods all read the path and indices back from the
 * current data source. Because of this, GloballyReplaceFile swapping the source changes what every
 * later call reports.
 */
using System;
using System.IO;
using Solrilor.DataSources;
using Solrilor.HdfFiles;

namespace Solrilor.Plots
{
    public class TpcXYFileWaveform : TpcXYWaveformBase
    {
        public TpcXYFileWaveform(string filePath, int measurementIndex, int channelIndex)
        {
            // A negative index leaves DataSource null, so File returns null and LegendText returns
            // ErrorText, which is then "".
            if (measurementIndex < 0 || channelIndex < 0)
                DataSource = null;
            else
            DataSource = new Tpc5FileDataSource(filePath, measurementIndex, channelIndex);
            DefaultXAxis = true;
        }

        /// <summary>
        /// Cast of the inherited DataSource; if the base property holds a source of another type,
        /// the cast throws.
        /// </summary>
        private Tpc5FileDataSource FileDataSource
        {
            get { return (Tpc5FileDataSource)DataSource; }
        }

        internal Tpc5FileHandle File
        {
            get
            {
                if (FileDataSource == null)
                    return null;
                return FileDataSource.File;
            }
        }

        /// <summary>
        /// Gives -1 when there is no source, the same value the constructor rejects. A Clone of a
        /// source-less waveform therefore passes -1 on and is also source-less.
        /// </summary>
        private int MeasurementIndex
        {
            get
            {
                if (FileDataSource == null)
                    return -1;
                return FileDataSource.MeasurementIndex;
            }
        }
        private int ChannelIndex
        {
            get
            {
                if (FileDataSource == null)
                    return -1;
                return FileDataSource.ChannelIndex;
            }
        }
        private string FilePath
        {
            get
            {
                if (FileDataSource == null)
                    return "";
                return FileDataSource.FilePath;
            }
        }
        private string ChannelName
        {
            get
            {
                if (FileDataSource == null)
                    return "";
                return FileDataSource.ChannelName;
            }
        }
        private string ErrorText
        {
            get
            {
                if (FileDataSource == null)
                    return "";
                return FileDataSource.ErrorText;
            }
        }

        public override string LegendText
        {
            get
            {
                if (Disposed)
                    return "";
                if (File == null)
                    return ErrorText;
                string text;

                string name = Path.GetFileName(FilePath);
                // With no channel name the legend is, for file "data.tpc5", measurement 0 and
                // channel 2, "data.tpc5[0,2]"; with name "Ch1" it is "Ch1 (data.tpc5[0,2])",
                // placeholder {3} coming first.
                if (ChannelName == null)
                    text = string.Format("{0}[{1},{2}]", name, MeasurementIndex, ChannelIndex);
                else
                text = string.Format("{3} ({0}[{1},{2}])", name, MeasurementIndex, ChannelIndex, ChannelName);

                return text;
            }
        }

        public override TpcWaveformBase Clone()
        {
            // The clone opens its own data source from the same path and indices rather than
            // sharing this one, but it reuses the same X data source object.
            TpcXYFileWaveform displayWave =new TpcXYFileWaveform(FilePath, MeasurementIndex, ChannelIndex);
            WaveformDescription description = this.GetDescription();
            displayWave.SetProperties(description);
            displayWave.SetXDataSource(this.XDataSource);
            return displayWave;
        }

        public override bool GloballyReplaceFile(string sourceFile, string destFile)
        {
            // Paths are compared case-insensitively through ToLower. On a match, a new source for
            // destFile keeps the current measurement and channel indices.
            if (sourceFile.ToLower() == FilePath.ToLower())
            {
                DataSource = new Tpc5FileDataSource(destFile, MeasurementIndex, ChannelIndex);
                return true;
            }
            return base.GloballyReplaceFile(sourceFile, destFile);
        }

        /// <summary>
        /// Null only when the source reports a null channel name. Without a source, ChannelName is
        /// "", so a def with an empty path and -1 indices is still returned.
        /// </summary>
        public Tpc5FileDef GetFileDef()
        {
            if (ChannelName == null)
                return null;
            return new Tpc5FileDef(FilePath, MeasurementIndex, ChannelIndex, ChannelName, DataSource);
        }

        public override Solrilor.DataSources.WaveformDescription GetDescription()
        {
            // A disposed waveform gets an empty description instead of one built from base and
            // source state.
            if (Disposed)
                return new Solrilor.DataSources.WaveformDescription();
            WaveformDescription description = base.GetDescription();
            description.FilePath = FilePath;
            description.MeasurementIndex = MeasurementIndex;
            description.ChannelIndex = ChannelIndex;
            description.WaveformType = WaveformType.XY;
            description.ShowMarker = false;
            description.SetChannelName();
            // Left null when no linked source exists.
            description.ReferenceID = (LastLinkedDataSource != null) ? LastLinkedDataSource.UniqueDataSourceID : null;
            description.DefaultXAxis = DefaultXAxis;
            return description;
        }

        /// <summary>
        /// File waveforms report no block range, so both outputs are always -1.
        /// </summary>
        public override void GetBlockIndexes(out int blockStart, out int blockEnd)
        {
            // we report -1 for both <blockStart> and <blockEnd>
            blockStart = -1;
            blockEnd = -1;
        }
    }
}
