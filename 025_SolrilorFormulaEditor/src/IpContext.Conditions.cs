/*
 * Evaluates comparison conditions for the formula interpreter and loads waveforms and FFT results
 * from tpc5 files into the current scope. EvaluateCond evaluates both operand nodes and hands them
 * to EvaluateCondIpValue, which picks a per-type comparer when both sides share a data type; each
 * comparer then switches on the operator text in node.Name. The file openers resolve a path,
 * create a Tpc5FileDataSource, poll it with CheckFileStatus until it is usable, and add the source
 * and its data arrays to CurrentScope.Disposables under Tpc5FileManager.LockObject.
 * RemoveDisposables later disposes that same list under the same lock. When IsParallel is set,
 * file and variable names carry a "_<managed thread id>" suffix so threads do not share files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using Solrilor.AddIn;
using Solrilor.Controls;
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FileExport.Ifc;
using Solrilor.FileImport.Ifc;
using Solrilor.FormulaInterface;
using Solrilor.Help;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.TpcAccess;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Annotations;
using Solrilor.FFT;
using Solrilor.HdfFiles;
using System.Linq;

namespace Solrilor.FormulaEditor
{
   public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
   {
	  /// <summary>
	  /// Evaluates the node and turns the result into a number, either directly or by looking up a
	  /// variable. A string result is taken as a variable name, so a string literal can only pass
	  /// through here as the name of a defined variable. Any other type raises a syntax error that
	  /// points at the node's source location.
	  /// </summary>
	  private IpValue ResolveVariableOrNumber([NotNull] TIpTreeNode node) {
		 IpValue value = EvaluateNode(node);

		  if(value.IsNumber) return value;

		  if(value.IsString) return ResolveVariable(node, value);

		  throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
      }

      /// <summary>
      /// Returns the value of a variable in the context
      /// </summary>
      /// <param name="node">The as a variable parsed node</param>
      /// <param name="variable">The name of the variable</param>
      /// <returns>The corresponding <see cref="IpValue"/> of the variable</returns>
      [NotNull]
      private IpValue ResolveVariable([NotNull] TIpTreeNode node, [NotNull] IpValue variable)
      {
         // The variable's payload is converted with ToString and looked up by that name in
         // CurrentScope. A missing symbol raises UndefinedName at the node's position instead of
         // returning null, so callers always receive a value.
         string name = variable.Value.ToString();
         var result = CurrentScope.ResolveSymbol(name);

         if (result == null)
            throw new Parser.EEvalError(FormulaEditor.UndefinedName, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);

         return result;
      }

      /// <summary>
      /// Turns a condition node into a bool. Both operands are evaluated, left first, before any
      /// comparison, so side effects in either operand happen even when the comparison then fails.
      /// </summary>
      private bool EvaluateCond(TIpConditionTreeNode node)
      {
         var value0 = EvaluateNode(node.LeftNode);
         var value1 = EvaluateNode(node.RightNode);

		// An InvalidCastException thrown while comparing makes the whole condition false instead
		// of an error. Any other exception, including the EEvalError for an unknown operator,
		// still reaches the caller.
		try
		 {
         return EvaluateCondIpValue(node, value0, value1);
      }
      catch (InvalidCastException)
      {
           return false;
        }
      }

      /// <summary>
      /// Dispatches on the operands' data types. When both types match, the matching comparer is
      /// called. When they differ, only "&lt;&gt;" is true and every other operator, "=" included,
      /// is false. For example, the number 1 compared with the string "1" by "=" gives false.
      /// </summary>
      private bool EvaluateCondIpValue(TIpConditionTreeNode node, IpValue value0, IpValue value1)
      {
		

         TDataType type0 = value0.Type;
         TDataType type1 = value1.Type;

         if (type0 == type1)
         {
            switch (type0)
            {
               case TDataType.dtNumber:
                  return EvaluateDoubleValue(node, value0.DoubleValue, value1.DoubleValue);
               case TDataType.dtString:
                  return EvaluateStringValue(node, value0.StringValue, value1.StringValue);

               case TDataType.dtTrace:
                  return EvaluateTraceValue(node, value0.WaveformValue, value1.WaveformValue);

               // Two dtNone values are never equal, never unequal and never ordered: every
               // operator returns false here, and so does an unknown operator.
               case TDataType.dtNone:
                  return false;

               // Complex pairs are compared by magnitude sqrt(re² + im²). For example, (3, 4) and
               // (-5, 0) both have magnitude 5, so "=" is true and "<" is false, even though the
               // pairs differ.
               case TDataType.dtComplexPair:
                  double dMag0 = Math.Sqrt(value0.Real * value0.Real + value0.Imaginary * value0.Imaginary);
                  double dMag1 = Math.Sqrt(value1.Real * value1.Real + value1.Imaginary * value1.Imaginary);
                  return EvaluateDoubleValue(node, dMag0, dMag1);
               case TDataType.dtList:
                  return EvaluateListValue(node, value0.ListValue, value1.ListValue);
               // Only the left operand's IsDoubleArray flag chooses between the string-array and
               // double-array comparison. The right operand is read through the accessor of the
               // same kind.
               case TDataType.dtArray:
                  if (!value0.IsDoubleArray)
                     return EvaluateArrayValue<string>(node, value0.StringArray, value1.StringArray);
                  else
                     return EvaluateArrayValue<double>(node, value0.DoubleArray, value1.DoubleArray);
               case TDataType.dtChar:
                  return EvaluateCharValue(node, value0.CharValue, value1.CharValue);
               case TDataType.dtDate:
                  return EvaluateDateTimeValue(node, value0.DateValue, value1.DateValue);
               case TDataType.dtTimeSpan:
                  return EvaluateTimeSpanValue(node, value0.TimeSpanValue, value1.TimeSpanValue);
               default:
                  return false;
            }
         }
         else
         {
            // Mixed-type branch. An unknown operator here yields false instead of the syntax error
            // that the same-type comparers raise.
            switch (node.Name)
            {
               case "<>":
                   return true;
               default:
                  return false;
            }
         }
      }

      /// <summary>
      /// Calculates the condition between two waveforms
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the waveform</param>
      /// <param name="value0">The left waveform</param>
      /// <param name="value1">The right waveform</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateTraceValue(TIpConditionTreeNode node, Waveform value0, Waveform value1)
      {
         // Every operator compares only the sample counts. Two waveforms with different samples
         // but the same length count as "=", and "<" means fewer samples, not smaller values.
         switch (node.Name)
         {
            case "<":
               return value0.Samples.Length < value1.Samples.Length;

            case ">":
               return value0.Samples.Length > value1.Samples.Length;

            case "<=":
               return value0.Samples.Length <= value1.Samples.Length;

            case ">=":
               return value0.Samples.Length >= value1.Samples.Length;

            case "=":
               return value0.Samples.Length == value1.Samples.Length;

            case "<>":
               return value0.Samples.Length != value1.Samples.Length;

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two lists
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the list</param>
      /// <param name="value0">The left list</param>
      /// <param name="value1">The right list</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateListValue(TIpConditionTreeNode node, List<object> value0, List<object> value1)
      {
         // Ordering compares element counts. Equality uses SequenceEqual, which compares element
         // by element in order with each element's default equality. Thus [1,2] and [2,1] are not
         // "=", but neither is "<" the other.
         switch (node.Name)
         {
            case "<":
               return value0.Count < value1.Count;

            case ">":
               return value0.Count > value1.Count;

            case "<=":
               return value0.Count <= value1.Count;

            case ">=":
               return value0.Count >= value1.Count;

            case "=":
               return value0.SequenceEqual(value1);

            case "<>":
               return !value0.SequenceEqual(value1);

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two arrays
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the array</param>
      /// <param name="value0">The left array</param>
      /// <param name="value1">The right array</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateArrayValue<T>(TIpConditionTreeNode node, VirtualArray<T> value0, VirtualArray<T> value1)
      {
         // Ordering compares Length only, while "=" and "<>" compare every element in order
         // through SequenceEqual. The VirtualArray must therefore be enumerable as IEnumerable<T>.
         switch (node.Name)
         {
            case "<":
               return value0.Length < value1.Length;

            case ">":
               return value0.Length > value1.Length;

            case "<=":
               return value0.Length <= value1.Length;

            case ">=":
               return value0.Length >= value1.Length;

            case "=":
               return value0.SequenceEqual(value1);

            case "<>":
               return !value0.SequenceEqual(value1);

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two strings
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the string</param>
      /// <param name="value0">The left string</param>
      /// <param name="value1">The right string</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateStringValue(TIpConditionTreeNode node, string value0, string value1)
      {
         // Ordering is by string length, not alphabetical: "b" < "aa" is true because 1 < 2.
         // Equality uses string.Equals, which is ordinal and case-sensitive, so "A" = "a" is
         // false.
         switch (node.Name)
         {
            case "<":
               return value0.Length < value1.Length;

            case ">":
               return value0.Length > value1.Length;

            case "<=":
               return value0.Length <= value1.Length;

            case ">=":
               return value0.Length >= value1.Length;

            case "=":
               return value0.Equals(value1);

            case "<>":
               return !value0.Equals(value1);

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two chars
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the char</param>
      /// <param name="value0">The left char</param>
      /// <param name="value1">The right char</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateCharValue(TIpConditionTreeNode node, char value0, char value1)
      {
         // Chars are ordered by their UTF-16 code unit value. For example, 'Z' (90) < 'a' (97) is
         // true.
         switch (node.Name)
         {
            case "<":
               return value0 < value1;

            case ">":
               return value0 > value1;

            case "<=":
               return value0 <= value1;

            case ">=":
               return value0 >= value1;

            case "=":
               return value0.Equals(value1);

            case "<>":
               return !value0.Equals(value1);

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two DateTimes
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the DateTime</param>
      /// <param name="value0">The left DateTime</param>
      /// <param name="value1">The right DateTime</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateDateTimeValue(TIpConditionTreeNode node, DateTime value0, DateTime value1)
      {
         // DateTime operators and Equals compare the tick count only and ignore DateTimeKind, so a
         // UTC and a local value with equal ticks are "=".
         switch (node.Name)
         {
            case "<":
               return value0 < value1;

            case ">":
               return value0 > value1;

            case "<=":
               return value0 <= value1;

            case ">=":
               return value0 >= value1;

            case "=":
               return value0.Equals(value1);

            case "<>":
               return !value0.Equals(value1);

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two TimeSpans
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the TimeSpan</param>
      /// <param name="value0">The left TimeSpan</param>
      /// <param name="value1">The right TimeSpan</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateTimeSpanValue(TIpConditionTreeNode node, TimeSpan value0, TimeSpan value1)
      {
         // TimeSpans are compared by their tick count. Negative spans sort below zero, so -1 s < 0
         // s.
         switch (node.Name)
         {
            case "<":
               return value0 < value1;

            case ">":
               return value0 > value1;

            case "<=":
               return value0 <= value1;

            case ">=":
               return value0 >= value1;

            case "=":
               return value0.Equals(value1);

            case "<>":
               return !value0.Equals(value1);

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Calculates the condition between two Double Values
      /// </summary>
      /// <param name="node">The node syntax tree node that holds the Double Values</param>
      /// <param name="value0">The left double Value</param>
      /// <param name="value1">The right double Value</param>
      /// <returns> True or False depending on the condition</returns>
      private bool EvaluateDoubleValue(TIpConditionTreeNode node, double value0, double value1)
      {
         // The NaN flags are taken before the switch because IEEE comparison treats NaN as unequal
         // to everything. The ordering operators keep that rule: any NaN operand makes "<", ">",
         // "<=" and ">=" false.
         bool valueNaN0 = double.IsNaN(value0);
         bool valueNaN1 = double.IsNaN(value1);

         switch (node.Name)
         {
            case "<":
               return value0 < value1;

            case ">":
               return value0 > value1;

            case "<=":
               return value0 <= value1;

            case ">=":
               return value0 >= value1;

            // Two NaN operands are treated as equal here, unlike IEEE. One NaN against a number
            // still gives false, because the != test is true for it.
            case "=":
               if (valueNaN0 && valueNaN1)
                  return true;
               else if (value0 != value1)
                  return false;
               else
                  return true;

            // This mirrors the "=" case. Two NaNs are not unequal. NaN against 3.0 gives true,
            // because NaN == 3.0 is false.
            case "<>":
               if (valueNaN0 && valueNaN1)
                  return false;
               else if (value0 == value1)
                  return false;
               else
                  return true;

            default:
               throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
         }
      }

      /// <summary>
      /// Adds 1 to or subtracts 1 from a named variable's DoubleValue in place, on the IpValue
      /// instance held by the scope. The increment node wins when both nodes are given. An
      /// unresolved name, or two null nodes, changes nothing and raises no error.
      /// </summary>
      public void EvaluateIncDec(TIpIncrementTreeNode IncNode, TIpDecrementTreeNode DecNode)
      {
         IpValue variable = null;

         if (IncNode != null)
         {
            variable = CurrentScope.ResolveSymbol(IncNode.VariableNode.Name);
            if (variable != null)
               variable.DoubleValue++;
         }
         else if (DecNode != null)
         {
            variable = CurrentScope.ResolveSymbol(DecNode.VariableNode.Name);
            if (variable != null)
               variable.DoubleValue--;
         }
      }

      /// <summary>
      /// Gibt den aktuellen Pfad für das Ergebnis einer Variable zurück.
      /// Wenn parallel gerechnet wird, wird die Thread-ID an den 
      /// Variablennamen angehängt. 
      /// </summary>
      public string GetFilePathForVariable(string varName, bool isSpectrum)
      {
         // Builds the result path under ExpressionDirectory with the extension .tpc5, or .tps5 for
         // spectra.
         var filePath = ExpressionDirectory;
         if (IsParallel)
         {
            // The suffix is added only if it is not already there, so calling this again with an
            // already suffixed name does not double it. For example, in parallel mode on thread 7,
            // "a" becomes "a_7.tpc5" and "a_7" stays "a_7.tpc5".
            var appendix = string.Format("_{0}", Thread.CurrentThread.ManagedThreadId);
            if (!varName.EndsWith(appendix))
               varName = string.Format("{0}{1}", varName, appendix);
         }

         if (!isSpectrum)
            return Path.Combine(filePath, varName + ".tpc5");

         return Path.Combine(filePath, varName + ".tps5");
      }

   
      /// <summary>
      /// Returns one temp file per thread in parallel mode, such as "$temp_7.tps5", and a single
      /// shared "$temp" file otherwise. The extension is chosen by isSpectrum, as in
      /// GetFilePathForVariable.
      /// </summary>
      private string GetTempFilePath(bool isSpectrum)
      {
         var filePath = this.ExpressionDirectory;
         if (isSpectrum)
         {
            if (IsParallel)
               return Path.Combine(filePath, string.Format("$temp_{0}.tps5", Thread.CurrentThread.ManagedThreadId));

            return Path.Combine(filePath, "$temp.tps5");
         }
         else
         {
            if (IsParallel)
               return Path.Combine(filePath, string.Format("$temp_{0}.tpc5", Thread.CurrentThread.ManagedThreadId));

            return Path.Combine(filePath, "$temp.tpc5");
         }
      }

      /// <summary>
      /// This function removes any FileObjects that hold temporary data
      /// </summary>
      private void RemoveDisposables()
      {
		 // The same lock guards every addition to Disposables in the file openers, so the list is
		 // not changed while it is being disposed and cleared.
		 lock (Tpc5FileManager.LockObject)
		 {
			if (CurrentScope != null)
			 {
				foreach (var disposable in CurrentScope.Disposables)
				 {
				  // An exception from one Dispose is swallowed so that the remaining items are
				  // still disposed and the list is always cleared.
				  try
				   {
					   disposable.Dispose();
				   }
				   catch
				   {}
				 }

				CurrentScope.Disposables.Clear();
			 }
		 }
      }

      private void StopSeparateCalculationThreads()
      {
         // Each calculation in _calculations is told to abort and is then waited for by polling
         // every millisecond. It is disposed only after its background worker reports completion,
         // and the dictionary is emptied at the end. The wait has no timeout.
         foreach (string key in _calculations.Keys)
         {
            FormulaCalculation calculation = _calculations[key];
            calculation.AbortCalculation();
            while (!calculation.IsBackgroundworkerComplete)
            {
               System.Threading.Thread.Sleep(1);
            }
            calculation.Dispose();
         }

         _calculations.Clear();
      }

      /// <summary>
      /// Only the sign of markerNr decides the result: any negative number is false and zero or
      /// more is true. The input argument is not read.
      /// </summary>
      private bool CheckMarker(Input input, int markerNr)
      {
         if (markerNr < 0)
            return false;

         return true;
      }

      /// <summary>
      /// This function checks if the files ist already opened by another
      /// file reader
      /// </summary>
      /// <param name="FileSource">The waveform data source</param>
      private void CheckFileStatus(Tpc5FileDataSource FileSource)
      {
         // Polls until the source becomes valid. Each pass publishes an "opening file" status,
         // reports progress and checks for cancellation. The loop also ends as soon as the file or
         // the data source reports an error text, in which case the source stays invalid and
         // callers check IsValid afterwards.
         while (!FileSource.IsValid)
         {
            _status = FormulaEditor.IsOpeningFile + " '" + FileSource.FilePath + "'";
            ReportProgress(false);
            
            CheckForCancellation();

            if (!String.IsNullOrEmpty(FileSource.File.ErrorString))
               return;

            // data source reports an error
            if (!String.IsNullOrEmpty(FileSource.ErrorText))
               return;
         }
         _status = null;
      }

      private void CheckFileStatus(IFileImport fileImport)
      {
         // Same polling pattern for imports. The loop ends when the import has an error or has
         // imported all files, and _status is cleared only on that exit.
         while (!(fileImport.HasError || fileImport.AllFilesImported))
         {
            _status = FormulaEditor.IsOpeningFile + " '" + fileImport.FilePath + "'";
            ReportProgress(false);

            CheckForCancellation();
         }
         _status = null;
      }

      public WaveformFFT OpenFFTFile(string filepath)
      {
         // Convenience overload: no amplitude scaling and linear magnitude.
         return OpenFFTFile(filepath, AmplitudeScaling.None, false);
      }

      public WaveformFFT OpenFFTFile(string filepath, AmplitudeScaling scaling, bool isDbScaled)
      {
          // The path is extended with false as the second argument, while OpenFile passes true.
          // The file must then exist on disk or be a memory file known to Tpc5FileManager.
          filepath = ExtendFilePath(filepath, false);

          if (!File.Exists(filepath) && !Tpc5FileManager.IsMemoryFile(filepath))
              throw new ArgumentException(FormulaEditor.FileNotFound);

		  // The FFT file is read as measurement 0, channel 0. Its output is fed into a
		  // TpcFFTDataSource set to calculate immediately, so the data requested below is ready to
		  // be read from the channel.
		  var source = new Tpc5FileDataSource(filepath, 0, 0, false, false);
          
		  var channel = new TpcFFTDataSource(_mainSyncCtx, false);
          source.SetLinkedDataDrain(channel);
          channel.CalculateImmediately = true;

          CheckFileStatus(source);

          // An unusable source is disposed here and null is returned, because it has not yet been
          // added to the scope's disposables.
          if(!source.IsValid)
          {
              source.Dispose();
              return null;
          }

		  lock (Tpc5FileManager.LockObject)
		  {
			  CurrentScope.Disposables.Add(source);
		  }

          // Block 0 is read as the real or magnitude trace and block 1 as the phase trace. Each
          // request covers its whole block, starting at sample 0.
          var trace1Length = source.BlockLength(0);
          var request1 = new DataRequest(0, 0, trace1Length);

          var trace2Length = source.BlockLength(1);
          var request2 = new DataRequest(1, 0, trace2Length);

          var requests = new List<DataRequest>();
          var trace1MetaData = source.GetTimeMetaData(0);
          var amplitude = source.GetAmplitudeMetaData();
          // Frequency step derived from block 0's time metadata. For example, a rate of 1000 Hz
          // and a length of 501 give 1000 / (500 * 2) = 1 Hz.
          double deltaF = trace1MetaData.SampleRateHertz / ((trace1Length - 1) * 2);

          // The file scale by name (Phase has none in FFT terms: None).
          FFTAmplitudeScaling fftScaling;
          // If the name has no counterpart, TryParse leaves fftScaling at its default value. The
          // return value is not checked.
          Enum.TryParse(scaling.ToString(), out fftScaling);
          // The first request asks for the real axis with the caller's scaling, as linear
          // magnitude or decibels depending on isDbScaled. Both requests use a rectangle window.
          RequestFFTInfo requestFFT = new RequestFFTInfo(
              deltaF,
              amplitude.BinToPhysicalFactor,
              amplitude.BinToPhysicalConstant,
              amplitude.AnalogMask,
              DisplayAxis.Real,
              amplitude.Name,
			  amplitude.PhysicalUnit,
			  DateTime.Now,
			  TFFTWeightingWindow.Rectangle,
			  fftScaling,
			  (!isDbScaled) ? DataSources.TransAsFFTAxisMode.MagnitudeLinear : DataSources.TransAsFFTAxisMode.DecibelV);
          request1.UserData = requestFFT;

          // The second request always asks for phase, whatever isDbScaled is.
          RequestFFTInfo requestFFTImag = new RequestFFTInfo(
              deltaF,
              amplitude.BinToPhysicalFactor,
              amplitude.BinToPhysicalConstant,
              amplitude.AnalogMask,
              DisplayAxis.Phase,
              amplitude.Name,
              amplitude.PhysicalUnit,
              DateTime.Now,
              TFFTWeightingWindow.Rectangle,
              fftScaling,
              TransAsFFTAxisMode.Phase);
          request2.UserData = requestFFTImag;


          requests.Add(request1);
          requests.Add(request2);

          // Setting the requests drives the linked FFT channel. After this call the lengths and
          // data are taken from the channel, not from the source, and trace1Length is overwritten
          // with the channel's block length.
          source.SetRequests(requests);

	      var trace_1_xaxis = channel.GetTimeMetaData(0);
          trace1Length = channel.BlockLength(0);
          var values1 = channel.GetData(0, 0, trace1Length);
          trace2Length = channel.BlockLength(1);
          var values2 = channel.GetData(1, 0, trace2Length);

          var trace1 = new VirtualArray<double>(values1);
          var trace2 = new VirtualArray<double>(values2);

          // The magnitude and phase arrays are joined into one WaveformFFT that carries the
          // channel's sample rate and the caller's scaling settings.
          var traceResult = new WaveformFFT(trace1, -1, trace2, trace_1_xaxis.SampleRateHertz, scaling, isDbScaled);
          
          return traceResult;
      }

	  /// <summary>
	  /// Turns a result file path back into a variable name by dropping the directory and the
	  /// extension. In parallel mode it then removes as many trailing characters as "_&lt;thread
	  /// id&gt;" is long, without checking that the suffix is there. For example, "a_7.tpc5" on
	  /// thread 7 gives "a".
	  /// </summary>
	  private String GetVariableNameFromFilepath(String filepath) {
		 var variableName = Path.GetFileNameWithoutExtension(filepath);
		 if(IsParallel) {
			int threadId = Thread.CurrentThread.ManagedThreadId;
			var threadSuffix = string.Format("_{0}", threadId);

			variableName = variableName.Substring(0, variableName.Length - threadSuffix.Length);
		 }

		 return variableName;
	  }

      /// <summary>
      /// Loads one block of one channel as a Waveform, either the full data or a marker's data when
      /// markerIdx is not -1. Negative measurement, channel or block indices throw at once. Markers
      /// below -1 pass this check.
      /// </summary>
      public Waveform OpenFile(string filePath, int measurement, int channel, int block, int markerIdx)
      {
		 
         // Check for invalid indices
         if (measurement < 0 || channel < 0 || block < 0)
            throw new ArgumentOutOfRangeException();

         filePath = ExtendFilePath(filePath, true);

         // if file doesn't exist
         if(!File.Exists(filePath) && !Tpc5FileManager.IsMemoryFile(filePath)) {

			// check if channel is a Variable
			if(FormulaEnvironment.DontSaveHDF) {
			   // With DontSaveHDF set, results may live only as variables, so a missing file is
			   // looked up as a variable instead. The measurement, channel and block arguments do
			   // not affect this lookup, and a clone is returned so the caller cannot change the
			   // scope's value.
			   var tempVariableName = GetVariableNameFromFilepath(filePath);
			   var tempVariableValue = CurrentScope.ResolveSymbol(tempVariableName);
			   if(tempVariableValue != null) {
					return (Waveform) tempVariableValue.Clone(); 
			   }
			}

			throw new ArgumentException(FormulaEditor.FileNotFound);
		 }



         // Create the channel data source
         var source = new Tpc5FileDataSource(filePath, measurement, channel, true, false);
         // Waits for the file to open. An invalid source is disposed here and null is returned
         // instead of throwing.
         CheckFileStatus(source);
         if (!source.IsValid)
         {
            source.Dispose();
            return null;
         }

         // A block past NrOfBlocks gives null, unless IgnoreDataAvailability is set. In that case
         // loading goes on, and missing metadata or data is replaced by placeholders below.
         if (block >= source.NrOfBlocks && !FormulaEnvironment.IgnoreDataAvailability)
         {
            source.Dispose();
            return null;
         }

         lock (Tpc5FileManager.LockObject)
         {
            CurrentScope.Disposables.Add(source);
         }

         // Read the time meta data to calculate the Xaxis
         var xaxisMetaData = source.TryGetTimeMetaData(block);
         // A missing block header is an error, unless data availability is ignored. Then a
         // placeholder TimeMetaData(0, -1) is used so a waveform can still be built.
         if (xaxisMetaData == null)
         {
            if (FormulaEnvironment.IgnoreDataAvailability)
               xaxisMetaData = new TimeMetaData(0, -1);
            else
               throw new ArgumentException(FormulaEditor.BlockNotFound);
         }

         //  calc time offset from trigger
         var xOffset = xaxisMetaData.TriggerTimeSeconds - xaxisMetaData.TriggerSample / xaxisMetaData.SampleRateHertz;
         // For example, a trigger time of 0 s, trigger sample 100 and a rate of 1000 Hz give
         // xOffset = 0 - 100/1000 = -0.1 s and DeltaX = 0.001 s.
         var DeltaX = 1 / xaxisMetaData.SampleRateHertz;

         VirtualArray<double> dataArray;

         if (markerIdx != -1)
         {
            try
            {
               // The raw marker array is registered for disposal before it is wrapped, so the
               // scope disposes the underlying array rather than the wrapper. The abort-polling
               // wrapper lets ShouldAbort stop reads during later evaluation.
               dataArray = source.GetMarkerDataArray(block, markerIdx);
               lock(Tpc5FileManager.LockObject)
                  CurrentScope.Disposables.Add(dataArray);
               dataArray = Functions.InsertAbortPolling(dataArray, ShouldAbort);
            }
            catch (Exception ex)
            {
               // With IgnoreDataAvailability, a read failure produces an empty waveform instead of
               // an exception.
               if (FormulaEnvironment.IgnoreDataAvailability)
                  dataArray = new VirtualArray<double>(new double[] { });
               else
                  throw ex;
            }

            // Marker traces get an empty physical unit and no user range. ChannelInfoFile records
            // where the data came from.
            var resultTrace = new Waveform(dataArray, new XAxis(xOffset, DeltaX, xaxisMetaData.TriggerSample, "s", xaxisMetaData.StartTime), "");
            resultTrace.MetaData.ChannelInfoFile = new ChannelInfoFile(filePath, channel, block, source.NrOfBlocks, source.ChannelName);
            return resultTrace;
         }
         else
         {
            // Read the amplitude metadata
            var amplitudeMetaData = source.TryGetAmplitudeMetaData();
            // Missing amplitude metadata is tolerated: the unit becomes empty and the range below
            // becomes NaN.
            string physicalUnit = amplitudeMetaData != null ? amplitudeMetaData.PhysicalUnit : "";

            try
            {
               dataArray = source.GetDataArray(block, DataType.Waveform);
               lock(Tpc5FileManager.LockObject)
                  CurrentScope.Disposables.Add(dataArray);

               // With UseMemory, the file-backed array is wrapped in a memory backing store. The
               // abort-polling wrapper is applied last, so it also covers reads through that
               // store.
               if (FormulaEnvironment.UseMemory)
               {
                  TpcMemoryArrayBackingStore backingStore = new TpcMemoryArrayBackingStore(-1, 'A', -1, dataArray);
                  dataArray = new TpcDataVirtualArray(backingStore);
               }
               dataArray = Functions.InsertAbortPolling(dataArray, ShouldAbort);
            }
            catch (Exception ex)
            {
               if (FormulaEnvironment.IgnoreDataAvailability)
                  dataArray = new VirtualArray<double>(new double[] { });
               else
                  throw ex;
            }

            var resultTrace = new Waveform(dataArray, new XAxis(xOffset, DeltaX, xaxisMetaData.TriggerSample, "s", xaxisMetaData.StartTime), physicalUnit);            
            var rangeMin = amplitudeMetaData != null ? amplitudeMetaData.RangeMin : double.NaN;
            var rangeMax = amplitudeMetaData != null ? amplitudeMetaData.RangeMax : double.NaN;
            // The user range is set only when metadata exists and both limits are numbers.
            // Otherwise the waveform keeps its default range.
            if (!double.IsNaN(rangeMin) && !double.IsNaN(rangeMax))
            {
               resultTrace.UserRangeMin = rangeMin;
               resultTrace.UserRangeMax = rangeMax;
            }

            resultTrace.MetaData.ChannelInfoFile = new ChannelInfoFile(filePath, channel, block, source.NrOfBlocks, source.ChannelName);
            return resultTrace;
         }
      }

		/// <summary>
		/// Resolves a tpc5 file name to a rooted path. The name is first translated through
		/// EnvironmentPathManager, then given a default extension, rooted and redirected to the
		/// data folder, and finally passed through FileHelper.IncrementFileName with this context's
		/// IncrementedFiles.
		/// </summary>
		public string GetRootedTpc5FilePath(string filename) {
			filename = EnvironmentPathManager.Instance.Translate(filename);

			var rootedFileName = filename;

			// This test runs on the translated name before any change, so a name starting with
			// "..\data" keeps the data-folder handling after it is rooted.
			var filenameStartsWithData = filename.StartsWith("..\\data", StringComparison.OrdinalIgnoreCase);

			// The extension goes on the name as well, so the data-folder fallback below looks for
			// the same file.
			if (String.IsNullOrEmpty(Path.GetExtension(rootedFileName)))
				rootedFileName = filename += ".tpc5";

			// A relative name is rooted at WorkingDirectory. For example, "..\data\run1" becomes
			// "..\data\run1.tpc5" and then "<WorkingDirectory>\..\data\run1.tpc5".
			if (!Path.IsPathRooted(rootedFileName))
				rootedFileName = Path.Combine(WorkingDirectory, rootedFileName);

			// Replace removes every "..\" in the whole rooted path, not only the leading one. The
			// example above thus becomes "<WorkingDirectory>\data\run1.tpc5".
			if (filenameStartsWithData == true)
				rootedFileName = rootedFileName.Replace("..\\", "");

			// The data directory is created on every call when it is missing, even if the resolved
			// file lies elsewhere.
			if (!Directory.Exists(DataDirectory))
				Directory.CreateDirectory(DataDirectory);

			// If the resolved file does not exist, "<WorkingDirectory>\data\<name>" is tried,
			// using the name with its extension. That path is taken only if the file exists there,
			// so the first resolved path is kept otherwise. A rooted name makes Path.Combine
			// return that name unchanged.
			if (!File.Exists(rootedFileName))
			 {
				var org_path = Path.Combine(WorkingDirectory, "data", filename);
				if (File.Exists(org_path))
				   rootedFileName = org_path;
			 }

            rootedFileName = FileHelper.IncrementFileName(rootedFileName, this.IncrementedFiles);
            return rootedFileName;
      }
   }
}
