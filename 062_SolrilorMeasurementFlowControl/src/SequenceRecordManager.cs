/*
 * Builds one shared, name-sorted list of sequence instances: the built-in sequences first, then
 * sequences from plugins found in the executable's directory. The constructor is private and runs
 * the first time Instance is read, and every later read returns the same manager and list. Records
 * has a private setter, but the list it returns is mutable and shared by all callers.
 */
using System;
using System.Collections.Generic;

using Solrilor.Utils;
using Solrilor.MeasurementFlowControl.Sequences;
using Solrilor.MeasurementFlowControl.Actions;
using Solrilor.MeasurementFlowControl.Events;
using Solrilor.MeasurementFlowControl.Logic;
using Solrilor.MeasurementFlowControl.Operations;
using Solrilor.MeasurementFlowControl.Repeats;
using System.Windows.Forms;
using System.IO;

namespace Solrilor.MeasurementFlowControl
{
	/// <summary>
	/// Factory of all sequence records.
	/// </summary>
	public class SequenceRecordManager
	{
		#region Singleton Implementation

		/// <summary>
		/// Stays null until Instance is first read.
		/// </summary>
		private static SequenceRecordManager _instance;
		
		/// <summary>
		/// User the record manager by using the instance property.
		/// </summary>
		private SequenceRecordManager() 
		{
			Records.Add(new AutocalibrationSequence());
            Records.Add(new AbortSequence());
            Records.Add(new BeepSequence());
			Records.Add(new CalculateSequence());
            Records.Add(new CallSequence());
			Records.Add(new CommentSequence());
			Records.Add(new DelaySequence());
			Records.Add(new DisableExternalStartSequence());
			Records.Add(new EnableExternalStartSequence());
			// ElseIf and Else are the only built-ins added with VisibleForDragDrop set to false.
			Records.Add(new ElseIfSequence() { VisibleForDragDrop = false });
            Records.Add(new ElseSequence() { VisibleForDragDrop = false });
            Records.Add(new EventSequence());
			Records.Add(new ExitLoopSequence());
			Records.Add(new FormulaSequence());		
			Records.Add(new IfSequence());		
            				
            Records.Add(new LockSequence());
            Records.Add(new MeasureTime());
			Records.Add(new PauseSequence());
			Records.Add(new QuitApplicationSequence());
			Records.Add(new RepeatSequence());
			Records.Add(new StopRecordingSequence());
			Records.Add(new TriggerSequence());
			Records.Add(new WaitOnEventSequence());
			Records.Add(new WaitOnTriggerSequence());
            Records.Add(new WaitOnArmed());
            Records.Add(new WaitOnDevice());
            Records.Add(new WaitOnEndOfCalculationSequence());

            
			// Any exception during plugin loading is swallowed; instances added before the failure
			// stay in the list and the sort still runs.
			try
			{
				// While ControlHelper.DesignTime is true, no plugins are loaded and the list holds
				// only the built-ins.
				if (!ControlHelper.DesignTime)
				{
					var applicationDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
					PluginSequences.Add(applicationDir);
					// Every instance of every listed plugin is added, with no check against names
					// already in the list.
					foreach (var plugin in PluginSequences.ListPlugins)
					{
						foreach (var aSeq in plugin.Instances)
						{
							Records.Add(aSeq);
						}
					}
				}
			}
            catch (Exception)
            {
            }
			// sort all sequences
			Records.Sort(delegate(AbstractSequence seq1, AbstractSequence seq2)
			             {
			             	// Uses culture-sensitive string comparison of Name, so plugin
			             	// sequences end up mixed among the built-ins, for example "Beep"
			             	// before "Call".
			             	return seq1.Name.CompareTo(seq2.Name);
			             });
		}

		public static SequenceRecordManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SequenceRecordManager();
				}
				return _instance;
			}
		}
		
		#endregion
		#region Properties

		/// <summary>
		/// Read/Write value of Property Records.
		/// </summary>
		public List<AbstractSequence> Records
		{
			get { return _records; }
			private set { _records = value; }
		}

		#endregion
		
		#region Attributes
		
		private List<AbstractSequence> _records = new List<AbstractSequence>();

		#endregion
	}
}
