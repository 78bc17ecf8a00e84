// Stand-in for Excel's Worksheet, PageSetup, Shapes and Shape objects (Excel is a host program
// reached over COM and is not to be had here): cells, header and footer texts and pasted pictures
// are kept in memory until the workbook is saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A worksheet.</summary>
    public class Worksheet
    {
        /// <summary>Excel's default column width (8.43 characters) and row height, in points.</summary>
        internal const float ColumnWidthPoints = 48f, RowHeightPoints = 15f;

        internal const int MaxRows = 1048576, MaxColumns = 16384;

        private readonly Workbook _workbook;
        private string _name;

        internal Worksheet(Workbook workbook, string name)
        {
            _workbook = workbook;
            _name = name;
            Range = new SheetRange(this);
            Selection = new Range(this, 1, 1, 1, 1);
        }

        internal Dictionary<CellAddress, object> Cells_ { get; } = new Dictionary<CellAddress, object>();

        internal Range Selection { get; set; }

        /// <summary>The sheet's name; Excel refuses a duplicate, empty, too long or invalid one.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0
                    || _workbook.Worksheets.NameTaken(value, this))
                    throw new COMException("You typed an invalid name for a sheet or chart: '" + value + "'.");
                _name = value;
                _workbook.Changed = true;
            }
        }

        /// <summary>Cells by address: Range["A1"], Range["A1", "C3"] or Range["A1:C3"].</summary>
        public SheetRange Range { get; }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            return Range[Cell1, Cell2];
        }

        /// <summary>All cells of the sheet.</summary>
        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns);

        /// <summary>The smallest block holding every filled cell (A1 on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                if (Cells_.Count == 0)
                    return new Range(this, 1, 1, 1, 1);
                return new Range(this, Cells_.Keys.Min(k => k.Row), Cells_.Keys.Min(k => k.Column),
                    Cells_.Keys.Max(k => k.Row), Cells_.Keys.Max(k => k.Column));
            }
        }

        public PageSetup PageSetup { get; } = new PageSetup();

        public Shapes Shapes { get; } = new Shapes();

        /// <summary>Makes this the active sheet of its workbook.</summary>
        public void Select(object Replace = null)
        {
            _workbook.ActiveSheet = this;
        }

        /// <summary>Puts a copy of the sheet before Before or after After.</summary>
        public void Copy(object Before = null, object After = null)
        {
            var name = _name;
            for (int i = 2; _workbook.Worksheets.NameTaken(name, null); i++)
                name = _name.Length > 26 ? _name.Substring(0, 26) + " (" + i + ")" : _name + " (" + i + ")";
            var copy = new Worksheet(_workbook, name);
            foreach (var cell in Cells_)
                copy.Cells_[cell.Key] = cell.Value;
            foreach (var property in typeof(PageSetup).GetProperties())
                property.SetValue(copy.PageSetup, property.GetValue(PageSetup));
            foreach (Shape shape in Shapes)
                copy.Shapes.Add(new Shape(shape.Name, (Image)shape.Image.Clone(), shape.Left, shape.Top) { Width = shape.Width, Height = shape.Height });
            _workbook.Worksheets.Insert(copy, Before, After);
        }

        /// <summary>Pastes the picture on the clipboard at the selected cell.</summary>
        public void Paste(object Destination = null, object Link = null)
        {
            var data = Clipboard.GetDataObject();
            var image = data?.GetData(DataFormats.Bitmap) as Image;
            if (image == null)
                throw new COMException("Paste method of Worksheet class failed.");
            var target = Destination as Range ?? Selection;
            Shapes.Add(new Shape("Picture " + (Shapes.Count + 1), image,
                (target.Column - 1) * ColumnWidthPoints, (target.Row - 1) * RowHeightPoints));
            _workbook.Changed = true;
        }

        internal object GetCell(int row, int column)
        {
            Cells_.TryGetValue(new CellAddress(row, column), out var value);
            return value;
        }

        internal void SetCell(int row, int column, object value)
        {
            var address = new CellAddress(row, column);
            if (value == null || value is string s && s.Length == 0)
                Cells_.Remove(address);
            else
                Cells_[address] = value is string || value is bool || value is DateTime ? value : Convert.ToDouble(value);
            _workbook.Changed = true;
        }

        internal void Select(Range range)
        {
            Select();
            Selection = range;
        }
    }

    /// <summary>Row and column of a cell, both from 1.</summary>
    internal struct CellAddress : IEquatable<CellAddress>
    {
        public readonly int Row, Column;

        public CellAddress(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public bool Equals(CellAddress other) => Row == other.Row && Column == other.Column;

        public override bool Equals(object obj) => obj is CellAddress other && Equals(other);

        public override int GetHashCode() => Row * 16411 + Column;
    }

    /// <summary>The header and footer texts of a sheet.</summary>
    public class PageSetup
    {
        public string LeftHeader { get; set; } = "";
        public string CenterHeader { get; set; } = "";
        public string RightHeader { get; set; } = "";
        public string LeftFooter { get; set; } = "";
        public string CenterFooter { get; set; } = "";
        public string RightFooter { get; set; } = "";
    }

    /// <summary>The pictures on a sheet, indexed from 1.</summary>
    public class Shapes : IEnumerable
    {
        private readonly List<Shape> _shapes = new List<Shape>();

        public int Count => _shapes.Count;

        public Shape Item(object Index)
        {
            if (Index is string name)
                return _shapes.First(s => s.Name == name);
            return _shapes[Convert.ToInt32(Index) - 1];
        }

        public IEnumerator GetEnumerator()
        {
            return _shapes.GetEnumerator();
        }

        internal void Add(Shape shape)
        {
            _shapes.Add(shape);
        }
    }

    /// <summary>A picture on a sheet; position and size in points.</summary>
    public class Shape
    {
        private readonly float _originalWidth, _originalHeight;

        internal Shape(string name, Image image, float left, float top)
        {
            Name = name;
            Image = image;
            Left = left;
            Top = top;
            Width = _originalWidth = image.Width * 72f / image.HorizontalResolution;
            Height = _originalHeight = image.Height * 72f / image.VerticalResolution;
        }

        internal Image Image { get; }

        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>Scales the width by a factor of the original size (msoTrue) or of the current one.</summary>
        public void ScaleWidth(float Factor, Microsoft.Office.Core.MsoTriState RelativeToOriginalSize, object Scale = null)
        {
            Width = (RelativeToOriginalSize == Microsoft.Office.Core.MsoTriState.msoTrue ? _originalWidth : Width) * Factor;
        }

        /// <summary>Scales the height by a factor of the original size (msoTrue) or of the current one.</summary>
        public void ScaleHeight(float Factor, Microsoft.Office.Core.MsoTriState RelativeToOriginalSize, object Scale = null)
        {
            Height = (RelativeToOriginalSize == Microsoft.Office.Core.MsoTriState.msoTrue ? _originalHeight : Height) * Factor;
        }
    }
}
