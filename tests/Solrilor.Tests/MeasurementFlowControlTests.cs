using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl;
using Solrilor.FormulaEditor;
using Solrilor.MeasurementFlowControl.AutoSequence;
using Solrilor.MeasurementFlowControl.Logic;
using Solrilor.MeasurementFlowControl.UserInterface;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using Solrilor.Controls.Containers;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TranAX;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// 062's measurement flow as the main program hosts it: the MFCControl edits tasks of steps from
    /// the catalogue (SequenceRecordManager), each step's parameters in its constraint controls; a
    /// task's remote flow goes to the recorder stand-in as the TpcServer's autosequence text.
    /// </summary>
    public class MeasurementFlowControlTests
    {
        /// <summary>A step as the catalogue's double-click hands it to a task: a clone of the record.</summary>
        private static AbstractSequence Step(string id)
        {
            return (AbstractSequence)SequenceRecordManager.Instance.Records.Single(r => r.Id == id).Clone();
        }

        [Fact]
        public void EditFlow_StepsParametersAndUndo_SavedAndLoadedBack()
        {
            UiThread.Run(() =>
            {
                using (var mfc = new MFCControl())
                using (var loaded = new MFCControl())
                {
                    TaskUserControl task = mfc.Tasks[0];
                    AbstractSequence delay = Step("delay"), comment = Step("comment");
                    task.AddSequenceBelowSelectedSequence(Step("trigger"));
                    task.AddSequenceBelowSelectedSequence(delay);
                    task.AddSequenceBelowSelectedSequence(comment);
                    mfc.AddTask().TaskName = "Second";
                    mfc.Tasks[1].AddSequenceBelowSelectedSequence(Step("stoprecording"));

                    // The editor's constraint controls write valid values back to the steps.
                    using (var renderer = new ConstraintRendererControl { Sequence = delay })
                    {
                        ((NumberConstraintControl)delay.GetParameter("delay").Constraint.Control).Value = 2.5;
                        renderer.WriteValidValuesBack();
                    }
                    using (var renderer = new ConstraintRendererControl { Sequence = comment })
                    {
                        ((StringConstraintControl)comment.GetParameter("comment").Constraint.Control).Value = "first shot";
                        renderer.WriteValidValuesBack();
                    }
                    Assert.Equal((2.5, "first shot"), (delay.GetParameter("delay").DoubleValue, comment.GetParameter("comment").StringValue));

                    // Clearing the task is a command of its sequence editor; undo brings the steps back.
                    var editor = task.Task.Controls[0].Controls.OfType<SequenceControl>().Single();
                    task.ClearSequences();
                    Assert.Empty(task.Sequences);
                    editor.Undo();

                    loaded.SetXmlLayout(mfc.GetXmlLayout());
                    Assert.Equal(new[] { "Task 1", "Second" }, loaded.Tasks.Select(t => t.TaskName));
                    Assert.Equal(new[] { "trigger", "delay", "comment" }, loaded.Tasks[0].Sequences.Select(s => s.Id));
                    Assert.Equal("stoprecording", loaded.Tasks[1].Sequences.Single().Id);
                    Assert.Equal((2.5, "first shot"), (loaded.Tasks[0].Sequences[1].GetParameter("delay").DoubleValue,
                        loaded.Tasks[0].Sequences[2].GetParameter("comment").StringValue));
                }
            });
        }

        /// <summary>A host whose steps are comments naming the command each stands for.</summary>
        private class NamingHost : IExternalAutoSequences
        {
            private static AbstractSequence Named(string command)
            {
                AbstractSequence step = Step("comment");
                step.SetParameter("comment", command);
                return step;
            }

            public AbstractSequence GetLoadFormula(TASRec rec) { return Named("load formula"); }
            public AbstractSequence GetLoadLayout(TASRec rec) { return Named("load layout"); }
            public AbstractSequence GetLoadSettings(TASRec rec) { return Named("load settings"); }
            public AbstractSequence GetPrint(TASRec rec) { return Named("print"); }
            public AbstractSequence GetStoreReadouts(TASRec rec) { return Named("store readouts"); }
            public AbstractSequence GetSave(TASRec rec) { return Named("save"); }
            public AbstractSequence GetSaveSpectrum(TASRec rec) { return Named("save spectrum"); }
            public AbstractSequence GetStartRecording(TASRec rec) { return Named("start recording"); }
            public AbstractSequence GetStorePage(TASRec rec) { return Named("store page"); }
            public AbstractSequence GetStoreSnapshot(TASRec rec) { return Named("store snapshot"); }
            public AbstractSequence GetWaitOnEOR(TASRec rec) { return Named("wait on eor"); }
        }

        [Fact]
        public void LegacyAutosequence_ConvertedToSteps_UploadedToTheRecorderAndDownloaded()
        {
            TransPCSystem system = TransPCDevicesTests.Connect("127.0.0.1:10090");
            try
            {
                var task = new SequenceTask("Remote");
                new AutosequenceConverter(task, null).Load(
                    "Trigger\r\nDelay 0.5\r\nRepeat 3\r\n; one shot\r\nTrigger\r\nNext\r\nAutocalibration\r\nStop Recording\r\n");
                Assert.Equal(new[] { "trigger", "delay", "repeat", "autocalibration", "stoprecording" }, task.Sequences.Select(s => s.Id));
                Assert.Equal((0.5, 3), (task.Sequences[1].GetParameter("delay").DoubleValue, task.Sequences[2].GetParameter("repeat").IntegerValue));
                Assert.Equal(new[] { "comment", "trigger" }, task.Sequences[2].Children.Select(s => s.Id));

                // The host's commands become the host's steps: Store Readouts its store-readouts step, Print its print step.
                var hosted = new SequenceTask("Hosted");
                new AutosequenceConverter(hosted, new NamingHost()).Load("Store Readouts Table 1, r.txt, Line 3\r\nPrint\r\n");
                Assert.Equal(new[] { "store readouts", "print" }, hosted.Sequences.Select(s => s.GetParameter("comment").StringValue));

                // The TpcServer's text leaves out what the recorder does not run (the comment).
                task.UploadRemoteMFC();
                Assert.Equal("Trigger\nDelay 0.5\nRepeat 3\nTrigger\nNext\nAutocalibration\nStop Recording\n", system.GetAutosequence());

                var downloaded = new SequenceTask("Downloaded");
                downloaded.DownloadRemoteMFC();
                Assert.Equal(new[] { "trigger", "delay", "repeat", "autocalibration", "stoprecording" }, downloaded.Sequences.Select(s => s.Id));
                Assert.Equal("trigger", downloaded.Sequences[2].Children.Single().Id);

                // A program the steps cannot take (a Next without its Repeat) leaves the downloaded steps as they were.
                system.LoadAutosequence("Trigger\nNext\nDelay 0.5\n");
                downloaded.DownloadRemoteMFC();
                Assert.Equal(new[] { "trigger", "delay", "repeat", "autocalibration", "stoprecording" }, downloaded.Sequences.Select(s => s.Id));
            }
            finally
            {
                TransPCDevicesTests.Release(system);
            }
        }

        [Fact]
        public void LegacyAutosequence_RepeatForeverInLowerCaseWithoutNext_AllStepsConverted()
        {
            var task = new SequenceTask("Remote");
            // The grammar takes FOREVER in any case; a Repeat that runs to the end of the program has no Next.
            new AutosequenceConverter(task, null).Load("Trigger\r\nRepeat forever\r\nTrigger\r\nAutocalibration\r\n");
            Assert.Equal(new[] { "trigger", "repeat" }, task.Sequences.Select(s => s.Id));
            Assert.True(task.Sequences[1].GetParameter("forever").BoolValue);
            Assert.Equal(new[] { "trigger", "autocalibration" }, task.Sequences[1].Children.Select(s => s.Id));
        }

        [Fact]
        public void LegacyAutosequence_DelayOnACommaCulture_KeepsItsSeconds()
        {
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var task = new SequenceTask("Remote");
                new AutosequenceConverter(task, null).Load("Delay 0.5\r\nTrigger\r\n");
                Assert.Equal(new[] { "delay", "trigger" }, task.Sequences.Select(s => s.Id));
                Assert.Equal(0.5, task.Sequences[0].GetParameter("delay").DoubleValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>A formula step with the given lines.</summary>
        private static AbstractSequence Formula(params string[] lines)
        {
            AbstractSequence formula = Step("formula");
            ((FormulaAttachement)formula.GetParameter("formula").Value).Attachement = string.Join("\n", lines);
            return formula;
        }

        /// <summary>A block step (if, repeat ...) with its children; an else goes to its root sequences.</summary>
        private static AbstractSequence Block(AbstractSequence block, params AbstractSequence[] children)
        {
            foreach (AbstractSequence child in children)
                block.Children.Add(child);
            return block;
        }

        /// <summary>Short shots: blocks of 1000 samples at 1 MHz.</summary>
        private static void ShortShots(TransPCSystem system)
        {
            foreach (Board board in system.Devices[0].Boards)
            {
                board.TimeBaseSettings.TimeBaseMode = TimeBaseMode.Blocks;
                board.TimeBaseSettings.SamplingFrequency = 1e6;
                board.TimeBaseSettings.BlkBlockLength = 1000;
            }
        }

        /// <summary>
        /// Runs the main window's flow from the ribbon's Start (a session of the formula editor) and
        /// pumps the window's messages until the flow has ended.
        /// </summary>
        private static void RunFlow(MainWindow window, MFCControl mfc)
        {
            bool stopped = false;
            mfc.Manager.CalculationStopped += (s, e) => stopped = true;
            MainProgramTests.Click(window, "Start");
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!stopped && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(stopped, "the flow ended");
        }

        /// <summary>The flow control docked in the main window.</summary>
        private static MFCControl FlowControl(MainWindow window)
        {
            return (MFCControl)window.Skeleton.DockingManager.Contents.FindUniqueName("measurementFlowControl").Control;
        }

        /// <summary>Double-clicks the step in its task's editor as a user does; returns the popup that edits it.</summary>
        private static SlidingWindow Edit(TaskUserControl task, AbstractSequence step)
        {
            var editor = task.Task.Controls[0].Controls.OfType<SequenceControl>().Single();
            editor.Refresh();
            RectangleF bounds = step.BoundsOfText;
            var at = new Point((int)(bounds.X + bounds.Width / 2) + editor.AutoScrollPosition.X, (int)(bounds.Y + bounds.Height / 2) + editor.AutoScrollPosition.Y);
            typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.Left, 2, at.X, at.Y, 0) });
            editor.Refresh();
            Application.DoEvents();
            return Application.OpenForms.OfType<SlidingWindow>().Single(w => w.Visible);
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        [Fact]
        public void Ribbon_StartRunsTheFlow_StopEndsIt()
        {
            MainProgramTests.WithMainWindow("127.0.0.1:10232", window =>
            {
                var mfc = FlowControl(window);
                AbstractSequence forever = Block(Step("repeat"), Step("delay"));
                forever.SetParameter("forever", true);
                forever.Children[0].SetParameter("delay", 0.05);
                mfc.Tasks[0].Sequences.Add(forever);
                bool stopped = false;
                mfc.Manager.CalculationStopped += (s, e) => stopped = true;

                MainProgramTests.Click(window, "Start");
                ControlPanelTests.Pump(() => mfc.Manager.IsCalculating && MainProgramTests.Item(window, "Stop").Enabled, "flow running, Stop enabled");
                Assert.False(MainProgramTests.Item(window, "Start").Enabled || MainProgramTests.Item(window, "Debug").Enabled);
                MainProgramTests.Click(window, "Stop");
                ControlPanelTests.Pump(() => stopped, "flow stopped");
                Assert.True(MainProgramTests.Item(window, "Start").Enabled);
            });
        }

        [Fact]
        public void FormulaStep_EditedInItsPopup_RunsItsFormula()
        {
            MainProgramTests.WithMainWindow("127.0.0.1:10233", window =>
            {
                var mfc = FlowControl(window);
                AbstractSequence formula = Step("formula");
                mfc.Tasks[0].Sequences.Add(formula);

                SlidingWindow popup = Edit(mfc.Tasks[0], formula);
                Descendants(popup).OfType<SingleFormelEditor>().Single().Text = "mfcresult = 5*3";
                // The popup's close bar ends the editing.
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, new object[] { new MouseEventArgs(MouseButtons.Left, 1, popup.ClientSize.Width - 8, 8, 0) });

                RunFlow(window, mfc);
                var results = Descendants(window.FormulaEditorManager.ResultBrowser).OfType<ResultDataGridView>().Single(v => v.Id == "Formula");
                Assert.Equal(15.0, results.CalculationContext.ScalarValues().Single(v => v.Name == "mfcresult").IpValue.DoubleValue);
            });
        }

        [Fact]
        public void StepValue_EditedInItsPopup_EditorShownWhole()
        {
            MainProgramTests.WithMainWindow("127.0.0.1:10234", window =>
            {
                var mfc = FlowControl(window);
                AbstractSequence delay = Step("delay");
                mfc.Tasks[0].Sequences.Add(delay);

                var number = Descendants(Edit(mfc.Tasks[0], delay)).OfType<NumberConstraintControl>().Single();
                Assert.InRange(number.Bottom, 0, number.Parent.ClientSize.Height);
            });
        }

        [Fact]
        public void RunFlow_RecordingFormulaIfElseRepeat_ShotsOnTheRecorder()
        {
            MainProgramTests.WithMainWindow("127.0.0.1:10230", window =>
            {
                var mfc = FlowControl(window);
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                ShortShots(system);
                var external = (IExternalAutoSequences)window;
                // One shot; once it has ended (the formula asks the recorder) two more in a repeat,
                // else the recording would be stopped.
                AbstractSequence condition = Block(Step("if"), Block(Step("repeat"),
                    external.GetStartRecording(TASRec.Empty), Step("waitonarmed"), Step("trigger"), external.GetWaitOnEOR(TASRec.Empty)));
                condition.SetParameter("condition", "recording = 0");
                condition.SetParameter("haselse", true);
                condition.RootSequences.Add(Block(new ElseSequence(), Step("stoprecording")));
                condition.Children[0].SetParameter("repeat", 2);
                AbstractSequence delay = Step("delay");
                delay.SetParameter("delay", 0.2);
                foreach (AbstractSequence step in new[] { external.GetStartRecording(TASRec.Empty), Step("waitonarmed"), Step("trigger"),
                    external.GetWaitOnEOR(TASRec.Empty), delay, Formula("recording = IsRecording()"), condition, Step("stoprecording") })
                    mfc.Tasks[0].Sequences.Add(step);

                RunFlow(window, mfc);
                Assert.Equal(2, system.Status.MeasurementNumber);
                Assert.False(system.IsRecording());
            });
        }

        [Fact]
        public void MfcFunctions_FromAFormulaStep_ReadAndStopTheRunningFlow()
        {
            MainProgramTests.WithMainWindow("127.0.0.1:10231", window =>
            {
                var mfc = FlowControl(window);
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                ShortShots(system);
                AbstractSequence forever = Block(Step("repeat"), Step("delay"));
                forever.SetParameter("forever", true);
                forever.Children[0].SetParameter("delay", 0.05);
                mfc.Tasks[0].TaskName = "Loop";
                mfc.Tasks[0].Sequences.Add(forever);

                // The second task reads the running flow (the loop task's status first), records a
                // shot when it saw the flow running, then
                // stops the whole flow (the loop would run forever).
                AbstractSequence delay = Step("delay");
                delay.SetParameter("delay", 0.3);
                AbstractSequence condition = Block(Step("if"), ((IExternalAutoSequences)window).GetStartRecording(TASRec.Empty),
                    Step("waitonarmed"), Step("trigger"), ((IExternalAutoSequences)window).GetWaitOnEOR(TASRec.Empty));
                condition.SetParameter("condition", "running = 1");
                TaskUserControl control = mfc.AddTask();
                control.TaskName = "Control";
                foreach (AbstractSequence step in new[] { delay,
                    Formula("status = mfcGetStatus(\"Loop\")", "running = mfcIsCalculating()"),
                    condition, Formula("mfcStop(1, 0)") })
                    control.Sequences.Add(step);

                RunFlow(window, mfc);
                Assert.Single(system.Devices[0].Boards[0].Inputs[0].RecordedBlocks);
                Assert.False(mfc.Manager.IsCalculating);
            });
        }
    }
}
