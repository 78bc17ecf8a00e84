using System;
using System.Collections.Generic;
using System.Drawing;
using OfficeOpenXml;
using OfficeOpenXml.Style.XmlAccess;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml.Drawing;

namespace Solrilor.ExcelOpenXML
{
    /// <summary>
    /// Helper providing easy to use functionality for working with Excel.  
    /// </summary>
    /// <remarks>The methods are based on information from <see href="https://support.microsoft.com/en-us/kb/287164"/></remarks>
    public class ExcelHelper
    {
        /// <summary>
        /// Only the extension is compared, lower-cased, so ".XLTX" is treated the same as ".xltx"
        /// when saving.
        /// </summary>
        public const string FileExtension_Xlsx = ".xlsx";
        public const string FileExtension_Xltx = ".xltx";

        /// <summary>
        /// Null until one of the Open methods runs; members that read it directly, such as
        /// WorksheetNames, CountSheets, CreateWorksheet and CloseExcel, need a workbook opened
        /// first.
        /// </summary>
        private ExcelPackage _package;
        /// <summary>
        /// Every cell, picture, size and header operation works on this sheet, and most of them
        /// return quietly (or return null or -1) while it is unset.
        /// </summary>
        private ExcelWorksheet _currentWorksheet;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExcelHelper()
        { }


        #region Properties
        /// <summary>
        /// returns the filepath 
        /// </summary>
        public string FilePath
        {
            get
            {
                // A package opened from a stream has no file, so the path is null, and SaveExcel
                // then returns without writing anything.
                if (_package == null || _package.File == null)
                    return null;
                return _package.File.FullName;
            }
        }

        /// <summary>
        /// Returns a list of the worksheetnames 
        /// </summary>
        public List<string> WorksheetNames
        {
            get
            {
                // A fresh list is built on each read, so callers can delete sheets while looping
                // over it, as ClearWorksheets does.
                List<string> sheetNames = new List<string>();
                foreach (var worksheed in _package.Workbook.Worksheets)
                {
                    sheetNames.Add(worksheed.Name);
                }
                return sheetNames;
            }
        }
        #endregion

        #region Open, Close, Create and Save

        /// <summary>
        /// Creates an empty excel document.  
        /// </summary>
        public void OpenEmptyExcelWorkbook()
        {
            // The stream is left with the package and is only released through CloseExcel.
            MemoryStream stream = new MemoryStream();
            _package = new ExcelPackage(stream);
            // Ensures the new package has at least one sheet and that a current worksheet is set.
            SelectFirstSheet();
        }


        /// <summary>
        /// Opens an existing excel document from a specified filepath
        /// </summary>
        public void OpenExcelWorkbook(string filepath)
        {
            FileInfo newFile = new FileInfo(filepath);
            _package = new ExcelPackage(newFile);
            SelectFirstSheet();
        }

        /// <summary>
        /// Opens an existing excel document from a stream
        /// </summary>
        public void OpenExcelWorkbook(Stream stream)
        {
            _package = new ExcelPackage(stream);
            SelectFirstSheet();
        }

        /// <summary>
        /// Opens an excel document for the specified filepath based on the document at tmpFilepath
        /// </summary>
        public void OpenExcelWorkbook(string filepath, string tmpFilepath)
        {
            // The second file serves as the template the package starts from, while the first is
            // the path it is bound to for SaveExcel.
            _package = new ExcelPackage(new FileInfo(filepath), new FileInfo(tmpFilepath));
            SelectFirstSheet();
        }
        

