/*
 * Registers formula functions that read and set plot cursors and the FFT time window of a waveform
 * display found by name through the IExternDisplayElements service. GetCursorPosition and
 * SetCursorPosition accept two argument shapes and tell them apart by whether args[1] is a number,
 * the area index. They then sort the cursor name into one of three kinds. A single letter A–Z is a
 * vertical cursor: A and B, or C onward by index. A letter followed by H is a horizontal cursor in
 * an area. Any other name is a cursor attached to a plot label, matched by exact name.
 * GetCrsTimeValue reads a cursor through GetCursorPosition and scans a waveform for periods from
 * that point.
 */
using System;
using System.Collections.Generic;
using Solrilor.FormulaInterface;
using Solrilor.Plots;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
  public class CursorFunctions : AbstractMathFunction
  {
    public CursorFunctions() : base()
    {
      // The GETCRS records with and without the area index both call GetCursorPosition, which
      // picks the shape from the type of args[1].
      Functions.Add(new TFuncRec("GETCRS", "SS", TDataType.dtNumber,
                                 GetCursorPosition,
                                 "GetCrs(name, cursor)",
                                 "GetCrs(\"|\",\"A\")",
                                 FormulaEditor.BaseFunctions, FormulaEditor.GetCursorPositionInPlotWindow,
                                 "*", "GetCrs(name, cursor)"));
      Functions.Add(new TFuncRec("GETCRS", "SNS", TDataType.dtTrace,
                                 GetCursorPosition,
                                 "GetCrs(name, areaIdx, cursor)"));
      // Both SETCRS records call SetCursorPosition, which uses the same check on args[1] to find
      // the position argument.
      Functions.Add(new TFuncRec("SETCRS", "SSN", TDataType.dtNone,
                                 SetCursorPosition,
                                 "SetCrs(name, cursor, position)",
                                 "SetCrs(\"|\",\"A\",)",
                                 FormulaEditor.BaseFunctions, FormulaEditor.SetCursorPositionInPlotWindow,
                                 "*", "SetCrs(name, cursor, position)"));
      Functions.Add(new TFuncRec("SETCRS", "SNSN", TDataType.dtTrace,
                                 SetCursorPosition,
                                 "SetCrs(name, areaIdx, cursor, position)"));
      Functions.Add(new TFuncRec("SETFFTTIMEWINDOW", "SNN", TDataType.dtNone,
                                 SetFFTTimeWindow,
                                 "SetFFTTimeWindow(name, start, end)",
                                 "SetFFTTimeWindow(\"|\", 0, 0)",
                                 FormulaEditor.BaseFunctions,
                                 "", "*", "SetFFTTimeWindow(name, start, end)"));
      Functions.Add(new TFuncRec("GETFFTTIMEWINDOW", "S", TDataType.dtArray,
                                 GetFFTTimeWindow,
                                 "GetFFTTimeWindow(name)",
                                 "GetFFTTimeWindow(\"|\")",
                                 FormulaEditor.BaseFunctions,
                                 "", "*", "GetFFTTimeWindow(name)"));
    }

    /// <summary>
    /// Liefert die Startzeit der ersten gefundenen Periode ab der Position eines Cursors.
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="AssingmentVar"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static IpValue GetCrsTimeValue(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      // Expects five arguments: display name, cursor name, waveform, period, and an interval that
      // is split in half for the scan.
      string name = args[0].StringValue;
      string cursorName = args[1].StringValue;
      Waveform wf = args[2].WaveformValue;
      double period = args[3].DoubleValue;
      double interval = args[4].DoubleValue;

      // Reads the cursor through the two-argument shape, so area 0 applies and only vertical or
      // label cursors make sense here.
      var crs = GetCursorPosition(ctx, AssingmentVar, new IpValue[] { new IpValue(name), new IpValue(cursorName) });
      double posB = (double)crs.DoubleValue;

      // Converts the cursor time into a sample index relative to T0 and then steps back one
      // sample. Example: T0 = 0, Dt = 0.5, posB = 3 gives 6, then 5.
      long posBInSample = (long)((posB - wf.XAxis.T0) / wf.XAxis.Dt) - 1;

      long stepCount = 0;
      double drainSensitivtiy, sourceSensitivity, thresholdUp, thresholdDown;
      List<SignalKernelFunctions.PeriodPart> parts = new List<SignalKernelFunctions.PeriodPart>();

      // Half the interval is passed as both scan bounds; of the outputs, only parts is read below.
      SignalKernelFunctions.ScanPeriods(wf.Samples, posBInSample, period, interval / 2,
                                        interval / 2,
                                        out stepCount, out drainSensitivtiy, out sourceSensitivity, out thresholdDown, out thresholdUp, out parts, null, null);



      // Converts the start sample of the first period part back into time as T0 + StartPos * Dt.
      // An empty parts list makes parts[0] throw.
      double backRange = wf.XAxis.T0 + (parts[0].StartPos * wf.XAxis.Dt);

      return new IpValue(backRange);

    }

    /// <summary>
    /// Accepts exactly one character from 'A' to 'Z'. Lowercase fails, which is why the callers
    /// upper-case the name first.
    /// </summary>
    private static bool CheckCrsName(string s)
    {
      if (s.Length != 1) return false;
      char[] c = s.ToCharArray();
      if ('A' <= c[0] && !(c[0] > 'Z')) return true;
      return false;
    }
    /// <summary>
    /// Accepts two characters, a letter A–Z followed by 'H'; "BH", for example, passes.
    /// </summary>
    private static bool CheckHCrsName(string s)
    {
      if (s.Length != 2) return false;
      if (!CheckCrsName(s[0].ToString())) return false;

      if (s[1] != 'H') return false;

      return true;
    }

    /// <summary>
    /// Liefert die Position eines Cursors von einem Plot zurück. 
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="AssingmentVar"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static IpValue GetCursorPosition(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string name = (string)args[0].Value;
      string cursorName = "";
      int areaIdx = 0;
      // A number in args[1] means the form with an area index, so the cursor name and position
      // move one slot to the right.
      if (args[1].IsNumber)
      {
        areaIdx = (int)args[1].DoubleValue;
        cursorName = args[2].Value.ToString();
      }
      else
      {
        cursorName = args[1].Value.ToString();
      }

      IExternDisplayElements display = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
      var wfd = display.GetWaveformDisplayByName(name);
      if (wfd == null)
      {
        throw new InvalidOperationException(FormulaEditor.WindowNotFound);
      }
      // The upper-cased name is used only for the letter checks; the plot-label search below
      // compares the name as given, and that comparison is case-sensitive.
      string crsName = cursorName.ToUpperInvariant();

      if (CheckCrsName(crsName))
      {
        char crs = crsName[0];
        if (crs == 'A' || crs == 'B')
        {
          double A, B;
          // A and B come from one call, and the letter decides which of the two is returned.
          wfd.GetCrsPositions(out A, out B);
          if (crs == 'A')
            return new IpValue(A);
          else
            return new IpValue(B);
        }
        else
        {
          // Letters from C on map to indices from 0; 'E', for example, gives index 2.
          int cursorIndex = crs - 'C';

          double crsPos = wfd.GetCrsCPosition(cursorIndex);
          return new IpValue(crsPos);
        }
      }
      else if (CheckHCrsName(crsName))
      {
        char c = crsName[0];
        // The leading letter gives the horizontal cursor index within areaIdx; "BH", for example,
        // gives index 1.
        int cursorIndex = c - 'A';
        return new IpValue(wfd.GetHCrsPosition(areaIdx, cursorIndex));
      }
      else
      {
        // Returns the first plot label whose attached cursor name matches, across all waveforms of
        // the display.
        var waveforms = wfd.GetWaveforms();
        foreach (var w in waveforms)
        {
          var list = w.GetPlotLabels();
          foreach (var plotLabel in list)
          {
            if (plotLabel.AttachedCursor.CursorName.Equals(cursorName))
            {
              if (plotLabel.AttachedCursor is XYTrackCursor)
              {
                XYTrackCursor xyTrackCursor = (XYTrackCursor)plotLabel.AttachedCursor;
                double lambdaWs = xyTrackCursor.Position;
                double lambdaPt = xyTrackCursor.GetYPosition();
                double temp = xyTrackCursor.GetXPosition();
                // An XY track cursor yields three values in the order Position, X, Y.
                double[] xyz = new double[] { lambdaWs, temp, lambdaPt };

                return new IpValue(xyz);
              }
              else
              {
                // Any other attached cursor yields a pair of position and value.
                double x = plotLabel.AttachedCursor.GetPosition();
                double y = plotLabel.AttachedCursor.GetValue();
                double[] xy = new double[] { x, y };

                return new IpValue(xy);
              }
            }
          }
        }
      }
      // Reached only from the label search when no label matched; both letter forms return
      // earlier.
      throw new InvalidOperationException(FormulaEditor.InvalidCursorName);
    }

    /// <summary>
    /// Setzt die Position eines Cursors in einem Plot. 
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="AssingmentVar"></param>
    /// <param name="args"></param>
    /// <returns></returns>

    public static IpValue SetCursorPosition(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      string name = (string)args[0].Value;
      int areaIdx = 0;
      string cursorName = "";
      double TimeValue = Double.NaN;
      // The position is read from args[3] in the area form and from args[2] otherwise.
      if (args[1].IsNumber)
      {
        areaIdx = (int)args[1].DoubleValue;
        cursorName = args[2].Value.ToString();
        TimeValue = (double)args[3].Value;
      }
      else
      {
        cursorName = args[1].Value.ToString();
        TimeValue = (double)args[2].Value;
      }


      IExternDisplayElements display = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
      var wfd = display.GetWaveformDisplayByName(name);
      if (wfd == null)
      {
        throw new InvalidOperationException(FormulaEditor.WindowNotFound);
      }
      string crsName = cursorName.ToUpperInvariant();

      // Cursors A, B and C are set through Send on the display's GUI context; horizontal and label
      // cursors below are set directly on the calling thread.
      System.Threading.SynchronizationContext syncContext = display.MainGuiSyncCtx;
      if (CheckCrsName(crsName))
      {
        if (crsName == "A")
        {
          syncContext.Send((object a) =>
          {
            wfd.SetCursorA(TimeValue);
          }, null);
        }
        else if (crsName == "B")
        {
          syncContext.Send((object a) =>
          {
            wfd.SetCursorB(TimeValue);
          }, null);
        }
        else
        {
          syncContext.Send((object a) =>
          {
            char crs = crsName[0];
            int cursorIndex = crs - 'C';
            wfd.SetCursorC(cursorIndex, TimeValue);
          }, null);
        }
      }
      else if (CheckHCrsName(crsName))
      {
        char c = crsName[0];
        int cursorIndex = c - 'A';
        // The leading letter again gives the index, from A as 0, within areaIdx.
        wfd.SetHCursorPosition(areaIdx, cursorIndex, TimeValue);
      }
      else
      {
        var waveforms = wfd.GetWaveforms();
        foreach (var w in waveforms)
        {
          var list = w.GetPlotLabels();
          foreach (var plotLabel in list)
          {
            if (plotLabel.AttachedCursor.CursorName.Equals(cursorName))
            {
              // Only the first label with a matching cursor name is moved, and the method returns
              // at once.
              plotLabel.AttachedCursor.Position = TimeValue;
              return null;
            }
          }
        }
        // Throws when no label matches; a letter-form name never gets here.
        throw new InvalidOperationException(FormulaEditor.InvalidCursorName);
      }

      return null;
    }

    
    /// <summary>
    /// Setzt die spektrale Fensterlänge 
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="AssingmentVar"></param>
    /// <param name="args"></param>
    /// <returns></returns>

    public IpValue SetFFTTimeWindow(IIpContext ctx, string assignmentVar, IpValue[] args)
    {
      string name = args[0].StringValue;
      double startPos = args[1].DoubleValue;
      double endPos = args[2].DoubleValue;
      
      IExternDisplayElements display = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
      var wfd = display.GetWaveformDisplayByName(name);
      
      if (wfd == null)
        throw new InvalidOperationException(FormulaEditor.WindowNotFound);

      // Passes start and end to SetTwi as given; no check on their order is made here.
      wfd.MainDrawing.SetTwi(startPos, endPos);

      return null;
    }


    /// <summary>
    /// Liefert die spektralen Fensterlänge 
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="AssingmentVar"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public IpValue GetFFTTimeWindow(IIpContext ctx, string assignmentVar, IpValue[] args)
    {
      string name = args[0].StringValue;

      IExternDisplayElements display = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
      var wfd = display.GetWaveformDisplayByName(name);
      
      if (wfd == null)
        throw new InvalidOperationException(FormulaEditor.WindowNotFound);

      // Returns a two-element array holding the two window positions, TwiPos1 then TwiPos2.
      var twi = new double[] { wfd.MainDrawing.TwiPos1, wfd.MainDrawing.TwiPos2 };
      return new IpValue(twi);
    }
  }
}
