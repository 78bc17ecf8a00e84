/*
 * Registers the PAUSE formula function, in three argument signatures that all call Pause, and
 * SAVEEXPERIMENTSET, and enables them only while the application version type is PROFESSIONAL.
 * Pause takes the message and the trailing variables and hands them to PauseDialog. PauseDialog
 * builds an input table for number and string variables and shows the dialog through the main
 * synchronization context. It then polls the dialog until it leaves the Pause action, and copies
 * edited values back only on Continue. Static fields hold the dialog placement and the number
 * format across calls and instances, and GetXmlLayout and SetXmlLayout save and restore them
 * through AutosequenceMathFunctionDescription.
 */
using System;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Experiment;
using Solrilor.FormulaInterface;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
  [System.Runtime.InteropServices.Guid("660B47DC-C1D1-4C54-A745-EDA8AB87DEDC")]
  public class AutosequenceFunctions : AbstractMathFunction
  {
    /// <summary>
    /// Dialog placement shared by all instances; null until a dialog has closed once or a layout
    /// has been loaded, and while null GetXmlLayout returns null.
    /// </summary>
    private static WindowPlacement _position = null;
    /// <summary>
    /// Number format and digit count seeded into every numeric control; they change only when a
    /// dialog with variables ends with Continue, or through SetXmlLayout.
    /// </summary>
    private static NumberFormattingMode _numberFormatting = NumberFormattingMode.FormatE;
    private static int _nrOfDigits = 3;

    public AutosequenceFunctions() : base()
    {
      // The subscription lives as long as the instance and is removed again in Dispose.
      ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;

      // The parameterless record carries the editor insertion text and the category; the "S" and
      // "SM*" records below add the text-only and the text-plus-variables forms shown in their
      // usage strings.
      TFuncRec func1 = new TFuncRec("PAUSE", "", TDataType.dtNone,
                                    new FuncDelegate(Pause),
                                    "Pause([text [, variables]])",
                                    "Pause()|",
                                    new string[] { "Measurement Flow Control" },
                                    "Pause()", "*", "Pause()");

      Functions.Add(func1);
      TFuncRec func3 = new TFuncRec("PAUSE", "S", TDataType.dtNumber,
                                    new FuncDelegate(Pause),
                                    "Pause(text)");
      Functions.Add(func3);
      TFuncRec func2 = new TFuncRec("PAUSE", "SM*", TDataType.dtNumber,
                                    new FuncDelegate(Pause),
                                    "Pause(text, variables*)");
      Functions.Add(func2);

      TFuncRec func4 = new TFuncRec("SAVEEXPERIMENTSET", "", TDataType.dtNone,
                                    new FuncDelegate(SaveExperimentSet),
                                    "SaveExperimentSet()",
                                    "SaveExperimentSet()|",
                                    new string[] { "Measurement Flow Control" },
                                    "SaveExperimentSet()", "*", "SaveExperimentSet()");

      Functions.Add(func4);
    }

    private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
    {
      // Every version type other than PROFESSIONAL disables these functions.
      Enabled = e.VersionType == ApplicationVersionType.PROFESSIONAL;
    }

    public override void Dispose()
    {
      ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
      base.Dispose();
    }

    /// <summary>
    /// Uses args[0] as the message, or "Pause" when no argument is given, and passes the remaining
    /// arguments as editable variables. After the dialog, the name, value and unit of each variable
    /// go to ctx.CheckForUpdate, and the chosen PauseAction comes back as a number.
    /// </summary>
    public static IpValue Pause(IIpContext ctx, string AssingmentVar, IpValue[] args)
    {
      var syncContext = ctx.MainSyncCtx;

      string messageLocalized = "Pause";

      if (args.Length >= 1)
      {
        messageLocalized = args[0].StringValue;
      }

      // Collects args from index 1 on; with zero or one argument the list stays empty and the
      // dialog gets no input table.
      var pauseVars = new System.Collections.Generic.List<IpValue>();
      for (int i = 1; i < args.Length; i++)
      {
        IpValue p = args[i];
        pauseVars.Add(p);
      }

      int action = PauseDialog(syncContext, messageLocalized, pauseVars, ctx.Worker);

      foreach (IpValue p in pauseVars)
        ctx.CheckForUpdate(p.Name, p.Value, p.Unit);

      return new IpValue(action);
    }

    /// <summary>
    /// Returns the final PauseAction as an int, and the caller blocks until the dialog has left the
    /// Pause state. The entries of values receive the control contents only when the result is
    /// Continue.
    /// </summary>
    public static int PauseDialog(System.Threading.SynchronizationContext syncContext, string message,
      System.Collections.Generic.List<IpValue> values, Utils.IWorker worker)
    {
      PauseDialog.PauseAction action = Solrilor.FormulaEditor.PauseDialog.PauseAction.Continue;
      Solrilor.Controls.EngineeringFormat formatCtrl = null;

      System.Windows.Forms.TableLayoutPanel table = null;
      var list = new System.Collections.Generic.List<IFormulaControl>();

      // With no variables, table and formatCtrl stay null, so ShowPause gets no content and the
      // format settings are not saved afterwards.
      if (values.Count > 0)
      {
        table = new TableLayoutPanel();
        table.Dock = DockStyle.Fill;
        table.ColumnCount = 1;
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

        // Row 0 takes all remaining height for the scrolling inputs, and row 1 sizes itself to the
        // format switcher.
        table.RowCount = 2;
        table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        table.RowStyles.Add(new RowStyle(SizeType.AutoSize, 0));

        var inputPanel = new TableLayoutPanel();
        inputPanel.AutoScroll = true;
        inputPanel.Dock = DockStyle.Fill;
        inputPanel.RowCount = values.Count + 1;
        inputPanel.ColumnCount = 1;
        inputPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

        // Only number and string values get a control, so list can hold fewer entries than values;
        // the copy-back loop skips the same values to keep both in step.
        for (int i = 0; i < values.Count; i++)
        {
          // One row per value, even for types that get no control, so that row i always belongs to
          // values[i].
          inputPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
          IpValue p = values[i];
          if (p.IsNumber)
          {
            var ctrlN = new NumericControl();
            ctrlN.EnableNumberFormatting = true;
            ctrlN.Dock = DockStyle.Fill;
            ctrlN.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            ctrlN.Variable = p.Name;
            ctrlN.Value = p.Value;
            ctrlN.Unit = p.Unit;
            ctrlN.NumberFormat = _numberFormatting;
            ctrlN.NrOfDigits = _nrOfDigits;
            inputPanel.Controls.Add(ctrlN, 0, i);
            list.Add(ctrlN);
          }
          else if (p.IsString)
          {
            TextboxControl ctrlS = new TextboxControl();
            ctrlS.Dock = DockStyle.Fill;
            ctrlS.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            ctrlS.Variable = p.Name;
            ctrlS.Value = p.Value;
            ctrlS.Unit = p.Unit;
            inputPanel.Controls.Add(ctrlS, 0, i);
            list.Add(ctrlS);
          }
        }

        table.Controls.Add(inputPanel, 0, 0);

        //Angeforderter Format-Umschalter; 
        //Das Control wird im bereits bestehende TableLayoutPanel eingefügt
        formatCtrl = new Solrilor.Controls.EngineeringFormat();
        formatCtrl.EnableUnit = false;
        formatCtrl.NumberFormat = _numberFormatting;
        formatCtrl.NumberOfDigits = _nrOfDigits;

        //Change Handling für den Format-Umschalter
        formatCtrl.NumberOfDigitsChanged += (sender, e) =>
        {
          // Pushes a digit-count change from the switcher to every numeric control; text controls
          // have no number format and are skipped.
          foreach (var c in list)
          {
            if (c is NumericControl)
            {
              var nc = (NumericControl)c;
              nc.NrOfDigits = formatCtrl.NumberOfDigits;
            }
          }
        };
        // Pushes a format-mode change to the numeric controls in the same way.
        formatCtrl.NumberFormatChanged += (sender, e) =>
        {
          foreach (var c in list)
          {
            if (c is NumericControl)
            {
              var nc = (NumericControl)c;
              nc.NumberFormat = formatCtrl.NumberFormat;
            }
          }
        };
        table.Controls.Add(formatCtrl, 0, 1);
      }

      PauseDialog dlg = null;

      // Send runs the delegate on the main context and blocks until it returns, so the dialog is
      // created there. Exceptions inside it are swallowed, and action keeps its previous value.
      syncContext.Send(new System.Threading.SendOrPostCallback(delegate (object obj)
      {
        try
        {
          //Callback Funktion für die Eingabeüberprüfung
          PauseDialog.CheckStatus checkCallback = () =>
          {
            // Lets the dialog accept input only when every control reports a valid value; with no
            // controls the check yields true.
            bool allOK = true;
            for (int i = 0; i < list.Count; i++)
            {
              IFormulaControl ctrl = list[i];
              allOK &= ctrl.IsValueValid;
            }
            return allOK;
          };

          Form owner = null;
          // Uses the first visible open form as owner, or null if none is visible.
          for (int i = 0; i < Application.OpenForms.Count; i++)
          {
            if (Application.OpenForms[i].Visible)
            {
              owner = Application.OpenForms[i];
              break;
            }
          }

          // As long as the returned action is Pause, the loop below keeps polling dlg.Action.
          action = Solrilor.FormulaEditor.PauseDialog.ShowPause(owner, message, false, table, checkCallback, false, worker, out dlg);
          if (list.Count > 0)
          {
            list[0].SelectControl();
          }
          // The saved placement is applied after the dialog has been created by ShowPause.
          if (_position != null)
          {
            FormPersistence.SetFormPlacement(dlg, _position);
          }
        }
        catch (Exception)
        {
        }
      }), null);

      // Sleeps 100 ms between polls, and reads dlg.Action through Send so that the dialog is only
      // touched on the main context.
      while (action == Solrilor.FormulaEditor.PauseDialog.PauseAction.Pause)
      {
        System.Threading.Thread.Sleep(100);
        syncContext.Send(new System.Threading.SendOrPostCallback((object obj) =>
        {
          action = dlg.Action;
        }), null);
      }

      //Dialogposition sichern

      syncContext.Send(new System.Threading.SendOrPostCallback((object obj) =>
      {
        // The placement is stored after every outcome, so the next Pause call and GetXmlLayout see
        // where the user left the window.
        _position = Solrilor.Utils.FormPersistence.GetFormPlacement(dlg);
      }), null);

      // Only Continue writes the edited values and the format choice back; any other action leaves
      // values and the static fields as they were.
      if (action == Solrilor.FormulaEditor.PauseDialog.PauseAction.Continue)
      {
        syncContext.Send(new System.Threading.SendOrPostCallback((object obj) =>
        {
          if (formatCtrl != null)
          {
            //Interface wurde nicht abgebrochen, Format-Daten laden und sichern
            _numberFormatting = formatCtrl.NumberFormat;
            _nrOfDigits = formatCtrl.NumberOfDigits;
          }
          // j walks list and advances only for number and string values, the same filter that
          // built list. Example: for values [number, list, string], i=0 reads list[0], i=1 is
          // skipped, and i=2 reads list[1].
          int j = 0;
          for (int i = 0; i < values.Count; i++)
          {
            if (!values[i].IsNumber && !values[i].IsString)
              continue;
            IFormulaControl ctrl = list[j++];
            values[i].Value = ctrl.Value;
          }
        }), null);
      }

      syncContext.Send(new System.Threading.SendOrPostCallback((object obj) =>
      {
        if (action != Solrilor.FormulaEditor.PauseDialog.PauseAction.Pause)
        {
          dlg.Dispose();
        }
      }), null);

      return (int)action;
    }

    /// <summary>
    /// Runs ExperimentHandle.SaveExperimentSet synchronously on the main context and returns null,
    /// so no value is assigned.
    /// </summary>
    public IpValue SaveExperimentSet(IIpContext ctx, string assignmentVar, IpValue[] args)
    {
      System.Threading.SynchronizationContext syncContext = ctx.MainSyncCtx;

      syncContext.Send((object obj) =>
      {
        ExperimentHandle.SaveExperimentSet();
      }, null);

      return null;
    }

    /// <summary>
    /// Serializes the placement together with the number format and digit count. It returns null
    /// when no placement exists yet or when serialization throws.
    /// </summary>
    public override string GetXmlLayout(string filepath, bool saveAs)
    {
      try
      {
        if (_position != null)
        {
          var description = new AutosequenceMathFunctionDescription(_position, _numberFormatting, _nrOfDigits);

          return ObjectHelper.SerializeObject<AutosequenceMathFunctionDescription>(description);
        }
        else
        {
          return null;
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Restores all three static fields from the XML. If deserializing throws or yields null, the
    /// exception is swallowed before any field is assigned, so all three keep their old values.
    /// </summary>
    public override void SetXmlLayout(string filepath, string xmlLayout)
    {
      try
      {
        var description = ObjectHelper.DeserializeObject<AutosequenceMathFunctionDescription>(xmlLayout);
        _position = description.Position;
        _numberFormatting = description.NumberFormat;
        _nrOfDigits = description.NrOfDigits;
      }
      catch (Exception)
      {
      }
    }
  }

  /// <summary>
  /// Carries the placement, format mode and digit count between GetXmlLayout and SetXmlLayout.
  /// </summary>
  public class AutosequenceMathFunctionDescription
  {
    public AutosequenceMathFunctionDescription()
    {
    }
    public AutosequenceMathFunctionDescription(Solrilor.Utils.WindowPlacement position, Solrilor.Utils.NumberFormattingMode numberFormat,
      int nrOfDigits)
    {
      Position = position;
      NumberFormat = numberFormat;
      NrOfDigits = nrOfDigits;
    }

    public Solrilor.Utils.WindowPlacement Position { get; set; }
    public Solrilor.Utils.NumberFormattingMode NumberFormat { get; set; }
    public Int32 NrOfDigits { get; set; }
  }
}
