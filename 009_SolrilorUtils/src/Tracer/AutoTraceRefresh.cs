/*
 * Watches the application's configuration file and calls Trace.Refresh whenever that file is
 * written, created or deleted, so trace settings are re-read from disk. The constructor works out
 * the file path, dropping any ".vshost" part, and starts a FileSystemWatcher on the file's
 * directory. The event handler reacts only to events for that exact path. Dispose stops and
 * releases the watcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Solrilor.Utils.Tracer
{
	/// <summary>
	/// A fix for a Microsoft bug: the Trace class doesn't refresh automatically with <code>.vshost</code> in the configuration file name.
	/// </summary>
	internal class AutoTraceRefresh : IDisposable
	{
		#region Fields

		private String appConfigFile;
		private FileSystemWatcher watcher;

		#endregion

		#region Constructors

		public AutoTraceRefresh()
		{
			this.appConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			// Case-insensitive and only the first occurrence is removed; for example
			// "App.vshost.exe.config" becomes "App.exe.config".
			Int32 index = this.appConfigFile.IndexOf(".vshost", StringComparison.InvariantCultureIgnoreCase);
			if (index >= 0)
				this.appConfigFile = this.appConfigFile.Remove(index, ".vshost".Length);
			Trace.Assert(this.appConfigFile.Length > 0, "appConfigFile is empty");
			// The watcher covers the whole directory because no file filter is set;
			// watcher_Changed picks out the config file by comparing full paths.
			this.watcher = new FileSystemWatcher(Path.GetDirectoryName(this.appConfigFile));
			this.watcher.NotifyFilter = NotifyFilters.LastWrite;
			this.watcher.Changed += watcher_Changed;
			this.watcher.Deleted += watcher_Changed;
			this.watcher.Created += watcher_Changed;
			this.watcher.EnableRaisingEvents = true;
		}

		void watcher_Changed(object sender, FileSystemEventArgs e)
		{
			if (String.Compare(this.appConfigFile, e.FullPath, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				// Events stay off while the handler sleeps, so further notifications for the same
				// save are not handled; the 500 ms pause gives the writer time to finish before
				// Trace.Refresh re-reads the file.
				this.watcher.EnableRaisingEvents = false;
				Thread.Sleep(500);
				Trace.Refresh();
				this.watcher.EnableRaisingEvents = true;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (this.watcher != null)
			{
				this.watcher.EnableRaisingEvents = false;
				this.watcher.Dispose();
				// Clearing the field makes a second Dispose call do nothing.
				this.watcher = null;
			}
		}

		#endregion
	}
}
