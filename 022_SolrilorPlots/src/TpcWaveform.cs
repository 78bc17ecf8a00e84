/*
 * Draws a live device input as a Y-over-time waveform and overlays overload markers on its legend
 * sample. The data source is usually a TpcInputDataSource, but the second constructor accepts any
 * WaveformDataSource, so the visibility, description and legend code checks the type and falls
 * back when it differs. Block visibility uses a key derived from the input, cached in _key and
 * rebuilt when the data source changes. On each paint, DrawLegendSample reads the live and
 * per-measurement overload state of the input and keeps timestamps and flags in fields between
 * paints, so red markers stay visible for at least 500 ms. ResetOverload only sets a flag that the
 * next legend paint acts on.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Solrilor.Graph.Drawing;
using Solrilor.DataSources;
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
	/// <summary>
	/// TPC- Waveform 
	/// </summary>
    public class TpcWaveform : TpcYTWaveformBase
    {
        /// <summary>
        /// Flags for the orange outlines above and below the sample, recomputed on every legend
        /// paint from the measurement state and the red fills.
        /// </summary>
        bool _WasAbove;
        bool _WasBelow;
        bool _NewDataFlag;
        /// <summary>
        /// Set by ResetOverload and consumed by the next DrawLegendSample, which clears the outline
        /// flags and writes a reset to the input.
        /// </summary>
        bool _ResetOverload;
        string _key;

        #region properties

        public TpcWaveform(int deviceIndex, char boardAddress, int inputNumber)
            : this(new TpcInputDataSource(deviceIndex, boardAddress, inputNumber))
        {

        }
        /// <summary>
        /// Measurement number seen at the last legend paint; starting at -1 means any other number
        /// on the first paint counts as a new measurement.
        /// </summary>
        int _LastMeasNum = -1;
        /// <summary>
        /// Times of the last live overload and underload; MinValue keeps the 500 ms hold false
        /// until one has been seen.
        /// </summary>
        DateTime _TimeOfLastOverload = DateTime.MinValue;
        DateTime _TimeOfLastUnderload = DateTime.MinValue;
        bool _showOverloadStatus = true;

        public TpcWaveform(WaveformDataSource dataSource)
        {            
            DataSource = dataSource;
        }

        /// <summary>
        /// gibt an, ob der Waveform overload ausblenden (true) oder einblenden (false) soll (Default: true). Mit ResetOverload kann er zurückgesetzt werden.
        /// </summary>
        /// <remarks>
        /// Die Property wurde eingeführt, da die mit dem Overload verbundenen Funktionalitäten nicht im InputModel
        /// als auch TpcInputDataSource gekapselt werden können. Ziel war es das OverloadModel und die dazugelörige Waveform ausklink- und einfügbar zu machen.
        /// 
        /// Time of Last / first ... (siehe Kommentar von ##) für die Anzeigedauer funktioniert nur korrekt, wenn der Waveform mit ShowOverloadStatus = true geplottet wird.
        /// </remarks>
        public bool ShowOverloadStatus
        {
            get { return _showOverloadStatus; }
            set{ _showOverloadStatus = value; }
        }
       
        /// <summary>
        /// Zurückdrehen der Anzeige der Überlast auf false
        /// </summary>
        public void ResetOverload()
        {
            // Only marks the reset and asks for a redraw; the state is cleared during the next
            // legend paint.
            _ResetOverload = true;
            NeedsRedraw();
        }
        #endregion
        #region override functions

        public override TpcWaveformBase Clone()
        {
            // Cloning depends on the math type of the last linked source: plain inputs get a new
            // YT source from the data source manager, trigger waveforms reuse an existing trigger
            // source, and any other type throws.
            var src = this.DataSource.LastLinkedDataSource;
            if (src.MathType == CalculationType.None)
            {
                // The cast throws if the source is not an input source.
                var tpcSrc = (TpcInputDataSource)DataSource;
                var cloneSource = TpcDataSourceManager.Instance.CreateDataSource(WaveformDataSourceType.YT, tpcSrc.DeviceIndex, tpcSrc.BoardAddress, tpcSrc.InputNumber,
                                                                                 CalculationType.None, Plot.WfmDisplay.ExternDisplayElements.MainGuiSyncCtx);
                var waveform = new TpcWaveform(cloneSource);

                WaveformDescription description = GetDescription();
                waveform.SetProperties(description);

                return waveform;
            }
            else if(src.MathType == CalculationType.Trigger)
            {
                var tpcSrc = (TpcInputDataSource)DataSource;
                // Looks up an existing trigger source for the same device, board and input instead
                // of creating one.
                var triggerSource = TpcDataSourceManager.Instance.SearchDataSource(tpcSrc.DeviceIndex, tpcSrc.BoardAddress, tpcSrc.InputNumber, CalculationType.Trigger);
                if (triggerSource != null)
                {
                    var waveform = new TpcWaveform(triggerSource);
                    var description = GetDescription();
                    waveform.SetProperties(description);
                    return waveform;
                }
                else // No Trigger Datasource found: Create dummy source
                {
                    // With no trigger source found, the clone gets an uninitialized input source
                    // that carries this waveform's description.
                    var description = GetDescription();

                    //create dummy datasource
                    var source = new TpcInputDataSource();
                    source.IsInitialized = false;
                    source.Description = description;

                    var waveform = new TpcWaveform(source);
                    var description2 = GetDescription();
                    waveform.SetProperties(description2);
                    return waveform;
                }
            }
            else
                throw new Exception("TpcWaveform: Can't clone this waveform");
        }

        protected override void OnDataSourceChanged()
        {
            // Non-input sources get no key, so the visibility methods below fall back to the base
            // class for them.
            if (DataSource == null || !(DataSource is TpcInputDataSource))
            {
                _key = null;
                return;
            }

            var src = (TpcInputDataSource)DataSource;
            _key = GlobalBlockConf.Key(src.Input);
        }

        private string InputKey
        {
            get
            {
                // Rebuilds the key on demand while it is empty.
                if (string.IsNullOrEmpty(_key))
                    OnDataSourceChanged();
                return _key;
            }
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            var src = DataSource as TpcInputDataSource;
            // Without an input source or input object, the base class decides visibility.
            if (src == null || src.Input == null)
                return base.ShouldShowBlock(blockNr);
            return GlobalBlockConf.GetShowBlockForKey(InputKey, blockNr);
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
        
        #endregion

        #region GDI-Drawing

        public override WaveformDescription GetDescription()
        {
            if (Disposed)
            {
                return new WaveformDescription();
            }

            var description = base.GetDescription();
            // A non-input source is described as device -1, board 'A' (stored as 0) and input -1.
            var source = DataSource as TpcInputDataSource;
            int deviceIndex = -1;
            char boardAddress = 'A';
            int inputNumber = -1;
            if (source != null)
            {
                deviceIndex = source.DeviceIndex;
                boardAddress = source.BoardAddress;
                inputNumber = source.InputNumber;
            }
            description.DeviceIndex = deviceIndex;
            description.Board = boardAddress - 'A';
            description.Input = inputNumber;
            description.WaveformType = WaveformType.YT;
            // Reference ID and math type come from the last linked data source, not from
            // DataSource itself.
            description.ReferenceID = LastLinkedDataSource.UniqueDataSourceID;
            description.SetChannelName();
            description.MathType = LastLinkedDataSource.MathType;
            description.ShowMarker = this.ShowMarker;
            return description;
        }

        public override bool GloballyReplaceFile(string sourceFile, string destFile)
        {
            // Only an empty sourceFile is handled: destFile must split on "->" into exactly two
            // parts, e.g. R1->channel, the left part must equal this waveform's Reference, and the
            // right part must pass CheckDragString; its device, board and input then become the
            // new input source. Any non-empty sourceFile returns false.
            if (string.IsNullOrEmpty(sourceFile))
            {
                string[] temp = destFile.Split(new string[] { "->" }, StringSplitOptions.None);
                if (temp.Length != 2)
                    return false;
                if (!temp[0].Equals(Reference))
                    return false;

                var info = RegexPatterns.CheckDragString(temp[1]);
                if (info != null)
                {
                    DataSource = new TpcInputDataSource(info.DeviceIndex, info.BoardAddress, info.InputNumber);
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public override bool ReplaceReference(ReferenceObject reference)
        {
            // Only string payloads are parsed as a drag string; other payloads, or strings that
            // don't match, leave the source unchanged and return false.
            if (reference.Data is string)
            {
                string tpcChannel = reference.Data.ToString();

                var info = RegexPatterns.CheckDragString(tpcChannel);
                if (info != null)
                {
                    DataSource = new TpcInputDataSource(info.DeviceIndex, info.BoardAddress, info.InputNumber);
                    return true;
                }
            }
            return false;
        }
        #endregion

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
                // Name and metadata are taken from the source returned by GetLastDataSource, not
                // from DataSource directly.
                var src = WaveformDataSource.GetLastDataSource(DataSource);
                try
                {
                    var amp = src.GetAmplitudeMetaData();
                    if (amp == null)
                        return src.Name;
                    string text = amp.Name;
                    // An active formula wraps the name, e.g. abs(U1).
                    if (ActiveFormulaIdx >= 0)
                        text = string.Format(FormulaName + "({0})", text);
                    return text;
                }
                catch (Exception ex)
                {
                    // Critical exceptions are rethrown; others fall back to the source name, or to
                    // an empty string when there is none.
                    if (UnhandledExceptionHandler.IsCriticalException(ex))
                        throw;
                    return src != null ? src.Name : "";
                }                
            }
        }

        public override void DrawLegendSample(DrawingContext c, RectangleF rect)
        {
            try
            {
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                var source = DataSource as TpcInputDataSource;

                // Without overload display, or without a valid input source, only the base sample
                // is drawn.
                if (!_showOverloadStatus || source == null || !source.IsValid)
                {
                    base.DrawLegendSample(c, rect);
                    return;
                }

                // The live state drives the red fills; the per-measurement state, together with
                // the red fills, drives the orange outlines.
                ADCOverloadState newState = source.Input.OverloadStatusLive;
                ADCOverloadState prevState = source.Input.OverloadStatusMeasurement;
                // A pending reset clears the outline flags once and writes 1.0 to the input's
                // ResetOverload trigger setting.
                if (_ResetOverload)
                {
                    _WasAbove = false;
                    _WasBelow = false;
                    _ResetOverload = false;
                    if (DataSource is TpcInputDataSource)
                    {
                        //brack ein (für einen Schaltvorgang) und wieder aus (automatisch)
                        TpcInputDataSource dataSource = (TpcInputDataSource)DataSource;
                        dataSource.Input.TriggerSettings.ResetOverload = 1.0;
                    }
                }
                bool red1 = (newState & ADCOverloadState.OverloadDetectedAboveLimit) != 0;
                bool red2 = (newState & ADCOverloadState.OverloadDetectedBelowLimit) != 0;
                // Each live overload or underload refreshes its timestamp, which starts the 500 ms
                // hold below.
                if (red1)
                    _TimeOfLastOverload = DateTime.Now;
                if (red2)
                    _TimeOfLastUnderload = DateTime.Now;

                // Example: an overload last seen at time t keeps red1 true on every paint up to t
                // + 500 ms, even after the live state clears.
                red1 |= (DateTime.Now - _TimeOfLastOverload).TotalMilliseconds < 500;
                red2 |= (DateTime.Now - _TimeOfLastUnderload).TotalMilliseconds < 500;

                // A new measurement number resets the outline flags and is remembered for the next
                // paint.
                if (_LastMeasNum != system.Status.MeasurementNumber)
                {
                    _LastMeasNum = system.Status.MeasurementNumber;
                    _WasAbove = false;
                    _WasBelow = false;
                }

                // An outline is drawn when the measurement state has the flag or the red fill is
                // on.
                _WasAbove = ((prevState & ADCOverloadState.OverloadDetectedAboveLimit) != 0) | red1;
                _WasBelow = ((prevState & ADCOverloadState.OverloadDetectedBelowLimit) != 0) | red2;

                // DpiX / 25.4 is dots per millimetre, so onePixel is one device pixel in
                // millimetres, e.g. about 0.265 at 96 dpi; the strip sizes below use the same
                // unit.
                float onePixel = 1f / (c.graphics.DpiX / 25.4f);
                float startX = rect.X + 0.35f;
                float width = 8.75f;
                float height = 4 * onePixel;
                // Two strips four pixels high span the sample width: the top one marks overload
                // above the limit, the bottom one below it.
                RectangleF rectWasAbove = new RectangleF(startX, rect.Y, width, height);
                RectangleF rectWasBelow = new RectangleF(startX, rect.Bottom - 4 * onePixel, width, height);
                using (Pen pen = new Pen(Color.Orange, onePixel))
                {
                    using (Brush brush = new SolidBrush(Color.Red))
                    {
                        // Errors while drawing the markers are ignored, and the base sample is
                        // still drawn afterwards.
                        try
                        {
                            if (_WasAbove)
                                c.graphics.DrawRectangle(pen, rectWasAbove.X + 0.2f, rectWasAbove.Y + onePixel, width - onePixel, onePixel);
                            if (_WasBelow)
                                c.graphics.DrawRectangle(pen, rectWasBelow.X + 0.2f, rectWasBelow.Y + 2 * onePixel, width - onePixel, onePixel);
                            if (red1)
                                c.graphics.FillRectangle(brush, rectWasAbove);
                            if (red2)
                                c.graphics.FillRectangle(brush, rectWasBelow);
                        }
                        catch
                        {
                        }
                    }
                }
                // The base sample is drawn after the overlay.
                base.DrawLegendSample(c, rect);
            }
            catch (Exception)
            {


            }
        }

        public bool NewDataFlag
        {
            get { return _NewDataFlag; }
            set { _NewDataFlag = value; }
        }
    }
}
