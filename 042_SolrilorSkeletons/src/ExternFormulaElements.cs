using System;
using System.Collections.Generic;
using Solrilor.Utils;
using System.Windows.Forms;
using Solrilor.FormulaEditor;
using Solrilor.Plots;
using Solrilor.HdfFiles;
using System.Text.RegularExpressions;
using Solrilor.Interfaces.Application;
using Solrilor.DataSources;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// Display the referenz from variable
    /// </summary>
    public class ExternFormulaElements : IExternFormulaEditor
    {
        /// <summary>
        /// The main form
        /// </summary>
        private Form _mainForm;
        /// <summary>
        /// The tabbed skeleton
        /// </summary>
        private TabbedSkeleton _tabbedSkeleton;
        /// <summary>
        /// Interface to the application
        /// </summary>
        private ISaveLoadApplication _appHandle;

        /// <summary>
        /// Constructor of ExternFormulaElements
        /// </summary>
        /// <param name="appHandle">interface to the main application</param>
        public ExternFormulaElements(TabbedSkeleton tabbedSkeleton, ISaveLoadApplication appHandle)
        {
            _mainForm = appHandle.MainForm;
            _tabbedSkeleton = tabbedSkeleton;

            _appHandle = appHandle;
        }

        /// <summary>
        /// implements the property MainControl of the interface IExternFormulaEditor
        /// </summary>
        public Control MainControl
        {
            get { return _mainForm; }
        }

        /// <summary>
        /// implements the property HdfBlockFormat of the interface IExternFormulaEditor
        /// </summary>
        public HdfFormatVersion HdfBlockFormat
        {
            get { return _appHandle.HdfBlockFormat; }
        }

        /// <summary>
        /// implements the property CheckReferenceNameFunc of the interface IExternFormulaEditor
        /// </summary>
        public Func<string, bool> CheckReferenceNameFunc { get; set; }

        /// <summary>
        /// implements the event Updating of the interface IExternFormulaEditor
        /// </summary>
        public event EventHandler Updating;

        /// <summary>
        /// Raises a Updating event
        /// </summary>
        private void RaiseUpdatingEvent()
        {
            if (Updating != null)
            {
                Updating(this, null);
            }
        }

        /// <summary>
        /// implements the property GetUpdateVariables of the interface IExternFormulaEditor
        /// </summary>
        public List<string> GetUpdateVariables
        {
            get
            {
                List<String> variables = new List<String>();
                // Collects the distinct variable names used in plot texts of every waveform
                // display, in first-seen order, so the formula editor knows which variables it
                // must push back.
                foreach (WaveformDisplay display in _tabbedSkeleton.GetAllWaveformDisplays(true, true, true))
                {
                    foreach (HorizontalBand hBand in display.MainDrawingBase.GetHorizontalBands())
                    {
                        List<PlotText> plotTexts = hBand.GetPlotTexts();
                        foreach (PlotText plotText in plotTexts)
                        {
                            // Only the "name" group of each match is kept; a name used in several
                            // texts or displays is added once.
                            MatchCollection matches = FormulaUtils.VariableReplacement.Matches(plotText.ReplaceText);
                            foreach (Match match in matches)
                            {
                                Group group = match.Groups["name"];
                                if (!variables.Contains(group.Value))
                                {
                                    variables.Add(group.Value);
                                }
                            }
                        }
                    }
                }
                return variables;
            }
        }

        /// <summary>
        /// implements UpdateVariable of the interface IExternFormulaEditor
        /// </summary>
        public void UpdateVariable(string variable, object value, string unit)
        {
            // Displays are gathered first and redrawn after all texts are updated, so each display
            // is refreshed once even if many of its texts changed.
            List<WaveformDisplay> refreshDisplays = new List<WaveformDisplay>();
            foreach (WaveformDisplay display in _tabbedSkeleton.GetAllWaveformDisplays(true, true, true))
            {
                UpdateWaveformDisplay(display, variable, value, unit, refreshDisplays);
            }

            // All in foreground
            foreach (WaveformDisplay display in refreshDisplays)
            {
                display.RefreshImmediately();
            }

            // Raised once after all displays are refreshed, not once per display.
            RaiseUpdatingEvent();
        }

        /// <summary>
        /// Update all the horizontal bands
        /// </summary>
        /// <param name="display"></param>
        /// <param name="refreshDisplays"></param>
        private void UpdateWaveformDisplay(WaveformDisplay display, string variable, object value, string unit, List<WaveformDisplay> refreshDisplays)
        {
            // A display is added for refresh as soon as it has at least one plot text; a display
            // with no plot texts is never refreshed here.
            foreach (HorizontalBand hBand in display.MainDrawingBase.GetHorizontalBands())
            {
                List<PlotText> plotTexts = hBand.GetPlotTexts();
                foreach (PlotText plotText in plotTexts)
                {
                    plotText.UpdateVariable(variable, value, unit);
                    if (!refreshDisplays.Contains(display))
                    {
                        refreshDisplays.Add(display);
                    }
                }
            }
        }

        /// <summary>
        /// implements UpdateAllDisplays of the interface IExternFormulaEditor
        /// </summary>
        public void UpdateAllDisplays()
        {
            // Plot texts are updated before the waveforms on each display.
            foreach (WaveformDisplay display in _tabbedSkeleton.GetAllWaveformDisplays(true, true, true))
            {
                display.UpdatePlotTexts();
                display.UpdateAllWaveforms();
            }

            RaiseUpdatingEvent();
        }

        /// <summary>
        /// implements GetReference of the interface IExternFormulaEditor
        /// </summary>
        public IReferenceObject GetReference(string referenceName)
        {
            return _appHandle.GetReferenceObject(referenceName);
        }
        /// <summary>
        /// Copies the application's reference objects into a list typed by the interface; the
        /// caller may change the returned list without touching the source list.
        /// </summary>
        public List<IReferenceObject> GetAllReferences()
        {
            List<ReferenceObject> refObjs = _appHandle.GetReferenceDescription();
            List<IReferenceObject> iRefObjs = new List<IReferenceObject>();
            iRefObjs.AddRange(refObjs);
            return iRefObjs;
        }

        /// <summary>
        /// implements CheckReferenceName of the interface IExternFormulaEditor
        /// </summary>
        public bool CheckReferenceName(string referenceName)
        {
            // A supplied check function fully replaces the default rule below.
            if (CheckReferenceNameFunc != null)
            {
                return CheckReferenceNameFunc(referenceName);
            }

            // Default rule: "ref" in any case, then an integer, so "Ref12" passes and "ref" alone
            // or "refA" fails; int.TryParse also takes a sign or surrounding spaces, so "ref-1"
            // passes.
            if (!referenceName.StartsWith("ref", StringComparison.OrdinalIgnoreCase)) return false;
            string number = referenceName.Substring(3, referenceName.Length - 3);
            int value;
            if (!int.TryParse(number, out value)) return false;
            return true;
        }

        /// <summary>
        /// implements QuitApplication of the interface IExternFormulaEditor
        /// </summary>
        public void QuitApplication()
        {
            // Closing the form has to happen on the UI thread, so a call from another thread is
            // marshalled back and this method runs again there.
            if (_tabbedSkeleton.InvokeRequired)
            {
                _tabbedSkeleton.Invoke(new Action(QuitApplication));
                return;
            }

            // Closes whichever form hosts the skeleton; nothing happens when the skeleton is not
            // on a form.
            Form form = _tabbedSkeleton.FindForm();
            if (form != null)
            {
                form.Close();
            }
        }

        /// <summary>
        /// implements SetActiveTabPage of the interface IExternFormulaEditor
        /// </summary>
        public bool SetActiveTabPage(string name)
        {
            return _tabbedSkeleton.SetActiveTabPage(name);
        }

        public string GetActiveTabPage()
        {
            string groupName;
            var tabPage = _tabbedSkeleton.GetActiveTabPage(out groupName);
            if (tabPage != null)
            {
                // Pages in a group are named "group|title" so SetActiveTabPage can find them; an
                // empty string means no page is active.
                if (string.IsNullOrEmpty(groupName))
                {
                    return tabPage.Title;
                }
                else
                {
                    return groupName + "|" + tabPage.Title;
                }
            }
            return "";
        }
    }
}
