/*
 * Formula functions that convert measurement files and expose a few system and display hooks to
 * the formula interpreter. Each public function takes the interpreter context, the assignment
 * target name and the evaluated argument array, and resolves relative paths through the context's
 * ExtendFilePath. Results go out as interpreter values or as files: .xres result files, converted
 * TPC5 files built from an existing TPC5 file or from NumPy arrays, and a waveform built from GPX
 * track points. The long-running NumPy conversion checks the worker for cancellation and reports
 * progress while it writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
  public static partial class Functions
  {
    /// <summary>
    /// Searches a value for a pattern, and the shape of the result depends on the input type: a
    /// single character position for a string, per-element match positions for string arrays, and
    /// element indices of equal values for numeric arrays and lists.
    /// </summary>
    private static IpValue Find(IpValue value, IpValue pattern, bool ignoreCase, int startPos = 0)
    {
      switch (value.Type)
      {
        case TDataType.dtString:
          // For a single string the result is the character position of the first match at or
          // after the start position, or -1 when absent.
          return value.StringValue.IndexOf(pattern.StringValue, startPos, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        case TDataType.dtArray:
          {
            var Result = new List<double>();
            if (value.IsStringArray)
            {
              var Arr = value.StringArray;
              for (Int64 i = Math.Max(Arr.LowerBound, startPos); i <= Arr.UpperBound; i++)
              {
                // For string arrays every element from the start position on contributes its match
                // position (or -1), so the result has one entry per such element rather than a list
                // of indices.
                var Fnd = Arr[i].IndexOf(pattern.StringValue, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
                Result.Add(Fnd);
              }
            }
            else if (value.IsDoubleArray)
            {
              var Arr = value.DoubleArray;
              // The start position is an element index here, clamped to the array's lower bound so
              // that arrays not based at zero are not read below their first element.
              for (Int64 i = Math.Max(Arr.LowerBound, startPos); i <= Arr.UpperBound; i++)
              {
                // Doubles are compared exactly, so a value that differs in the last bit is not
                // reported.
                if (Arr[i] == pattern.DoubleValue)
                  Result.Add(i);
              }
            }
            else if (value.IsComplexArray)
            {
              var Arr = value.ComplexArray;
              for (Int64 i = Math.Max(Arr.LowerBound, startPos); i <= Arr.UpperBound; i++)
              {
                if (Arr[i] == pattern.ComplexNumber)
                  Result.Add(i);
              }
            }

            return Result.ToArray();
          }
        // In lists, strings match by containment, and the element's index is recorded rather than
        // the position inside the string; the continue statements ensure that each element is
        // added at most once.
        case TDataType.dtList:
          {
            var Result = new List<double>();
            for (int i = startPos; i < value.ListValue.Count; i++)
            {
              var elem = value.ListValue[i];
              if (elem is double && (double)elem == pattern.DoubleValue)
              {
                Result.Add(i);
                continue;
              }

              if (elem is string && ((string)elem).Contains(pattern.StringValue, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
              {
                Result.Add(i);
                continue;
              }

              if (elem is System.Numerics.Complex && (System.Numerics.Complex)elem == pattern.ComplexNumber)
              {
                Result.Add(i);
              }
            }

            return Result.ToArray();
          }
        default:
          throw new NotSupportedException("Data Type not supported");
      }
    }

    /// <summary>
    /// The first argument names the result file, whose extension is always replaced with xres;
    /// every remaining argument is collected, in order, into the serialized results.
    /// </summary>
    public static IpValue WriteFormulaResults(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string resultFile = args[0].StringValue;
      resultFile = System.IO.Path.ChangeExtension(resultFile, "xres");
      resultFile = ctx.ExtendFilePath(resultFile, false);

      var list = new List<IpValue>();
      for (int i = 1; i < args.Length; i++)
        list.Add(args[i]);

      var results = XmlFormulaResults.GetResults(list.ToArray());
      ObjectHelper.SerializeObjectUTF8ToFile(resultFile, results);

      return null;
    }

    /// <summary>
    /// Reads an .xres file written by WriteFormulaResults and returns the stored values as a list
    /// in file order.
    /// </summary>
    public static IpValue ReadFormulaResults(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string resultFile = args[0].StringValue;
      resultFile = System.IO.Path.ChangeExtension(resultFile, "xres");
      resultFile = ctx.ExtendFilePath(resultFile, false);

      var xmlresults = ObjectHelper.DeserializeObjectFromFile<XmlFormulaResults>(resultFile);
      var results = XmlFormulaResults.FromResults(xmlresults);

      // An optional second argument, when true, also defines each result as a symbol in the
      // current scope under its stored name, so a later result with the same name is defined after
      // the earlier one.
      bool defineGlobalVars = false;
      if (args.Length > 1)
        defineGlobalVars = args[1].BoolValue;

      var list = new List<object>();
      for (int i = 0; i < results.Count; i++)
      {
        IpValue value = results[i];
        list.Add(value.Value);

        if (defineGlobalVars)
          ctx.CurrentScope.DefineSymbol(value.Name, value);
      }

      return list;
    }

    /// <summary>
    /// Copies the first measurement of a TPC5 file into a new file, merging all blocks of each
    /// channel into one output block; returns 0.0 when the source cannot be opened and 1.0 on
    /// completion.
    /// </summary>
    public static IpValue ConvToBlk5(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string file = args[0].StringValue;
      string output = args[1].StringValue;

      file = ctx.ExtendFilePath(file, true);
      output = ctx.ExtendFilePath(output, true);

      using (var readHandle = HdfFiles.Tpc5FileManager.OpenFileForRead(file, false))
      {
        if (!readHandle.IsOpen)
          return 0.0;

        var measurementRead = readHandle.Tpc5File.Measurements[0];

        using (var writeHandle = HdfFiles.Tpc5FileManager.OpenFileForReadWrite(output, true))
        {
          var measurementWrite = writeHandle.Tpc5File.AppendMeasurement();

          foreach (var channelRead in measurementRead.Channels)
          {
            HdfFiles.FileStructure.IChannel channelWrite = null;
            // Channels with raw data keep their analog and marker masks so the copied samples keep
            // their raw layout.
            if (channelRead.HasRawData)
              channelWrite = measurementWrite.AppendRawChannel(channelRead.AnalogMask, channelRead.MarkerMask);
            else
              channelWrite = measurementWrite.AppendChannel();

            channelWrite.SetMetaData(channelRead, true);

            var blockWrite = channelWrite.AppendBlock();

            double sampleRateHertz = double.NaN;
            DateTime startTime = DateTime.MinValue;
            var blkDefs = new List<HdfFiles.FileStructure.BinaryBlock>();
            foreach (var blockRead in channelRead.Blocks)
            {
              blockWrite.AppendDataFromBlock(blockRead, 0, blockRead.BlockLength);
              // Each source block's length, rate and trigger data are kept as a block definition,
              // so the boundaries of the original blocks can still be recovered from the merged
              // block.
              var blkDef = new HdfFiles.FileStructure.BinaryBlock()
              {
                BlockLength = (ulong)blockRead.BlockLength,
                SampleRateHertz = blockRead.SampleRateHertz,
                StartTime = blockRead.StartTime,
                TriggerSample = blockRead.TriggerSample,
                TriggerTimeSeconds = blockRead.TriggerTimeSeconds
              };
              blkDefs.Add(blkDef);

              // Rate and start time are overwritten on every pass, so the output block takes them
              // from the last source block; a channel without blocks keeps NaN and
              // DateTime.MinValue.
              sampleRateHertz = blockRead.SampleRateHertz;
              startTime = blockRead.StartTime;
            }

            string blkDefFile = ctx.ExtendFilePath("tmpDef.xml", false);
            string xmlText = ObjectHelper.SerializeObjectUTF8(blkDefs);
            System.IO.File.WriteAllText(blkDefFile, xmlText);

            blockWrite.BlockDefinitions = blkDefs;
            blockWrite.SampleRateHertz = sampleRateHertz;
            blockWrite.StartTime = startTime;
            // Trigger and stop-trigger are placed at the end of the merged data; for example, 2000
            // samples at 1000 Hz give a trigger time of 1.0 / 1000 * 2000 = 2.0 seconds.
            blockWrite.StopTriggerSample = blockWrite.BlockLength;
            blockWrite.TimeBaseSource = HdfFiles.FileStructure.TimeBaseSource.Internal;
            blockWrite.TriggerSample = blockWrite.BlockLength;
            blockWrite.TriggerTimeSeconds = 1.0 / sampleRateHertz * blockWrite.BlockLength;
          }
        }
      }

      return 1.0;
    }

    public static IpValue NullReference(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      throw new NullReferenceException();
    }

    public static IpValue FailFast(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      // Environment.FailFast ends the process at once without running finally blocks or pending
      // handlers, so the return that follows never executes.
      Environment.FailFast("FailFast Function");
      return null;
    }

    public static IpValue ResetRecording(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      // Resets the configuration of the process-wide TPC system instance held by TpcSystemHolder.
      var sys = TransPC.Devices.TpcSystemHolder.TheTpcSystem;
      sys.ResetConfiguration();
      return null;
    }

    /// <summary>
    /// Arguments are table name, row and column; the cell is returned as a dictionary with keys
    /// Value, State (the enum as an integer) and Unit.
    /// </summary>
    public static IpValue GetTableValue(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      var displayElements = (Plots.IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(Plots.IExternDisplayElements));

      string tableName = args[0].StringValue;
      var table = displayElements.GetScalarTableByName(tableName);
      if (table == null)
        throw new ArgumentException("Table not found");

      int row = args[1].IntValue;
      int column = args[2].IntValue;

      var cellValue = table.GetCellValue(row, column);
      var tableResult = new Dictionary<object, IpValue>();
      tableResult.Add("Value", new IpValue(cellValue.Value));
      tableResult.Add("State", (IpValue)(int)cellValue.State);
      tableResult.Add("Unit", (IpValue)cellValue.Unit);
      return tableResult;
    }

    // https://stackoverflow.com/questions/60416899/manually-convert-float16-and-float32-in-net
    public static float ToSingle16(byte[] data, int startIndex)
    {
      //Int32 auf 0 setzen damit die restlichen Bytes auch Null sind
      int val = BitConverter.ToInt32(new byte[4] { data[startIndex], data[startIndex + 1], 0, 0 }, 0);
      // The two bytes are read as an IEEE 754 half-precision value: the low 10 bits are the
      // mantissa and bits 10 to 14 the exponent, with the sign in bit 15.
      int m = val & 0x3ff;
      int e = val & 0x7c00;
      // An all-ones half exponent becomes 0x3fc00, which after the final shift by 13 is the
      // all-ones single-precision exponent, so infinity and NaN carry over.
      if (e == 0x7C00) // Infinity or NaN
        e = 0x3fc00;
      else if (e != 0)
      {
        // Adding 112 to the exponent field rebases it from the half-precision bias of 15 to the
        // single-precision bias of 127.
        e += (112 << 10);
        if (m == 0 && e > (113 << 10))
          return BitConverter.ToSingle(BitConverter.GetBytes((val & 0x8000) << 16 | e << 13 | 0x3ff), 0);
      }
      else if (m != 0) // Denormal
      {
        // A denormal is normalized by shifting the mantissa left until its implicit leading bit
        // (0x400) appears, lowering the exponent one step per shift, and then dropping that bit.
        e = 113 << 10;
        do { m <<= 1; e -= (1 << 10); } while ((m & 0x400) == 0);
        m &= 0x3ff;
      }
      // The sign moves from bit 15 to bit 31, and the exponent and mantissa move up by 13 bits
      // into their single-precision positions.
      return BitConverter.ToSingle(BitConverter.GetBytes((val & 0x8000) << 16 | (e | m) << 13), 0);
    }

    /// <summary>
    /// Arguments are the output TPC5 path, the sample rate, and then one or more .npy files; each
    /// file becomes its own channel, named CH1, CH2 and so on from i - 1.
    /// </summary>
    public static IpValue ConvertNpy(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string output = args[0].StringValue;
      output = ctx.ExtendFilePath(output, true);

      double sampleRate = args[1].DoubleValue;

      using (var writeHandle = HdfFiles.Tpc5FileManager.OpenFileForReadWrite(output, true))
      {
        var tpc5 = writeHandle.Tpc5File;
        var measurementWrite = tpc5.AppendMeasurement();



        for (int i = 2; i < args.Length; i++)
        {
          var channelWrite = measurementWrite.AppendChannel();
          channelWrite.Name = $"CH{(i - 1)}";
          channelWrite.RangeMin = double.MaxValue;
          channelWrite.RangeMax = double.MinValue;


          var blockWrite = channelWrite.AppendBlock();
          blockWrite.SampleRateHertz = sampleRate;

          string npyFile = args[i].StringValue;
          npyFile = ctx.ExtendFilePath(npyFile, false);
          using (var fs = new FileStream(npyFile, FileMode.Open))
          {
            using (var br = new BinaryReader(fs))
            {
              // This follows the NumPy version 1.0 layout: six magic bytes, two version bytes, a
              // two-byte little-endian header length, and then an ASCII dictionary header.
              var numpyMagic = br.ReadBytes(6);
              string tempFivePrefixString = Encoding.ASCII.GetString(numpyMagic);
              byte majorVersion = br.ReadByte();
              byte minorVersion = br.ReadByte();
              byte[] headerLength = br.ReadBytes(2);
              ushort hdrLen = BitConverter.ToUInt16(headerLength, 0);
              byte[] header = br.ReadBytes(hdrLen);
              string headerInfo = Encoding.ASCII.GetString(header);

              // $"'descr': '<f2', 'fortran_order': False, 'shape': (525600*128,), }}                                                   \n"
              System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"('(?<entry>.+?)': (?<value>'.+?'|\(.+?\)|.+?),)+");
              long nbrElements = 0;

              int dataSize = 8;
              var matches = regex.Matches(headerInfo);
              foreach (System.Text.RegularExpressions.Match m in matches)
              {
                System.Text.RegularExpressions.Group g1 = m.Groups["entry"];
                System.Text.RegularExpressions.Group g2 = m.Groups["value"];

                string item = g1.Value.ToLower();
                string dataType = g2.Value;

                switch (item)
                {
                  case "descr":
                    {
                      // Only little-endian float types of 8, 4 or 2 bytes are accepted; any other
                      // descriptor throws before data is read.
                      if (dataType.Equals("'<f8'"))
                        dataSize = 8;
                      else if (dataType.Equals("'<f4'"))
                        dataSize = 4;
                      else if (dataType.Equals("'<f2'"))
                        dataSize = 2;
                      else
                        throw new NotSupportedException($"Numpy data type '{dataType}' not supported yet");
                    }
                    break;
                  case "shape":
                    {
                      // The element count comes from the first shape dimension: "(1000,)" becomes
                      // "1000", which splits to one entry and parses to 1000; if parsing fails,
                      // nbrElements stays 0 and no data is read.
                      string tmp = g2.Value;
                      tmp = tmp.Replace("(", "");
                      tmp = tmp.Replace(")", "");
                      string[] dimensions = tmp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                      long.TryParse(dimensions[0], out nbrElements);
                    }
                    break;
                  default:
                    break;
                }
              }


              double[] buffer = new double[32768];
              int bufferIndex = 0;

              long toRead = nbrElements * dataSize;
              while (toRead > 0 && !ctx.Worker.IsCancellationRequested)
              {
                // Each read requests at most one buffer's worth of elements; for example, with
                // 2-byte elements that is 32768 * 2 = 65536 bytes.
                int bytesToRead = (int)Math.Min(toRead, buffer.Length * dataSize);
                var data = br.ReadBytes(bytesToRead);
                for (int dataIndex = 0; dataIndex < data.Length;)
                {
                  double value = 0;
                  switch (dataSize)
                  {
                    case 8:
                      value = BitConverter.ToDouble(data, dataIndex);
                      break;
                    case 4:
                      value = BitConverter.ToSingle(data, dataIndex);
                      break;
                    case 2:
                      value = Functions.ToSingle16(data, dataIndex);
                      break;
                    default:
                      break;
                  }
                  buffer[bufferIndex] = value;
                  bufferIndex++;
                  dataIndex += dataSize;
                }

                // The buffer is flushed only when it is full, so partial chunks accumulate until
                // after the loop.
                if (bufferIndex >= buffer.Length)
                {
                  blockWrite.AppendData(buffer, 0, buffer.Length);
                  bufferIndex = 0;
                  ctx.ReportProgress(false);
                }

                toRead -= bytesToRead;
              }

              // The remainder is copied to an exact-size array before it is appended; for example,
              // 70000 four-byte elements are read as 32768, 32768 and 4464 elements, and the last
              // 4464 are written here. This also runs after a cancellation.
              if (bufferIndex > 0)
              {
                var tmp = new double[bufferIndex];
                for (int j = 0; j < tmp.Length; j++)
                  tmp[j] = buffer[j];
                blockWrite.AppendData(tmp, 0, tmp.Length);
              }
            }
          }
        }
      }

      return true;
    }

    public static IpValue GpsGetTrace(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string gpsFileName = args[0].StringValue;
      // Rooted paths are used as given, and only relative ones are resolved through the context.
      if (!System.IO.Path.IsPathRooted(gpsFileName))
        gpsFileName = ctx.ExtendFilePath(gpsFileName, false);
      bool useLongitude = args[1].BoolValue;

      var xmlStruct = Utils.ObjectHelper.DeserializeObjectFromFile<GpxXml>(gpsFileName);

      VirtualArray<double> trace = null;
      var result = new List<double>();

      foreach (var trkData in xmlStruct.Tracks)
      {
        foreach (var pt in trkData.Segments.Points)
        {
          // Coordinates are parsed with the invariant culture because the GPX text uses a dot as
          // decimal separator regardless of the system locale.
          if (useLongitude)
            result.Add(double.Parse(pt.Longitude, CultureInfo.InvariantCulture));
          else
            result.Add(double.Parse(pt.Latitude, CultureInfo.InvariantCulture));

          // Points are collected in batches and merged into the virtual array once a batch exceeds
          // 1024 values, so the trace grows in chunks of 1025.
          if (result.Count > 1024)
          {
            if (trace == null)
              trace = new VirtualArray<double>(result.ToArray());
            else
            {
              var tmp = new VirtualArray<double>(result.ToArray());
              trace = SignalProcessing.SignalMath.Signal.Merge(new List<VirtualArray<double>> { trace, tmp }, false);
            }
            result = new List<double>();
          }
        }
      }

      // Points left over after the last full batch are merged the same way.
      if (result.Count > 0)
      {
        if (trace == null)
          trace = new VirtualArray<double>(result.ToArray());
        else
        {
          var tmp = new VirtualArray<double>(result.ToArray());
          trace = SignalProcessing.SignalMath.Signal.Merge(new List<VirtualArray<double>> { trace, tmp }, false);
        }
        result = new List<double>();
      }

      var waveform = new SignalProcessing.Waveform.Waveform(trace, new SignalProcessing.Waveform.XAxis(0.0, 1.0));
      waveform.MetaData.UseDouble = true;

      return waveform;
    }

    public static IpValue SumUp(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      // Only double arrays and traces are summed; any other argument type throws
      // NotSupportedException.
      if (args[0].IsDoubleArray)
      {
        return SignalProcessing.SignalMath.Signal.SumUp(args[0].DoubleArray);
      }
      else if (args[0].IsTrace)
      {
        return SignalProcessing.SignalMath.Signal.SumUp(args[0].WaveformValue.Samples);
      }

      throw new NotSupportedException();
    }

    public static IpValue AicPick(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      VirtualArray<double> samples = args[0].DoubleArray;

      long startIndex = samples.LowerBound;
      long size = samples.Length;

      // With three or more arguments, the second and third give an inclusive index range; for
      // example, 100 and 199 give a start of 100 and a size of 199 - 100 + 1 = 100.
      if (args.Length >= 3)
      {
        startIndex = args[1].LongValue;
        size = args[2].LongValue - startIndex + 1;
      }

      long minIndex;
      double[] minArray = Mathematic.Formulas.Aic(samples, startIndex, size, out minIndex);

      // When the calculation yields no array, the function returns the scalar 0.0 instead.
      if (minArray != null)
        return new IpValue(minArray);

      return new IpValue(0.0);
    }
  }
}
