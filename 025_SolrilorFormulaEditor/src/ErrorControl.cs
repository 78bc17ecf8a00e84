using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Solrilor.Experiment;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Zeigt die während der aktiven Berechnung aufgetretenen Fehler an.
    /// </summary>
    public partial class ErrorControl : UserControl
    {
        // Verwaltungsklasse
        private FormulaEditorManager _manager;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="manager">Verwaltungsklasse.</param>
        public ErrorControl(FormulaEditorManager manager)
        {
            InitializeComponent();
            // The Main tab holds the error grid for errors without an id and must always stay
            // open, so its close button is hidden.
            tpMain.CloseButton.Visible = false;
            // Subscribes to static or singleton events; the matching unsubscribe in Dispose keeps
            // this control from being kept alive by them.
            FormulaCalculationManager.Instance.ErrorHappened += Instance_ErrorHappened;
            ExperimentHandle.ExperimentSetChanged += ExperimentHandle_ExperimentSetChanged;
            // Set last, after InitializeComponent, because the setter passes the manager on to
            // errorMain, which must already exist.
            Manager = manager;
        }

        /// <summary>
        /// Verwaltungsklasse.
        /// </summary>
        public FormulaEditorManager Manager
        {
            get { return _manager; }
            private set
            {
                _manager = value;
                errorMain.Manager = _manager;
            }
        }

        /// <summary>
        /// Errors can be raised off the UI thread, so the handler marshals itself onto the
        /// control's thread before touching the tabs.
        /// </summary>
        private void Instance_ErrorHappened(object sender, InterpreterError e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, InterpreterError>(Instance_ErrorHappened), sender, e);
            }
            else
            {
                // Uses the file name of the formula id as the tab title, so formulas in different
                // folders with the same file name share a title but still get separate tabs.
                AddError(e.FormulaId, System.IO.Path.GetFileName(e.FormulaId), e.DateTime, e.LineNr, e.Pos, e.Length, e.Text, e.SourcePath, e.AdditionalSourceDescription, true);
            }
        }

        /// <summary>
        /// Verarbeitet die Schließen-Aktion der Tab Pages.
        /// Beim Schließen wird entsprechend die TabPage entfernt.
        /// </summary>
        /// <param name="sender">Auslösendes Objekt.</param>
        /// <param name="e">Eventargs.</param>
        void tabPage_ClosePressed(object sender, TabPage.TabPageEvent e)
        {
            // The tab's Tag holds the id it was created with in AddErrorView.
            string id = e.TabPage.Tag.ToString();
            // Detaches the handler before removing the tab so the removed page no longer refers
            // back to this control.
            e.TabPage.ClosePressed -= tabPage_ClosePressed;
            RemoveErrorView(id);
        }

        /// <summary>
        /// Verarbeitet das Umschalten des Experimentpfades, da z.B. beim IO-Monitoring zwischen Standardexperiment und Monitoringexperiment umgeschaltet werden muss.
        /// </summary>
        /// <param name="sender">Auslösendes Objekt.</param>
        /// <param name="e">Eventargs.</param>
        private void ExperimentHandle_ExperimentSetChanged(object sender, ExperimentSetEventArgs e)
        {
            // Removes the tabs first, so clearing afterwards only empties the Main grid.
            RemoveAllViews();
            ClearAllErrors();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes the events attached in the constructor.
                FormulaCalculationManager.Instance.ErrorHappened -= Instance_ErrorHappened;
                ExperimentHandle.ExperimentSetChanged -= ExperimentHandle_ExperimentSetChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Löscht alle Fehler.
        /// </summary>
        public void ClearAllErrors()
        {
            foreach (ErrorDataGridView control in GetAllErrorControls())
            {
                // false also clears interpreter errors, so every grid is emptied completely.
                control.ClearErrorItems(false);
            }
        }

        /// <summary>
        /// Löscht die Fehler mit der angegebenen Id.
        /// </summary>
        /// <param name="id">Die zu löschende Id.</param>
        /// <param name="leaveInterpreterErrors">Gibt an ob die Fehler des Interpreters bestehen bleiben sollen.</param>
        public void ClearErrors(string id, bool leaveInterpreterErrors)
        {
            // A null or empty id resolves to the Main grid; an unknown id does nothing.
            ErrorDataGridView control = GetErrorControl(id);
            if (control != null)
            {
                control.ClearErrorItems(leaveInterpreterErrors);
            }
        }

        /// <summary>
        /// Fügt ein Fehler Objekt hinzu.
        /// </summary>
        /// <param name="id">Id die anzeigt welches Element des Editors den Fehler produziert hat (z.B. Dateiname).</param>
        /// <param name="tabText">Der Tab Text.</param>
        /// <param name="errDateTime">Zeitstempel.</param>
        /// <param name="errLine">Die Zeilennummer in der der Fehler auftrat.</param>
        /// <param name="errPos">Die Position in der Zeile ab welcher der Fehler auftrat.</param>
        /// <param name="errLen">Die Länge des Textes des Fehlers.</param>
        /// <param name="sourcePath">absoluter Dateipfad, in dem der Fehler auftrat.</param>
        /// <param name="additionalSourceDesc">Besondere Formatierung: indent1, indent2, bold</param>
        /// <param name="isInterpreterError">Gibt an ob es sich um einen Interpreterfehler handelt.</param>
        /// <param name="errText">Der Fehler Text.</param>
        public void AddError(string id, string tabText, DateTime errDateTime, int errLine, int errPos, int errLen, string errText, string sourcePath, string additionalSourceDesc, bool isInterpreterError)
        {
            // Creates the tab for this id if it does not exist yet, then adds the error to it.
            ErrorDataGridView control = AddErrorView(id, tabText);
            control.AddErrorItem(new ErrorItem(errDateTime, errLine, errPos, errLen, errText, sourcePath, additionalSourceDesc, isInterpreterError));
        }

        /// <summary>
        /// Fügt ein Fehlerobjekt hinzu.
        /// </summary>
        /// <param name="id">Id die anzeigt welches Element des Editors den Fehler produziert hat (z.B. Dateiname).</param>
        /// <param name="tabText">Der Text des Tabs welcher die Fehler anzeigt.</param>
        /// <param name="item">ErrorItem die einem Grid hinzugefügt wird.</param>
        public void AddError(string id, string tabText, ErrorItem item)
        {
            ErrorDataGridView control = AddErrorView(id, tabText);
            control.AddErrorItem(item);
        }

        /// <summary>
        /// Fügt einen neuen Tab für Fehleranzeige hinzu in dem auch das Control das die Fehleranzeige ausmacht kreiert
        /// wird.
        /// </summary>
        /// <param name="id">Id anhand der der Fehler zugeordnet werden kann.</param>
        /// <param name="tabText">Der Text des Tabs welcher die Fehler anzeigt.</param>
        /// <returns>Das erstellte Errorcontrol falls es bereits ein Fehlercontrol mit der entsprechende ID gibt
        ///          wird dies entsprechen geliefert.</returns>
        public ErrorDataGridView AddErrorView(string id, string tabText)
        {
            ErrorDataGridView control = GetErrorControl(id);

            // A new tab is created only for an unknown, non-empty id; an empty id always returns
            // errorMain, so no tab is added for it.
            if (control == null)
            {
                TabPage tpControl = new TabPage(tabText);
                tpControl.Tag = id;
                // Dynamic tabs can be closed; the handler removes them by their Tag.
                tpControl.ClosePressed += tabPage_ClosePressed;

                tabControl1.TabPages.Add(tpControl);
                control = new ErrorDataGridView();
                control.Dock = DockStyle.Fill;
                control.Id = id;
                control.Manager = Manager;

                tpControl.Controls.Add(control);
            }
            return control;
        }

        /// <summary>
        /// Entfernt alle Fehleranzeigeviews bis auf die Standardansicht für globale Fehler.
        /// </summary>
        public void RemoveAllViews()
        {
            // The first tab is Main and is always kept; tabs are removed from the end so the
            // remaining indices do not shift.
            while (tabControl1.TabPages.Count > 1)
            {
                int index = tabControl1.TabPages.Count - 1;
                TabPage tabPage = tabControl1.TabPages[index];
                tabControl1.TabPages.Remove(tabPage);
            }
        }

        /// <summary>
        /// Entfernt die Fehleranzeigeview (Tab und das Errorcontrol im Tab) mit der übergebenen ID.
        /// </summary>
        /// <param name="id">Id der Fehleranzeigeview die entfernt werden soll.</param>
        public void RemoveErrorView(string id)
        {
            // A null or empty id stands for the Main grid, which must never be removed.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            for (int i = 0; i < tabControl1.TabPages.Count; i++)
            {
                TabPage tabPage = tabControl1.TabPages[i];
                if (tabPage.Controls.Count > 0)
                {
                    ErrorDataGridView control = tabPage.Controls[0] as ErrorDataGridView;
                    // Only the first match is removed; the lookup relies on each id having at most
                    // one tab.
                    if (control != null && Utils.StringHelper.CompareString(id, control.Id))
                    {
                        tabControl1.TabPages.Remove(tabPage);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sucht ein Fehleranzeige-Control anhand der Id.
        /// </summary>
        /// <param name="id">Id anhand der das Control gefunden werden kann.</param>
        /// <returns>Control das die Fehler anzeigt bzw. <c>NULL</c> falls kein entsprechenden Control gefunden wurde.</returns>
        private ErrorDataGridView GetErrorControl(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return errorMain;
            }

            foreach (TabPage page in tabControl1.TabPages)
            {
                if (page.Controls.Count > 0)
                {
                    ErrorDataGridView control = page.Controls[0] as ErrorDataGridView;
                    // Ordinal, case-sensitive match, whereas RemoveErrorView compares ids through
                    // StringHelper.CompareString, so the two lookups may treat ids differently.
                    if (control != null && control.Id != null && control.Id.Equals(id))
                    {
                        return control;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gibt alle ErrorControls zurück.
        /// </summary>
        /// <returns>Alle Controls die Fehler anzeigen.</returns>
        private IEnumerable<ErrorDataGridView> GetAllErrorControls()
        {
            foreach (TabPage page in tabControl1.TabPages)
            {
                if (page.Controls.Count > 0)
                {
                    ErrorDataGridView control = page.Controls[0] as ErrorDataGridView;
                    if (control != null)
                    {
                        yield return control;
                    }
                }
            }
        }
    }
}
