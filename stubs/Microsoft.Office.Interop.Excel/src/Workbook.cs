// Stand-in for Excel's Workbook and Sheets objects (Excel is a host program reached over COM and is
// not to be had here): sheets live in memory; Read and Write go through EPPlus (.xlsx).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A workbook.</summary>
    public class Workbook
    {
        private readonly Application _application;

        internal Workbook(Application application, string path, string name)
        {
            _application = application;
            Path = path;
            Name = name;
            Worksheets = new Sheets(this);
        }

        public Sheets Worksheets { get; }

        public string Name { get; private set; }

        /// <summary>The file it was opened from or last saved to; null for a new workbook.</summary>
        internal string Path { get; private set; }

        /// <summary>The path of the file, or the name of a new workbook.</summary>
        public string FullName => Path ?? Name;

        internal bool Changed { get; set; }

        internal Worksheet ActiveSheet { get; set; }

        /// <summary>Writes the workbook to a file (always as .xlsx) and takes that file as its own.</summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null,
            object Local = null)
        {
            var path = System.IO.Path.GetFullPath((string)Filename);
            Write(path);
            Path = path;
            Name = System.IO.Path.GetFileName(path);
        }

        /// <summary>Writes the workbook to its file; a new workbook goes to the current directory.</summary>
        public void Save()
        {
            SaveAs(Path ?? System.IO.Path.Combine(Environment.CurrentDirectory, Name + ".xlsx"));
        }

        /// <summary>Closes the workbook, saving it first when asked to.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (_application.RaiseBeforeClose(this))
                return;
            if (SaveChanges is bool save && save)
            {
                if (Filename is string file)
                    SaveAs(file);
                else
                    Save();
            }
            _application.Workbooks.Items.Remove(this);
            if (_application.ActiveWorkbook == this)
                _application.ActiveWorkbook = _application.Workbooks.Items.LastOrDefault();
        }

        internal void Read(string path)
        {
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                foreach (var source in package.Workbook.Worksheets)
                {
                    var sheet = Worksheets.Add(null, Worksheets.Count > 0 ? Worksheets[Worksheets.Count] : null);
                    sheet.Name = source.Name;
                    foreach (var cell in source.Cells)
                    {
                        if (cell.Value != null)
                            sheet.SetCell(cell.Start.Row, cell.Start.Column, cell.Value);
                    }
                    var header = source.HeaderFooter.OddHeader;
                    var footer = source.HeaderFooter.OddFooter;
                    sheet.PageSetup.LeftHeader = header.LeftAlignedText ?? "";
                    sheet.PageSetup.CenterHeader = header.CenteredText ?? "";
                    sheet.PageSetup.RightHeader = header.RightAlignedText ?? "";
                    sheet.PageSetup.LeftFooter = footer.LeftAlignedText ?? "";
                    sheet.PageSetup.CenterFooter = footer.CenteredText ?? "";
                    sheet.PageSetup.RightFooter = footer.RightAlignedText ?? "";
                }
            }
            Changed = false;
        }

        internal void Write(string path)
        {
            using (var package = new ExcelPackage())
            {
                foreach (Worksheet sheet in Worksheets)
                {
                    var target = package.Workbook.Worksheets.Add(sheet.Name);
                    foreach (var cell in sheet.Cells_)
                        target.Cells[cell.Key.Row, cell.Key.Column].Value = cell.Value;
                    var header = target.HeaderFooter.OddHeader;
                    var footer = target.HeaderFooter.OddFooter;
                    // EPPlus reads an empty section back wrongly, so only filled ones are written.
                    var page = sheet.PageSetup;
                    if (!string.IsNullOrEmpty(page.LeftHeader)) header.LeftAlignedText = page.LeftHeader;
                    if (!string.IsNullOrEmpty(page.CenterHeader)) header.CenteredText = page.CenterHeader;
                    if (!string.IsNullOrEmpty(page.RightHeader)) header.RightAlignedText = page.RightHeader;
                    if (!string.IsNullOrEmpty(page.LeftFooter)) footer.LeftAlignedText = page.LeftFooter;
                    if (!string.IsNullOrEmpty(page.CenterFooter)) footer.CenteredText = page.CenterFooter;
                    if (!string.IsNullOrEmpty(page.RightFooter)) footer.RightAlignedText = page.RightFooter;
                    foreach (Shape shape in sheet.Shapes)
                    {
                        var picture = target.Drawings.AddPicture(shape.Name, shape.Image);
                        int column = (int)(shape.Left / Worksheet.ColumnWidthPoints);
                        int row = (int)(shape.Top / Worksheet.RowHeightPoints);
                        picture.SetPosition(row, Pixels(shape.Top - row * Worksheet.RowHeightPoints),
                            column, Pixels(shape.Left - column * Worksheet.ColumnWidthPoints));
                        picture.SetSize(Pixels(shape.Width), Pixels(shape.Height));
                    }
                }
                if (package.Workbook.Worksheets.Count == 0)
                    package.Workbook.Worksheets.Add("Sheet1");
                var directory = System.IO.Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                package.SaveAs(new FileInfo(path));
            }
            Changed = false;
        }

        private static int Pixels(float points)
        {
            return (int)Math.Round(points * 96 / 72);
        }
    }

    /// <summary>The sheets of a workbook, indexed from 1 or by name.</summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => _sheets.Count;

        /// <summary>The sheet at a 1-based index or with a name (case-insensitive).</summary>
        [System.Runtime.CompilerServices.IndexerName("Sheet")]
        public Worksheet this[object Index] => get_Item(Index);

        public Worksheet get_Item(object Index)
        {
            if (Index is string name)
            {
                var sheet = _sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                if (sheet == null)
                    throw new COMException("Invalid index: there is no sheet named '" + name + "'.");
                return sheet;
            }
            int index = Convert.ToInt32(Index);
            if (index < 1 || index > _sheets.Count)
                throw new COMException("Invalid index " + index + ".");
            return _sheets[index - 1];
        }

        /// <summary>Adds an empty sheet before Before or after After, else before the active sheet; it becomes active.</summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int number = 1;
            while (_sheets.Any(s => string.Equals(s.Name, "Sheet" + number, StringComparison.OrdinalIgnoreCase)))
                number++;
            var sheet = new Worksheet(_workbook, "Sheet" + number);
            Insert(sheet, Before, After);
            return sheet;
        }

        public IEnumerator GetEnumerator()
        {
            return _sheets.GetEnumerator();
        }

        internal void Insert(Worksheet sheet, object before, object after)
        {
            int position;
            if (after is Worksheet a)
                position = _sheets.IndexOf(a) + 1;
            else if (before is Worksheet b)
                position = _sheets.IndexOf(b);
            else
                position = _workbook.ActiveSheet != null ? _sheets.IndexOf(_workbook.ActiveSheet) : _sheets.Count;
            _sheets.Insert(Math.Max(0, position), sheet);
            _workbook.ActiveSheet = sheet;
            _workbook.Changed = true;
        }

        internal bool NameTaken(string name, Worksheet except)
        {
            return _sheets.Any(s => s != except && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
