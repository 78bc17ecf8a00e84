using System.Collections.Generic;
using Solrilor.DataSources;
using Solrilor.FileExport.Ifc;
using Solrilor.MeasurementMetaData;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.FileExport.UserInterface
{
    /// <summary>
    /// A channel to export, read from its data source: a recorder input, a channel of a file or
    /// any other waveform source. Scaling and names come from the source's amplitude meta data.
    /// </summary>
    public class Channel : IChannel
    {
        private readonly WaveformDataSource _src;
        private readonly List<IBlock> _blocks = new List<IBlock>();
        private AmplitudeMetaData _yMetaData;
        private string _name;

        public Channel(Input input)
            : this(new TpcInputDataSource(input))
        {
        }

        public Channel(WaveformDataSource src)
        {
            _src = src;
        }

        /// <summary>
        /// Channel channelIndex of measurement measurementIndex of a data file (a relative path
        /// is taken in the experiment folder).
        /// </summary>
        public Channel(string filePath, int measurementIndex, int channelIndex)
            : this(new Tpc5FileDataSource(filePath, measurementIndex, channelIndex))
        {
        }

        public WaveformDataSource Src
        {
            get { return _src; }
        }

        /// <summary>
        /// The channel name of the source's meta data (its display name where that has none),
        /// unless one is set.
        /// </summary>
        public string Name
        {
            get
            {
                if (_name != null)
                {
                    return _name;
                }
                return string.IsNullOrEmpty(YMetaData.Name) ? _src.Name : YMetaData.Name;
            }
            set { _name = value; }
        }

        private AmplitudeMetaData YMetaData
        {
            get
            {
                if (_yMetaData == null)
                {
                    _yMetaData = _src.GetAmplitudeMetaData();
                }
                return _yMetaData;
            }
        }

        public int AnalogMask
        {
            get { return YMetaData.AnalogMask; }
        }

        public int MarkerMask
        {
            get { return YMetaData.MarkerMask; }
        }

        public double BinToVoltFactor
        {
            get { return YMetaData.BinToVoltFactor; }
        }

        public double BinToVoltConstant
        {
            get { return YMetaData.BinToVoltConstant; }
        }

        public double VoltToPhysicalFactor
        {
            get { return YMetaData.VoltToPhysicalFactor; }
        }

        public double VoltToPhysicalConstant
        {
            get { return YMetaData.VoltToPhysicalConstant; }
        }

        public string PhysicalUnit
        {
            get { return YMetaData.PhysicalUnit; }
        }

        public bool HasRawData
        {
            get { return _src.HasRawData(); }
        }

        public IList<IBlock> Blocks
        {
            get { return _blocks; }
        }

        /// <summary>
        /// Same number of blocks, each of the same length, rate, trigger sample and times.
        /// </summary>
        public bool HasSameBlocks(IChannel otherChannel)
        {
            if (otherChannel.Blocks.Count != _blocks.Count)
            {
                return false;
            }
            for (int i = 0; i < _blocks.Count; i++)
            {
                IBlock a = _blocks[i];
                IBlock b = otherChannel.Blocks[i];
                if (a.ReducedBlockLength != b.ReducedBlockLength || a.ReducedSampleRateHertz != b.ReducedSampleRateHertz ||
                    a.ReducedTriggerSample != b.ReducedTriggerSample || a.StartTime != b.StartTime || a.TriggerTimeSeconds != b.TriggerTimeSeconds)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsHardwareChannel
        {
            get { return _src is TpcInputDataSource; }
        }

        /// <summary>
        /// The recorder input of a hardware channel, else null.
        /// </summary>
        public IHardwareChannelInfo HardwareChannelInfo
        {
            get
            {
                var input = _src as TpcInputDataSource;
                return input != null && input.Input != null ? new HardwareChannelInfo(input.Input) : null;
            }
        }

        public IFileChannelInfo FileChannelInfo
        {
            get { return null; }
        }

        /// <summary>
        /// The names of the marker bits (at least two; "" where none is given).
        /// </summary>
        public IList<string> MarkerNames
        {
            get
            {
                var names = new List<string>();
                for (int i = 0; i < System.Math.Max(2, YMetaData.NumberOfMarkerBits); i++)
                {
                    names.Add(YMetaData.MarkerNames == null ? "" : YMetaData.GetMarkerName(i));
                }
                return names;
            }
        }
    }

    /// <summary>
    /// Board, input and ADC of a recorder input.
    /// </summary>
    public class HardwareChannelInfo : IHardwareChannelInfo
    {
        private readonly Input _input;

        public HardwareChannelInfo(Input input)
        {
            _input = input;
        }

        public char BoardAddress
        {
            get { return _input.Board.BoardAddress; }
        }

        public int NrOfChannelsPerBoard
        {
            get { return _input.Board.Inputs.Count; }
        }

        public int InputNumber
        {
            get { return _input.InputIndex; }
        }

        public int AdcSpeed
        {
            get { return _input.Info.AdcResolutionInBits; }
        }

        public bool HasIndividualBlocksPerInput
        {
            get { return _input.Board.HasIndividualBlocksPerInput; }
        }

        public bool IsDualMode
        {
            get
            {
                var mode = _input.Board.TimeBaseSettings.TimeBaseMode;
                return mode == TimeBaseMode.EcrDual || mode == TimeBaseMode.EcrDualExtended;
            }
        }
    }
}
