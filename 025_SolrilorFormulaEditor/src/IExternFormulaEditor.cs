/*
 * Declares what the formula editor exposes to a host: an Updating event, its main Windows Forms
 * control, pushing variable values with units, reference lookup and name checks, quitting the
 * application, and selecting tab pages by name.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.FormulaEditor
{
    public interface IExternFormulaEditor
    {
        event EventHandler Updating;

        System.Windows.Forms.Control MainControl { get; }

        void UpdateVariable(string variable, object value, string unit);
        void UpdateAllDisplays();

        /// <summary>
        /// This is a property despite its Get prefix, and it yields a list of variable names.
        /// </summary>
        System.Collections.Generic.List<string> GetUpdateVariables { get; }
        Solrilor.HdfFiles.HdfFormatVersion HdfBlockFormat { get; }
        Solrilor.Interfaces.Application.IReferenceObject GetReference(string referenceName);
        System.Collections.Generic.List<Solrilor.Interfaces.Application.IReferenceObject> GetAllReferences();
        bool CheckReferenceName(string referenceName);
        void QuitApplication();

        bool SetActiveTabPage(string name);
        string GetActiveTabPage();
    }
}
