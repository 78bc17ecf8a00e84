using System;
using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
  public class ChannelFunctions : AbstractMathFunction
  {
    public ChannelFunctions() : base()
    {
      Functions.Add(new TFuncRec("GETCHANNEL", "NNSN", TDataType.dtTrace,
        GetAveragedChannel,
        "GetChannel(deviceIdx, boardIdx, inputTxt, blockNr)"));
    }

    public IpValue AveragedRecording(IIpContext ctx, string AssignmentVar, IpValue[] args)
    {
      return new IpValue(CalculationType.Averaging.ToString());
    }

    /// <summary>
    /// Liefert die gemittelte Kurve einer Amplitudenakquise
    /// </summary>
    /// <param name="ctx"></param>
    /// <param name="AssignmentVar"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static IpValue GetAveragedChannel(IIpContext ctx, string AssignmentVar, IpValue[] args)
    {
      // The script passes the device index first, and it becomes boardIndex here.
      int boardIndex = (int)args[0].DoubleValue;
      int neuroConId = (int)args[1].DoubleValue;

      string s = args[2].StringValue;
      //Die Nutzereingabe kommt mit einem "@" am Anfang, um numerisches Rechnen zu ermöglichen.
      //Das "@" wird gefiltert, um die reine Zahl zu haben.
      s = s.Replace("@", "");
      int signalId = -1;
      bool isInt = int.TryParse(s, out signalId);
      if (!isInt)
      {
        throw new ArgumentException(FormulaEditor.SyntaxError);
      }

      //Der Mittelungs-Datentyp wird fest hartkodiert; damit wird das Dekodieren von <s> überflüssig;
      //bleibt aber im Interface "stehen" (Für Zukünftiges) 
      CalculationType type = CalculationType.Averaging;

      //Prüfe ob der übergebene Parameter zeitlich steht.
      ctx.CheckChannelStatus(boardIndex, neuroConId, signalId, true);

      //Hole die Datenquelle
      var manager = TpcDataSourceManager.Instance;
      // The second index maps to a letter: 0 gives 'A', 2 gives 'C'. The input number is
      // one-based, so input "@3" searches index 2.
      var ds = manager.SearchDataSource(boardIndex, (char)(neuroConId + 'A'), (signalId - 1), type);
      if (ds == null)
      {
        // NaN instead of an exception when the channel has no averaging source or no data yet.
        return new IpValue(double.NaN);
      }

      var dataSource = (TpcAveragingDataSource)ds;
      var arr = dataSource.GetDataArray(0, Solrilor.TransPC.Devices.Api2.DataType.Double);

      if (arr == null)
        return new IpValue(double.NaN);

      var t = dataSource.GetTimeMetaData(0);
      var dt = 1.0 / t.SampleRateHertz;
      // The x axis starts before the trigger: at 1000 Hz with TriggerSample 200, dt is 0.001 s and
      // t0 is -0.2 s, so the trigger sits at time 0.
      var t0 = -t.TriggerSample * dt;
      var xaxis = new SignalProcessing.Waveform.XAxis(t0, dt, t.TriggerSample, "V", t.StartTime);
      var waveform = new SignalProcessing.Waveform.Waveform(arr, xaxis);

      return new IpValue(waveform);
    }
  }
}