        /// <summary>
        /// Creates an worksheet in the Excel document
        /// </summary>
        /// <param name="name">Sheetname</param>
        /// <param name="templateWorksheetName">The worksheet to be used as template</param>
        /// <exception cref="System.ArgumentException">Template not found</exception>
        public void CreateWorksheet(string name, string templateWorksheetName = null)
        {
            // The existing sheet is matched case-sensitively, but the template is matched without
            // regard to case below, so "Data" and "data" are handled differently here.
            ExcelWorksheet ws = _package.Workbook.Worksheets.Where(w => w.Name.Equals(name)).FirstOrDefault();
            ExcelWorksheet template = null;
            if(!String.IsNullOrEmpty(templateWorksheetName))
            {
                foreach (ExcelWorksheet worksheet in _package.Workbook.Worksheets)
                {
                    if (worksheet.Name.Equals(templateWorksheetName, StringComparison.OrdinalIgnoreCase))
                    {
                        template = worksheet;
                        break;
                    }
                }
            }


            // An unknown template name fails before anything in the workbook is changed.
            if (!String.IsNullOrEmpty(templateWorksheetName) && template == null)
            {
                throw new ArgumentException("Worksheet template not found");
            }

            if (ws == null)
            {
                if (String.IsNullOrEmpty(templateWorksheetName))
                {
                    _package.Workbook.Worksheets.Add(name); //add empty worksheet if neither a worksheet nor a template is given
                }
                else
                {
                    _package.Workbook.Worksheets.Add(name, template); //use a template
                }
                    

            }
            else
            {
                // When the sheet already exists and there is no template, the call does nothing
                // and the sheet keeps its content.
                if (template != null)
                {
                    // EPPlus numbers sheets from one, so index + 1 is the position of the sheet
                    // after ws. The next sheet is remembered before the delete so the copy can be
                    // put back in the same place.
                    int index = ws.Index; //move new worksheet to old position
                    ExcelWorksheet nextSheet = null;
                    if(index + 1 <= _package.Workbook.Worksheets.Count)
                    {
                        nextSheet = _package.Workbook.Worksheets[index + 1];
                    }

                    _package.Workbook.Worksheets.Delete(ws);
                    // The copy is added at the end of the workbook. When the replaced sheet was
                    // last, nextSheet is null and leaving it at the end already restores its
                    // position.
                    ExcelWorksheet new_ws = _package.Workbook.Worksheets.Copy(templateWorksheetName, name);

                    if (nextSheet != null)
                    {
                        _package.Workbook.Worksheets.MoveBefore(new_ws.Name, nextSheet.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new Style-name
        /// </summary>
        /// <param name="name">The name of the style</param>
        /// <returns>Workbook style object</returns>
        public ExcelNamedStyleXml CreateNamedStyle(string name)
        {
            return _package.Workbook.Styles.CreateNamedStyle(name);
        }


        /// <summary>
        /// Clears all Worksheets
        /// </summary>
        public void ClearWorksheets()
        {
            // A snapshot of the names is taken first, because deleting while enumerating the live
            // collection would change it underneath the loop.
            List<string> sheetNames = WorksheetNames;
            foreach (string name in sheetNames)
            {
                _package.Workbook.Worksheets.Delete(name);
            }
        }


        private void SelectFirstSheet()
        {
            // A workbook with no sheets gets a "Sheet 1" added, so the current worksheet is never
            // null after an Open call.
            if (_package.Workbook.Worksheets.Count == 0)
                _package.Workbook.Worksheets.Add("Sheet 1");
            _currentWorksheet = _package.Workbook.Worksheets.First();
        }

        /// <summary>
        /// Selects a spesific sheet in the workbook
        /// </summary>
        /// <param name="Sheetname">Selects the sheet with the correct sheetname</param>
        public void SelectSheet(string Sheetname)
        {
            // The comparison ignores case. First() throws when no sheet has the name, and the
            // previous selection is then kept.
            _currentWorksheet = _package.Workbook.Worksheets.Where(s => s.Name.ToString().ToLower().Equals(Sheetname.ToLower())).First();
        }


        /// <summary>
        /// Selects a spesific sheet in the workbook
        /// </summary>
        /// <param name="index">The sheetindex to select (1 = first)</param>
        public void SelectSheet(int index)
        {
            // An index outside 1..Count leaves the current selection unchanged instead of
            // throwing.
            if (index > _package.Workbook.Worksheets.Count) return;
            if (index <= 0) return;
            _currentWorksheet = _package.Workbook.Worksheets[index];
        }


        /// <summary>
        /// Determines CellReference from searchkey
        /// </summary>
        /// <param name="searchKey">The pattern key to search for</param>
        /// <returns>Returns the cell reference where the pattern key is from</returns>
        public List<string> GetCellReferences(string cellRangeReference, string searchKey, bool onlyReturnFirstHit)
        {
            // The search key is used as a regular expression, not as literal text, so characters
            // such as "." or "(" keep their regex meaning.
            Regex regexSearchKey = new Regex(searchKey, RegexOptions.IgnoreCase);
            return GetCellReferences(cellRangeReference, regexSearchKey, onlyReturnFirstHit);
        }


        /// <summary>
        /// Determines CellReference from searchkey
        /// </summary>
        /// <param name="searchKey">The regex pattern key to search for</param>
        /// <returns>Returns the cell reference where the pattern key is from</returns>
        public List<string> GetCellReferences(string cellRangeReference, Regex searchKey, bool onlyReturnFirstHit)
        {
            List<SearchRange> list = GetCellReferences(cellRangeReference, new Regex[] { searchKey }, onlyReturnFirstHit);

            List<string> cellReferences = new List<string>();
            foreach(SearchRange searchRange in list)
            {
                cellReferences.Add(searchRange.CellReference);
            }

            return cellReferences;
        }


        private void AddSearchRange(List<SearchRange> cellReferenceList, Regex[] searchKeys, bool onlyReturnFirstHit)
        {
            // Only cells that hold content are visited, in the order the worksheet returns them.
            foreach (ExcelRangeBase row in _currentWorksheet.Cells)
            {
                AddSearchRange(row, cellReferenceList, searchKeys, onlyReturnFirstHit);
                if (cellReferenceList.Count > 0 && onlyReturnFirstHit)
                    break;
            }
        }

        private void AddSearchRange(string cellReference, List<SearchRange> cellReferenceList, Regex[] searchKeys, bool onlyReturnFirstHit)
        {
            OfficeOpenXml.ExcelRange cell = _currentWorksheet.Cells[cellReference];
            AddSearchRange(cell, cellReferenceList, searchKeys, onlyReturnFirstHit);
        }

        /// <summary>
        /// Cells that are empty have a null Value and are skipped, so they can never match, even a
        /// pattern that matches the empty string.
        /// </summary>
        private void AddSearchRange(ExcelRangeBase excelRange, List<SearchRange> cellReferenceList, Regex[] searchKeys, bool onlyReturnFirstHit)
        {
            if (excelRange == null || excelRange.Value == null)
                return;

            string cellReference = excelRange.Address;
            String value = excelRange.Value.ToString();

            foreach (Regex regexSearchKey in searchKeys)
            {
                Match match = regexSearchKey.Match(value);
                if (match.Success)
                {
                    // When a cell matches several keys, all the matches are collected on one
                    // SearchRange for that cell instead of adding duplicate entries.
                    SearchRange searchRange = cellReferenceList.Find(item => item.CellReference.Equals(cellReference, StringComparison.OrdinalIgnoreCase));
                    if (searchRange != null)
                    {
                        searchRange.Matches.Add(match);
                    }
                    else
                    {
                        searchRange = new SearchRange(match, cellReference);
                        cellReferenceList.Add(searchRange);
                    }
                    
                    // Stops after the first key that matches in this cell; the callers then stop
                    // scanning further cells.
                    if (onlyReturnFirstHit)
                        break;
                }
            }
        }

        /// <summary>
        /// Determines CellReference from searchkey
        /// </summary>
        /// <param name="searchKeys">A list of regex pattern keys to search for</param>
        /// <returns>Returns the cell reference where the pattern key is from</returns>
        public List<SearchRange> GetCellReferences(string cellRangeReference, Regex[] searchKeys, bool onlyReturnFirstHit)
        {
            // Returns null, not an empty list, when no sheet is selected; the string overload then
            // fails on the null list.
            if (_currentWorksheet == null) return null;

            List<SearchRange> cellReferenceList = new List<SearchRange>();

            // When no range is given, the whole used area of the sheet is searched.
            if (!String.IsNullOrEmpty(cellRangeReference))
            {
                
                // ExcelRange here is the parser in this namespace, not the EPPlus cell range type.
                ExcelRange cellRange = new ExcelRange(cellRangeReference);
                List<string> references = cellRange.GetCellReferences();
                for (int i = 0; i < references.Count; i++)
                {
                    AddSearchRange(references[i], cellReferenceList, searchKeys, onlyReturnFirstHit);

                    if (cellReferenceList.Count > 0 && onlyReturnFirstHit)
                    {
                        break;
                    }
                }
            }
            else
            {
                AddSearchRange(cellReferenceList, searchKeys, onlyReturnFirstHit);
            }

            return cellReferenceList;
        }

        /// <summary>
        /// Determines the value of the cell
        /// </summary>
        /// <param name="columnIdx">The column index of the cell (first = 1)</param>
        /// <param name="rowIdx">The row index of the cell (first = 1)</param>
        /// <returns>Returns the value of the cell</returns>
        public object GetCellValue(int columnIdx, int rowIdx)
        {
            if (_currentWorksheet == null) return null;
            return _currentWorksheet.Cells[rowIdx, columnIdx].Value;
        }

        /// <summary>
        /// Determines values of the cell
        /// </summary>
        /// <param name="CellReference">Cell reference (e.g B5 or A6:D8)</param>
        /// <returns>Returns the value of the referenced cell</returns>
        public object GetCellValue(string CellReference)
        {
            if (_currentWorksheet == null) return null;
            return _currentWorksheet.Cells[CellReference].Value;
        }


        /// <summary>
        /// Determines values of the cells
        /// </summary>
        /// <param name="CellRange">Cell reference to a range (e.g C4:D6) returns a matrix object[3][2]</param>
        /// <returns>Returns the values of the cells, numeric values as double, or null on error</returns>
        public object[,] GetCellValues(string CellRange)
        {
            if (_currentWorksheet == null) return null;
            try
            {
                ExcelRange range = new ExcelRange(CellRange);

                // RowWidth and ColumnWidth are used as the row and column counts. For example,
                // "C4:D6" gives a 3-by-2 array whose [0,0] entry is C4.
                object[,] values = new object[range.RowWidth, range.ColumnWidth];
                for (int row = 0; row < range.RowWidth; row++)
                {
                    for (int col = 0; col < range.ColumnWidth; col++)
                    {
                        object value = _currentWorksheet.Cells[row + range.FromCell.Row, col + range.FromCell.ColumnIndex].Value;
                        if (value != null)
                        {
                            double parsedValue;
                            // Any value whose text parses as a double, including numeric strings,
                            // is returned as a double. The parse uses the current culture, so the
                            // result can depend on the decimal separator. Empty cells stay null.
                            bool numeric = double.TryParse(value.ToString(), out parsedValue);
                            if (numeric)
                                values[row, col] = parsedValue;
                            else
                                values[row, col] = value;
                        }
                    }
                }
                return values;
            }
            catch (Exception) //Do not throw further
            {
                return null;
            }
        }

        /// <summary>
        /// Writes in the cell
        /// </summary>
        /// <param name="columnIdx">The column index of the cell(first = 1)</param>
        /// <param name="rowIdx">The row index of the cell (first = 1)</param>
        /// <param name="value">The value to write into the cell</param>
        public void SetCellValue(int columnIdx, int rowIdx, object value)
        {
            if (_currentWorksheet == null) return;
            _currentWorksheet.Cells[rowIdx, columnIdx].Value = value; ;
        }

        /// <summary>
        /// Writes the value in into the referenced cell
        /// </summary>
        /// <param name="CellReference">Cell Reference (e.g A5 or B3)</param>
        /// <param name="value">The value to write into the reference</param>
        public void SetCellValue(string CellReference, object value)
        {
            if (_currentWorksheet == null) return;
            _currentWorksheet.Cells[CellReference].Value = value;
        }


        /// <summary>
        /// Merges cells
        /// </summary>
        /// <param name="range">Merges the cells of the range</param>
        /// <param name="merge">True to merge, false to unmerge</param>
        public void MergeCells(ExcelRange range, bool merge)
        {
            if (_currentWorksheet == null) return;
            _currentWorksheet.Cells[range.ToString()].Merge = merge;
        }


        /// <summary>
        /// Writes in the cell
        /// </summary>
        /// <param name="CellRangeReference">Search in the range to write in the cell referenced by the search key, if the range is empty the whole worksheet will be searched</param>
        /// <param name="value">The value to write into the cell</param>
        public void SetCellValue(string CellRangeReference, string searchkey, object value)
        {
            if (_currentWorksheet == null) return;
            // The search key is compared to the whole cell text, ignoring case, and is not treated
            // as a regex. Every matching cell is overwritten, not just the first.
            if (!String.IsNullOrEmpty(CellRangeReference))
            {
                ExcelRange cellRange = new ExcelRange(CellRangeReference);
                List<string> references = cellRange.GetCellReferences();
                for (int i = 0; i < references.Count; i++)
                {
                    string cellReference = references[i];
                    if (_currentWorksheet.Cells[cellReference].Value != null && _currentWorksheet.Cells[cellReference].Value.ToString().ToLower().Equals(searchkey.ToString().ToLower()))
                    {
                        _currentWorksheet.Cells[cellReference].Value = value;
                    }
                }
            }
            else
            {
                foreach (var row in _currentWorksheet.Cells)
                {
                    if (row.Value != null && row.Value.ToString().ToLower().Equals(searchkey.ToString().ToLower()))
                    {
                        row.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Writes in the cell
        /// </summary>
        /// <param name="CellRangeReference">Search in the range to write in the cell referenced by the search key, if the range is empty the whole worksheet will be searched</param>
        /// <param name="value">The value to write into the cell</param>
        public void SetCellValues<T>(string CellRangeReference, string searchkey, T[] value)
        {
            if (_currentWorksheet == null) return;
            if (!String.IsNullOrEmpty(CellRangeReference))
            {
                ExcelRange cellRange = new ExcelRange(CellRangeReference);
                List<string> references = cellRange.GetCellReferences();
                for (int i = 0; i < references.Count; i++)
                {
                    string cellReference = references[i];
                    if (_currentWorksheet.Cells[cellReference].Value != null && _currentWorksheet.Cells[cellReference].Value.ToString().ToLower().Equals(searchkey.ToString().ToLower()))
                    {
                        // Writes the array starting at the matched cell, in the direction chosen
                        // by how that reference parses.
                        SetCellValues(cellReference, value);
                    }
                }
            }
            else
            {
                foreach (var row in _currentWorksheet.Cells)
                {
                    if (row.Value != null && row.Value.ToString().ToLower().Equals(searchkey.ToString().ToLower()))
                    {
                        SetCellValues(row.Address, value);
                    }
                }
            }
        }


        /// <summary>
        /// Writes the single dimension value array into the cells, starting with cell at row and columnidex, overwriting the values the are already present
        /// </summary>
        /// <param name="columnIdx">The start colunm index</param>
        /// <param name="rowIdx">The start row index</param>
        /// <param name="values">Each value in the single dimension array is a cells contens to be filled in</param>
        public void SetCellValues<T>(int columnIdx, int rowIdx, T[] values)
        {
            if (_currentWorksheet == null) return;
            string CellReference = GetCellReference(columnIdx, rowIdx);
            SetCellValues(CellReference, values);
        }

        /// <summary>
        /// Writes the single dimension value array into the cells referenced
        /// </summary>
        /// <param name="CellReference">Cell reference pointing to the start of the range (e.g B4)</param>
        /// <param name="values">Each value in the single dimension array is a cells contens to be filled in</param>
        public void SetCellValues<T>(string CellReference, T[] values)
        {
            if (_currentWorksheet == null) return;
            // Each NaN double is skipped, so the cell it would fill keeps its old value while the
            // later values still go to their own offsets.
            if (values.Length == 0) return;
            ExcelRange range = new ExcelRange(CellReference);

            int RowIdx = range.FromCell.Row;
            int ColumnIdx = range.FromCell.ColumnIndex;

            for (int i = 0; i < values.Length; i++)
            {
                object v = values[i];
                if(v is double && Double.IsNaN((double)v))
                    continue;
                
                // The values go across the row when the reference counts as a row selection, and
                // down the column otherwise.
                if (range.IsRowSelected)
                    _currentWorksheet.Cells[RowIdx, ColumnIdx + i].Value = v;
                else
                    _currentWorksheet.Cells[RowIdx + i, ColumnIdx].Value = v;
            }
        }



        /// <summary>
        /// Sets the format of the cell value (see: https://support.microsoft.com/en-us/kb/264372)
        /// </summary>
        /// <param name="columnIdx">The column index of the cell(first = 1)</param>
        /// <param name="rowIdx">The row index of the cell (first = 1)</param>
        /// <param name="numberFormat">The number format</param>
        public void SetCellNumberFormat(int columnIdx, int rowIdx, string numberFormat)
        {
            string cellReference = GetCellReference(columnIdx, rowIdx);
            SetCellNumberFormat(cellReference, numberFormat);
        }

        /// <summary>
        /// Sets the format of the cell value (see: https://support.microsoft.com/en-us/kb/264372)
        /// </summary>
        /// <param name="cellReference">The cell reference to the cell</param>
        /// <param name="numberFormat">The number format</param>
        public void SetCellNumberFormat(string cellReference, string numberFormat)
        {
            if (_currentWorksheet == null) return;
            _currentWorksheet.Cells[cellReference].Style.Numberformat.Format = numberFormat;
        }

        /// <summary>
        /// Creates a cell reference from the column and row index
        /// </summary>
        private string GetCellReference(int columnIdx, int rowIdx)
        {
            // For example, column 28 and row 5 give "AB5".
            return ExcelUtils.GetColumnName(columnIdx) + rowIdx.ToString();
        }

        #endregion

        #region Picture
        /// <summary>
        /// Inserts an image into the excel document
        /// </summary>
        /// <param name="startRowIndex">The rowindex to start the image</param>
        /// <param name="startColumnIndex">The columnindex to start the image</param>
        /// <param name="image">The image to insert</param>
        /// <param name="sizeFactor">Not used</param>
        public void InsertImage(int startRowIndex, int startColumnIndex, Image image, int sizeFactor, string name)
        {
            if (_currentWorksheet == null) return;
            // Picture names must be unique on the sheet, so a taken name gets a counter suffix.
            name = CheckPictureName(name);

            ExcelPicture excelImage = _currentWorksheet.Drawings.AddPicture(name, image);
            // The indexes given here are one-based, while SetPosition expects zero-based rows and
            // columns, hence the subtraction.
            excelImage.SetPosition(startRowIndex - 1, 0, startColumnIndex - 1, 0);
        }

        /// <summary>
        /// Insert image at specific position
        /// </summary>
        /// <param name="startRowIndex">Values are one-based</param>
        /// <param name="rowOffset">Pixels</param>
        /// <param name="startColumnIndex">Values are one-based</param>
        /// <param name="columnOffset">Pixels</param>
        /// <param name="image">The image to insert</param>
        /// <param name="name">The name of the image</param>
        public void InsertImage(int startRowIndex, int rowOffset, int startColumnIndex, int columnOffset, Image image, string name)
        {
            if (_currentWorksheet == null) return;
            name = CheckPictureName(name);

            ExcelPicture excelImage = _currentWorksheet.Drawings.AddPicture(name, image);
            excelImage.SetPosition(startRowIndex - 1, rowOffset, startColumnIndex - 1, columnOffset);
        }

        /// <summary>
        /// Insert image at specific position with specific size
        /// </summary>
        /// <param name="fromRow">Values are one-based</param>
        /// <param name="rowOffset">Pixels</param>
        /// <param name="fromCol">Values are one-based</param>
        /// <param name="columnOffset">Pixels</param>
        /// <param name="toRow">Values are one-based</param>
        /// <param name="toRowOff">Pixels</param>
        /// <param name="toCol">Values are one-based</param>
        /// <param name="toColOff">Pixels</param>
        /// <param name="image">The image to insert</param>
        public void InsertImage(int fromRow, int rowOffset, int fromCol, int columnOffset, int toRow, int toRowOff, int toCol, int toColOff, Image image, string name)
        {
            if (_currentWorksheet == null) return;
            name = CheckPictureName(name);

            ExcelPicture excelImage = _currentWorksheet.Drawings.AddPicture(name, image);
            // TwoCell anchoring makes the picture move and resize with the cells it spans.
            excelImage.EditAs = eEditAs.TwoCell; //Move and size with cells
            // Only the from-position is shifted to zero-based; toRow and toCol are passed on
            // unchanged, and all four offset arguments are ignored in favour of 0.
            excelImage.SetPosition(fromRow - 1, 0, fromCol - 1, 0, toRow, 0, toCol, 0);
        }

        private string CheckPictureName(string name)
        {
            if (_currentWorksheet == null) return name;
            bool changed;
            string nextName = name;
            int cnt = 1;
            // The loop repeats until no drawing has the candidate name. For example, if "Logo" and
            // "Logo 2" both exist, the result is "Logo 3".
            do
            {
                changed = false;
                for (int i = 0; i < _currentWorksheet.Drawings.Count; i++)
                {
                    if (_currentWorksheet.Drawings[i].Name.Equals(nextName))
                    {
                        cnt++;
                        nextName = name + " " + cnt.ToString();
                        changed = true;
                        break;
                    }
                }
            } while (changed);
            return nextName;
        }

        /// <summary>
        /// Width of one column in row range
        /// </summary>
        /// <param name="cellReference">Cell reference</param>
        /// <returns>width of cell in pixels</returns>
        public int GetCellWidth(string cellReference)
        {
            if (_currentWorksheet == null) return -1;
            ExcelRange range = new ExcelRange(cellReference);
            return GetCellWidth(range);
        }

        /// <summary>
        /// Width of range
        /// </summary>
        /// <param name="range">Cell range</param>
        /// <returns>width of cell in pixels</returns>
        public int GetCellWidth(ExcelRange range)
        {
            if (_currentWorksheet == null) return -1;
            int[] widths = null;
            if (range.IsRange)
            {
                // Each column is measured using the workbook's maximum font width, and the results
                // are summed.
                widths = _currentWorksheet.ColumnWidths((float)_currentWorksheet.Workbook.MaxFontWidth, range.FromCell.ColumnIndex, range.ToCell.ColumnIndex);
            }
            else
            {
                widths = _currentWorksheet.ColumnWidths((float)_currentWorksheet.Workbook.MaxFontWidth, range.FromCell.ColumnIndex, range.FromCell.ColumnIndex);
            }

            int width = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                width += widths[i];
            }
            return width;
        }


        /// <summary>
        /// Gets the cell-height in pixel for a cell reference or a cell range
        /// </summary>
        /// <param name="cellReference">The cell tor range for wich to get the cell height in pixels</param>
        /// <returns></returns>
        public int GetCellHeight(string cellReference)
        {
            if (_currentWorksheet == null) return -1;
            ExcelRange range = new ExcelRange(cellReference);
            return GetCellHeight(range);
        }

        /// <summary>
        /// Gets the cell-height in pixel for a cell range
        /// </summary>
        /// <param name="range">The cell range for wich to get the cell height in pixels</param>
        /// <returns></returns>
        public int GetCellHeight(ExcelRange range)
        {
            if (_currentWorksheet == null) return -1;
            double height = 0;
            if (range.IsRange)
            {
                for (int i = range.FromCell.Row; i <= range.ToCell.Row; i++)
                {
                    // The heights are summed in points and converted to pixels once at the end, so
                    // truncation happens only once.
                    height += _currentWorksheet.Row(i).Height;
                }
            }
            else
            {
                height = _currentWorksheet.Row(range.FromCell.Row).Height;
            }

            return RowHeight2Pixel(height);
        }

        public static Int32 RowHeight2Pixel(Double excelRowHeight)
        {
            // A pixel is 0.75 point. The result is truncated, not rounded, so 15 pt gives 20 px
            // and 14 pt gives 18 px.
            decimal excelColumnWidth = decimal.Truncate((Decimal)(excelRowHeight / 0.75));
            return Convert.ToInt32(excelColumnWidth);
        }

        public static int ColumnWidth2Pixel(ExcelWorksheet ws, double excelColumnWidth)
        {
            float normalDigitWidth = (float)ws.Workbook.MaxFontWidth;
            // With a digit width of 7: a width of 8.43 gives (2158.08 + 18) / 256 × 7 ≈ 59.5,
            // truncated to 59 px.
            float Pixels = (float)(Math.Truncate((((excelColumnWidth * 256) + Math.Truncate(128 / normalDigitWidth)) / 256) * normalDigitWidth));
            return (int)Pixels;
        }


        public static Double Pixel2RowHeight(Int32 pixels)
        {
            return pixels * 0.75;
        }

        public static double Pixel2ColumnWidth(ExcelWorksheet ws, Int32 pixels)
        {
            //See https://support.microsoft.com/en-us/kb/214123 for more information on the calculations

            Decimal normalDigitWidth = ws.Workbook.MaxFontWidth;
            // The pixel count minus 5 px of padding, divided by the digit width, gives a character
            // count, rounded to two decimals by adding 0.5 before truncating. With a digit width
            // of 7 and 64 px: 59/7 = 8.428…, which becomes 8.43.
            Decimal NumberOfCharactersInPixels = Decimal.Truncate(((pixels - 5) / normalDigitWidth) * 100 + new Decimal(5, 0, 0, false, 1)) / 100;
            // The 5 px of padding is added back and the result is truncated to 1/256 of a
            // character. For 8.43 × 7 + 5 = 64.01, dividing by 7 gives 9.1442…, which truncates to
            // 2340/256 = 9.140625.
            Decimal CellWidth = Decimal.Truncate((NumberOfCharactersInPixels * normalDigitWidth + 5) / normalDigitWidth * 256) / 256;

            return Convert.ToDouble(CellWidth);
        }

        /// <summary>
        /// Sets the width of the sheet's column
        /// </summary>
        /// <param name="colIdx">Column index of the cell whose width to be set (columns are 1-based)</param>
        /// <param name="widthInPixel">Width, in pixel, to be set</param>
        public void SetColumnWidth(int colIdx, int widthInPixel)
        {
            if (_currentWorksheet == null) return;
            ExcelColumn column = _currentWorksheet.Column(colIdx); //Column's are one-based
            column.Width = Pixel2ColumnWidth(_currentWorksheet, widthInPixel);
        }

        /// <summary>
        /// Sets the height of the sheet's row
        /// </summary>
        /// <param name="rowIdx">Row index of the cell whose height to be set (rows are 1-based)</param>
        /// <param name="heightInPixel">Height, in pixel, to be set</param>
        public void SetRowHeight(int rowIdx, int heightInPixel)
        {
            if (_currentWorksheet == null) return;
            ExcelRow row = _currentWorksheet.Row(rowIdx); //Row's are one-based
            row.Height = Pixel2RowHeight(heightInPixel);
        }

        #endregion

        #region Excel Modification
        /// <summary>
        /// Inserts empty cell rows
        /// </summary>
        /// <param name="startRow">The index of the first row to insert</param>
        /// <param name="count">Numbers of rows/count to insert</param>
        public void InsertRows(int startRow, int count)
        {
            if (_currentWorksheet == null) return;
            _currentWorksheet.InsertRow(startRow, count);
        }

        /// <summary>
        /// Replaces all headers matching RegularExpression in header with text
        /// </summary>
        public void ReplaceInHeaders(string pattern, string text)
        {
            if (_currentWorksheet == null) return;
            ExcelHeaderFooter hf = _currentWorksheet.HeaderFooter;
            // The different-first and different-odd-even flags are saved and put back afterwards.
            // Writing to the First and Even texts below could otherwise change them.
            bool diffFirst = hf.differentFirst;
            bool diffOddEven = hf.differentOddEven;

            SetHeaderOrFooterText(hf.FirstHeader, pattern, text);
            SetHeaderOrFooterText(hf.EvenHeader, pattern, text);
            SetHeaderOrFooterText(hf.OddHeader, pattern, text);

            hf.differentFirst = diffFirst;
            hf.differentOddEven = diffOddEven;
        }

        /// <summary>
        /// Replaces the header text at the alignment with text
        /// </summary>
        public void ReplaceInHeaders(int alignment, string text)
        {
            if (_currentWorksheet == null) return;
            ExcelHeaderFooter hf = _currentWorksheet.HeaderFooter;
            bool diffFirst = hf.differentFirst;
            bool diffOddEven = hf.differentOddEven;

            SetHeaderOrFooterText(hf.FirstHeader, alignment, text);
            SetHeaderOrFooterText(hf.EvenHeader, alignment, text);
            SetHeaderOrFooterText(hf.OddHeader, alignment, text);

            hf.differentFirst = diffFirst;
            hf.differentOddEven = diffOddEven;
        }

        /// <summary>
        /// Replaces all footers matching RegularExpression in footer with text
        /// </summary>
        public void ReplaceInFooters(string pattern, string text)
        {
            if (_currentWorksheet == null) return;
            ExcelHeaderFooter hf = _currentWorksheet.HeaderFooter;
            bool diffFirst = hf.differentFirst;
            bool diffOddEven = hf.differentOddEven;

            SetHeaderOrFooterText(hf.FirstFooter, pattern, text);
            SetHeaderOrFooterText(hf.EvenFooter, pattern, text);
            SetHeaderOrFooterText(hf.OddFooter, pattern, text);

            hf.differentFirst = diffFirst;
            hf.differentOddEven = diffOddEven;
        }

        /// <summary>
        /// Replaces the footer text at the alignment with text
        /// </summary>
        public void ReplaceInFooters(int alignment, string text)
        {
            if (_currentWorksheet == null) return;
            ExcelHeaderFooter hf = _currentWorksheet.HeaderFooter;
            bool diffFirst = hf.differentFirst;
            bool diffOddEven = hf.differentOddEven;

            SetHeaderOrFooterText(hf.FirstFooter, alignment, text);
            SetHeaderOrFooterText(hf.EvenFooter, alignment, text);
            SetHeaderOrFooterText(hf.OddFooter, alignment, text);

            hf.differentFirst = diffFirst;
            hf.differentOddEven = diffOddEven;
        }

        private void SetHeaderOrFooterText(ExcelHeaderFooterText hf, string pattern, string text)
        {
            if (hf == null)
                return;

            if (hf.LeftAlignedText != null)
                hf.LeftAlignedText = Regex.Replace(hf.LeftAlignedText, pattern, text, RegexOptions.IgnoreCase);
            if (hf.CenteredText != null)
                hf.CenteredText = Regex.Replace(hf.CenteredText, pattern, text, RegexOptions.IgnoreCase);
            if (hf.RightAlignedText != null)
                hf.RightAlignedText = Regex.Replace(hf.RightAlignedText, pattern, text, RegexOptions.IgnoreCase);
        }

        private void SetHeaderOrFooterText(ExcelHeaderFooterText hf, int alignment, string text)
        {
            if (hf == null)
                return;

            // 0 means left, 1 centre and 2 right; any other value changes nothing.
            if (alignment == 0)
                hf.LeftAlignedText = text;
            if (alignment == 1)
                hf.CenteredText = text;
            if (alignment == 2)
                hf.RightAlignedText = text;
        }

        /// <summary>
        /// Sets the format of the row
        /// </summary>
        /// <param name="rowIdx">The row index of the cell (first = 1)</param>
        /// <param name="format">The cell format index</param>
        public void SetRowFormat(int rowIdx, uint? format)
        {
            if (_currentWorksheet == null) return;
            ExcelRow row = _currentWorksheet.Row(rowIdx);
            if(format.HasValue)
                row.StyleID = (int)format.Value;
        }

        /// <summary>
        /// Sets the format of the cell
        /// </summary>
        /// <param name="columnIdx">The column index of the cell(first = 1)</param>
        /// <param name="rowIdx">The row index of the cell (first = 1)</param>
        /// <param name="format">The cell format index</param>
        public void SetCellFormat(int columnIdx, int rowIdx, uint? format)
        {
            if (_currentWorksheet == null) return;
            if (!format.HasValue) return;
            _currentWorksheet.Cells[rowIdx, columnIdx].StyleID = (int)format.Value;
        }

        /// <summary>
        /// Sets the Name of the style of the cells in a cell range
        /// </summary>
        /// <param name="cellReference">Range or cell reference</param>
        /// <param name="name">The style name</param>
        public void SetCellStyleName(string cellReference, string name)
        {
            if (_currentWorksheet == null) return;
            ExcelRange range = new ExcelRange(cellReference);
            SetCellStyleName(range, name);
        }

        /// <summary>
        /// Sets the Name of the style of the cells in a cell range
        /// </summary>
        /// <param name="range">Range or cell reference</param>
        /// <param name="name">The style name</param>
        public void SetCellStyleName(ExcelRange range, string name)
        {
            if (!range.ValidRange) return;
            // Assumes a worksheet is selected; unlike the string overload, this method does not
            // check for it.
            _currentWorksheet.Cells[range.ToString()].StyleName = name;
        }

        /// <summary>
        /// Sets the format of the first cell in a cell range
        /// </summary>
        /// <param name="cellReference">Range or cell reference</param>
        /// <param name="format">The cell format index</param>
        public void SetCellFormat(string cellReference, uint? format)
        {
            if (_currentWorksheet == null) return;
            if (!format.HasValue) return;
            ExcelRange range = new ExcelRange(cellReference);
            if (!range.ValidRange) return;
            // Only the top-left cell of a range is styled.
            _currentWorksheet.Cells[range.FromCell.Row, range.FromCell.ColumnIndex].StyleID = (int)format.Value;
        }

        /// <summary>
        /// Get the format number of the cell
        /// </summary>
        /// <param name="columnIdx">The column index of the cell(first = 1)</param>
        /// <param name="rowIdx">The row index of the cell (first = 1)</param>
        /// <returns>The format number of the cell, or null when no worksheet is selected</returns>
        public uint? GetCellFormat(int columnIdx, int rowIdx)
        {
            if (_currentWorksheet == null) return null;
            return (uint)_currentWorksheet.Cells[rowIdx, columnIdx].StyleID;
        }

        /// <summary>
        /// Get the format number of the first cell in a cell range
        /// </summary>
        /// <param name="CellReference">Range or cell reference</param>
        /// <returns>The format number of the cell, or null when no worksheet is selected or the reference is invalid</returns>
        public uint? GetCellFormat(string CellReference)
        {
            if (_currentWorksheet == null) return null;
            ExcelRange range = new ExcelRange(CellReference);
            if (!range.ValidRange) return null;
            return (uint)_currentWorksheet.Cells[range.FromCell.Row, range.FromCell.ColumnIndex].StyleID;
        }



        #endregion

        #region Close and Saving

        /// <summary>
        /// The Count of Sheets in the workbook
        /// </summary>
        public int CountSheets
        {
            get
            {
                return _package.Workbook.Worksheets.Count;
            }
        }


        /// <summary>
        /// Saves the Excel document into the same file as the document was read from 
        /// </summary>
        public void SaveExcel()
        {
            // Saves to the path the workbook was opened from; when there is no such path, nothing
            // is saved.
            SaveExcelAs(this.FilePath);
        }



        /// <summary>
        /// Saves the Excel document into the file
        /// </summary>
        /// <param name="filepath">The filepath of the save copy</param>
        /// <exception cref="System.ArgumentException">When trying to save into a template file</exception>
        public void SaveExcelAs(string filepath)
        {
            if (_currentWorksheet == null) return;
            if (String.IsNullOrEmpty(filepath))
                return;

            // Templates cannot be saved over; a file with no extension is allowed.
            if (Path.GetExtension(filepath).ToLower().Equals(FileExtension_Xltx))
            {
                throw new ArgumentException("Can not save into a template file");
            }

            FileInfo newFile = new FileInfo(filepath);
            _package.SaveAs(newFile);
        }

        /// <summary>
        /// Closes the Excel document
        /// </summary>
        public void CloseExcel()
        {
            // The helper cannot be used again after this until one of the Open methods runs.
            _package.Dispose();
        }


        #endregion
     }
}
