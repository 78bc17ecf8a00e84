using System;
using Solrilor.Experiment;
using Solrilor.MeasurementFlowControl;
using Solrilor.MeasurementFlowControl.AutoSequence;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TranAX
{
    /// <summary>
    /// The main window's steps of the measurement flow (the legacy autosequence commands 062 leaves
    /// to the program): recording on the TransPCSystem of TpcSystemHolder, settings and layout by the
    /// experiment handling. Commands whose work the program does not offer are refused.
    /// </summary>
    public partial class MainWindow : IExternalAutoSequences
    {
        public AbstractSequence GetStartRecording(TASRec rec)
        {
            return new StartRecordingSequence();
        }

        public AbstractSequence GetWaitOnEOR(TASRec rec)
        {
            return new WaitOnEorSequence();
        }

        public AbstractSequence GetLoadSettings(TASRec rec)
        {
            return WithFilepath(new LoadSettingsSequence(), rec);
        }

        public AbstractSequence GetLoadLayout(TASRec rec)
        {
            return WithFilepath(new LoadLayoutSequence(), rec);
        }

        public AbstractSequence GetLoadFormula(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        public AbstractSequence GetPrint(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        public AbstractSequence GetStoreReadouts(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        public AbstractSequence GetSave(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        public AbstractSequence GetSaveSpectrum(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        public AbstractSequence GetStorePage(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        public AbstractSequence GetStoreSnapshot(TASRec rec) { throw new NotSupportedException(rec.ToString()); }

        private static AbstractSequence WithFilepath(AbstractSequence sequence, TASRec rec)
        {
            sequence.SetParameter("filepath", new SequenceArgument(rec.Par.Trim().Trim('"')));
            return sequence;
        }
    }

    /// <summary>Starts a recording and waits until the recorders are armed or recording.</summary>
    public class StartRecordingSequence : AbstractSequence
    {
        public StartRecordingSequence() : base("startrecording", "Start recording") { }

        public override bool IsExternalSequence
        {
            get { return true; }
        }

        public override void Execute(TaskContext context)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            if (sys == null)
                return;
            sys.StartMeasurement();
            while (!sys.IsRecording(1, 50, null))
                context.CheckForCancellation();
        }
    }

    /// <summary>Waits for the end of the recording.</summary>
    public class WaitOnEorSequence : AbstractSequence
    {
        public WaitOnEorSequence() : base("waitoneor", "Wait on end of recording") { }

        public override bool IsExternalSequence
        {
            get { return true; }
        }

        public override void Execute(TaskContext context)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            while (sys != null && sys.IsRecording(1, 0, null))
            {
                context.Sleep50ms();
                context.CheckForCancellation();
            }
        }
    }

    /// <summary>Loads the recorders' settings from a file, as the experiment handling does.</summary>
    public class LoadSettingsSequence : AbstractSequence
    {
        public LoadSettingsSequence() : base("loadsettings", "Load settings") { }

        protected override void InitializeDefaultParameters()
        {
            AddParameter("filepath", "", new FilepathConstraint("filepath", "*.xml", true));
        }

        public override void Execute(TaskContext context)
        {
            string path = MainWindow.Current.ExtendPath(GetParameter("filepath").StringValue);
            MainWindow.Current.Invoke(new Action(() => MainWindow.Current.SaveLoad.LoadHardwareSettings(path, false)));
        }
    }

    /// <summary>Loads a layout of pages from a file, as the experiment handling does.</summary>
    public class LoadLayoutSequence : AbstractSequence
    {
        public LoadLayoutSequence() : base("loadlayout", "Load layout") { }

        protected override void InitializeDefaultParameters()
        {
            AddParameter("filepath", "", new FilepathConstraint("filepath", "*.xml", true));
        }

        public override void Execute(TaskContext context)
        {
            string path = MainWindow.Current.ExtendPath(GetParameter("filepath").StringValue);
            MainWindow.Current.Invoke(new Action(() => MainWindow.Current.SaveLoad.LoadLayout(path, false, true)));
        }
    }
}
