// Stand-in for Excel's Application object (Excel is a host program reached over COM and is not to
// be had here): it holds workbooks in memory; Workbooks.Open reads and Workbook.SaveAs writes
// .xlsx files through EPPlus. As Excel would go on showing a visible workbook the code never
// saved, a visible application writes such new workbooks to <current directory>/<Book name>.xlsx
// when the process ends, so that what the code wrote can be seen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);

    /// <summary>The Excel application.</summary>
    public class Application
    {
        private bool _visible;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        /// <summary>Raised before a workbook closes; setting Cancel keeps it open.</summary>
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

        public Workbooks Workbooks { get; }

        /// <summary>The workbook last added, opened or activated; null when none is open.</summary>
        public Workbook ActiveWorkbook { get; internal set; }

        /// <summary>The sheets of the active workbook.</summary>
        public Sheets Worksheets => ActiveWorkbook?.Worksheets;

        public bool DisplayAlerts { get; set; } = true;

        /// <summary>The text of the status bar (Excel's: a string, or false for its own text).</summary>
        public object StatusBar { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value && !_visible)
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => KeepUnsavedWorkbooks();
                _visible = value;
            }
        }

        /// <summary>Closes all workbooks without saving and ends the application.</summary>
        public void Quit()
        {
            foreach (var workbook in new List<Workbook>(Workbooks.Items))
                workbook.Close(false);
        }

        internal bool RaiseBeforeClose(Workbook workbook)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(workbook, ref cancel);
            return cancel;
        }

        private void KeepUnsavedWorkbooks()
        {
            if (!_visible)
                return;
            foreach (var workbook in Workbooks.Items)
            {
                if (workbook.Path == null && workbook.Changed)
                {
                    var file = System.IO.Path.Combine(Environment.CurrentDirectory, workbook.Name + ".xlsx");
                    workbook.Write(file);
                    Console.Error.WriteLine("Excel stand-in: workbook " + workbook.Name + " kept as " + file);
                }
            }
        }
    }

    /// <summary>The open workbooks of an application.</summary>
    public class Workbooks : IEnumerable
    {
        private readonly Application _application;
        private int _newBooks;

        internal Workbooks(Application application)
        {
            _application = application;
        }

        internal List<Workbook> Items { get; } = new List<Workbook>();

        public int Count => Items.Count;

        /// <summary>Adds a new workbook with one empty sheet.</summary>
        public Workbook Add(object Template = null)
        {
            var workbook = new Workbook(_application, null, "Book" + ++_newBooks);
            workbook.Worksheets.Add();
            workbook.Changed = false;
            return Activate(workbook);
        }

        /// <summary>Opens an .xlsx file; only the file name counts, the other arguments are Excel's options.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var path = System.IO.Path.GetFullPath(Filename);
            if (!File.Exists(path))
                throw new System.Runtime.InteropServices.COMException("'" + Filename + "' could not be found.");
            var workbook = new Workbook(_application, path, System.IO.Path.GetFileName(path));
            workbook.Read(path);
            return Activate(workbook);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        private Workbook Activate(Workbook workbook)
        {
            Items.Add(workbook);
            _application.ActiveWorkbook = workbook;
            return workbook;
        }
    }
}
