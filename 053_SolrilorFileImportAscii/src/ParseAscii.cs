/*
 * Reads a delimited text measurement file into channel descriptions and per-channel sample blocks.
 * Parse first checks the first ten lines to decide between two layouts: one with keyword header
 * lines such as Starttime, Triggertime and Samplerate, and the TransAS2 layout, whose first line
 * is already the channel header. ParseHeader then consumes header lines up to the channel-name
 * line, and ParseData turns each later line into one value per channel. Rows are buffered
 * interleaved, and FlushData splits them into one array per channel, widens each channel's min/max
 * range and raises a data event through the owning import. Header fields are instance state shared
 * by these methods and are not reset at the start of Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Solrilor.Utils;
using Solrilor.FileImport.Ifc;
using Solrilor.MeasurementMetaData;

namespace Solrilor.FileImport.Ascii
{
    public class ParseAscii
    {
        /// <summary>
        /// Extension of the companion header file that GetTransAS2ASHFile builds next to the data
        /// file.
        /// </summary>
        public const String ASHFileExtension_dot = ".ASH";
        public const char ASHSeparator = '\t';

        /// <summary>
        /// Samples per second, taken from the Samplerate line or, in TransAS2 files, from the
        /// spacing of the first two time values.
        /// </summary>
        private double _Samplerate;
        /// <summary>
        /// Samples per channel: set by the Blocklength line, counted up per data row in TransAS2
        /// files, and used as the divisor for the progress percentage.
        /// </summary>
        private int _BlockLength;

        /// <summary>
        /// Trigger position in seconds relative to the start time; set to zero for TransAS2 files.
        /// </summary>
        private double _TriggerTimeRelativ;
        ///@brief Sampleindex of the trigger, int is not enough
        /// - 2^31/samplerate = duration in sec
        /// - 2^31/1000 = 2.148E6 sec
        /// - 2.148E6/(60*60) = 597 hours
        ///
        /// long=2^63/1000 = 9.223E15 sec
        /// 9.223E15/(60*60) = 2562047788 hours
        private long _TriggerSample;
        private String _TimeUnit;

        /// <summary>
        /// Counts data lines since the header ended, including empty or rejected ones, and drives
        /// the progress percentage.
        /// </summary>
        private long _DataProgressCounter;

        private String _FilePath;
        private DateTime _Starttime;
        private DateTime _Triggertime;
        /// <summary>
        /// Time value of the first TransAS2 data row that parses; NaN until then.
        /// </summary>
        private double _StartTimeRelative = double.NaN;
        /// <summary>
        /// Time column of the first two TransAS2 data rows that parse; both are cleared on every
        /// header line, so the pair always comes from the rows right after the header.
        /// </summary>
        double? value0=null;
        double? value1 = null;

        /// <summary>
        /// The caller's own list, which ParseChannelHeader clears and refills in place, so the
        /// caller holds the channels once Parse returns.
        /// </summary>
        private List<ImportChannelDescription> _ChannelDescriptionList;

        /// <summary>
        /// Shared reader: Parse's loop reads through it, and ParseChannelHeader pulls two extra
        /// lines from it through NextLine, so those lines never reach the loop.
        /// </summary>
        private StreamReader _reader;
        private Stopwatch _watch;
        /// <summary>
        /// Receives the per-channel data events and supplies the converting file path for each
        /// payload.
        /// </summary>
        private IFileImport _import;

        /// <summary>
        /// initializes a new instance of the <seealso cref="ParseAscii">ParseAscii</seealso> class.
        /// </summary>
        /// <param name="import">the import</param>
        public ParseAscii(IFileImport import)
        {
            _import = import;
        }

        /// <summary>
        /// checks if the given worker was canceled
        /// </summary>
        /// <param name="worker">the worker</param>
        /// <returns>true if the worker was requested to be canceled if worker is null return false</returns>
        private bool CheckCancellation(IWorker worker)
        {
            if (worker == null)
            {
                return false;
            }

            return worker.IsCancellationRequested;
        }

        /// <summary>
        /// Fills channels, the list the importer hands on with FinishedDataImporting.
        /// </summary>
        public void Parse(string FilePath, List<ImportChannelDescription> channels, char separator, char DecimalPoint,IWorker worker)
        {
            _FilePath = FilePath;

            _reader = File.OpenText(FilePath);

            String line = "";

            bool parseHeader = true;
            _ChannelDescriptionList = channels;

            List<Utils.IniParser> ParseMetaDataList = new List<Utils.IniParser>();

            //Look for TransAS2 FileType File
            bool TransAS2FileType = CheckForTransAS2Header(FilePath, worker);

            //Read rest of File
            if (TransAS2FileType)
            {
                // TransAS2 files have no Starttime line among their first ten lines, so the start
                // is the moment of import and the trigger sits at relative time zero.
                _Starttime = DateTime.Now;
                _TriggerTimeRelativ = 0;
            }

            //Buffer
            int BufferBlocks = 1024; // Number of blocks per Channel in buffer
            // Created on the first data line, once the channel count is known; it holds 1024 rows
            // of one value per channel, stored row after row.
            double[] ChannelDataBuffer = null;
            int ChannelDataBufferIndex = 0;
            
            //Data Parsing
            while (((line = _reader.ReadLine()) != null) && !CheckCancellation(worker))
            {
                try
                {
                    if (parseHeader)
                    {
                        // Stays in header mode until ParseHeader returns false on the channel
                        // line; for TransAS2 files that is the very first line.
                        parseHeader = ParseHeader(line, separator, TransAS2FileType);

                        if (!parseHeader)//Header complete
                        {
                            // Progress timing starts only when data lines begin.
                            _DataProgressCounter = 0;
                            _watch = new Stopwatch();
                            _watch.Start();
                        }

                        value0 = null;
                        value1 = null;
                    }
                    else //Parse Data
                    {
                        double[] DataInterleaved = new double[0];

                        if (ChannelDataBuffer == null)
                        {
                            ChannelDataBuffer = new double[BufferBlocks * _ChannelDescriptionList.Count];
                        }

                        //Parse Data
                        DataInterleaved = ParseData(line, separator, DecimalPoint, TransAS2FileType );
                        // Counted before the null check, so empty and rejected lines still advance
                        // progress.
                        _DataProgressCounter++;

                        if (DataInterleaved != null)
                        {
                            // The buffer is flushed before a row is added once it holds 1024 rows,
                            // so each flush hands on whole rows as long as rows are as wide as the
                            // channel list.
                            if (ChannelDataBufferIndex >= BufferBlocks * _ChannelDescriptionList.Count)
                            {
                                //Buffer full -> flush Buffer
                                FlushData(ref ChannelDataBufferIndex, ChannelDataBuffer, worker);
                            }

                            //Read channeldata from DataLine
                            for (int i = 0; i < DataInterleaved.Length; i++)
                            {
                                ChannelDataBuffer[ChannelDataBufferIndex] = DataInterleaved[i];
                                ChannelDataBufferIndex++;
                            }
                        }

                        if (FireProgress != null)
                        {
                            // Restarting the watch after each report limits callbacks to about one
                            // per 100 ms.
                            if (_watch.ElapsedMilliseconds > 100)
                            {
                                // Percentage of the expected rows, e.g. _BlockLength 2000 and 500
                                // lines counted gives (100.0 / 2000) * 500 = 25.
                                int progress = (int)((100.0 / _BlockLength) * (_DataProgressCounter));
                                FireProgress(progress, _FilePath);
                                _watch.Reset();
                                _watch.Start();

                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from header or data parsing, such as an unparsable keyword
                    // value or a row wider than the channel list, is replaced by a bare
                    // ArgumentException that does not carry the original exception.
                    if (_watch != null)
                    {
                        _watch.Stop();
                    }
                    throw new ArgumentException();
                }
            }

            //Just to ensure, they rest is written after eof
            FlushData(ref ChannelDataBufferIndex, ChannelDataBuffer, worker);
            
            if (TransAS2FileType)
            {
                //add import Timemeta
                foreach (ImportChannelDescription channelDescription in _ChannelDescriptionList)
                {
                    // TransAS2 time metadata is rebuilt after all rows, because samplerate,
                    // trigger sample and block length are only known from the data; the block
                    // length passed is the counted value minus one.
                    channelDescription.TMetaData = new TimeMetaData(_BlockLength - 1, _Samplerate, _TriggerSample, _TriggerTimeRelativ, _Starttime);
                }
            }

            if (_watch != null)
            {
                _watch.Stop();
            }
            _reader.Close();
        }

        /// <summary>
        /// Splits the interleaved buffer by channel, e.g. with 3 channels and index 6,
        /// [a0,b0,c0,a1,b1,c1] gives channel 0 [a0,a1], channel 1 [b0,b1] and channel 2 [c0,c1].
        /// Each channel gets its own event, and index goes back to zero through the ref parameter
        /// so Parse refills from the start.
        /// </summary>
        private void FlushData(ref int index, double[] ValuesInterleaved, IWorker worker)
        {
            // Nothing is raised for an empty buffer, which also covers a file without data rows,
            // where the buffer was never created.
            if (index > 0)
            {
                //Found splitted buffer, split buffer into data for every imported channel
                for (int iChan = 0; iChan < _ChannelDescriptionList.Count; iChan++)
                {
                    // The integer division assumes index covers whole rows of one value per
                    // channel.
                    double[] ValuesChannelSpecific = new double[index / _ChannelDescriptionList.Count];

                    int resIndex = 0;

                    // If there are 4 channels, jump 4 values every step
                    for (int i = iChan; i < index; i += _ChannelDescriptionList.Count)
                    {
                        ValuesChannelSpecific[resIndex] = ValuesInterleaved[i];

                        resIndex++;

                        // MaxRange and MinRange are only ever widened from whatever the
                        // description already holds, so across all flushes they span every value
                        // seen for the channel.
                        if (_ChannelDescriptionList[iChan].MaxRange < ValuesInterleaved[i])
                        {
                            _ChannelDescriptionList[iChan].MaxRange = ValuesInterleaved[i];
                        }

                        if (_ChannelDescriptionList[iChan].MinRange > ValuesInterleaved[i])
                        {
                            _ChannelDescriptionList[iChan].MinRange = ValuesInterleaved[i];
                        }
                    }

                    //Fire channelspecific blockdata
                    _import.RaiseProcessDataChangeEvent(
                        new ImportPayload(_import.GetConvertingFilePath(), _ChannelDescriptionList, iChan, 0, ValuesChannelSpecific, worker));
                }

                index = 0;
            }
        }

        /// <summary>
        /// Optional progress callback; Parse passes it a percentage and the file path once data
        /// lines begin.
        /// </summary>
        public delegate void SetProgress(int percent, string filePath);
        public SetProgress FireProgress;

        #region ASCII parsing functions

        /// <summary>
        /// Reads from the shared reader, so any line taken here is skipped by Parse's loop; returns
        /// null at end of file.
        /// </summary>
        private String NextLine()
        {
            String res = _reader.ReadLine();

            return res;
        }

        /// <summary>
        /// Scans up to ten lines with its own reader; the file counts as TransAS2 unless one of
        /// those lines begins with Starttime, Triggertime or Samplerate, case ignored. A
        /// cancellation request stops the scan and returns the result found so far.
        /// </summary>
        private bool CheckForTransAS2Header(String FilePath, IWorker worker)
        {
            StreamReader reader = File.OpenText(FilePath);
            String line = "";

            int lineCounter = 0;

            int MaxAsAscii = 10;

            bool isTransAS2FileType = true;

            //run over header of file, it must only contain new data lines
            while (((line = reader.ReadLine()) != null) && !CheckCancellation(worker) && lineCounter < MaxAsAscii)
            {
                lineCounter++;

                if (line.StartsWith("Starttime", StringComparison.OrdinalIgnoreCase))
                {
                    //only part of new TransAS asd files
                    isTransAS2FileType = false;
                }
                else if (line.StartsWith("Triggertime", StringComparison.OrdinalIgnoreCase))
                {
                    //only part of new TransAS asd files
                    isTransAS2FileType = false;
                }
                else if (line.StartsWith("Samplerate", StringComparison.OrdinalIgnoreCase))
                {
                    //only part of new TransAS asd files
                    isTransAS2FileType = false;
                }
            }

            reader.Close();

            return isTransAS2FileType;
        }

        /// <summary>
        /// True when a .ASH file with the data file's name exists in the same folder.
        /// </summary>
        private bool CheckForTransAS2ASHFile(String FilePath)
        {
            //Look for ASH file
            String ASHFilePath = GetTransAS2ASHFile(FilePath);

            if (!File.Exists(ASHFilePath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// E.g. run1.asd becomes run1.ASH in the folder of FilePath.
        /// </summary>
        private String GetTransAS2ASHFile(String FilePath)
        {
            String FileName = Path.GetFileNameWithoutExtension(FilePath);
            String Folder = Path.GetDirectoryName(FilePath);
            String ASHFilePath = Path.Combine(Folder, FileName + ASHFileExtension_dot);

            return ASHFilePath;
        }

        /// <summary>
        /// Returns true while more header lines follow and false once the channel-name line has
        /// been handled. Keyword lines must come before the channel line, because
        /// ParseChannelHeader copies the current samplerate, block length, trigger and start time
        /// into each channel; a keyword line after it is read as data.
        /// </summary>
        private bool ParseHeader(String line, char separator, bool IsTransAS2Header)
        {
            // In TransAS2 files the line passed in is the channel header itself.
            if (IsTransAS2Header)
            {
                ParseChannelHeader(line, separator, true);
                return false;
            }

            if (line.StartsWith("Starttime", StringComparison.OrdinalIgnoreCase))
            {
                DateTime dt;

                bool success = false;
                // The value is the second field and must match one of these layouts in invariant
                // culture: month-first with AM/PM, or day-first with slashes or dots.
                string[] formats = { "M/d/yyyy h:mm:ss tt", "dd/MM/yyyy HH:mm:ss", "dd.MM.yyyy HH:mm:ss" };
                string starttimeString = line.Split(separator)[1];
                success = DateTime.TryParseExact(starttimeString, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt);

                if (success)
                {
                    _Starttime = dt;
                }
                else
                {
                    throw new ArgumentException();
                }
                return true;
            }

            if (line.StartsWith("Triggertime", StringComparison.OrdinalIgnoreCase))
            {
                //triggertime string can be a seconds value or dateTime value

                String[] strTriggerWithUnit = line.Split(separator);   //e.g.  "triggertime",  "0 samples"
                String[] strDate = strTriggerWithUnit[1].Split(' ');
                
                if (line.Split(separator)[1].Split(' ').Length >= 1)
                {
                    // E.g. a field 10:15:30.250 PM yields the token PM, the text before the first
                    // dot 10:15:30, and so the string 10:15:30 PM; with a dot present, the
                    // relative trigger time becomes 0.250 plus the gap from _Starttime.
                    String TriggertimeAMPM = null;
                    if (line.Split(separator)[1].Split(' ').Length > 1)
                    {
                        TriggertimeAMPM = line.Split(separator)[1].Split(' ')[1];
                    }
                    
                    String datetimeWithoutMs = line.Split(separator)[1].Split('.')[0];
                    String TriggertimeDateTimeString = TriggertimeAMPM!=null? datetimeWithoutMs+" "+ TriggertimeAMPM : datetimeWithoutMs;

                    if (line.Split(separator)[1].Split('.').Length > 1)
                    {
                        //use subsecond data for exact float calculation
                        DateTime time = DateTime.Parse(TriggertimeDateTimeString, CultureInfo.InvariantCulture);
                        TimeSpan difference = time.Subtract(_Starttime);

                        _TriggerTimeRelativ = Double.Parse("0."+line.Split(separator)[1].Split('.')[1].Split(' ')[0], CultureInfo.InvariantCulture);
                        // Only the hours, minutes and seconds parts of the difference are added;
                        // whole days in it are not.
                        _TriggerTimeRelativ += difference.Hours * 3600 + difference.Minutes * 60 + difference.Seconds;
                    }
                    else
                    {
                        // Without a dot the whole field is taken as a number of seconds, parsed
                        // with the current culture.
                        _TriggerTimeRelativ = Double.Parse(line.Split(separator)[1]);
                    }
                    
                    bool success = false;
                    DateTime dt;
                    string[] formats = { "h:mm:ss tt", "hh:mm:ss tt", "HH:mm:ss","HH:mm:ss tt" };
                    // _Triggertime falls back to the default DateTime when no layout matches.
                    success = DateTime.TryParseExact(TriggertimeDateTimeString, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt);

                    if (success)
                    {
                        _Triggertime = dt;
                    }
                    else
                    {
                        _Triggertime = new DateTime();
                    }
                }
                else
                {
                    double dbl;
                    bool res = Double.TryParse(line.Split(separator)[1], out dbl);
                    
                }

                return true;
            }

            if (line.StartsWith("TriggerSample", StringComparison.OrdinalIgnoreCase))
            {
                //especially added for wave form up. In a long asd file there should be an information 
                //where the trigger happened so one can use window method
                String TriggerSampleString = line.Split(separator)[1];
                // Parsed with the current culture; a value that is not an integer throws.
                _TriggerSample=long.Parse(TriggerSampleString);
                return true;
            }

            if (line.StartsWith("Samplerate", StringComparison.OrdinalIgnoreCase))
            {
                // Only the first space-separated token counts, e.g. 2000 1/s gives 2000.
                String[] strTimeUnit = line.Split(separator)[1].Split(' ');     //e.g.  "samplerate",  " 2000 1/s"
                _Samplerate = Double.Parse(strTimeUnit[0]);

                return true;
            }

            if (line.StartsWith("Blocklength", StringComparison.OrdinalIgnoreCase))
            {
                _BlockLength =  Int32.Parse(line.Split(separator)[1]);

                return true;
            }

            // A line starting with Channel or Kanal ends the header; ParseChannelHeader also
            // consumes the two lines after it.
            if (line.StartsWith("Channel", StringComparison.OrdinalIgnoreCase) || line.StartsWith("Kanal", StringComparison.OrdinalIgnoreCase))
            {
                ParseChannelHeader(line, separator, false);
                return false;
            }

            // Lines matching no keyword are ignored, and header parsing continues.
            return true;
        }

        /// <summary>
        /// Rebuilds the channel list from the line: each non-empty field after the first names one
        /// channel and gets TimeMetaData from the current header fields. It then skips one line and
        /// reads the units line, whose first field is the time unit and whose field k becomes the
        /// physical unit of channel k-1; e.g. s, V, A gives time unit s and units V and A.
        /// </summary>
        private void ParseChannelHeader(String line, char separator, bool IsTransAS2ASD)
        {
            //iterator over channelnames
            _ChannelDescriptionList.Clear();
            for ( int j = 1; j < line.Split(separator).Length; j++)
            {
                if (!line.Split(separator)[j].Equals(""))
                {
                    ImportChannelDescription description = new ImportChannelDescription();
                    TimeMetaData tmd = new TimeMetaData(_BlockLength, _Samplerate, _TriggerSample, _TriggerTimeRelativ, _Starttime);
                    description.ChannelName = line.Split(separator)[j];
                    description.TMetaData = tmd;
                    _ChannelDescriptionList.Add(description);
                }
            }

            // If the file ends here, the null line makes the split below throw, and the parse
            // fails.
            NextLine(); // Empty line or header line 2
            line = NextLine(); //Time and base units

            _TimeUnit = line.Split(separator)[0];

            //iterator over unitinformations
            for (int k = 1; k < line.Split(separator).Length; k++)
            {

                // An empty unit field leaves that channel without YMetaData, so ParseData reads it
                // as a scaled double; the k-1 mapping assumes no channel-name field was empty.
                if (!line.Split(separator)[k].Equals(""))
                {
                    AmplitudeMetaData amd = new AmplitudeMetaData(_ChannelDescriptionList[k-1].ChannelName);
                    amd.PhysicalUnit = line.Split(separator)[k];
                    _ChannelDescriptionList[k-1].YMetaData = amd;

                }
            }
        }

        /// <summary>
        /// Fixed cultures choose the decimal mark: en-US reads a dot as the decimal point, de-DE a
        /// comma.
        /// </summary>
        static CultureInfo _enUs = CultureInfo.CreateSpecificCulture("en-US");
        static CultureInfo _deDE = CultureInfo.CreateSpecificCulture("de-DE");
        /// <summary>
        /// Returns null when the text does not parse. NumberStyles.Any also accepts group
        /// separators, so with decimal point '.' the text 3,25 reads as 325 rather than failing,
        /// and with ',' the text 3.25 does the same.
        /// </summary>
        public static double? ParseScaledValue(string sValue, char decimalPoint)
        {
            double? retVal = 0;
            double tmp = 0;
            bool success = false;

            NumberStyles numstyle = NumberStyles.Any;
            if (decimalPoint == '.')
            {
                success = double.TryParse(sValue, numstyle, _enUs, out tmp);
            }
            else
            {
                success = double.TryParse(sValue, numstyle, _deDE, out tmp);
            }

            retVal = tmp;

            return success ? retVal : null;
        }

        /// <summary>
        /// Uses the same culture choice as ParseScaledValue but parses into an int; returns null on
        /// failure, including a non-zero fraction such as 3.5 or a value beyond the int range.
        /// </summary>
        public static int? ParseRawValue(string sValue, char decimalPoint)
        {
            int? retVal = 0;
            int tmp = 0;
            bool success = false;

            NumberStyles numstyle = NumberStyles.Any;
            if (decimalPoint == '.')
            {
                success = int.TryParse(sValue, numstyle, _enUs, out tmp);
            }
            else
            {
                success = int.TryParse(sValue, numstyle, _deDE, out tmp);
            }
            retVal = tmp;
            return success ? retVal : null;
        }

        /// <summary>
        /// Turns one data line into one value per channel, or returns null for an empty line or
        /// when any channel field fails to parse. Field 0 is the time column and is not stored;
        /// field k goes to channel k-1. In TransAS2 files the last field is not read either, and
        /// the time column of the first two rows sets the samplerate and trigger sample.
        /// </summary>
        private double[] ParseData(string line, char separator, char decimalPoint, bool isTransAS2ASD)
        {

            if (line.Equals(""))
            {
                return null;
            }

            if (line.Split(separator).Length > 0)
            {
                if (isTransAS2ASD)
                {
                    if (!value0.HasValue)
                    {
                        // A time that fails to parse leaves value0 empty, so the next row tries
                        // again.
                        value0 = ParseScaledValue(line.Split(separator)[0], decimalPoint);
                        if (value0.HasValue)
                        {
                            _StartTimeRelative = value0.Value;
                        }
                    }
                    else if (!value1.HasValue)
                    {
                        value1 = ParseScaledValue(line.Split(separator)[0], decimalPoint);
                        if (value1.HasValue)
                        {
                            // E.g. times -0.5 and -0.25 give a spacing of 0.25 s, a samplerate of
                            // 1 / 0.25 = 4 and, since the start is negative, trigger sample 0.5 /
                            // 0.25 = 2; a start at or after zero puts the trigger at sample 0.
                            _Samplerate = (1 / (value1.Value - value0.Value));
                            _TriggerSample = (_StartTimeRelative < 0) ? (long)((-1 * _StartTimeRelative) / (value1.Value - value0.Value)) : 0;
                        }
                    }

                }

                double[] values = new double[line.Split(separator).Length - (isTransAS2ASD? 2 : 1)];

                for (int k = 1; k < line.Split(separator).Length - (isTransAS2ASD ?  1 : 0); k++)
                {
                    double? tryScaledVal = null;
                    int? tryRawVal = null;

                    // A non-zero AnalogMask makes the field an integer raw value; otherwise it is
                    // read as a scaled double. A row with more fields than channels runs past the
                    // channel list and throws.
                    if (_ChannelDescriptionList[k - 1].YMetaData != null && _ChannelDescriptionList[k - 1].YMetaData.AnalogMask != 0)
                    {
                        tryRawVal = ParseRawValue(line.Split(separator)[k], decimalPoint);
                    }
                    else
                    {
                        tryScaledVal = ParseScaledValue(line.Split(separator)[k], decimalPoint);
                    }

                    // In TransAS2 files _BlockLength grows once per row, when column 1 parses,
                    // even if a later field then fails and the row is dropped.
                    if (tryRawVal.HasValue)
                    {
                        int value = tryRawVal.Value;

                        //Increment Transi blocklenth, because of last dataline
                        if (isTransAS2ASD && k == 1)
                            _BlockLength++;

                        values[k - 1] = value;
                    }
                    else if (tryScaledVal.HasValue)
                    {
                        double value = tryScaledVal.Value;

                        //Increment Transi blocklenth, because of last dataline
                        if (isTransAS2ASD && k == 1)
                            _BlockLength++;

                        values[k - 1] = value;
                    }
                    else
                    {
                        //could not parse data -> maybe labels are wrong
                        values = null;
                        // One bad field rejects the whole row, so partial rows never enter the
                        // buffer.
                        break;
                    }
                }

                return values;
            }

            return null;
        }

        #endregion
    }
}
