/*
 * Exports each block of a set of channels to its own delimited text file (.asd): a header, then
 * one row per sample with a time column and, per channel, a signal column, two marker columns, or
 * both. WriteFile works out the conversion type, separator and decimal point, then calls
 * WriteAsciiFile once per block of the first channel. For marker exports on the first block,
 * WriteAsciiFile shows a checkbox dialog; its OK handler fills showMarkerSelectionPerChannel and
 * saves the choice as user settings. WriteAsciiHeader and the row loop both read that array, so it
 * must be filled before either runs. Samples are pulled in chunks through GetData and flushed to
 * the file every second chunk; the partial file is deleted if writing fails or the save job
 * reports an abort.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Solrilor.FileExport.Ascii
{
    /// <summary>
    /// The class for handling the grid file export.
    /// </summary>
    internal class AsciiFileJob
    {
        /// <summary>
        /// Chosen in WriteFile by comparing the export setting with the resource strings Marker and
        /// Both; any other value leaves Signal.
        /// </summary>
        private enum ConversionType
        {
            /// <summary>
            /// Export the channel signal.
            /// </summary>
            Signal,
            /// <summary>
            /// Export the channel markers (supported hardware only).
            /// </summary>
            Marker,
            /// <summary>
            /// Export the channel signal and markers (supported hardware only).
            /// </summary>
            Both
        }

        /// <summary>
        /// Middle part of each output file name, between the prefix and the three-digit block
        /// number.
        /// </summary>
        private string filename;

        /// <summary>
        /// Receives progress reports after each chunk and is polled for a pending abort at the same
        /// points.
        /// </summary>
        private readonly Solrilor.FileExport.Ifc.ISaveJob saveJob;

        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>
        /// The filename.
        /// </value>
        public string Filename
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
            }
        }

        /// <summary>
        /// Channel 0 sets the number of files, the block length and the timing for every file; the
        /// other channels are read with the same block index and sample count.
        /// </summary>
        readonly List<Solrilor.FileExport.Ifc.IChannel> channels = new List<Solrilor.FileExport.Ifc.IChannel>();
        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>
        /// The channels.
        /// </value>
        public List<Solrilor.FileExport.Ifc.IChannel> Channels
        {
            get { return channels; }
        }

        /// <summary>
        /// English culture makes double.ToString emit '.' as the decimal separator, which
        /// ConvertToEngineering6 and 9 then replace by the chosen decimal point.
        /// </summary>
        private static CultureInfo _culture = new CultureInfo("en");

        /// <summary>
        /// Per channel, [i,0] holds the name and [i,1] the text "True" or "False" from the marker
        /// dialog; a null [i,1] counts as not selected, because only the exact string "True" passes
        /// the checks in the header and row code.
        /// </summary>
        private string[,] showMarkerSelectionPerChannel;

        // Marker Settings //

        private Solrilor.FileExport.Ascii.Properties.Settings markersettings = new Solrilor.FileExport.Ascii.Properties.Settings();

        private const string Pattern6_1 = "0.00000e00";
        private const string Pattern6_2 = "#0.0000e00";
        private const string Pattern6_3 = "##0.000e00";
        private const string Pattern9_1 = "0.00000000e00";
        private const string Pattern9_2 = "#0.0000000e00";
        private const string Pattern9_3 = "##0.000000e00";

        /// <summary>
        /// Initializes a new instance of the <see cref="AsciiFileJob" /> class.
        /// </summary>
        /// <param name="saveJob">The save job.</param>
        public AsciiFileJob(Solrilor.FileExport.Ifc.ISaveJob saveJob)
        {
            this.saveJob = saveJob;
        }

        /// <summary>
        /// Writes the file.
        /// </summary>
        /// <param name="fileExport">The settings.</param>
        public void WriteFile(FileExportAscii fileExport)
        {
            //checks (should not occur)
            if (channels.Count == 0)
            {
                // Nothing is written and no error is raised when no channel is set.
                return;
            }

            // Added to the block index in each file name: 1 normally, 0 when the first channel is
            // a dual-mode hardware channel.
            int blockindexOffset = 1;
            Solrilor.FileExport.Ifc.IChannel channel = channels[0];
            if (channel.IsHardwareChannel && channel.HardwareChannelInfo.IsDualMode)
            {
                blockindexOffset = 0;
            }

            ConversionType conversion = ConversionType.Signal;
            string separator = fileExport.Separator;
            string decimalPoint = ".";
            if (fileExport.Conversion == ResFileExportAscii.Marker)
            {
                conversion = ConversionType.Marker;
            }
            else if (fileExport.Conversion == ResFileExportAscii.Both)
            {
                conversion = ConversionType.Both;
            }
            // Only tab, semicolon and comma are accepted; any other separator falls back to the
            // <Tab> token, which WriteAsciiFile turns into a tab character.
            if (separator != "<Tab>" && separator != ";" && separator != ",")
            {
                separator = "<Tab>";
            }
            if (fileExport.DecimalPoint == ResFileExportAscii.Comma)
            {
                decimalPoint = ",";
            }

            // One file per block of the first channel; every other channel is indexed with the
            // same i, so it must have at least as many blocks.
            for (int i = 0; i < channels[0].Blocks.Count; i++)
            {
                // {2:D3} pads the number to three digits: with prefix P, filename run, i = 4 and
                // offset 1 the name is P_run_005.asd.
                string newFile = string.Format("{0}_{1}_{2:D3}.asd", fileExport.FilenamePrefix, filename, i + blockindexOffset);
                string path = Path.Combine(fileExport.Directory, newFile);
                // Only the first block shows the marker dialog; later blocks reuse the selection
                // it stored in showMarkerSelectionPerChannel.
                bool showmarkerselection = true;
                if (i > 0)
                {
                    showmarkerselection = false;
                }

                WriteAsciiFile(path, fileExport.FilenamePrefix, i, fileExport.ScalePhysicalUnit, conversion, separator, decimalPoint, showmarkerselection);
            }
        }

        /// <summary>
        /// Writes the file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="headerName">Name of the header.</param>
        /// <param name="blkIndex">Index of the BLK.</param>
        /// <param name="scalePhysicalUnit">if set to <c>true</c>, scaled to the physical units; otherwise, scaled to volt.</param>
        /// <param name="conversion">The conversion type.</param>
        /// <param name="separator">The separator char, e.g. Tab for spreadsheet.</param>
        /// <param name="decimalPoint">The decimal point character.</param>
        /// <exception cref="System.ArgumentException">Export was canceled.</exception>
        private void WriteAsciiFile(string filename, string headerName, int blkIndex, bool scalePhysicalUnit, ConversionType conversion, string separator, string decimalPoint, bool firstblock)
        {
            // Marker and Both exports need each channel's marker choice before the header is
            // written, so the dialog runs here, ahead of WriteAsciiHeader.
            if (conversion == ConversionType.Both || conversion == ConversionType.Marker)
            {
                if (firstblock)
                {
                    // must be defined for each channel due to different file-header-format for signal/marker/both export -> "showMarkerSelectionPerChannel = new string[channels.Count, 1];" without "2" would show the "ok_click"-Channel Look ("[i, 0]" less index needed for channel marker selection-result and channel marker... )
                    this.showMarkerSelectionPerChannel = new string[channels.Count, 2];

                    // The dialog is disposed when the using block ends; its OK handler copies the
                    // checkbox states into showMarkerSelectionPerChannel and closes it.
                    using (MarkerSelection markerSelection = new MarkerSelection())
                    {
                        markerSelection.OkButtonClick.Click += new EventHandler(this.OkButtonMarkerSelection_Click);

                        // read from xml, get previous saved settings
                        List<string> new_allchannels = new List<string>();
                        List<string> new_allchannelsMarkerSelResult = new List<string>();
                        // Missing or unreadable saved settings leave the list empty, so every
                        // channel falls back to the name-based default below.
                        try
                        {
                            foreach (string variable in this.markersettings.MarkerChannels) // read previous saved channels with previous saved marker-selection-result
                                new_allchannels.Add(variable);
                        }
                        catch
                        {
                        }
                        try
                        {
                            // MarkerValues is matched to MarkerChannels by position, so both lists
                            // are read in the order they were saved.
                            foreach (string variable in this.markersettings.MarkerValues)
                            {
                                new_allchannelsMarkerSelResult.Add(variable);
                            }
                        }
                        catch
                        {
                        }

                        for (int i = 0; i < channels.Count; i++)
                        {
                            // Checkbox i is named "checkbox" + i and placed 20 px below the
                            // previous one; the OK handler finds it again by that name.
                            CheckBox checkbox = new CheckBox();
                            checkbox.Location = new Point(10, 10 + 20 * i);
                            checkbox.Name = "checkbox" + i.ToString();
                            checkbox.Text = channels[i].Name;

                            bool foundChannel = false; // to test if channel was found at the previous saved xml file
                            // Test if Marker was shown during previous export for the specific Channel found
                            try
                            {
                                // Every saved entry with this channel's name is applied, so with
                                // duplicates the last one wins; a saved value other than "True" or
                                // "False" leaves the checkbox unchecked, which is the CheckBox
                                // default.
                                for (int j = 0; j < new_allchannels.Count; j++) // if its an previous saved Marker Channel, the Marker selection must be shown with the previous saved result (true/false)
                                {
                                    if (new_allchannels[j] == channels[i].Name)
                                    {
                                        string markervalue = new_allchannelsMarkerSelResult[j];
                                        if (markervalue == "True")
                                        {
                                            checkbox.Checked = true;
                                        }
                                        if (markervalue == "False")
                                        {
                                            checkbox.Checked = false;
                                        }

                                        foundChannel = true;
                                    }
                                }
                            }
                            // if theres no previous saved Marker, show the new channel markers result at the Marker Selection Dialog
                            catch (Exception)
                            {
                                // Reached when MarkerValues has fewer entries than MarkerChannels;
                                // if no match had set foundChannel before the failure, the
                                // name-based default below overrides this value.
                                checkbox.Checked = true;
                            }

                            // A channel with no saved entry is preselected only if it is named
                            // exactly 0.A1, 0.A2, 0.A3 or 0.A4.
                            if (foundChannel == false)
                            {
                                if (checkbox.Text == "0.A1" || checkbox.Text == "0.A2" || checkbox.Text == "0.A3" || checkbox.Text == "0.A4")
                                {
                                    checkbox.Checked = true;
                                }
                                else
                                {
                                    checkbox.Checked = false;
                                }
                            }

                            markerSelection.Controls.Add(checkbox);

                            // Set on each pass, so the final height is 130 + 20 * (count - 1):
                            // four channels give a 190 x 190 dialog.
                            markerSelection.Size = new Size(190, 130 + i * 20);
                            markerSelection.StartPosition = FormStartPosition.CenterParent;
                            markerSelection.FormBorderStyle = FormBorderStyle.FixedSingle;
                            markerSelection.MaximizeBox = false;
                            // Only the name is stored here; [i,1] stays null unless OK is clicked,
                            // so closing the dialog any other way exports no marker columns.
                            showMarkerSelectionPerChannel[i, 0] = channels[i].Name;
                        }

                        // Blocks until the dialog closes, which the OK handler does after storing
                        // the selection.
                        markerSelection.ShowDialog();
                    }
                }
            }
            else // error check at the end of the file-header and when showing the progress
            {
                // A Signal export gets a fresh array whose selection entries are all null, so no
                // channel gets marker columns.
                this.showMarkerSelectionPerChannel = new string[channels.Count, 2];
            }

            // First progress call, with zero samples, before any data is read.
            saveJob.ShowProgress(filename, 0);

            try
            {
                // The first channel's (reduced) block length sets how many samples are read from
                // every channel.
                Solrilor.FileExport.Ifc.IBlock block1 = channels[0].Blocks[blkIndex];
                // Counts down by each chunk's size until the whole reduced block has been read.
                long nrOfSamples = block1.ReducedBlockLength;
                // The <Tab> token from WriteFile becomes a real tab only here, so both the header
                // and the rows use the character.
                if (separator == "<Tab>")
                {
                    separator = "\t";
                }

                // The writer is closed when the using block ends, before the catch below runs, so
                // the file can be deleted after a failure.
                using (TextWriter w = new StreamWriter(filename))
                {

                    WriteAsciiHeader(w, conversion, separator, block1);

                    double[][] data = new double[channels.Count][];
                    int[][] markers = new int[channels.Count][];
                    int[] markerValue = new int[channels.Count];
                    double sampleInterval = 1.0 / block1.ReducedSampleRateHertz;
                    // Time of the first sample, found by stepping back from the trigger by the
                    // trigger sample offset: at 1000 Hz, a trigger at 5 s and trigger sample 100
                    // give 4.9 s.
                    double dataTime = block1.TriggerTimeSeconds - block1.ReducedTriggerSample * sampleInterval;

                    // Samples per channel requested per chunk; a 600000-sample block is read as
                    // 262144, 262144 and 75712.
                    const int bufferSize = 1024 * 256;
                    int x = 0;
                    // With x starting at 0 and this limit at 1, the builder is written to the file
                    // after every second chunk and after the last one.
                    int flush_buffer_counter_max = 1;

                    // StringBuilder for datalines. Sometimes multiple lines are copied into one StringBuilder object an flushed into the textWriter
                    StringBuilder lineBuilder = new StringBuilder();
                    // Wraps the same StringBuilder, so marker columns that WriteMarker writes
                    // through it land in the current line between the signal values.
                    TextWriter lineWriter = new StringWriter(lineBuilder);

                    while (nrOfSamples > 0)
                    {

                        // The cast cannot overflow, because the value is at most bufferSize.
                        int sampleCount = (int)Math.Min(nrOfSamples, bufferSize);
                        List<int[]> markerValues = new List<int[]>();
                        // Returns one array per channel in channel order and appends the marker
                        // arrays to markerValues in the same order.
                        List<double[]> dataBuffers = GetData(sampleCount, blkIndex, scalePhysicalUnit, ref markerValues);

                        // Rows follow the length actually returned for the first channel, which
                        // may be less than sampleCount.
                        for (int i = 0; i < dataBuffers[0].Length; i++)
                        {
                            // The trigger time cancels, leaving (i - trigger sample) / rate for
                            // the first chunk: at 1000 Hz with trigger sample 100, the first row
                            // is -0.1 and row 100 is 0. Rounding to 10 digits removes
                            // floating-point residue.
                            double calTime = -block1.TriggerTimeSeconds + (dataTime + i * sampleInterval);
                            calTime = Math.Round(calTime, 10);
                            lineBuilder.Append(ConvertToEngineering9(calTime, decimalPoint));

                            for (int j = 0; j < channels.Count; ++j)
                            {
                                // Compares against "True", the text bool.ToString gives and the OK
                                // handler stores.
                                bool showmarkerselection = showMarkerSelectionPerChannel[j, 1] == true.ToString();
                                switch (conversion)
                                {
                                    // Each channel adds a leading separator and then its value, so
                                    // a row starts with the time and has no trailing separator.
                                    case ConversionType.Signal:
                                        {
                                            if (scalePhysicalUnit)
                                            {
                                                lineBuilder.Append(separator);
                                                lineBuilder.Append(ConvertToEngineering6(dataBuffers[j][i], decimalPoint));
                                            }
                                            else
                                            {
                                                lineBuilder.Append(separator);
                                                lineBuilder.Append(ConvertToEngineering6(dataBuffers[j][i], decimalPoint));
                                            }
                                            break;
                                        }
                                    // Unselected channels add no columns in Marker mode, matching
                                    // the header, which also skips them.
                                    case ConversionType.Marker:
                                        {
                                            if (showmarkerselection)
                                            {
                                                WriteMarker(markerValues[j][i], separator, lineWriter);
                                            }
                                            break;
                                        }
                                    // Always a signal column, plus the two marker columns for
                                    // selected channels, matching the three-column header entry.
                                    case ConversionType.Both:
                                        {
                                            if (scalePhysicalUnit)
                                            {
                                                lineBuilder.Append(separator);
                                                lineBuilder.Append(ConvertToEngineering6(dataBuffers[j][i], decimalPoint));
                                            }
                                            else
                                            {
                                                lineBuilder.Append(separator);
                                                lineBuilder.Append(ConvertToEngineering6(dataBuffers[j][i], decimalPoint));
                                            }
                                            if (showmarkerselection)
                                            {
                                                this.WriteMarker(markerValues[j][i], separator, lineWriter);
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            // AppendLine uses Environment.NewLine, the same line ending the header
                            // uses.
                            lineBuilder.AppendLine();
                        }

                        nrOfSamples -= sampleCount;

                        if (x == flush_buffer_counter_max || nrOfSamples == 0)							// Writes the file at the end or after every second buffer for better file writing speed
                        {
                            x = 0;
                            w.Write(lineBuilder.ToString());
                            lineBuilder.Clear();
                        }
                        else
                        {
                            x++;
                        }

                        // Reports the chunk as samples times channels; an abort requested during
                        // the chunk is only seen after the chunk has been formatted.
                        saveJob.ShowProgress(filename, sampleCount * channels.Count);
                        if (saveJob.CheckPendingAbort())
                        {
                            // Leads into the catch below, which deletes the partial file and
                            // rethrows to the caller.
                            throw new ArgumentException();
                        }
                        // Advances the start time of the next chunk by the rows just written.
                        dataTime += dataBuffers[0].Length * sampleInterval;
                    }
                }// w is disposed and Close is called
            }
            catch (Exception)
            {
                try
                {
                    // Failures while deleting are ignored, so the exception that is rethrown is
                    // the original one.
                    System.IO.File.Delete(filename);
                }
                catch (Exception)
                {
                }
                throw;
            }
        }

        /// <summary>
        /// Converts a double value into a string representation using the given decimal point.
        /// </summary>
        /// <param name="d">The value.</param>
        /// <param name="decimalPoint">The decimal point.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Double.ToString(System.String)")]
        public static string ConvertToEngineering6(double d, string decimalPoint)
        {
            // Uses the culture's general format, so 1234.5 gives "1234.5", or "1234,5" with a
            // comma, and very small values come out in exponent form such as "1E-07".
            string conv = d.ToString(_culture);
            return conv.Replace(".", decimalPoint);
        }

        /// <summary>
        /// Converts a double value into a string representation using the given decimal point.
        /// </summary>
        /// <param name="d">The value.</param>
        /// <param name="decimalPoint">The decimal point.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Double.ToString(System.String)")]
        public static string ConvertToEngineering9(double d, string decimalPoint)
        {
            // Produces the same text as ConvertToEngineering6; it is used for the time column.
            string conv = d.ToString(_culture);
            return conv.Replace(".", decimalPoint);
        }

        /// <summary>
        /// Writes the header.
        /// </summary>
        /// <param name="w">The write stream.</param>
        private void WriteAsciiHeader(TextWriter w, ConversionType convType, string sep, Solrilor.FileExport.Ifc.IBlock block)
        {
            // StartTime is formatted with the current culture's default DateTime format.
            w.WriteLine("Starttime" + sep + block.StartTime.ToString());
            // Any failure in this block drops the Triggertime line, and the rest of the header is
            // still written.
            try
            {
                // Splits the trigger time into whole seconds and the fraction. The whole seconds
                // are added to StartTime for the clock part, and the formatted digits after the
                // fraction's '.' are appended to it.
                long dTriggerSeconds = (Int64)Math.Truncate(block.TriggerTimeSeconds);
                double dTriggerSecondsRest = (block.TriggerTimeSeconds) - dTriggerSeconds;
                string[] dTriggerSecondsRestArray = Solrilor.Utils.StringUtils.NumberToString(dTriggerSecondsRest, Solrilor.Utils.NumberFormattingMode.Format6, 15).Split('.');
                if (dTriggerSecondsRestArray.Length > 1)
                {
                    DateTime newTriggerTime = block.StartTime.AddSeconds(dTriggerSeconds);
                    string TriggerTime2 = newTriggerTime.Hour.ToString("00") + ":" + newTriggerTime.Minute.ToString("00") + ":" + newTriggerTime.Second.ToString("00") + "." + dTriggerSecondsRestArray[1];
                    w.WriteLine("Triggertime" + sep + TriggerTime2);
                }
                else
                {
                    // With no '.' in the formatted fraction, only the count of whole seconds is
                    // written, not a clock time.
                    w.WriteLine("Triggertime" + sep + dTriggerSeconds.ToString());
                }
            }
            catch
            { }
            w.WriteLine("TriggerSample" + sep + block.ReducedTriggerSample.ToString());
            w.WriteLine("Samplerate" + sep + block.ReducedSampleRateHertz.ToString() + " Hz");
            w.WriteLine("Blocklength" + sep + block.ReducedBlockLength.ToString());
            w.WriteLine();

            // Three column-header rows (channel names, quantity, unit), each starting with a label
            // and the separator. header[3] holds two newlines, so with the one Join adds, two
            // blank lines separate the header from the data.
            string[] header = new string[4];
            header[0] = Solrilor.FileExport.Ascii.ResFileExportAscii.Channel + sep;
            header[1] = Solrilor.FileExport.Ascii.ResFileExportAscii.Time + sep;
            header[2] = "s" + sep;
            header[3] = System.Environment.NewLine + System.Environment.NewLine;

            for (int i = 0; i < channels.Count; i++)
            {
                bool showmarkerselection = showMarkerSelectionPerChannel[i, 1] == true.ToString();
                string name = channels[i].Name;
                // Marker names are read only for selected channels, at indices 0 and 1, one per
                // marker column.
                string markernames = showmarkerselection ? channels[i].MarkerNames[0] + sep + channels[i].MarkerNames[1] : "";
                switch (convType)
                {
                    case ConversionType.Signal:
                        {
                            header[0] += name;
                            header[1] += Solrilor.FileExport.Ascii.ResFileExportAscii.Signal;
                            header[2] += channels[i].PhysicalUnit;
                            break;
                        }
                    case ConversionType.Marker:
                        {
                            if (showmarkerselection)
                            {
                                // The channel name is repeated once per marker column.
                                header[0] += name + sep + name;
                                header[1] += markernames;
                                header[2] += "-" + sep + "-";
                            }
                            break;
                        }
                    case ConversionType.Both:
                        {
                            if (showmarkerselection)
                            {
                                header[0] += name + sep + name + sep + name;
                                header[1] += ResFileExportAscii.Signal + sep + markernames;
                                header[2] += channels[i].PhysicalUnit + sep + "-" + sep + "-";
                            }
                            else
                            {
                                header[0] += name;
                                header[1] += ResFileExportAscii.Signal;
                                header[2] += channels[i].PhysicalUnit;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                // Each channel's entry ends with a separator, except unselected channels in Marker
                // mode, which added nothing.
                if (convType != ConversionType.Marker || showmarkerselection)
                {
                    header[0] += sep;
                    header[1] += sep;
                    header[2] += sep;
                }
            }
            w.Write(string.Join(System.Environment.NewLine, header));
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="nrOfSamples">The nr of samples.</param>
        /// <param name="blockIndex">Index of the block.</param>
        /// <param name="scaleToPhysicalUnit">if set to <c>true</c> [scale to physical unit].</param>
        /// <returns></returns>
        private List<double[]> GetData(int nrOfSamples, int blockIndex, bool scaleToPhysicalUnit, ref List<int[]> markerValues)
        {
            // Each call asks every channel's block at blockIndex for its next nrOfSamples values
            // and returns them as doubles, with marker bits collected separately.
            List<double[]> data = new List<double[]>();
            for (int j = 0; j < channels.Count; ++j)
            {
                double[] dpData;
                Solrilor.FileExport.Ifc.IChannel ch = channels[j];
                int[] markers;

                // Raw channels return ints that hold analog and marker bits together; AnalogMask
                // and MarkerMask split them.
                if (ch.HasRawData)
                {
                    int[] bytes = ch.Blocks[blockIndex].GetNextDataRaw(nrOfSamples);
                    int length = bytes.Length;
                    // Without scaling, factor 1 and constant 0 leave the masked bin values
                    // unchanged.
                    double factor = 1;
                    double constant = 0;

                    dpData = new double[length];
                    markers = new int[length];

                    if (scaleToPhysicalUnit)
                    {
                        // Folds bin-to-volt and volt-to-physical into one linear step. With
                        // VoltToPhysicalFactor 2, BinToVoltFactor 0.001, BinToVoltConstant 0 and
                        // VoltToPhysicalConstant 1, factor is 0.002 and constant 1, so bin 500
                        // gives 2.
                        factor = ch.VoltToPhysicalFactor * ch.BinToVoltFactor;
                        constant = ch.VoltToPhysicalFactor * ch.BinToVoltConstant + ch.VoltToPhysicalConstant;
                    }
                    for (int k = 0; k < length; ++k)
                    {
                        dpData[k] = (bytes[k] & ch.AnalogMask) * factor + constant;
                        markers[k] = bytes[k] & ch.MarkerMask;
                    }
                }
                else
                {
                    // Non-raw channels carry no markers, so their marker array stays all zero and
                    // WriteMarker prints 0 and 0.
                    dpData = ch.Blocks[blockIndex].GetNextData(nrOfSamples);
                    markers = new int[dpData.Length];

                    // Values here are treated as already scaled; without physical scaling the same
                    // linear step is inverted, so with the numbers above 2 maps back to (2 - 1) /
                    // 0.002 = 500.
                    if (!scaleToPhysicalUnit)
                    {
                        double factor = ch.VoltToPhysicalFactor * ch.BinToVoltFactor;
                        double constant = ch.VoltToPhysicalFactor * ch.BinToVoltConstant + ch.VoltToPhysicalConstant;
                        for (int k = 0; k < dpData.Length; ++k)
                        {
                            dpData[k] = (dpData[k] - constant) / factor;
                        }
                    }
                }
                data.Add(dpData);
                markerValues.Add(markers);
            }
            return data;
        }

        /// <summary>
        /// Writes the marker.
        /// </summary>
        /// <param name="markerValue">The marker value.</param>
        /// <param name="separator">The separator char, e.g. Tab for spreadsheet.</param>
        /// <param name="w">The stream to write the marker to.</param>
        private void WriteMarker(int markerValue, string separator, TextWriter w)
        {
            // Bit 0 sets the first marker column and bit 1 the second; a value other than 0 to 3
            // appends nothing.
            switch (markerValue)
            {
                case 0:
                    {
                        w.Write(separator + "0" + separator + "0");
                        break;
                    }
                case 1:
                    {
                        w.Write(separator + "1" + separator + "0");
                        break;
                    }
                case 2:
                    {
                        w.Write(separator + "0" + separator + "1");
                        break;
                    }
                case 3:
                    {
                        w.Write(separator + "1" + separator + "1");
                        break;
                    }
            }
        }

        private void OkButtonMarkerSelection_Click(object sender, EventArgs e)
        {
            // The dialog is the form of the OK button (the active form is unknown where no window
            // has the focus).
            MarkerSelection markerSelection = (MarkerSelection)((Control)sender).FindForm();

            Control[] controlArray = new Control[1];
            // Relies on the checkboxes being named checkbox0 to checkbox(n-1), as built in
            // WriteAsciiFile.
            for (int i = 0; i < channels.Count; i++)
            {
                controlArray = markerSelection.Controls.Find("checkbox" + i.ToString(), false);
                CheckBox checkbox = (CheckBox)controlArray[0];

                showMarkerSelectionPerChannel[i, 0] = checkbox.Text;
                // Stored as "True" or "False", the texts that the row code, the header code and
                // the next dialog compare against.
                showMarkerSelectionPerChannel[i, 1] = checkbox.Checked.ToString();
            }

            //write to xml -- translate string[,] (different channels for all Marker Selections) into 2 StringCollections
            System.Collections.Specialized.StringCollection MarkerChannels = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection MarkerValues = new System.Collections.Specialized.StringCollection();
            for (int i = 0; i < channels.Count; i++)
            {
                MarkerChannels.Add(showMarkerSelectionPerChannel[i, 0]);
                MarkerValues.Add(showMarkerSelectionPerChannel[i, 1]);
            }
            // Saved as two parallel collections, names and values at the same positions, which the
            // dialog setup reads back and matches by index.
            Properties.Settings.Default.MarkerChannels = MarkerChannels;
            Properties.Settings.Default.MarkerValues = MarkerValues;
            Properties.Settings.Default.Save();
            // Closing the dialog ends ShowDialog in WriteAsciiFile, which then goes on to write
            // the file.
            markerSelection.Close();
        }
    }
}
