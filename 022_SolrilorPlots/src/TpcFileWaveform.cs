/*
 * Plots one channel of one measurement stored in a file as a Y-over-time waveform. It is backed by
 * a Tpc5FileDataSource, which the constructors, file replacement and reference replacement create
 * or swap in from a path, a measurement index and a channel index. The private accessors read
 * these values back through the data source and return -1 or an empty string when there is none,
 * so callers need no null checks. Each time the data source changes, a lookup key is rebuilt from
 * the same three values and used to ask GlobalBlockConf which blocks to show. GetDescription and
 * LegendText turn the same values into a saved description and a legend label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solrilor.Graph.Drawing;
using Solrilor.DataSources;
using Solrilor.HdfFiles;
using Solrilor.TpcAccess;
using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing;

namespace Solrilor.Plots
{
    public class TpcFileWaveform: TpcYTWaveformBase
    {
        /// <summary>
        /// Cached block-visibility key derived from path, measurement and channel; null while there
        /// is no data source and rebuilt lazily by Key.
        /// </summary>
        string _key;
        /// <summary>
        /// Opens the file asynchronously by default.
        /// </summary>
        public TpcFileWaveform(string filePath, int measurementIndex, int channelIndex)
            : this(filePath, measurementIndex, channelIndex, true)
        {

        }

        public TpcFileWaveform(string filePath, int measurementIndex, int channelIndex, bool OpenFileAsynchronuous)
        {            
            // Negative indices leave the waveform without a data source, so the accessors below
            // return -1 and empty strings and no file is opened.
            if (measurementIndex < 0 || channelIndex < 0)
            {
                DataSource = null;
                return;
            }

            DataSource = new Tpc5FileDataSource(filePath, measurementIndex, channelIndex, OpenFileAsynchronuous);
        }

        public TpcFileWaveform(Tpc5FileDataSource FileSource)
        {
            DataSource = FileSource;
        }

        /// <summary>
        /// Typed view of DataSource; a null source gives null, and a source of another type makes
        /// the cast throw.
        /// </summary>
        Tpc5FileDataSource FileDataSource
        {
            get { return (Tpc5FileDataSource)DataSource; }
        }
        
        #region override functions

        public override TpcWaveformBase Clone()
        {                        
            // The clone gets its own data source built from the same path and indices, opened
            // asynchronously, and then copies the display settings through a description round
            // trip.
            var waveform = new TpcFileWaveform(FilePath, MeasurementIndex, ChannelIndex);

            WaveformDescription description = GetDescription();
            waveform.SetProperties(description);

            return waveform;
        }

        public override bool GloballyReplaceFile(string sourceFile, string destFile)
        {
            // Paths are compared case-insensitively by lower-casing both; on a match the channel
            // is reopened from destFile with the same measurement and channel indices, otherwise
            // the base class decides.
            if (sourceFile.ToLower() == this.FilePath.ToLower())
            {
                DataSource = new Tpc5FileDataSource(destFile, MeasurementIndex, ChannelIndex);
                return true;
            }
            else
                return base.GloballyReplaceFile(sourceFile, destFile);
        }

        public override bool ReplaceReference(ReferenceObject reference)
        {
            // Only file descriptions are accepted; any other payload leaves the data source
            // untouched and returns false.
            if (reference.Data is Tpc5FileDescription)
            {
                var data = (Tpc5FileDescription)reference.Data;
                DataSource = new Tpc5FileDataSource(data.FilePath, data.MeasurementNumber, data.Channel);
                return true;
            }
            else
                return false;
        }

        public Tpc5FileDef GetFileDef()
        {
            // Returns no file definition without a channel name; this also covers a missing data
            // source, because ChannelName then returns an empty string.
            if (string.IsNullOrEmpty(ChannelName))
                return null;
            return new Tpc5FileDef(FilePath, MeasurementIndex, ChannelIndex, ChannelName, DataSource);
        }

        protected override void OnDataSourceChanged()
        {            
            // Without a data source the key is cleared; otherwise it is rebuilt from the current
            // path and indices, so a replaced file or channel gets a new key.
            if (DataSource == null)
            {
                _key = null;
                return;
            }
            _key = GlobalBlockConf.Key(this.FilePath, this.MeasurementIndex, this.ChannelIndex);
        }

        public string Key
        {
            get
            {
                // Rebuilds the key on demand while it is still empty; with no data source it stays
                // null.
                if (string.IsNullOrEmpty(_key))
                    OnDataSourceChanged();
                return _key;
            }
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            // Visibility of a single block is looked up by the cached key, while
            // CheckVisibleBlocks passes the path and indices directly.
            return GlobalBlockConf.GetShowBlockForKey(Key, blockNr);
        }

        protected override void CheckVisibleBlocks(List<int> visibleBlks)
        {
            GlobalBlockConf.GetShowBlockForFile(FilePath, MeasurementIndex, ChannelIndex, visibleBlks);
        }
        
        #endregion
        
        #region public properties
        
        /// <summary>
        /// Die Datei, welche an dieser Stelle geöffnet ist 
        /// </summary>
        public Tpc5FileHandle File
        {
            get
            {
                if (FileDataSource == null)
                    return null;
                return FileDataSource.File;
            }
        }
        /// <summary>
        /// Der Mesurement-Index, welcher dieser Kurve entspricht
        /// </summary>
        int MeasurementIndex
        {
            get
            {
                if (FileDataSource == null)
                    return -1;
                return FileDataSource.MeasurementIndex;
            }
        }
        /// <summary>
        /// Der Channel-Index innerhalb des gewählten Mesurement, welcher durch diesen Waveform repräsentiert wird
        /// </summary>
        int ChannelIndex
        {
            get
            {
                if (FileDataSource == null)
                    return -1;
                return FileDataSource.ChannelIndex;
            }
        }

        /// <summary>
        /// Der Dateiname der die durch diesen Waveform dargestellt Datei
        /// </summary>
        string FilePath
        {
            get
            {
                if (FileDataSource == null)
                    return "";
                return FileDataSource.FilePath;
            }
        }
        /// <summary>
        /// Der Kanalname, welcher zurzeit durch diesen Waveform repräsentiert wird
        /// </summary>
        string ChannelName
        {
            get
            {
                if (FileDataSource == null)
                    return "";
                return FileDataSource.ChannelName;
            }
        }
        /// <summary>
        /// errortext, welche nur einmalig decodiert wird (wegen Performance in OnPaint)
        /// </summary>
        string ErrorText
        {
            get
            {
                if (FileDataSource == null)
                    return "";
                return FileDataSource.ErrorText;
            }
        }
        
        #endregion
        
        #region GDI-Drawing
        
        public override WaveformDescription GetDescription()
        {
            // A disposed waveform yields an empty description instead of reading its data source.
            if (Disposed)
            {
                return new WaveformDescription();
            }

            var description = base.GetDescription();
            description.FilePath = this.FilePath;
            description.MeasurementIndex = this.MeasurementIndex;
            description.ChannelIndex = this.ChannelIndex;
            description.WaveformType = WaveformType.YTFile;
            description.ShowMarker = this.ShowMarker;
            description.SetChannelName();
            // Reference ID and math type are copied only when a linked data source exists;
            // otherwise they keep what the base description set.
            if (LastLinkedDataSource != null)
            {
                description.ReferenceID = LastLinkedDataSource.UniqueDataSourceID;
                description.MathType = LastLinkedDataSource.MathType;
            }
            return description;
        }
        
        public override string LegendText
        {
            get
            {
                if (Disposed)
                {
                    return "";
                }
                // Without an open file the legend shows the data source's error text instead of a
                // name.
                if (File == null)
                    return ErrorText;

                string text;
                string filePath;
                // Paths beginning with expr have every expr\ removed and the rest is shown as is;
                // other paths are cut to the file name, e.g. C:\data\run.tpc5 becomes run.tpc5.
                if (FilePath != null && FilePath.StartsWith("expr", StringComparison.OrdinalIgnoreCase))
                    filePath = FilePath.Replace("expr\\", "");
                else
                    filePath = Path.GetFileName(FilePath);
                // Example: run.tpc5, measurement 0, channel 2 named U1 gives U1 (run.tpc5[0,2]);
                // without a name it is run.tpc5[0,2].
                if (ChannelName == null)
                {
                    text = string.Format("{0}[{1},{2}]", filePath, MeasurementIndex, ChannelIndex);
                }
                else
                {
                    text = string.Format("{3} ({0}[{1},{2}])", filePath, MeasurementIndex, ChannelIndex, ChannelName);
                }
                // With an active formula the text is wrapped in the formula name, e.g. abs(U1
                // (run.tpc5[0,2])).
                if (ActiveFormulaIdx >= 0)
                    text = string.Format(FormulaName + "({0})", text);
                return text;
            }
        }
        
        #endregion
    }
}
