using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Solrilor.FileImport.Segy
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Solrilor.FileImport;
    using Solrilor.FileImport.Ifc;
    using Solrilor.MeasurementMetaData;
    using Solrilor.Segy;
    using Solrilor.Utils;

    /// <summary>
    /// A special FileImporter for SEGY files
    /// </summary>
    /// <remarks>
    /// The SEGY file format is a flexible, open standard for reflection seismology data. 
    /// So flexibel that many companies have their own definition of what to find in a SEGY.
    /// File. This importer reads the standard and takes the following settings into account: 
    /// - Endianness of SEGY file
    /// - Date andTime format
    /// - Trigger sample, Trigger time seconds, speed of measurement from the SEGY headers
    /// A SEGY file consist of a binary and a textual section(3200 bytes)
    /// - The binary header contains NrOfTracesPerEnsemble, NrOfSamplesInTrace, SampleIntervalUs
    /// The textual header may contain a number of keywords (Samplerate, TrigerTimeSeconds and TriggerSample)
    /// </remarks>
    public class FileImportSegy : AbstractFileImport
    {
        #region members

        public const string FileDescription = "Segy (*.SGY)";
        public const string FileConvertExtension = "tpc5";
        public const int BufferSize = 1048576; // 1 MByte
        /// <summary>
        /// Cached endianness; it is the only source of the value while no custom control exists,
        /// and it is refreshed from the control on each read and when the control is deleted.
        /// </summary>
        Endianness _endianness;

        #endregion members

        #region constructors

        /// <summary>
        /// Constructs a FileImportsegy
        /// </summary>
        public FileImportSegy()
            : base(FileImportSegy.FileDescription, "sgy", FileConvertExtension)
        {
        }

        #endregion constructors

        #region properties

        public Endianness Endianness
        {
            get
            {
                // While the control exists, the drop-down wins, so the cache is overwritten on
                // every read.
                if (this.control != null)
                {
                    _endianness = ((CustomFileImportControl)this.control).Endianness;
                }

                return _endianness;
            }
            set
            {
                _endianness = value;

                // Pushes the value into the drop-down so that the getter does not revert it on its
                // next read.
                if (this.control != null)
                {
                    ((CustomFileImportControl)this.control).Endianness = value;
                }
            }
        }

        #endregion properties

        #region methods

        public override Control CreateSpecialControl()
        {
            // Creates the control once and hands back the same instance on later calls.
            if (this.control == null)
            {
                this.control = new CustomFileImportControl();
            }

            return (Control)this.control;
        }

        public override void DeleteSpecialControl()
        {
            // Captures the user's choice before the base call releases the control, so the getter
            // can still return it afterwards.
            _endianness = ((CustomFileImportControl)this.control).Endianness;

            base.DeleteSpecialControl();
        }

        public override void GetSettings(IDictionary<string, string> dict)
        {
            base.GetSettings(dict);

            // Stored as the enum member name, which SetSettings turns back into the enum with
            // Enum.Parse.
            dict["Endianness"] = this.Endianness.ToString();
        }

        public override void SetSettings(IDictionary<string, string> dict)
        {
            base.SetSettings(dict);

            string text;
            if (dict.TryGetValue("Endianness", out text))
            {
                // Assigning through the property also updates the control if it exists; Enum.Parse
                // here is case-sensitive and throws on text that names no member, while a missing
                // key keeps the current value.
                Endianness = (Endianness)Enum.Parse(typeof(Endianness), text);
            }
        }

        /// <summary>
        /// Reads a SEGY file and copies the data to the file convert location
        /// </summary>
        /// <param name="importFile">ImportFile</param>
        /// <param name="channels">channels</param>
        /// <param name="worker">Worker</param>
        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            // The reader is disposed both at the end of the try block and in the catch block, so
            // it is released whether the import completes, fails or is cancelled.
            var segy = new ReadSegy(importFile);
            BinaryHeader binaryHeader = default(BinaryHeader);
            TextualHeader textualHeader = default(TextualHeader);
            double minRange = 0.0;
            double maxRange = 0.0;
            try
            {
                segy.Read(importFile, this.Endianness, out binaryHeader, out textualHeader);
                BinaryHeaderEndianness binaryHeaderEndianness = new BinaryHeaderEndianness(binaryHeader, Endianness, true);
                var traceHeaderEndiannessList = new List<TraceHeaderEndianness>();

                // Total samples across all traces, computed in ulong so the product of the two
                // counts cannot overflow int.
                ulong nrOfSamplesToRead = (ulong)binaryHeaderEndianness.NrOfSamplesPerTrace * (ulong)binaryHeaderEndianness.NrOfTracesPerEnsembleLocal;
                // A stopwatch is needed for the ProcessDataChangedEvent
                this.StartWatch();

                for (int i = 0; i < binaryHeaderEndianness.NrOfTracesPerEnsembleLocal; i++)
                {
                    TraceHeader traceHeader = segy.ReadNextTraceHeader(binaryHeaderEndianness);
                    TraceHeaderEndianness traceHeaderEndianness = new TraceHeaderEndianness(traceHeader, Endianness, true);
                    traceHeaderEndiannessList.Add(traceHeaderEndianness);

                    var channel = new ImportChannelDescription();
                    // Channels are named by trace index (Ch0, Ch1 and so on) and are appended to
                    // the caller's list in that order.
                    channel.ChannelName = "Ch" + i.ToString();
                    channel.YMetaData = new AmplitudeMetaData(channel.ChannelName);

                    // Start
                    int months, restDays;
                    // The trace header gives a day of year; for example, day 40 of a non-leap year
                    // becomes month 2, day 9.
                    DaysToMonthAndDay(traceHeaderEndianness.YearDataRecorded, traceHeaderEndianness.DayOfYear, out months, out restDays);

                    // If the day of year lies beyond the year, month and day are -1 and this
                    // constructor throws, which the catch block rethrows after disposing the
                    // reader.
                    DateTime metaStart = new DateTime(traceHeaderEndianness.YearDataRecorded,
                        months, restDays,
                        traceHeaderEndianness.HourOfDay,
                        traceHeaderEndianness.MinuteOfHour,
                        traceHeaderEndianness.SecondsOfMinute);

                    double triggerTimeSeconds = 0.0;
                    long triggerSample = 0;
                    // Converts the interval in microseconds to hertz: 250 us is 0.00025 s, giving
                    // 4000 Hz.
                    double samplingFreq = 1.0 / (traceHeaderEndianness.SampleIntervalUs / (double)1000000);
                    if (textualHeader != null)
                    {
                        string keyValue;

                        string keyWord = "SAMPLE RATE HERTZ:";
                        keyValue = this.ExtractFromTextualHeaderLine(textualHeader, 35, keyWord);

                        if (string.IsNullOrEmpty(keyValue) == false)
                        {
                            // A value that fails to parse sets samplingFreq to 0, because TryParse
                            // writes 0 on failure.
                            Double.TryParse(keyValue, out samplingFreq);
                        }

                        keyWord = "MEASUREMENT START TIME:";
                        keyValue = this.ExtractFromTextualHeaderLine(textualHeader, 36, keyWord);

                        DateTime start;
                        // The start time is replaced only when the text parses as a date;
                        // otherwise the trace header time stays.
                        if (string.IsNullOrEmpty(keyValue) == false && Solrilor.Utils.DateTimeHelper.TryStringToDateTime(keyValue, out start))
                        {
                            metaStart = start;
                        }

                        keyWord = "TRIGGER SAMPLE:";
                        keyValue = this.ExtractFromTextualHeaderLine(textualHeader, 37, keyWord);

                        if (string.IsNullOrEmpty(keyValue) == false)
                        {
                            // Unlike the start time, a missing or unparsable trigger sample or
                            // trigger time leaves 0 rather than a trace header value.
                            Int64.TryParse(keyValue, out triggerSample);
                        }
                        else
                        {
                            triggerSample = 0;
                        }

                        keyWord = "TRIGGER TIME SECONDS:";
                        keyValue = this.ExtractFromTextualHeaderLine(textualHeader, 38, keyWord);

                        if (string.IsNullOrEmpty(keyValue) == false)
                        {
                            Double.TryParse(keyValue, out triggerTimeSeconds);
                        }
                        else
                        {
                            triggerTimeSeconds = 0.0;
                        }
                    }

                    channel.TMetaData = new TimeMetaData(traceHeaderEndianness.NrOfSamplesInTrace, samplingFreq, triggerSample, triggerTimeSeconds, metaStart);

                    channels.Add(channel);

                    if (traceHeaderEndianness.NrOfSamplesInTrace == 0)
                    {
                        // An empty trace still raises one event, with -1 in place of the 0 used
                        // for data and with a null array.
                        this.RaiseProcessDataChangeEvent(new ImportPayload(this.GetConvertingFilePath(), channels, i, -1, null, worker));
                    }
                    else
                    {
                        long samplesRead = 0;
                        long remains = traceHeaderEndianness.NrOfSamplesInTrace;

                        while (samplesRead < traceHeaderEndianness.NrOfSamplesInTrace)
                        {
                            // The block size is capped at BufferSize and only advances the
                            // counters; a trace of 3000000 samples takes three passes of 1048576,
                            // 1048576 and 902848.
                            long bufferSize = Math.Min(remains, BufferSize);
                            double[] data = segy.ReadNextTraceData(binaryHeaderEndianness, traceHeaderEndianness, out minRange, out maxRange);

                            samplesRead += bufferSize;
                            remains -= bufferSize;

                            // The channel's range widens to cover each block's minimum and
                            // maximum.
                            if (channel.MinRange > minRange)
                            {
                                channel.MinRange = minRange;
                            }

                            if (channel.MaxRange < maxRange)
                            {
                                channel.MaxRange = maxRange;
                            }

                            ReportProgress(worker, nrOfSamplesToRead, (ulong)samplesRead);

                            this.RaiseProcessDataChangeEvent(new ImportPayload(this.GetConvertingFilePath(), channels, i, 0, data, worker));

                            // Cancellation is checked after each block and surfaces as an
                            // ArgumentException through the catch block.
                            if (worker.IsCancellationRequested)
                            {
                                throw new ArgumentException("Canceled");
                            }
                        }
                    }
                }

                segy.Dispose();
            }
            catch (Exception ex)
            {
                if (segy != null)
                {
                    segy.Dispose();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Returns the text after keyWord on the given 1-based line with surrounding spaces
        /// removed, or an empty string when the header is null or the line does not start with the
        /// keyword, ignoring case.
        /// </summary>
        private string ExtractFromTextualHeaderLine(TextualHeader textualHeader, int lineNr, string keyWord)
        {
            if (textualHeader != null)
            {
                string line = textualHeader[lineNr - 1].Text;
                if (line.StartsWith(keyWord, StringComparison.OrdinalIgnoreCase))
                {
                    // For example, "TRIGGER SAMPLE:   120   " becomes "TRIGGER SAMPLE:   120",
                    // then "   120", then "120".
                    line = line.TrimEnd(new char[] { ' ' });
                    line = line.Substring(keyWord.Length);
                    line = line.Trim(new char[] { ' ' });

                    return line;
                }
            }

            return "";
        }

        /// <summary>
        /// Convert days to month and day
        /// </summary>
        /// <param name="year">The year</param>
        /// <param name="days">The days</param>
        /// <param name="months">The months</param>
        /// <param name="restDays">The rest days</param>
        public void DaysToMonthAndDay(int year, int days, out int months, out int restDays) 
        {
            // Both stay -1 when days exceeds the length of the year, because no month is found.
            months = -1;
            restDays = -1;
            int totdays = 0;

            for (int m = 1; m <= 12; m++)
            {
                int day = DateTime.DaysInMonth(year, m);
                totdays += day;

                // The first month whose running total reaches days holds that day, and restDays
                // subtracts the totals of the earlier months.
                if (totdays >= days)
                {
                    months = m;
                    // For 2024, a leap year, day 60 gives running totals of 31 and then 60, so the
                    // result is month 2 and day 60 - 31 = 29; a days value of 0 stops at January
                    // with restDays 0.
                    restDays = days - (totdays - DateTime.DaysInMonth(year, m));
                    return;
                }
            }
        }

        #endregion methods
    }
}
