using System;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Controls;
using Solrilor.Documentation;
using Solrilor.TransPC.Devices;
using Solrilor.Documentation.TransPCIntegration;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.UserInterface;

namespace Solrilor.Documentation {
    /// <summary>
    /// Class for starting the program.
    /// </summary>
	static class Program {
		public static DesignDocumentationApp MainForm;

		/// <summary>
		/// The main entry point for the application
		/// </summary>
		[STAThread] 
		private static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(true);

            // The startup form is shown before connecting, and Update paints it at once because no
            // message loop runs yet.
            StartupForm startupForm = new StartupForm();
            startupForm.Show();
            startupForm.Update();
            
            TransPCSystem tpcSys;
            try
            {
                tpcSys = new TransPCSystem();
            }
            catch (UriFormatException)
            {
                // The device system cannot be built, so the app exits before the main form is ever
                // created.
                return; // quit without initializing TpcSystemHolder.
            }
            TpcSystemHolder.TheTpcSystem = tpcSys;
            // Device events are marshalled through the startup form, which is only hidden later,
            // not closed.
            tpcSys.SynchronizingObject = startupForm;
            // Timeouts are set before any device search or main form use.
            tpcSys.ReceiveTimeout = 20;
            tpcSys.SendTimeout = 60;

            // With no known device addresses, the finder dialog is offered; any failure there is
            // ignored and startup continues.
            if (tpcSys != null && tpcSys.Urls.Count == 0 )
            {
                try
                {
                    using (DeviceFinderDialog dlg = new DeviceFinderDialog())
                    {
                        dlg.ShowDialog();
                    }
                }
                catch (Exception) { }
            }


            MainForm = new DesignDocumentationApp();
            startupForm.Hide();

		    Application.Run( MainForm );
            
            // Runs after the main form closes; disposal errors are swallowed so the holder is
            // still cleared.
            try
            {   // don't use clears_env as this is not the owner of the TpcSys and can't take such decisions
			    tpcSys.Dispose();
                Application.DoEvents();
            }
            catch (Exception) { }
            TpcSystemHolder.TheTpcSystem = null;
		}

	}
}
