/*
 * Shows a device input as a marker waveform, backed by a TpcInputDataSource built from a device
 * index, a board letter and an input number. The legend takes its name from the amplitude metadata
 * and falls back to the data source name. Block visibility is looked up through a key derived from
 * the input and rebuilt when the data source changes. GetDescription records the input address,
 * with the board stored as an offset from 'A' and the marker flag forced off.
 */
using System;
using System.Collections.Generic;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.HdfFiles;
using Solrilor.Utils;
using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing;
using Solrilor.Controls.CrashReport;

namespace Solrilor.Plots
{
    public class TpcMarkerWaveform : TpcMarkerWaveformBase
    {
        /// <summary>
        /// Block-visibility key derived from the input; null when the source is not an input
        /// source.
        /// </summary>
        private string _key;
        /// <summary>
        /// Backing field of NewDataFlag; this class only reads and writes it through the property.
        /// </summary>
        bool _newDataFlag;
        
        public TpcMarkerWaveform(int deviceIndex, char boardAddress, int inputNumber)
        {
            DataSource = new TpcInputDataSource(deviceIndex, boardAddress, inputNumber);
        }
        
        public string Key
        {
            get
            {
                // Rebuilds the key on demand while it is empty; it stays null for non-input
                // sources.
                if (string.IsNullOrEmpty(_key))
                    OnDataSourceChanged();
                return _key;
            }
        }

        #region public properties
        
        /// <summary>
		/// Der Text im Kanalnamen (Legende)
		/// </summary>
        public override string LegendText
        {
            get
            {
                if (Disposed)
                {
                    return "";
                }
                try
                {
                    // The amplitude metadata name is used first; null metadata falls back to the
                    // data source name.
                    var amp = DataSource.GetAmplitudeMetaData();
                    if (amp == null)
                        return DataSource.Name ;
                    return amp.Name;
                }
                catch (Exception ex)
                {
                    // Critical exceptions are rethrown; any other failure falls back to the source
                    // name, or to an empty string when there is no source.
                    if (UnhandledExceptionHandler.IsCriticalException(ex))
                        throw;
                    return DataSource != null ? DataSource.Name : "";
                }                
            }
        }

        public bool NewDataFlag
        {
            get { return _newDataFlag; }
            set { _newDataFlag = value; }
        }
        #endregion
        
        #region public functions

        /// <summary>
        /// erzeugt eine Kopie eines Waveforms und gibt eine Referenz auf die Kopie zurück
        /// </summary>
        /// <returns>neu erzeugter Waveform</returns>
        public override TpcWaveformBase Clone()
        {                            
            // The clone gets a new input source for the same device, board and input; the cast
            // throws if the current source is not a TpcInputDataSource.
            TpcInputDataSource src = (TpcInputDataSource)DataSource;
            TpcMarkerWaveform waveform = new TpcMarkerWaveform(src.DeviceIndex, src.BoardAddress, src.InputNumber);

            WaveformDescription description = GetDescription();
            waveform.SetProperties(description);

            return waveform;
        }
        #endregion
        #region GDI-Drawing functions

        public override WaveformDescription GetDescription()
        {
            if (Disposed)
            {
                return new WaveformDescription();
            }


            var description =  base.GetDescription();
            if (DataSource == null)
                return description;
            TpcInputDataSource source = (TpcInputDataSource)DataSource;
            description.DeviceIndex = source.DeviceIndex;
            // Board letters become zero-based numbers, e.g. 'C' - 'A' = 2.
            description.Board = source.BoardAddress - 'A';
            description.Input = source.InputNumber;
            description.WaveformType = WaveformType.Marker;
            description.ShowMarker = false;
            return description;
        }
        #endregion
        protected override void OnDataSourceChanged()
        {
            if (DataSource == null || !(DataSource is TpcInputDataSource))
            {
                _key = null;
                return;
            }

            var src = (TpcInputDataSource)DataSource;
            _key = GlobalBlockConf.Key(src.Input);
        }

        public override bool ShouldShowBlock(int blockNr)
        {            
            var src = DataSource as TpcInputDataSource;
            // Without an input source or input object, the base class decides visibility.
            if (src == null || src.Input == null)
                return base.ShouldShowBlock(blockNr);
            return GlobalBlockConf.GetShowBlockForKey(Key, blockNr);
        }
        protected override void CheckVisibleBlocks(List<int> visibleBlks)
        {
            var src = DataSource as TpcInputDataSource;
            if (src == null || src.Input == null)
            {
                base.CheckVisibleBlocks(visibleBlks);
                return;
            }
            GlobalBlockConf.GetShowBlockForChannel(src.Input, visibleBlks);
        }


    }
}
