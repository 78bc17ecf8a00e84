/*
 * Provides built-in formula functions that load audio files, answer true/false and index queries,
 * resolve files and folder paths, carry values between formula runs, and read traces from the
 * acquisition hardware. Every public formula function takes the context, the assignment variable
 * name and the evaluated arguments, and returns an IpValue. WriteForNext and ReadOfPrevious share
 * ctx.MemoryVariables, so a value written in one execution can be read back in a later one. A
 * channel request flows from the public GetChannel, which turns a channel name or a set of numbers
 * into indexes, to the private GetChannel, which validates them and fetches the raw trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.TransPC.Devices;
using Solrilor.Utils;
using NAudio.Wave;
using Solrilor.Experiment;
using Solrilor.Interfaces.Application;
using Solrilor.MeasurementMetaData;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        #region Audio

        /// <summary>
        /// The reader is chosen by the lowercased extension, so "clip.MP3" and "clip.mp3" both use
        /// the MP3 reader. For a tpc5 file, a SampleRate or BitDepth of -1 means "not given": the
        /// file's own rate and 16 bits are used instead.
        /// </summary>
        private static IWaveProvider GetAudioReader(string filePath, int SampleRate, int BitDepth)
        {
            IWaveProvider reader = null;

            if (Path.GetExtension(filePath).ToLower().Equals(".wav"))
            {
                reader = new WaveFileReader(filePath);
            }
            else if (Path.GetExtension(filePath).ToLower().Equals(".mp3"))
            {
                reader = new Mp3FileReader(filePath, wf => new NLayer.NAudioSupport.Mp3FrameDecompressor(wf));
            }
            else if (Path.GetExtension(filePath).ToLower().Equals(".tpc5"))
            {
                int DefaultSampleRate = 44100;
                // The read handle is disposed before Tpc5SoundFileReader opens the same file, so
                // the rate lookup has released the file by the time the reader opens it.
                using (Tpc5FileReadHandle h = Tpc5FileManager.OpenFileForRead(filePath, false))
                {
                    try
                    {
                        // The rate comes from the first block of the first channel of the first
                        // measurement; if any of these is missing, the exception is swallowed and
                        // 44100 stays in place.
                        DefaultSampleRate = (int)h.Tpc5File.Measurements[0].Channels[0].Blocks[0].SampleRateHertz;
                    }
                    catch (Exception) {/*no worries default lready set*/}
                }
                reader = new Tpc5SoundFileReader(filePath
                                                , SampleRate != -1 ? SampleRate : DefaultSampleRate
                                                , BitDepth != -1 ? BitDepth : 16);
            }
            else
            {
                // Any extension other than wav, mp3 or tpc5 is rejected here, so callers never
                // receive a null reader.
                throw new InvalidOperationException();
            }
            return reader;
        }
        /// <summary>
        /// Disposes the player first and then the reader by its concrete type; the MP3 reader is
        /// closed rather than disposed, and a reader of any other type is left open.
        /// </summary>
        private static void CloseAudioHandles(IWavePlayer player, IWaveProvider reader)
        {
            if (player != null)
                player.Dispose();

            if (reader is Tpc5SoundFileReader)
                (reader as Tpc5SoundFileReader).Dispose();
            if (reader is Mp3FileReader)
                (reader as Mp3FileReader).Close();
            if (reader is WaveFileReader)
                (reader as WaveFileReader).Dispose();
        }

        #endregion
        #region Number Functions

        public static IpValue True(IIpContext ctx, string AssingmentVar,  IpValue[] args)
        {
            return new IpValue(1.0);
        }
        public static IpValue False(IIpContext ctx, string AssingmentVar,  IpValue[] args)
        {
            return new IpValue(0.0);
        }
        /// <summary>
        /// Only exactly 1.0 counts as true, matching the value returned by True; 0.0, 0.5 and 2.0
        /// all give false.
        /// </summary>
        public static bool EvaluateBoolean(double value)
        {
            if (value != 1.0)
                return false;
            return true;
        }
    

        public static IpValue Index(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue input = args[0];
            if (args.Length == 2)
            {
                // With one index argument, the IpValue indexer receives args[1] as it is, without
                // converting it to an int.
                return new IpValue(input[args[1]]);
            }
            else
            {
                // With several index arguments, each is converted to an int and passed to
                // Array.GetValue as one multidimensional position; for example, Index(m, 2, 3)
                // reads m[2, 3].
                int[] indexes = new int[args.Length - 1];
                for (int i = 1; i < args.Length; i++)
                {
                    indexes[i - 1] = args[i].IntValue;
                }
                return new IpValue(input.Array.GetValue(indexes));
            }
        }        
        public static IpValue FileExists(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue filepath = args[0];
            // A string is first expanded by the context into a full path and then checked on disk;
            // any other value is treated as a reference and looked up by its variable name.
            if (filepath.IsString)
            {
                string completePath = filepath.StringValue;

                completePath = ctx.ExtendFilePath(completePath, true); 
                return new IpValue(File.Exists(completePath) ? 1.0 : 0.0);
            }
            else
            {
                // check existing of file
                IExternFormulaEditor externEditor = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
                // References need the extern editor service, so without it the call fails instead
                // of reporting false.
                if (externEditor == null)
                    throw new ArgumentException("References not supported");
                IReferenceObject reference = externEditor.GetReference(filepath.Name);
                return new IpValue(reference != null ? 1.0 : 0.0);
            }
        }
        public static IpValue GetPath(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue filepath = args[0];
            if (filepath.IsString)
            {
                // The keywords are matched case-insensitively. The branches that return a bare
                // string rely on an implicit conversion from string to IpValue.
                if (filepath.StringValue.Equals("experiment", StringComparison.OrdinalIgnoreCase))
                {
                    return new IpValue(ExperimentHandle.ExperimentPath);
                }
                else if (filepath.StringValue.Equals("experimentset", StringComparison.OrdinalIgnoreCase))
                {
                    return new IpValue(ExperimentHandle.ExperimentSetFilepath);
                }
                else if (filepath.StringValue.Equals("data", StringComparison.OrdinalIgnoreCase))
                {
                    return new IpValue(Path.Combine(ExperimentHandle.ExperimentPath, "data"));
                }
                else if (filepath.StringValue.Equals("expr", StringComparison.OrdinalIgnoreCase))
                {
                    return new IpValue(Path.Combine(ExperimentHandle.ExperimentPath, "expr"));
                }
                else if (filepath.StringValue.Equals("commonexperiments", StringComparison.OrdinalIgnoreCase))
                {
                    return ApplicationInfo.DataPath;
                }
                else if (filepath.StringValue.Equals("templates", StringComparison.OrdinalIgnoreCase))
                {
                    return Path.Combine(ApplicationInfo.CommonApplicationDataPath, "ExperimentTemplates");
                }
                else if (filepath.StringValue.Equals("settings", StringComparison.OrdinalIgnoreCase))
                {
                    return ApplicationInfo.ApplicationDataPath;
                }

                // A string that is not a keyword goes through the environment path translator; an
                // unchanged result means nothing was translated, and the function then returns NaN
                // instead of the input.
                string translatedPath = EnvironmentPathManager.Instance.Translate(filepath.StringValue);
                if (translatedPath.Equals(filepath.StringValue))
                    return new IpValue(double.NaN);
                return translatedPath;
            }
            else if (filepath.IsTrace)
            {
                // The metadata is dynamic, so the ChannelInfoFile member is read only after
                // Contains confirms that it exists; a trace with no file information gives NaN.
                dynamic metadata = filepath.MetaData;
                
                ChannelInfoFile cif = metadata.Contains("ChannelInfoFile", true) ? metadata.ChannelInfoFile : null;
                if (cif != null)
                    return  new IpValue(cif.FilePath);

                return new IpValue(double.NaN);
            }
            throw new ArgumentException("This variable type is not supported");
        }
        public static IpValue FileIndexExists(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue filepath = args[0];
            // The index is truncated toward zero, so 2.7 checks channel 2.
            int index = (int)args[1].DoubleValue;

            if (filepath.IsString)
            {
                string completePath = filepath.StringValue;

                completePath = ctx.ExtendFilePath(completePath, true); 
                using (Tpc5FileInfo tpc5 = new Tpc5FileInfo(completePath))
                {
                    // Returns 1 only for 0 <= index < NrOfChannels; for a file with 4 channels,
                    // indexes 0 to 3 give 1, and 4 or -1 give 0.
                    return new IpValue((index >= 0 && index < tpc5.NrOfChannels) ? 1.0 : 0.0);
                }
            }
            else
            {
                // check file already opend 
                IExternFormulaEditor externEditor = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
                if (externEditor == null)
                    throw new ArgumentException("References not supported");
                IReferenceObject reference = externEditor.GetReference(filepath.Name);
                return new IpValue(reference.CheckIndex(index) ? 1.0 : 0.0);
            }
        }
        public static int NChannelsInFile(string filepath)
        {
            if (!File.Exists(filepath))
                throw new InvalidOperationException(FormulaEditor.FileNotFound);

            int res;
            using (Tpc5FileReadHandle h = Tpc5FileManager.OpenFileForRead(filepath, false))
            {
                // Only the first measurement's channels are counted.
                res = h.Tpc5File.Measurements[0].Channels.Count; 
            }
            return res;
        }
        public static IpValue NChannelsInFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string completePath = args[0].StringValue;
            // The relative path is expanded by the context the same way as in FileExists before
            // the file is opened.
            completePath = ctx.ExtendFilePath(completePath, true);

            return new IpValue(NChannelsInFile(completePath));
        }

        public static IpValue WriteForNext(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //when the second parameter is not given the function assumes that the application want memory from the previous
            //formula execution, automaticly
            if (args.Length == 2)
            {
                //lookup the name of the variable
                string name = args[0].StringValue;

                // The value is evaluated against the variable name and the unit of the second
                // argument before anything is stored.
                IpValue val = ctx.EvaluateExpressionResultType(args[1], name, args[1].Unit);

                // An existing entry keeps its object and only its MemoryObject is replaced; a new
                // name gets a fresh FormulaMemoryObject.
                if (ctx.MemoryVariables.ContainsKey(name))
                    ctx.MemoryVariables[name].MemoryObject = args[1];
                else
                    ctx.MemoryVariables.Add(name, new FormulaMemoryObject(args[1]));
                //Thats it the next appel of this function with containing name will get the memory in the case 
                //it becomes available
            }
            // True is returned in both cases, including the one-argument form that stores nothing.
            return Functions.True(ctx, AssingmentVar, args);
        }

        /// <summary>
        /// Returns the object stored under the name by WriteForNext, or NaN when nothing has been
        /// stored yet.
        /// </summary>
        public static IpValue ReadOfPrevious(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;
            //when memory is available return it instead just return the expected value
            if (ctx.MemoryVariables.ContainsKey(name))
                return ctx.MemoryVariables[name].MemoryObject;
            return Functions.NaN(ctx, AssingmentVar, args);
        }
        #endregion

        #region Channel

        /// <summary>
        /// The checks run in order: system, then device, then board, then input. A negative index
        /// returns false even when ThrowError is set, while an index beyond the range throws in
        /// that mode.
        /// </summary>
        public static bool CheckChannelStatus(int DeviceIndex, int BoardIndex, int InputIndex, bool ThrowError)
        {
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            if (system == null)
            {
                if (ThrowError)
                    throw new InvalidOperationException(FormulaEditor.NoChannelsFound);
                return false;
            }
            if (DeviceIndex < 0)
                return false;
            if (DeviceIndex < 0 || DeviceIndex >= system.Devices.Count)
            {
                if (ThrowError)
                    throw new InvalidOperationException(FormulaEditor.DeviceNotFound);
                return false;
            }
            if (BoardIndex < 0)
                return false;

            Device device = system.Devices[DeviceIndex];
            // A board entry that is null is reported as BoardNotFound.
            Board board = device.Boards[BoardIndex];
            if (board == null)
            {
                if (ThrowError)
                    throw new InvalidOperationException(FormulaEditor.BoardNotFound);
                return false;
            }
            if (InputIndex < 0)
                return false;
            // InputIndex is 1-based: with 4 inputs, values 1 to 4 are accepted, and 0 or 5 are
            // not.
            if (InputIndex - 1 < 0 || InputIndex - 1 >= board.Inputs.Count)
            {
                if (ThrowError)
                    throw new InvalidOperationException(FormulaEditor.InputNotFound);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts either (channel name, sweep) or (device, board, input, sweep); any failure in
        /// lookup, validation or reading is turned into NaN.
        /// </summary>
        public static IpValue GetChannel(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                int DeviceIndex;
                int BoardIndex;
                int InputIndex;
                int Sweep;

                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                if (args.Length == 2)
                {
                    string ChannelName = args[0].StringValue;
                    Input foundInput = system.GetInputByName(ChannelName);
                    if (foundInput == null)
                    {
                        // channel not found
                        return new IpValue(double.NaN);
                    }
                    DeviceIndex = foundInput.Device.DeviceIndex;
                    // Subtracting 65, the code of 'A', turns the board letter into a 0-based
                    // index; for example, board 'C' (67) becomes 2, and the call at the end of the
                    // private GetChannel turns it back into 'C'.
                    BoardIndex = foundInput.Board.BoardAddress - 65;
                    // The input's 0-based index is shifted to the 1-based number that
                    // CheckChannelStatus and GetHardwareChannel expect.
                    InputIndex = foundInput.InputIndex + 1;
                    Sweep = (int)args[1].DoubleValue;
                }
                else
                {
                    DeviceIndex = (int)args[0].DoubleValue;
                    BoardIndex = (int)args[1].DoubleValue;
                    InputIndex = (int)args[2].DoubleValue;
                    Sweep = (int)args[3].DoubleValue;
                }

                return GetChannel(
                    ctx,
                    DeviceIndex,
                    BoardIndex,
                    InputIndex,
                    Sweep,
                    -1);
            }
            catch (Exception)
            {
                return new IpValue(double.NaN);
            }
        }

        /// <summary>
        /// The recorded trace of an input (board index from 0, input number from 1).
        /// </summary>
        private static IpValue GetChannel(IIpContext ctx, int deviceIndex, int boardIndex, int inputNumber, int block, int marker)
        {
            // Validation runs in throwing mode, so an invalid index raises an exception that the
            // public wrapper turns into NaN.
            ctx.CheckChannelStatus(deviceIndex, boardIndex, inputNumber, true);
            // The board letter is rebuilt from the index, and raw calculation is requested; the
            // public wrapper passes -1 as the marker.
            return ctx.GetHardwareChannel(deviceIndex, (char)('A' + boardIndex), inputNumber, block, marker, (int)Solrilor.DataSources.CalculationType.Raw);
        }

        public static IpValue GetChannelDescription(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue var = args[0];
            // Returns [device, board index, input] with the board letter converted to a 0-based
            // index, the same convention as the numeric form of GetChannel.
            ChannelInfo ci = var.MetaData.Contains("ChannelInfo", true) ? var.MetaData.ChannelInfo : null;
            if(ci!=null)
                return new IpValue(new double [] {ci.Device, ci.Board-65, ci.Input});
            
            throw new EvalError("Given variable does not contain channel information");
        }

        public static IpValue GetChannelRanges(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            // args[0] selects the device and args[1] is passed to GetInputRange. Zero entries are
            // dropped and the rest are sorted ascending; for example, {10, 0, 1, 5} becomes {1, 5,
            // 10}.
            double[] ranges = system.Devices[args[0].IntValue].Info.GetInputRange(args[1].IntValue);
            List<double> result = new List<double>(ranges);
            result.RemoveAll(item => item == 0.0);
            result.Sort();
            return new IpValue(result.ToArray());
        }
        
        /// <summary>
        /// outputs an enumerable of triolets (Device, Board, Input)
        /// </summary>
        public static IpValue EnumerableAllChannels(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(GetAllChannels(ctx));
        }

        /// <summary>
        /// As an iterator, this method runs only when the result is enumerated; it yields one array
        /// for each key in channelInfo, holding the values stored under that key.
        /// </summary>
        public static IEnumerable GetAllChannels(IIpContext context)
        {
            var channels = new List<Dictionary<string, object>>();
            var channelInfo = new Dictionary<string, object>();
            dynamic values = null;
            foreach (string key in channelInfo.Keys)
            {
                var triplet = new List<object>();
                values = channelInfo[key];
                foreach (var channel in values)
                {
                    triplet.Add(channel);
                }
                yield return triplet.ToArray();
            }
        }

        #endregion
    }
}
