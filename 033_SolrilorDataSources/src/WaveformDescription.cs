/*
 * Identifies one curve, either a hardware input named by device, board and input number or a
 * measurement channel in a file, together with its display settings, labels, formulas and child
 * curves. The WaveformType setter folds the file variants into their live types, so whether a
 * curve comes from a file is decided by FilePath alone, through IsFile and IsHardwareChannel.
 * Several equality helpers compare only the fields one kind of curve needs, while Equals with its
 * flags compares the whole identity. ToString and the name helpers show boards as letters and
 * inputs counted from one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using Solrilor.FFT;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
	/// <summary>
	/// Each alias takes the numeric value of the type it names, so an alias and its target compare
	/// equal. Raw starts a separate range at 100, so the four types after it take 101 to 104.
	/// </summary>
	public enum WaveformType
	{
		None,
		YT,
		XYPoint,
		YTMemory,
		YTAveraging,
		YTFile,
		FFT,
		FFTMemory,
		FFTAveraging,
		FFTFile,
		XY,
		Marker,
		MarkerBus,
		MarkerFile,

		// Names the plots (022) and scalar tables (067) use for the types above.
		Unknown = None,
		YTWaveform = YT,
		TimeDomain = YT,
		TpcFileWfm = YT,
		AltTpc5Waveform = YTFile,
		TpcPoint = XYPoint,
		TpcXY = XY,
		AltXYWaveform = XY,
		TpcDigitalWaveform = Marker,
		TpcMarkerWfm = Marker,
		DigitalWaveform = Marker,
		TpcBusWaveform = MarkerBus,
		DigitalBusWaveform = MarkerBus,
		TpcFileMarker = MarkerFile,

		// Types the scalar tables (067) name that no curve of this assembly has.
		Raw = 100,
		AltTpc5ECR,
		TimeCorrelation,
		Xcorr,
		Ratio,
	}


    /// <summary>
    /// Aliases equal their targets, for example Raw equals None, so a switch cannot list both as
    /// separate cases.
    /// </summary>
    public enum CalculationType
	{
		None,
		FFT,
		AveragingYT,
		AveragingFFT,

        AvrgFFTListener,

        // Calculations the plots (022), formula editor (025) and scalar tables (067) name that no
        // source of this assembly does.
        Trigger,
        InverseFFT,
        Magnitude,
        Measured,
        DC,
        RMS,
        ChannelStandardDeviation,
        ChannelPowerSpectrum,
        OldTSFrequency,
        OldTSFrequencyAndHilbert,

        // Names those parts and the export (045) use for the types above.
        All = None,
        Raw = None,
        RawDataSource = None,
        Normal = None,
        Primary = None,
        Standard = None,
        ChannelData = None,
        MeasuringChannel = None,
        Self = FFT,
        FFT_Phase = AvrgFFTListener,
        Averaging = AveragingYT,
        TimeAveraging = AveragingYT,
        Velocity = AveragingYT,
        Envelope = AveragingYT,
        Average = AveragingFFT,
	}

	public class WaveformDescription : IEquatable<WaveformDescription>
	{
        /// <summary>
        /// -1 in DeviceIndex, Board and Input marks a curve that is not a hardware input; the file
        /// constructors set all three to -1.
        /// </summary>
        public int DeviceIndex = -1;
		public int Board = -1;
		public int Input = -1;
        /// <summary>
        /// -1 means the curve is not split into blocks; IsBlockWaveform, Equals and GetHashCode
        /// test against this value.
        /// </summary>
        public int BlockNr = -1;
        
        // Hardware ChannelName from Transpc Driver (don't use this for the GUI because its confusing)
        public string ChannelName = "";

        public string ReferenceName = "";
        public int ReferenceIndex = -1;
        public string ReferenceID = "";

		/// <summary>
		/// Written only through the WaveformType property, which never stores FFTFile, MarkerFile
		/// or YTFile.
		/// </summary>
		private WaveformType _type;

		public CalculationType MathType;

        public WaveformDescription XRefCurve;
        public bool DefaultXAxis;

        public string FormulaName;
        public List<WaveformDescription> Children = new List<WaveformDescription>();

        public int ActiveFormulaIdx;
		public List<string> Formulas = new List<string>();

        public List<PlotLabelDescription> PlotLabels = new List<PlotLabelDescription>();
        public List<ArrowMeasureIndicatorDescription> ArrowMeasureIndicators = new List<ArrowMeasureIndicatorDescription>();

		public bool Visible = true;
		public float LineWidth;

		public string MnemonicTableName = "";
        public bool IsMsb;
        public NumberSystem NumberSystem;
		public string PhysicalUnit = "V";
		
		public FFTAmplitudeScaling AmplitudeScaling;
		
		public string FilePath;
		public int MeasurementIndex;
		public int ChannelIndex = -1;
		public ColorDescription Color;

		/// <summary>
		/// -1 means no marker bit is chosen; ToString adds a marker suffix only when the mask is
		/// zero or above.
		/// </summary>
		public int MarkerMask = -1;
		
		public int XPos;
		public int YPos;
		
		public bool ShowMarker;
		
		public string XmlAdditionalDescription;

		public string SourceCollector;
		
		public string XAxisLabel;

		public WaveformDescription()
		{
		}

        public WaveformDescription(int yBand, int yRuler)
        {
            // XPos receives the ruler and YPos the band, so the parameter order is the reverse of
            // the field order.
            this.XPos = yRuler;
            this.YPos = yBand;
        }

        public WaveformDescription(string filePath, int measurementIndex, int channelIndex, WaveformType type, Color color, bool showMarker = false, int yBand = 0, int yRuler = 0) : this(yBand, yRuler)
        {
            WaveformType = type;
            this.DeviceIndex = -1;
            this.Board = -1;
            this.Input = -1;
			this.FilePath = filePath;
			this.MeasurementIndex = measurementIndex;
			this.ChannelIndex = channelIndex;
			this.Color = color;
			this.ShowMarker = showMarker;
		}

        /// <summary>
        /// board is a letter and is stored as its offset from 'A' (65), so 'A' becomes 0 and 'C'
        /// becomes 2; BoardAddr adds 65 back.
        /// </summary>
        public WaveformDescription(int deviceIndex, char board, int input ,WaveformType type, Color color, bool showMarker = false, int yBand = 0, int yRuler = 0) : this(yBand, yRuler)
		{
			this.WaveformType = type;
			this.DeviceIndex = deviceIndex;
			this.Board = board-65;
			this.Input = input;
			this.FilePath = null;
			this.ChannelIndex = -1;
			this.Color = color;
            this.ShowMarker = showMarker;
		}

        /// <summary>
        /// Like the constructor above, but selects a block instead of setting the waveform type,
        /// which stays at its default None.
        /// </summary>
        public WaveformDescription(int deviceIndex, char board, int input, int blockNr, Color color, bool showMarker, int yBand, int yRuler) : this(yBand, yRuler)
        {
            this.DeviceIndex = deviceIndex;
            this.Board = board - 65;
            this.Input = input;
            this.BlockNr = blockNr;
            this.FilePath = null;
            this.ChannelIndex = -1;
            this.Color = color;
            this.ShowMarker = showMarker;
        }

        /// <summary>
        /// File constructor that selects a block; DeviceIndex, Board and Input are set to -1, and
        /// WaveformType stays None.
        /// </summary>
        public WaveformDescription(string filePath, int measurementIndex, int channelIndex, int blockNr, Color color, bool showMarker, int yBand, int yRuler) : this(yBand, yRuler)
        {
            this.DeviceIndex = -1;
            this.Board = -1;
            this.Input = -1;
            this.FilePath = filePath;
            this.MeasurementIndex = measurementIndex;
            this.ChannelIndex = channelIndex;
            this.BlockNr = blockNr;
            this.Color = color;
            this.ShowMarker = showMarker;
        }

        [XmlElement(ElementName = "type")]
        public WaveformType WaveformType
        {
            get
            {
                return _type;
            }
            set
            {
                // FFTFile is stored as FFT, MarkerFile as Marker and YTFile as YT, so reading the
                // property never returns a file type and a file origin shows only through
                // FilePath. Aliases of those types, such as AltTpc5Waveform and TpcFileMarker, are
                // folded the same way.
                if (value == WaveformType.FFTFile)
                    value = WaveformType.FFT;
                else if (value == WaveformType.MarkerFile)
                    value = WaveformType.Marker;
                else if (value == WaveformType.YTFile)
                    value = WaveformType.YT;

                _type = value;
            }
        }

        /// <summary>
        /// Returns a bool indicating if the wavwform is a hw channel (as opposed to a wavefrom file).
        /// </summary>
        public bool IsHardwareChannel { get { return !IsFile; } }

        /// <summary>
        /// Returns a bool indicating if the waveform is a waveform file (as opposed to a hw channel).
        /// </summary>
        public bool IsFile { get { return !String.IsNullOrEmpty(this.FilePath); } }

        /// <summary>
        /// True for any BlockNr other than -1, including 0.
        /// </summary>
        public bool IsBlockWaveform { get { return !(BlockNr == -1); } }
        public char BoardAddr { get { return (char)(Board + 65); } }

        public string RelativeFilePath
        {
            get
            {
                // Keeps only the file name under a "data" folder, so two files with the same name
                // in different folders give the same relative path; EqualsFile compares this
                // value.
                return Path.Combine("data", Path.GetFileName(this.FilePath));
            }
        }

        public void ManipulateIsHardwareChannel(int BoardNumber)
        {
            this.DeviceIndex = BoardNumber;
            this.Board = BoardNumber;
            this.Input = BoardNumber;
        }

        public void SetChannelName()
        {
            // Example: DeviceIndex 0, Board 1 and Input 2 give "B3 (0.B3)".
            ChannelName = string.Format("{1}{2} ({0}.{1}{2})", DeviceIndex, BoardAddr, Input + 1);
        }

        public String GetInputName()
        {

            // With the same values this gives "0B3", with no separator.
            return string.Format("{0}{1}{2}", DeviceIndex, BoardAddr, Input + 1);
        }

        public override string ToString()
        {
            if (this.IsHardwareChannel)
            {
                if(MarkerMask >= 0)
                {
                    // The suffix is the bit position counted from one, so a mask of 4 gives "M3".
                    // For a mask with several bits the truncated logarithm picks the highest bit,
                    // so 6 also gives "M3".
                    var mIndex = (Int32)Math.Log(MarkerMask, 2) + 1;
                    return String.Format("{0}{1}{2} - M{3}", DeviceIndex, BoardAddr, Input + 1, mIndex);
                }
                return String.Format("{0}{1}{2}", DeviceIndex, BoardAddr, Input + 1);
            }
            else if (this.IsFile)
            {
                // A file curve shows as its file name followed by measurement and channel index,
                // such as "name[1,3]".
                return String.Format("{0}[{1},{2}]", Path.GetFileName(this.FilePath), this.MeasurementIndex, this.ChannelIndex);
            }
            else
                return base.ToString();
        }

        public bool EqualsInput(WaveformDescription waveformDescripion)
        {
            // Passes the board as its letter through BoardAddr, which matches the char parameter
            // of the overload below.
            return EqualsInput(waveformDescripion.DeviceIndex, waveformDescripion.BoardAddr, waveformDescripion.Input);
        }

        public bool EqualsInput(int DeviceIndex, char BoardIndex, int InputIndex)
        {
            if (this.DeviceIndex != DeviceIndex)
                return false;

            if (this.BoardAddr != BoardIndex)
                return false;

            if (this.Input != InputIndex)
                return false;

            return true;
        }

        /// <summary>
        /// Two file curves match when both have a file path and share the file name (folders are
        /// ignored through RelativeFilePath), the measurement index and the channel index; type and
        /// display settings are not compared.
        /// </summary>
        public bool EqualsFile(WaveformDescription waveformDescription)
        {
            if (waveformDescription == null)
                return false;

            if (!waveformDescription.IsFile)
                return false;

            if (!this.IsFile)
                return false;

            if (!object.Equals(this.RelativeFilePath, waveformDescription.RelativeFilePath))
                return false;

            if (this.MeasurementIndex != waveformDescription.MeasurementIndex)
                return false;

            if (this.ChannelIndex != waveformDescription.ChannelIndex)
                return false;

            return true;
        }

        /// <summary>
        /// Compares device, board, input, calculation type and marker mask; file path, block number
        /// and waveform type are not part of this check.
        /// </summary>
        public bool EqualsHardware(WaveformDescription waveformDescription)
        {
            if (waveformDescription == null)
                return false;

            if (!waveformDescription.IsHardwareChannel)
                return false;

            if (this.DeviceIndex != waveformDescription.DeviceIndex)
                return false;

            if (this.BoardAddr != waveformDescription.BoardAddr)
                return false;

            if (this.Input != waveformDescription.Input)
                return false;

            if (this.MathType != waveformDescription.MathType)
                return false;

            if (this.MarkerMask != waveformDescription.MarkerMask)
                return false;

            return true;
        }

        /// <summary>
        /// Adds no check beyond EqualsHardware.
        /// </summary>
        public bool EqualsYTHardware(WaveformDescription waveformDescription)
        {
            if (!this.EqualsHardware(waveformDescription))
                return false;

            return true;
        }

        /// <summary>
        /// Adds no check beyond EqualsFile.
        /// </summary>
        public bool EqualsYTFile(WaveformDescription waveformDescription)
        {
            if (!this.EqualsFile(waveformDescription))
                return false;

            return true;
        }

        /// <summary>
        /// FFT curves must also sit at the same XPos and YPos, that is the same ruler and band.
        /// </summary>
        public bool EqualsFFTHardware(WaveformDescription waveformDescription)
        {
            if (!this.EqualsHardware(waveformDescription))
                return false;

            if (this.XPos != waveformDescription.XPos)
                return false;

            if (this.YPos != waveformDescription.YPos)
                return false;

            return true;
        }

        public bool EqualsFFTFile(WaveformDescription waveformDescription)
        {
            if (!this.EqualsFile(waveformDescription))
                return false;

            if (this.XPos != waveformDescription.XPos)
                return false;

            if (this.YPos != waveformDescription.YPos)
                return false;

            return true;
        }

        

        /// <summary>
        /// Compares the whole identity. Passing false for ReferenceIDActive or MathTypeActive drops
        /// that check. BlockNr is compared only when this instance has one other than -1.
        /// </summary>
        public bool Equals(WaveformDescription waveformDescription, bool ReferenceIDActive, bool MathTypeActive)
        {
            if (waveformDescription == null)
                return false;

            if (this.DeviceIndex != waveformDescription.DeviceIndex)
                return false;

            if (this.Board != waveformDescription.Board)
                return false;

            if (this.Input != waveformDescription.Input)
                return false;

            if (this.BlockNr != -1 && this.BlockNr != waveformDescription.BlockNr)
                return false;

            if (!object.Equals(this.FilePath, waveformDescription.FilePath))
                return false;

            if (this.MeasurementIndex != waveformDescription.MeasurementIndex)
                return false;

            if (this.ChannelIndex != waveformDescription.ChannelIndex)
                return false;

            if (this.WaveformType != waveformDescription.WaveformType)
                return false;

            // ReferenceID is called on this side, so it must not be null while the flag is set;
            // the field starts as an empty string.
            if (ReferenceIDActive && !this.ReferenceID.Equals(waveformDescription.ReferenceID))
                return false;

            if (MathTypeActive && this.MathType != waveformDescription.MathType)
                return false;

            if (!StringHelper.CompareString(this.FormulaName, waveformDescription.FormulaName))
                return false;

            if (this.MarkerMask != waveformDescription.MarkerMask)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            int result = 0;

            // Each step multiplies the running value by 7 before adding the next field, so equal
            // numbers in different fields usually lead to different results.
            result = 7 * result + this.DeviceIndex;
            result = 7 * result + this.Board;
            result = 7 * result + this.Input;
            result = (this.BlockNr != -1) ? 7 * result + this.BlockNr : 0;
            result = (this.FilePath != null) ? 7 * result + this.FilePath.GetHashCode() : 0;
            result = 7 * result + this.MeasurementIndex;
            result = 7 * result + this.ChannelIndex;
            result = 7 * result + this.WaveformType.GetHashCode();
            result = (this.ReferenceID != null) ? 7 * result + this.ReferenceID.GetHashCode() : 0;
            result = 7 * result + this.MathType.GetHashCode();
            result = (this.FormulaName != null) ? 7 * result + this.FormulaName.GetHashCode() : 0;
            result = 7 * result + this.MarkerMask;

            return result;
        }

        /// <summary>
        /// MathType is always compared here; only the ReferenceID check is optional.
        /// </summary>
        public bool Equals(WaveformDescription waveformDescription, bool ReferenceIDActive)
        {
            return Equals(waveformDescription, ReferenceIDActive, true);
        }

        /// <summary>
        /// IEquatable implementation; compares with both ReferenceID and MathType checks on.
        /// </summary>
        public bool Equals(WaveformDescription waveformDescription)
        {
            return Equals(waveformDescription, true, true);
        }

		public override bool Equals(object obj)
		{
            // The same reference is equal without any field check. Anything that is not a
            // WaveformDescription becomes null through as, and so compares unequal.
            if (this == obj)
                return true;

            return this.Equals(obj as WaveformDescription);
		}
    }
}
