using System.Linq;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl;
using Solrilor.MeasurementFlowControl.AutoSequence;
using Solrilor.MeasurementFlowControl.UserInterface;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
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

                // The TpcServer's text leaves out what the recorder does not run (the comment).
                task.UploadRemoteMFC();
                Assert.Equal("Trigger\nDelay 0.5\nRepeat 3\nTrigger\nNext\nAutocalibration\nStop Recording\n", system.GetAutosequence());

                var downloaded = new SequenceTask("Downloaded");
                downloaded.DownloadRemoteMFC();
                Assert.Equal(new[] { "trigger", "delay", "repeat", "autocalibration", "stoprecording" }, downloaded.Sequences.Select(s => s.Id));
                Assert.Equal("trigger", downloaded.Sequences[2].Children.Single().Id);
            }
            finally
            {
                TransPCDevicesTests.Release(system);
            }
        }
    }
}
