/*
 * Turns hardware channels, data files, traces, strings, lists and arrays into lazily produced
 * sequences of blocks or fixed-size chunks for the formula interpreter, and adds a few scalar
 * helpers. GetBlocks and GetBlocksInput read the formula arguments and hand off to iterator
 * methods that pull blocks from the recording hardware or from a file. FromChannel builds a
 * Waveform for one block and uses InsertAbortPolling to attach an abort callback to its data
 * source. Slices and EnSliceSamples turn time or index ranges into a start index and a length,
 * then dispatch to typed Slices iterators. The iterators run only as the caller enumerates them,
 * so hardware state is read during enumeration, not when the entry point returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;

using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.TransPC.Devices;
using Formulas = Solrilor.Mathematic.Formulas;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        /// <summary>
        /// Formula entry point where args[0] is the channel. A second argument sets waitForBlocks,
        /// while three arguments give a block range instead and leave waiting off. The channel's
        /// metadata picks the source: ChannelInfo goes to the hardware iterator, ChannelInfoFile to
        /// the file iterator, and a channel with neither gives null. The range bounds differ by
        /// source: the hardware iterator stops before toBlock, while the file iterator includes it.
        /// </summary>
        public static IpValue GetBlocks(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var ipchannel = args[0];
            var nr1 = 0;
            var nr2 = int.MaxValue;
            var waitForBlocks = false;
            if (args.Length == 2)
                waitForBlocks = args[1].BoolValue;
            if (args.Length == 3)
            {
                nr1 = args[1].IntValue;
                nr2 = args[2].IntValue;
            }

            if (ipchannel.MetaData.Contains("ChannelInfo", true))
            {
                var info = (ChannelInfo)ipchannel.MetaData.ChannelInfo;

                var result = GetBlocksFromHardware(ctx, info, nr1, nr2, waitForBlocks);
                return new IpValue(result);
            }

            if (ipchannel.MetaData.Contains("ChannelInfoFile", true))
            {
                var info = (ChannelInfoFile)ipchannel.MetaData.ChannelInfoFile;
                var result = GetBlocksFromFile(ctx, info, nr1, nr2);
                return new IpValue(result);
            }

            return null;
        }


        /// <summary>
        /// Addresses a hardware input directly with four arguments (device, board number, input,
        /// wait flag) and reads every block from 0 on.
        /// </summary>
        public static IpValue GetBlocksInput(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args.Length == 4)
            {
                var deviceNr = args[0].IntValue;
                var boardNr = args[1].IntValue;
                // Board numbers map to letters starting at 'A', so board 0 becomes 'A' and board 2
                // becomes 'C'.
                var boardAddress = (char)('A' + boardNr);
                var inputNr = args[2].IntValue;
                var waitForBlocks = args[3].BoolValue;
                var result = GetBlocksFromHardware(ctx, deviceNr, boardAddress, inputNr, 0, int.MaxValue, waitForBlocks);
                return new IpValue(result);
            }

            return null;
        }


        /// <summary>
        /// Unpacks the device, board and input held in ChannelInfo and defers to the overload
        /// below.
        /// </summary>
        public static IEnumerable GetBlocksFromHardware(IIpContext context, ChannelInfo info, int fromBlock, int toBlock, bool waitForBlocks)
        {
            return GetBlocksFromHardware(context, info.Device, info.Board, info.Input, fromBlock, toBlock, waitForBlocks);
        }


        /// <summary>
        /// Lazy iterator over the blocks of one hardware input, from fromBlock up to but not
        /// including toBlock. It first yields a metadata-only item, then one virtual array per
        /// available block. When waitForBlocks is set and the board is still recording, it also
        /// yields null items while waiting for more blocks. Example with fromBlock 0, toBlock
        /// int.MaxValue, waiting off and 3 blocks available: the metadata item, blocks 0, 1 and 2,
        /// then the sequence ends.
        /// </summary>
        public static IEnumerable GetBlocksFromHardware(IIpContext context, int deviceNr, char boardAddress, int inputNr, int fromBlock, int toBlock, bool waitForBlocks)
        {
            var nrOfBlocksAvailable = 0;

            while (true)
            {
                var newNrOfBlocks = TpcSystemHolder.TheTpcSystem.GetNumberOfAvailableBlocks(deviceNr, boardAddress, inputNr);

                // The empty-metadata item is produced on any outer pass that starts with no blocks
                // counted, which includes the first pass.
                if (nrOfBlocksAvailable == 0)
                {
                    yield return new IpValue(TDataType.dtVariant, new Solrilor.Utils.Collections.MetaDataContainer());
                }

                nrOfBlocksAvailable = newNrOfBlocks;

                var i = fromBlock;

                // If no block exists at or past fromBlock yet, the iterator ends unless it was
                // told to wait and the board is still recording.
                if (i >= nrOfBlocksAvailable)
                {
                    if (waitForBlocks == false)
                        break;

                    if (TpcSystemHolder.TheTpcSystem.IsRecording(deviceNr, boardAddress, context.Worker) == false)
                        break;
                }

                while (i < toBlock)
                {
                    if (i < nrOfBlocksAvailable)
                    {
                        var input = TpcSystemHolder.TheTpcSystem.GetInput(deviceNr, boardAddress, inputNr);
                        var value = new IpValue(TDataType.dtVariant, new TpcDataVirtualArray(input, i, DataType.Measurement));
                        yield return value;
                        i++;
                        continue;
                    }

                    if (waitForBlocks == false)
                        break;

                    if (TpcSystemHolder.TheTpcSystem.IsRecording(deviceNr, boardAddress, context.Worker) == false)
                        break;

                    // A null yield tells the consumer that no new block is ready yet; the block
                    // count is refreshed before each such yield, so newly recorded blocks are
                    // delivered from this inner loop.
                    nrOfBlocksAvailable = TpcSystemHolder.TheTpcSystem.GetNumberOfAvailableBlocks(deviceNr, boardAddress, inputNr);
                    yield return null;
                }

                // Reached when the inner loop ends; without waiting, or once recording has
                // stopped, the sequence is finished.
                if (waitForBlocks == false)
                    break;

                if (TpcSystemHolder.TheTpcSystem.IsRecording(deviceNr, boardAddress, context.Worker) == false)
                    break;

                // Hands control back to the consumer before the block count is queried again on
                // the next pass.
                yield return null;
            }
        }

        /// <summary>
        /// Yields one opened file block per block number, with both bounds inclusive. Reversed
        /// bounds are swapped, and the range is then clamped to the blocks the file has. For
        /// example, 5 to 2 in a 4-block file becomes 2 to 5 and then 2 to 3, giving blocks 2 and 3.
        /// A file with no blocks clamps toBlock to -1, so nothing is yielded.
        /// </summary>
        public static IEnumerable GetBlocksFromFile(IIpContext context, ChannelInfoFile info, int fromBlock, int toBlock)
        {
            if (fromBlock > toBlock)
            {
                var tmp = fromBlock;
                fromBlock = toBlock;
                toBlock = tmp;
            }
            if (fromBlock < 0) fromBlock = 0;
            if (toBlock >= info.NrOfBlocks) toBlock = (int)(info.NrOfBlocks - 1);

            for (int blockNr = fromBlock; blockNr <= toBlock; blockNr++)
            {
                yield return context.OpenFile(info.FilePath, 0, info.ChannelIndex, blockNr, -1);
            }

        }

        /// <summary>
        /// Builds a Waveform for one block of a hardware input; a negative markerNr selects the
        /// measurement samples and any other value selects that marker's data. The x axis starts at
        /// the block start time and steps by one over the sample rate, and the y unit is left
        /// empty.
        /// </summary>
        public static Waveform FromChannel(Input input, int blockNr, int markerNr, ChannelInfo info, bool ignoreDataAvailability, Func<bool> shouldAbortFunc)
        {
            TimeMetaData tmd = null;
            // When ignoreDataAvailability is set, missing or failing time metadata is replaced by
            // a placeholder TimeMetaData(0, -1) so that a waveform can still be built; otherwise
            // the exception is passed on.
            try
            {
                tmd = TpcInputDataSource.GetTimeMetaData(input, blockNr);
                if (ReferenceEquals(tmd, null) && ignoreDataAvailability)
                    tmd = new TimeMetaData(0, -1);
            }
            catch (Exception e)
            {
                if (ignoreDataAvailability)
                    tmd = new TimeMetaData(0, -1);
                else
                    throw e;
            }
            
            var t0 = tmd.BlockStartSeconds;
                
            var dt = 1.0/tmd.SampleRateHertz;

            var unit = "";

            VirtualArray<double> va;
            if (markerNr < 0)
            {
                va = new TpcDataVirtualArray(input, blockNr, DataType.Measurement);
            }
            else
            {
                va = new TpcDataVirtualArray(input, blockNr, markerNr);
            }

            // The abort callback is attached before the Waveform wraps the array, so the waveform
            // is built on the array whose data source carries it.
            va = InsertAbortPolling(va, shouldAbortFunc);

            var wfm = new Waveform(va, new XAxis(t0, dt, tmd.TriggerSample, "s", tmd.StartTime), unit);

            // For measurement data, an inactive input or missing y metadata is an error unless
            // availability is ignored.
            if (markerNr < 0)
            {
                var ym = input.GetYMetaData();

                if (ignoreDataAvailability == false)
                {
                    if (ReferenceEquals(ym, null) || ym.InputActive == false)
                        throw new EvalError(FormulaEditor.ChannelNotActive);
                }

                if (!ReferenceEquals(ym, null))
                {
                    // The user range starts at the bin-to-physical constant and spans (AnalogMask
                    // - 256) steps of BinToPhysicalFactor each.
                    wfm.UserRangeMin = ym.BinToPhysicalConstant;
                    wfm.UserRangeMax = ym.BinToPhysicalConstant + (ym.AnalogMask - 256) * ym.BinToPhysicalFactor;
                }
                else
                {
                    // Without y metadata the range falls back to -1 to +1, while marker data
                    // always gets 0 to +1.
                    wfm.UserRangeMin = -1;
                    wfm.UserRangeMax = +1;
                }
            }
            else
            {
                wfm.UserRangeMin = 0;
                wfm.UserRangeMax = +1;
            }

            // Stores the channel info in the waveform's metadata, so code reading that metadata
            // can tell which channel the waveform came from.
            wfm.MetaData.ChannelInfo = info;

            return wfm;
        }

        /// <summary>
        /// Measurement-only variant of the overload above, with the same time axis and availability
        /// checks. Here the unit comes from the input's ChPhysUnit attribute, with "V" as the
        /// default. When y metadata is missing and availability is ignored, no user range is set,
        /// unlike the -1 to +1 fallback above.
        /// </summary>
        public static Waveform FromChannel(Input input, int blockNr, ChannelInfo info, bool ignoreDataAvailability, Func<bool> shouldAbortFunc)
        {
            TimeMetaData tmd = null;
            try
            {
                tmd = TpcInputDataSource.GetTimeMetaData(input, blockNr);
                if (ReferenceEquals(tmd, null) && ignoreDataAvailability)
                    tmd = new TimeMetaData(0, -1);
            }
            catch (Exception e)
            {
                if (ignoreDataAvailability)
                    tmd = new TimeMetaData(0, -1);
                else
                    throw e;
            }

            var t0 = tmd.BlockStartSeconds;

            var dt = 1.0 / tmd.SampleRateHertz;

            var unit = input.GetMetaDataAttribute("ChPhysUnit") ?? "V";

            VirtualArray<double> va = new TpcDataVirtualArray(input, blockNr, DataType.Measurement);

            va = InsertAbortPolling(va, shouldAbortFunc);

            var wfm = new Waveform(va, new XAxis(t0, dt, tmd.TriggerSample, "s", tmd.StartTime), unit);

            var ym = input.GetYMetaData();

            if (ignoreDataAvailability == false)
            {
                if (ReferenceEquals(ym, null) || ym.InputActive == false)
                    throw new EvalError(FormulaEditor.ChannelNotActive);
            }

            if (!ReferenceEquals(ym, null))
            {
                wfm.UserRangeMin = ym.BinToPhysicalConstant;
                wfm.UserRangeMax = ym.BinToPhysicalConstant + (ym.AnalogMask - 256) * ym.BinToPhysicalFactor;
            }

            wfm.MetaData.ChannelInfo = info;

            return wfm;
        }


        /// <summary>
        /// Sets the abort callback on the array's data source and returns a new VirtualArray over
        /// that same data source with the same lower bound. The data source object itself is
        /// changed, so the array passed in also carries the callback.
        /// </summary>
        public static VirtualArray<double> InsertAbortPolling(VirtualArray<double> va, Func<bool> shouldAbortFunc)
        {
            IDataSource<double> ds = va.DataSource;
            ds.AbortFunction = shouldAbortFunc;
            va = new VirtualArray<double>(ds, va.LowerBound);
            return va;
        }



        /// <summary>
        /// Formula entry point that cuts a trace, string, list or one-dimensional array into pieces
        /// of at most bufferSize elements, taken from args[1]. Any other argument type raises
        /// NotSupportedException.
        /// </summary>
        public static IpValue Slices(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].IsTrace)
            {
                var wfm = args[0].WaveformValue;
                var bufferSize = args[1].IntValue;

                var xFrom = wfm.TMin;
                var xTo = wfm.TMax;
                var doUntilEOR = false;
                // For traces, a third argument switches on until-end-of-recording mode. Four
                // arguments instead give a start and end in x-axis units, replacing the full TMin
                // to TMax span.
                if (args.Length == 3)
                    doUntilEOR = args[2].BoolValue;

                if (args.Length == 4)
                {
                    xFrom = args[2].DoubleValue;
                    xTo = args[3].DoubleValue;
                }
                var xFrom2 = wfm.XAxis.ToSamples(xFrom);
                var xTo2 = wfm.XAxis.ToSamples(xTo);

                // The range is narrowed to the whole samples inside it, with a 1e-10 tolerance so
                // a position a rounding step away from an integer does not lose that sample. For
                // example, sample positions 3.4 and 7.9 give indices 4 to 7 and length 4, and an
                // end of 4.99999999999 still gives index 5.
                var idx0 = (long)Math.Ceiling(xFrom2 - 1e-10);
                var idx1 = (long)Math.Floor(xTo2 + 1e-10);
                var length = idx1 - idx0 + 1;
                var result = Slices(ctx, wfm, idx0, length, bufferSize, doUntilEOR);
                return new IpValue(result);
            }

            if (args[0].IsString)
            {
                var text = args[0].StringValue;
                var bufferSize = args[1].IntValue;

                var nr1 = 0;
                var nr2 = text.Length;

                // Here and in the list and array branches below, the third and fourth arguments
                // are inclusive start and end indices, which are turned into a length. For
                // example, 2 and 5 give start 2 and length 4. A third argument on its own is
                // ignored.
                if (args.Length >= 4)
                {
                    nr1 = args[2].IntValue;
                    var nr2_ = args[3].IntValue;
                    nr2 = nr2_ - nr1 + 1;
                }

                var result = Slices(ctx, text, nr1, nr2, bufferSize);
                return new IpValue(result);

            }
            if (args[0].IsList)
            {
                var list = args[0].ListValue;
                var bufferSize = args[1].IntValue;

                var nr1 = 0;
                var nr2 = list.Count;

                if (args.Length >= 4)
                {
                    nr1 = args[2].IntValue;
                    var nr2_ = args[3].IntValue;
                    nr2 = nr2_ - nr1 + 1;
                }

                var result = Slices(ctx, list, nr1, nr2, bufferSize);
                return new IpValue(result);
            }

            if (args[0].IsArray && args[0].IsMultidimensionalArray == false)
            {
                var array = args[0];
                var bufferSize = args[1].IntValue;

                var nr1 = 0;
                var nr2 = (int)array.Length;

                if (args.Length >= 4)
                {
                    nr1 = args[2].IntValue;
                    var nr2_ = args[3].IntValue;
                    nr2 = nr2_ - nr1 + 1;
                }

                var result = Slices(ctx, array, nr1, nr2, bufferSize);
                return new IpValue(result);
            }

            throw new NotSupportedException();
        }


        /// <summary>
        /// Like the trace case of Slices, but the range is given as sample indices rather than x
        /// values. Four arguments give inclusive first and last sample numbers, three switch on
        /// until-end-of-recording mode, and otherwise all samples are used. Anything but a trace
        /// raises NotSupportedException.
        /// </summary>
        public static IpValue EnSliceSamples(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].IsTrace)
            {
                var wfm = args[0].WaveformValue;
                var bufferSize = args[1].IntValue;

                var xFrom = 0L;
                var xTo = wfm.Length - 1;
                var doUntilEOR = false;
                if (args.Length == 3)
                    doUntilEOR = args[2].BoolValue;

                if (args.Length == 4)
                {
                    xFrom = args[2].LongValue;
                    xTo = args[3].LongValue;
                }

                var result = Slices(ctx, wfm, xFrom, xTo - xFrom + 1, bufferSize, doUntilEOR);
                return new IpValue(result);
            }

            throw new NotSupportedException();
        }





        /// <summary>
        /// Chunks an array value by reflection, so it works for any element type T. The first
        /// generic argument of the held value's type is taken as T, and CopyTo is invoked on the
        /// value as a VirtualArray&lt;T&gt;. Each chunk is copied into a fresh T[] and wrapped in a
        /// new VirtualArray&lt;T&gt;.
        /// </summary>
        public static IEnumerable Slices(IIpContext ctx, IpValue array, int startIndex, int length, int bufferSize)
        {
            var idx0 = startIndex;
            var idx1 = startIndex + length - 1;

            var elementType = array.Value.GetType().GetGenericArguments()[0];

            var vaFullType = typeof(VirtualArray<>).MakeGenericType(elementType);

            var methodCopyTo = vaFullType.GetMethod("CopyTo");

            var genericArrayType = elementType.MakeArrayType(1);

            // Chunks advance in steps of bufferSize, with the last one holding what remains:
            // indices 0 to 9 with bufferSize 4 give lengths 4, 4 and 2.
            for (var idx = idx0; idx <= idx1; idx += bufferSize)
            {
                var length2 = Math.Min(bufferSize, idx1 - idx + 1);
                var bufArray = (Array)Activator.CreateInstance(genericArrayType, length2);

                methodCopyTo.Invoke(array.Value, new object[] { idx, bufArray, 0, length2 });

                var va = Activator.CreateInstance(vaFullType, bufArray);

                yield return va;
            }
        }


        /// <summary>
        /// Applies the same chunking to a list, copying each chunk into its own List&lt;object&gt;
        /// before yielding it.
        /// </summary>
        public static IEnumerable Slices(IIpContext ctx, List<object> list, int startIndex, int length, int bufferSize)
        {
            var idx0 = startIndex;
            var idx1 = startIndex + length - 1;

            for (var idx = idx0; idx <= idx1; idx += bufferSize)
            {
                var length2 = Math.Min(bufferSize, idx1 - idx + 1);
                var bufferList = list.Slice(idx, length2);
                var resultList = new List<object>(bufferList);
                yield return resultList;
            }
        }


        /// <summary>
        /// Applies the same chunking to a string, yielding each chunk as a substring.
        /// </summary>
        public static IEnumerable Slices(IIpContext ctx, string text, int startIndex, int length, int bufferSize)
        {
            var idx0 = startIndex;
            var idx1 = startIndex + length - 1;

            for (var idx = idx0; idx <= idx1; idx += bufferSize)
            {
                var length2 = Math.Min(bufferSize, idx1 - idx + 1);
                var substring = text.Substring(idx, length2);
                yield return substring;
            }
        }



        /// <summary>
        /// Remark: This function must only be called if the input hardware is able to do measurements
        /// </summary>
        public static IEnumerable Slices(IIpContext ctx, Waveform wfm, long startIndex, long length, int bufferSize, bool doUntilEOR)
        {
            // In fixed mode, the requested range is copied out in chunks of at most bufferSize
            // samples, each wrapped in a Waveform built from the source waveform. Chunk lower
            // bounds count from the start of the range, not from startIndex. For example,
            // startIndex 100, length 10 and bufferSize 4 give chunks at 0, 4 and 8 holding 4, 4
            // and 2 samples.
            if (doUntilEOR == false)
            {
                var count = length;
                var idx = startIndex;
                var offset = 0L;
                while (count > 0)
                {
                    var bufferLength1 = Math.Min(bufferSize, count);
                    var bufferArray1 = new double[bufferLength1];

                    for (var i = 0; i < bufferArray1.Length; i++)
                    {
                        bufferArray1[i] = wfm.Samples[idx++];
                    }

                    count -= bufferArray1.Length;

                    var va1 = new VirtualArray<double>(bufferArray1, offset);
                    offset += bufferArray1.Length;
                    var wfm1 = new Waveform(wfm, va1);
                    yield return wfm1;
                }
            }
            else
            {
                // In until-end-of-recording mode, FixedLength is cleared while samples are read
                // and set back once the loop ends, and Samples.Length is reread on every pass.
                wfm.Samples.FixedLength = false;

                var index = startIndex;

                // diese handling ist wichtig, um am Ende den letzten Wert zu bekommen, nachdem das Rec aus ist.

                var lastIndex = wfm.Samples.Length - 1;
                var checkOnceMore = true;
                bool isRecording;
                // The loop keeps going while recording, or afterwards until the index moves past the
                // last sample; IsRecording grants one extra hardware check after recording first
                // reads as stopped, so the final samples written after the stop are still
                // collected.
                while ((isRecording = IsRecording(ctx.Worker, ref checkOnceMore)) || (index <= wfm.Samples.Length-1))
                {
                    lastIndex = wfm.Samples.Length - 1;
                    var length1 = lastIndex-index+1;

                    // While recording, a chunk is emitted only once at least bufferSize new
                    // samples are pending; after recording stops, the remainder is emitted in
                    // pieces of up to bufferSize. For example, with bufferSize 1000 and a length
                    // growing to 2500, chunks 0-999 and 1000-1999 come while recording and
                    // 2000-2499 comes after the stop.
                    if (isRecording == false || length1 >= bufferSize)
                    {
                        var nr1 = Math.Min(bufferSize, length1);
                        var bufferArray1 = new double[nr1];

                        for (var i = 0; i < bufferArray1.Length; i++)
                        {
                            bufferArray1[i] = wfm.Samples[index++];
                        }

                        ctx.CheckForCancellation();

                        // Here each chunk's lower bound is the absolute sample index of its first
                        // value, unlike in the fixed mode above.
                        var va1 = new VirtualArray<double>(bufferArray1, index - bufferArray1.Length);
                        var wfm1 = new Waveform(wfm, va1);
                        yield return wfm1;
                    }
                }

                wfm.Samples.FixedLength = true;
            }
        }


        /// <summary>
        /// Combines the parameterless IsRecording check with at most one extra query of the
        /// hardware system. The system is queried only while checkOnceMore is true and the first
        /// check reports no recording, and the flag is then cleared. Example: first check false,
        /// system true, so the loop continues; the next check is false, no query is made, and the
        /// result is false.
        /// </summary>
        public static bool IsRecording(IWorker worker, ref bool checkOnceMore)
        {
            var isRecording = IsRecording();
            if (checkOnceMore && !isRecording)
            {
                TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
                isRecording = sys.IsRecording(10, 25, worker);
                checkOnceMore = false;
            }

            return isRecording;
        }


        /// <summary>
        /// Returns the smaller of two numbers through Formulas.MinOf; MaxOf below is its
        /// counterpart.
        /// </summary>
        public static IpValue MinOf(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(Formulas.MinOf(args[0].DoubleValue, args[1].DoubleValue));
        }

        public static IpValue MaxOf(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(Formulas.MaxOf(args[0].DoubleValue, args[1].DoubleValue));
        }

        /// <summary>
        /// Rounds down with Math.Floor, so 2.7 becomes 2 and -2.5 becomes -3. Numbers, traces,
        /// double arrays, double lists and multidimensional arrays are checked in that order, and
        /// anything else raises an EvalError.
        /// </summary>
        public static IpValue Integer(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].IsNumber)
            {
                var va = args[0].DoubleValue;
                return new IpValue(Math.Floor(va));
            }

            // Trace samples are copied out with ToArray before flooring, and the new trace keeps
            // the x axis and y unit.
            if (args[0].IsTrace)
            {
                var wfm = args[0].WaveformValue;
                var array = wfm.Samples.ToArray();
                for (var idx=0L; idx<array.Length; idx++)
                {
                    array[idx] = Math.Floor(array[idx]);
                }
                return new IpValue(new Waveform(new VirtualArray<double>(array), wfm.XAxis, wfm.YUnit));
            }

            if (args[0].IsDoubleArray)
            {
                var va = args[0].DoubleArray;
                var array = va.ToArray();
                for (var idx = 0L; idx < array.Length; idx++)
                {
                    array[idx] = Math.Floor(array[idx]);
                }
                return new IpValue(new VirtualArray<double>(array));
            }

            // Each element is floored and written back into the list that ListValue returns, and
            // that list is wrapped as the result.
            if (args[0].IsDoubleList)
            {
                var list = args[0].ListValue;
                for (var idx = 0; idx < list.Count; idx++)
                {
                    list[idx] = Math.Floor((double)list[idx]);
                }
                return new IpValue(list);
            }

            if (args[0].IsMultidimensionalArray)
            {
                return new IpValue(args[0].Array.Integer());
                    
            }

            throw new EvalError(FormulaEditor.InvalidArgument, 1);
        }

        /// <summary>
        /// Returns the phase angle of a single complex pair, or an array of angles for a complex
        /// array; any other type raises InvalidOperationException.
        /// </summary>
        public static IpValue Angle(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtComplexPair)
            {
                return new IpValue(Formulas.Angle(args[0].ComplexNumber));
            }

            if (args[0].IsComplexArray)
            {
                return new IpValue(new VirtualArray<double>(Formulas.Angle(args[0].ComplexArray)));
            }

            throw new System.InvalidOperationException();
        }
    }
}
