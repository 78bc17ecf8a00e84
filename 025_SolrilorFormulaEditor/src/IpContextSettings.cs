using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Utils.Services;
using System.Collections.Generic;
using System.Threading;

namespace Solrilor.FormulaEditor
{
#region Class
	/// <summary>
	/// Settings used to initialize the formula container.
	/// </summary>
	public class IpContextSettings
	{
        /// <summary>
		/// Instantiates a new context.
		/// </summary>
		public IpContextSettings()
		{
			//Due to the variable tree is using null as variable object create a clean instance here.
			MemoryVariables = new Dictionary<string, FormulaMemoryObject>();
        }

        /// <summary>
        /// Name of the current session. (File that calculates the code.)
        /// </summary>
        public string SessionName { get; set; } = "";


        /// <summary>
        /// Enables debug messages on the console.
        /// Interpreter option only.
        /// </summary>
        public bool EnableDebug { get; set; }

		/// <summary>
		/// Main synchronization context. 
		/// E.g. SynchronizationContext.Current in an WPF or a Form context.
		/// </summary>
		public SynchronizationContext MainSyncContext { get; set; }

		/// <summary>
		/// Optional import containing variables, plot extensions and other extern
		/// project Group like shelves.
		/// </summary>
		public TraceMath TraceMath { get; set; }

		/// <summary>
		/// All extern formula elements from Formula.Controls.dll e.g. shelf browser.
		/// </summary>
		public IExternFormulaEditor ExternFormulaElements { get; set; }

		/// <summary>
		/// All extern display elements from Solrilor.Plots.dll.
		/// Supports tables, echarts and XY Plot out-of-the-box.
		/// </summary>
		public IExternDisplayElements ExternDisplayElements { get; set; }



		/// <summary>
		/// Interface for the formula container to offer its worker functionality to the outside.
		/// It is not used to control the execution of the formula, use this object only for GUI elements like progress bar etc.
		/// </summary>
		public IWorker Worker { get; set; }

		/// <summary>
		/// All allocated memory objects: Like FFT Plan or else.
		/// </summary>
		public Dictionary<string, FormulaMemoryObject> MemoryVariables { get; set; }

		/// <summary>
		/// Default working directory.
		/// </summary>
		public string WorkingDirectory { get; set; }

		/// <summary>
		/// Expression directory of the formula:
		/// It can be split into the base config, project config and global config.
		/// </summary>
		public string ExpressionDirectory { get; set; }

		/// <summary>
		/// Gets or sets the current runtime version. 
		/// The formula container uses its own version control to support old versions.
		/// The latest is the last entry of <see cref="IpContext.RuntimeVersions"/>.
		/// </summary>
		public System.Version RuntimeVersion { get; set; }


		/// <summary>
		/// Gets or sets the current formula id.
		/// </summary>
		public string FormulaId { get; set; }


		/// <summary>
		/// Container with service classes.
		/// </summary>
		public ServiceDictionary Services { get; set; }
    }
#endregion
}
