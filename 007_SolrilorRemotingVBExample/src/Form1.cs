/*
 * Drives a remote measurement application through a COM remoting object and plots its data with
 * ZedGraph. The constructor loads a layout and reads the cursor positions. The start button writes
 * acquisition parameters and starts a 500 ms timer; each tick fetches 1024 samples and redraws the
 * curve until the stop button ends acquisition and the timer. Other buttons save data, move the
 * two cursors, add a log entry or close the form.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;

namespace Solrilor.Remoting.VBExample
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        public Form1()
        {
            InitializeComponent();
            remoting = new TransASRemotingCOM.TransASRemoting();

            // A socket failure while loading the layout sets this flag, so the cursor reads below
            // are skipped. The graph is still built, so the form opens either way.
            bool connectionFailed = false;
            try
            {
                // The layout file is looked up next to the running executable, not in the working
                // directory.
                string fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "default.lay");
                remoting.LoadLayoutFile(fileName);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ". Check if TranAX is running with -server parameter and that the ActiveX/Com option code is installed.");
                connectionFailed = true;
            }
            // The rolling list holds 1024 points, the same as the record length requested at
            // start, so each refresh fits without dropping points.
            var l = new ZedGraph.RollingPointPairList(1024);
            curve = graph.GraphPane.AddCurve("data", l, System.Drawing.Color.Red);
            graph.GraphPane.Title.Text = "TranAX Data";
            graph.GraphPane.XAxis.Title.Text = "Time [s]";
            if (!connectionFailed)
            {
                tbCursorA.Text = Conversions.ToString(remoting.GetCursorA("Waveform 1"));
                tbCursorB.Text = Conversions.ToString(remoting.GetCursorB("Waveform 1"));
            }
        }

        TransASRemotingCOM.TransASRemoting remoting;
        ZedGraph.LineItem curve;

        private void btStartMeasurement_Click(object sender, EventArgs e)
        {
            try
            {
                // All parameters are written before the start command so acquisition begins with
                // them. If any call throws, the catch restores the idle button state and the timer
                // never starts.
                remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.amplifierGain, 0d);
                remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.sampleRate, 1e6);
                remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.recordLength, 1024d);
                remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.preTriggerLength, -20d);
                remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.modeQuasiPeak, 1d);
                remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.modeBurstMeasurement, 0d);
                remoting.ExecuteSystemCommand(TransASRemotingCOM.SystemCommands.acSenStart);
                timer1.Start();
                btStartMeasurement.Enabled = false;
                btStopMeasurement.Enabled = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                btStartMeasurement.Enabled = true;
                btStopMeasurement.Enabled = false;
            }
        }

        private void btStopMeasurement_Click(object sender, EventArgs e)
        {
            remoting.ExecuteSystemCommand(TransASRemotingCOM.SystemCommands.acSenEnd);
            timer1.Stop();
            btStartMeasurement.Enabled = true;
            btStopMeasurement.Enabled = false;
        }

        private void btSaveTpc5_Click(object sender, EventArgs e)
        {
            using (var d = new System.Windows.Forms.SaveFileDialog())
            {
                d.Filter = "Tpc5 Data (*.tpc5)|*.tpc5";
                if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    remoting.SaveTpc5File(d.FileName, "0A1");
                }
            }
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btSetCursorA_Click(object sender, EventArgs e)
        {
            double nv;
            // Text that doesn't parse as a number in the current culture is ignored without any
            // message.
            if (double.TryParse(tbCursorA.Text, out nv))
                remoting.SetCursorA("Waveform 1", nv);
        }

        private void btSetCursorB_Click(object sender, EventArgs e)
        {
            double nv;
            if (double.TryParse(tbCursorB.Text, out nv))
                remoting.SetCursorB("Waveform 1", nv);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            var ps = remoting.GetDataArray(0, 0, 0, 0, 0, 1024);
            // Clearing before refilling keeps only the latest block of samples on screen.
            curve.Clear();
            // The sample rate is read on every tick to scale the x axis. At 1e6 samples per second
            // dt is 1e-6 s, so 1024 samples span 0 to 0.001023 s.
            var h = remoting.GetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.sampleRate);
            var dt = 1.0 / h;
            int loopTo = ps.Length - 1;
            for (int i = 0; i <= loopTo; i++)
                curve.AddPoint(new ZedGraph.PointPair(i * dt, ps[i]));
            // AxisChange rescales the axes to the new points before Invalidate asks for a repaint.
            graph.AxisChange();
            graph.Invalidate();
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            // Adds a log entry with a fixed time string and two-line text joined by the platform
            // newline.
            remoting.AddRecordingLogEntry("2015.02.06 15:12:41.000000", "Versuch" + Environment.NewLine + "zweizei");
        }
    }
}
