using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.Interfaces.Application;
using Solrilor.Plots.UserInterface;
using Solrilor.Skeletons.Layout;
using Solrilor.TransPC.ControlPanel;
using System.Collections.Generic;
using SysForm = System.Windows.Forms.Form;
using SysControl = System.Windows.Forms.Control;
using System.Windows.Forms;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// Application with load and save functions and specialized access to the
    /// averaging control and the experiment manager.
    /// </summary>
    public interface ISaveLoadApplication
    {
        /// <summary>
        /// Gets the main form of the application.
        /// </summary>
        SysForm MainForm { get; }

        /// <summary>
        /// Gets a value indicating whether the application is in viewer mode.
        /// </summary>
        bool IsViewerMode { get; }

        /// <summary>
        /// Gets the transducer control panel.
        /// </summary>
        ControlPanel ControlPanel { get;  }

        /// <summary>
        /// Gets or sets the mnemonic data.
        /// </summary>
        MnemonicData MnemonicData { get; set; }

        /// <summary>
        /// Gets or sets the channel browser column 0 width in pixels.
        /// </summary>
        int Column0Width { get; set; }

        #region Ui

        /// <summary>
        /// Ribbon instance.
        /// </summary>
        System.Windows.Forms.Ribbon Ribbon { get; }
        /// <summary>
        /// Plugin specified ribbon tab of application's ribbon.
        /// </summary>
        System.Windows.Forms.RibbonTab PluginTab { get; }

        /// <summary>
        /// If <see cref="ShowStartupPage"/> should be shown or not.
        /// </summary>
        bool ShowStartupPage { get; set; }

        /// <summary>
        /// If <see cref="ShowCloseButtonOnStartupPage"/> should be shown or not.
        /// </summary>
        bool ShowCloseButtonOnStartupPage { get; set; }

        #endregion


        /// <summary>
        /// Returns the HDF block format version.
        /// </summary>
        HdfFormatVersion HdfBlockFormat { get; }

        /// <summary>
        /// Return the path to the application colour settings file in APP_DATA folder of the current user.
        /// </summary>
        string GlobalColorSettingsFilepath { get; }

        #region Averaging

        /// <summary>
        /// Sets the layout of the averaging control.
        /// </summary>
        /// <param name="layout">The layout object.</param>
        void SetAveragingLayout(AveragingControlInfo layout);

        /// <summary>
        /// Gets the layout of the averaging control.
        /// </summary>
        /// <returns>The layout object.</returns>
        AveragingControlInfo GetAveragingLayout();

        /// <summary>
        /// Saves the acquisition parameters to the specified file.
        /// </summary>
        /// <param name="set">The parameter object.</param>
        void SaveAutosequence(ExperimentSet set);

        /// <summary>
        /// Saves the acquisition parameters to the specified file.
        /// </summary>
        /// <param name="filepath">The file path.</param>
        void SaveAutosequence(string filepath);

        /// <summary>
        /// Loads the acquisition parameters.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="isText">
        /// <c>true</c> if you want to open a text file with autosequence parameters;
        /// <c>false</c> if you want to open <c>aseqmeas</c> file with speciafied format
        /// (need for open old autosequence files, now it's not supporting).
        /// </param>
        /// <param name="isExternalMfcEnabled">
        /// <c>true</c> if the file contains information about multiple flow controls
        /// and you want to open it in the rights mode with the different set of available cylinders;
        /// <c>false</c> if file not contains information about multiple flow controls
        /// and you want to open it in the rights mode with the same set of available cylinders.
        /// </param>
        void LoadAutoSeq(string filePath, bool isText, bool isExternalMfcEnabled);


        #endregion

        /// <summary>
        /// Sets the averaging control layout to initial one.
        /// </summary>
        void AveragingControlSetDefaultLayout();

        /// <summary>
        /// Updates the averaging control panel status based on the openness
        /// of the current measurement. For internal use only when opening a new measurement.
        /// </summary>
        void UpdateAveragingState();

        /// <summary>
        /// Sets the currently active tab control.
        /// </summary>
        /// <param name="control">The tab control.</param>
        void SetActiveTabControl(SysControl control);

        /// <summary>
        /// This function must be called before loading a layout. This sets the
        /// internal state to loading, so all UI elements are really updated after
        /// the load process.
        /// </summary>
        void BeforeLoadingLayout();

        /// <summary>
        /// This function must be called after loading a layout. This ends the
        /// loading process and updates all UI elements.
        /// </summary>
        void AfterLoadingLayout();

        /// <summary>
        /// Gets the layout of the channel browser.
        /// </summary>
        /// <returns>The layout object.</returns>
        SignalSourceBrowserDescription GetSignalSourceBrowserLayout();

        /// <summary>
        /// Sets the layout of the channel browser.
        /// </summary>
        /// <param name="layout">The layout object.</param>
        void SetSignalSourceBrowserLayout(SignalSourceBrowserDescription layout);

        /// <summary>
        /// Looks up the reference object with the given name.
        /// </summary>
        IReferenceObject GetReferenceObject(string referenceName);
        
        /// <summary>
        /// Returns the reference objects known to the application.
        /// </summary>
        List<ReferenceObject> GetReferenceDescription();

    }
}
