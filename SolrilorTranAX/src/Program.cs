using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.UserInterface;
using Solrilor.Utils;

namespace Solrilor.TranAX
{
    /// <summary>
    /// Starts the main program: the recorder system first (TpcSystemHolder), then the main window.
    /// </summary>
    static class Program
    {
        public static MainWindow MainForm;

        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            TransPCSystem tpcSys = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = tpcSys;
            tpcSys.ReceiveTimeout = 20;
            tpcSys.SendTimeout = 60;

            // Started with -server, the program takes remote calls (066's client, 029's example).
            if (Array.IndexOf(args, "-server") >= 0)
                RegisterRemoteService(12668);

            MainForm = new MainWindow();
            // The system posts its events through the window, which needs its handle for that.
            IntPtr handle = MainForm.Handle;
            tpcSys.SynchronizingObject = MainForm;
            // Pages and formulas belong to an experiment: the default one in the user's data folder.
            string defaultExp = Path.Combine(ApplicationInfo.DataPath, ExperimentHandle.DirectoryDefaultExperiment, ExperimentHandle.DirectoryDefaultExperiment);
            if (!File.Exists(defaultExp))
                ExperimentHandle.CreateNewExperiment(defaultExp, Path.ChangeExtension(defaultExp, ExperimentHandle.FileExtensionZip), null);
            ExperimentHandle.LoadExperiment(defaultExp, true, true, false);
            // The window connects the recorders of the last run as it loads; without any, the finder is offered.
            MainForm.Shown += (s, e) =>
            {
                if (tpcSys.Urls.Count > 0)
                    return;
                using (DeviceFinderDialog dlg = new DeviceFinderDialog())
                {
                    dlg.ShowDialog(MainForm);
                }
            };
            // The system posts its status through the window, so it ends before the window goes, but after
            // the control panel, which stores the connected recorders for the next start.
            MainForm.ControlPanel.Disposed += (s, e) => tpcSys.Dispose();
            Application.Run(MainForm);
            TpcSystemHolder.TheTpcSystem = null;
        }

        /// <summary>
        /// Hosts the remote service at tcp://localhost:port/TransAS.rem.
        /// </summary>
        public static void RegisterRemoteService(int port)
        {
            ChannelServices.RegisterChannel(new TcpChannel(port), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Tpc5FileSaverRemoteService), "TransAS.rem", WellKnownObjectMode.Singleton);
        }
    }
}
