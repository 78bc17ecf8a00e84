using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Solrilor.Utils;

namespace Solrilor.SyroRen
{
    /// <summary>
    /// The File Viewer program: one WaveformViewer; its settings are kept in the user's settings
    /// folder, its views in the user's data folder.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main window while the program runs.
        /// </summary>
        public static WaveformViewer FileViewer { get; private set; }

        /// <summary>
        /// Set by a language change: the main window closes and opens again in the new language.
        /// </summary>
        public static bool ChangeLangFlag { get; set; }

        public static string ExeName
        {
            get { return typeof(Program).Assembly.GetName().Name; }
        }

        /// <summary>
        /// The folder the view dialogs start in and the template view lies in.
        /// </summary>
        public static string FileViewerPath
        {
            get { return Path.Combine(ApplicationInfo.DataPath, ExeName); }
        }

        /// <summary>
        /// Files given on the command line are shown in the display.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string settingsFile = Path.Combine(ApplicationInfo.ApplicationDataPath, ExeName + ".xml");
            if (File.Exists(settingsFile))
                ApplicationSettings.Load(settingsFile);

            do
            {
                Application.Run(CreateViewer(args));
                ApplicationSettings.Store(settingsFile);
                args = new string[0];
            }
            while (ChangeLangFlag);
        }

        /// <summary>
        /// Sets the culture of the stored language and makes the main window, which shows the
        /// files once it is shown.
        /// </summary>
        public static WaveformViewer CreateViewer(string[] files)
        {
            ChangeLangFlag = false;
            CultureInfo culture = CultureInfo.CreateSpecificCulture(ApplicationSettings.AppzSettings.Language);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            FileViewer = new WaveformViewer();
            FileViewer.Shown += (s, e) =>
            {
                foreach (string file in files)
                {
                    FileViewer.ShowStartupPage = false;
                    FileViewer.Display.AddFile(Path.GetFullPath(file));
                }
            };
            return FileViewer;
        }
    }
}
