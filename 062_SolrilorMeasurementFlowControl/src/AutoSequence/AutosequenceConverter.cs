/*
 * Turns text in the older auto-sequence command format into a tree of AbstractSequence objects,
 * and renders such a tree back to command text. Convert parses the text line by line through
 * TAutoSeq into TASRec records. It then maps each record to a sequence, building most types
 * directly and asking the IExternalAutoSequences provider for the rest. Load swaps the result into
 * the held task, and GetLayout wraps it in a fresh task inside an XmlSequenceManager.
 * GetTpcServerFormat walks the held task's sequences to produce lines of text, with Repeat and
 * Next records forming the nesting in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.MeasurementFlowControl.Sequences;
using Solrilor.MeasurementFlowControl.Actions;
using Solrilor.MeasurementFlowControl.Events;
using Solrilor.MeasurementFlowControl.Operations;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    public class AutosequenceConverter
    {
        /// <summary>
        /// The task whose sequence list Load replaces and GetTpcServerFormat renders.
        /// </summary>
        private SequenceTask _task;
        /// <summary>
        /// Builds the sequences for commands this class does not construct itself; it is assigned
        /// only by the two-argument constructor.
        /// </summary>
        private IExternalAutoSequences _external;

        /// <summary>
        /// Starts with a task of its own; _external stays unset here.
        /// </summary>
        public AutosequenceConverter()
        {
            _task = new SequenceTask("Task 1");
        }

        /// <summary>
        /// Works on the caller's task, so Load changes that task's sequence list in place.
        /// </summary>
        public AutosequenceConverter(SequenceTask task, IExternalAutoSequences externalSequences)
        {
            _task = task;
            _external = externalSequences;
        }

        public void Load(string oldCommands)
        {
            // Converting before clearing means a conversion that throws leaves the task's existing
            // sequences untouched.
            var old = this.Convert(oldCommands);
            _task.Sequences.Clear();
            _task.Sequences.AddRange(old);
        }

        /// <summary>
        /// Builds a single-row layout with the sequence browser shown, holding one new task with
        /// the converted sequences; the held task is neither read nor changed.
        /// </summary>
        public XmlSequenceManager GetLayout(string oldCommands)
        {
            var manager = new XmlSequenceManager();
            manager.NrOfRows = 1;
            manager.ShowSequenceBrowser = true;

            var old = this.Convert(oldCommands);
            var task = new SequenceTask("Task 1");
            task.Sequences.AddRange(old);
            
            var xmlTask = XmlHelper.GetXmlSequenceTask(task);

            manager.Tasks.Add(xmlTask);

            return manager;
        }

        /// <summary>
        /// Walks the records in order, appending each new sequence to currentSequence, the list
        /// being filled. A Repeat pushes that list onto hierachy and switches to the repeat's
        /// Children, and a Next pops back. For example, Repeat 3, Beep, Next, Trigger yields a root
        /// list holding a repeat with one beep inside, followed by a trigger. A Repeat without a
        /// Next raises no error: the records after it stay inside that repeat's children, and the
        /// root list is still returned.
        /// </summary>
        private ListWithEvents<AbstractSequence> Convert(string oldCommands)
        {
            TAutoSeq newSeq = new TAutoSeq();
            // TAutoSeq drops lines that fail to parse or parse as empty, so they never reach the
            // switch below.
            newSeq.LoadSequences(oldCommands);

            Stack<ListWithEvents<AbstractSequence>> hierachy = new Stack<ListWithEvents<AbstractSequence>>();
            ListWithEvents<AbstractSequence> currentSequence = new ListWithEvents<AbstractSequence>();
            // Kept so the top-level list can be returned however deep currentSequence is when the
            // loop ends.
            ListWithEvents<AbstractSequence> rootSequence = currentSequence;
            try
            {
                for (int i = 0; i < newSeq.Count; i++)
                {

                    TASRec rec = newSeq[i];
                    switch (rec.Command)
                    {
                        // These six commands are accepted but produce no sequence, so they vanish
                        // from the converted tree.
                        case TAutoSeqCmd.AutoSequenceEmpty:
                            break;
                        case TAutoSeqCmd.AutoSequenceLoopStart:
                            break;
                        case TAutoSeqCmd.AutoSequenceRestart:
                            break;
                        case TAutoSeqCmd.AutoSequenceSaveRecMem:
                            break;
                        case TAutoSeqCmd.AutoSequenceStoreBitmap:
                            break;
                        case TAutoSeqCmd.AutoSequenceIncOffs:
                            break;
                        case TAutoSeqCmd.AutoSequenceAutocal:
                            {
                                var seq = new AutocalibrationSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceBeep:
                            {
                                var seq = new BeepSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceCalculate:
                            {
                                var seq = new CalculateSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceCallProg:
                            {
                                var seq = new CallSequence();
                                // The Args follow the parse order of the CallProg grammar:
                                // executable, then the command-line group, then the optional
                                // timeout, which is -1 when absent. The timeout is cast to int, so
                                // 2.7 becomes 2.
                                string executable = (string)rec.Args[0];
                                string cmdLine = (string)rec.Args[1];
                                double timeout = -1;
                                if (rec.Args.Count > 2)
                                    timeout = (double)rec.Args[2];

                                seq.SetParameter("cmd", executable);
                                seq.SetParameter("args", cmdLine);
                                seq.SetParameter("timeout", (int)timeout);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceComment:
                            {
                                var seq = new CommentSequence();
                                seq.SetParameter("comment", rec.Par);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceDelay:
                            {
                                var seq = new DelaySequence();
                                // Reparses the raw text with the invariant culture rather than using
                                // the already parsed argument.
                                var time = Double.Parse(rec.Par, CultureInfo.InvariantCulture);
                                seq.SetParameter("delay", time);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceDisableExtStart:
                            {
                                var seq = new DisableExternalStartSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceEnableExtStart:
                            {
                                var seq = new EnableExternalStartSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceLoadFormula:
                            {
                                // Commands tied to loading, saving, recording, printing and
                                // readouts are built by the external provider from the whole
                                // record.
                                var seq = _external.GetLoadFormula(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceLoadLayout:
                            {
                                var seq = _external.GetLoadLayout(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceLoadSet:
                            {
                                var seq = _external.GetLoadSettings(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceNext:
                            // A Next without a matching Repeat throws on the empty stack; the
                            // catch below passes that on to the caller.
                            currentSequence = hierachy.Pop();
                            break;
                        case TAutoSeqCmd.AutoSequencePause:
                            {
                                var seq = new PauseSequence();
                                // The pause text is the raw parameter, with no variables attached.
                                PauseData pauseData = new PauseData(rec.Par, new List<VariableData>());
                                seq.SetParameter("pauseData", new SequenceArgument(pauseData));
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequencePrint:
                            {
                                var seq = _external.GetPrint(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceQuit:
                            {
                                var seq = new QuitApplicationSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceReadouts:
                            {
                                var seq = _external.GetStoreReadouts(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceRepeat:
                            {
                                var seq = new RepeatSequence();
                                // Case-insensitive comparison, since the grammar accepts
                                // FOREVER in any case.
                                if (String.Equals(rec.Par, "FOREVER", StringComparison.OrdinalIgnoreCase))
                                {
                                    seq.SetParameter("forever", true);
                                }
                                else
                                {
                                    // Any other parameter must be an integer; Int32.Parse throws
                                    // otherwise, which ends the conversion through the catch
                                    // below.
                                    var repeat = Int32.Parse(rec.Par);
                                    seq.SetParameter("repeat", repeat);
                                }
                                currentSequence.Add(seq);
                                // The outer list is saved, and later items go into the repeat's
                                // children until the matching Next pops back to it.
                                hierachy.Push(currentSequence);
                                currentSequence = seq.Children;
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceSave:
                            {
                                var seq = _external.GetSave(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceSaveTps5:
                            {
                                var seq = _external.GetSaveSpectrum(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceStartRec:
                            {
                                var seq = _external.GetStartRecording(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceStopRec:
                            {
                                var seq = new StopRecordingSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceStorePlotWin:
                            {
                                var seq = _external.GetStorePage(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceStoreSnapshot:
                            {
                                var seq = _external.GetStoreSnapshot(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceTrigger:
                            {
                                var seq = new TriggerSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceWaitOnEndOfCalc:
                            {
                                var seq = new WaitOnEndOfCalculationSequence();
                                currentSequence.Add(seq);
                            }
                            break;
                        case TAutoSeqCmd.AutoSequenceWaitOnEOR:
                            {
                                var seq = _external.GetWaitOnEOR(rec);
                                currentSequence.Add(seq);
                            }
                            break;
                        default:
                            // Commands recognised by the enum but without a case here stop the
                            // conversion through the catch below, which passes it on.
                            throw new NotImplementedException("This old autosequence command is not supported yet");
                    }

                }
            }
            catch (Exception)
            {
                // Passed on, so the caller does not load a sequence list that ends at the failure.
                throw;
            }
            // The top-level list is returned.
            return rootSequence;
        }

        /// <summary>
        /// Renders the held task, so the output reflects the last Load or whatever the caller put
        /// into that task. Each recognised sequence becomes one line ending in a newline.
        /// </summary>
        public string GetTpcServerFormat()
        {
            var sb = new StringBuilder();

            foreach (var seq in _task.Sequences)
            {
                RenderSequence(sb, seq);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only the kinds tested here emit a line of their own. Any other sequence emits nothing,
        /// though its children are still rendered. Some kinds are recognised by their Id string and
        /// others by their type.
        /// </summary>
        private void RenderSequence(StringBuilder sb, AbstractSequence sequence)
        {
            if (sequence == null)
                return;

            // Id matching is exact and case-sensitive.
            if (sequence.Id.Equals("startrecording"))
            {
                sb.Append("Start Recording");
                sb.Append("\n");
            }
            else if (sequence is StopRecordingSequence)
            {
                sb.Append("Stop Recording");
                sb.Append("\n");
            }
            else if (sequence.Id.Equals("waitoneor"))
            {
                sb.Append("Wait on EOR");
                sb.Append("\n");
            }
            else if (sequence is TriggerSequence)
            {
                sb.Append("Trigger");
                sb.Append("\n");
            }
            else if (sequence is DelaySequence)
            {
                DelaySequence seq = (DelaySequence)sequence;
                double delay = seq.GetParameter("delay").DoubleValue;
                sb.AppendFormat("Delay {0}", delay.ToString());
                sb.Append("\n");
            }
            else if (sequence.Id.Equals("save"))
            {
                string path = sequence.GetParameter("filepath").StringValue;
                List<string> channels = sequence.GetParameter("channels").StringList;
                StringBuilder csb = new StringBuilder();
                for (int i = 0; i < channels.Count; i++)
                {
                    csb.Append(channels[i]);
                    if (i < channels.Count - 1)
                        csb.Append(",");
                }
                // Channels are joined with commas and no spaces, so path p with channels A and B
                // gives the line Save p, A,B.
                sb.AppendFormat("Save {0}, {1}", path, csb.ToString());
                sb.Append("\n");
            }
            else if (sequence is RepeatSequence)
            {
                RepeatSequence seq = (RepeatSequence)sequence;

                // Both parameters are read for every repeat, and the forever flag decides which
                // one is written.
                bool forever = seq.GetParameter("forever").BoolValue;
                int repeat = seq.GetParameter("repeat").IntegerValue;

                sb.Append(forever ? "Repeat FOREVER" : String.Format("Repeat {0}", repeat));
                sb.Append("\n");
            }
            else if (sequence is AutocalibrationSequence)
            {
                sb.Append("Autocalibration");
                sb.Append("\n");
            }

            // Children are rendered depth-first after the sequence's own line, and a repeat's
            // children are followed by Next. This gives the same Repeat and Next bracketing that
            // Convert reads.
            foreach (var child in sequence.Children)
            {
                RenderSequence(sb, child);
            }

            if (sequence is RepeatSequence)
            {
                sb.Append("Next");
                sb.Append("\n");
            }


        }
    }
}
