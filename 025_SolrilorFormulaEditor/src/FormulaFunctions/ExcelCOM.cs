/*
 * Keeps static, process-wide registries that map a caller-chosen key to an Excel interop
 * Application, a Workbook and a selected Worksheet, plus helpers that act on those objects. The
 * Add methods store keys lower-cased and replace any entry with the same key, and the key-based
 * Find methods compare case-insensitively, so each key names at most one entry per list when
 * entries come through the Add methods. The application must be registered first, because
 * SelectDefaultSheet and ExcelSearchCellReference resolve it by key and throw when it is missing.
 * When a workbook closes, the before-close handler finds every key that points at that workbook's
 * full path and passes each one to RemoveExcelObjects. The remaining helpers edit page headers and
 * footers, pick shapes, load images, search cell values and number output file paths that contain
 * '#'.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Windows;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Drawing;
using System.IO;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Mathematic;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    

    public partial class ExcelCOM
    {
        
        #region Properties
        
        /// <summary>
        /// Lock held by the workbook-close handler while it removes registry entries.
        /// </summary>
        static object LockObject = new object();
        
        /// <summary>
        /// File paths already numbered by IncrementFilePath; a path's presence here switches that
        /// method from first-time numbering to reusing the stored counter, and RemoveFileInstance
        /// takes it out again.
        /// </summary>
        static List<string> _FileInstances = new List<string>();
        
        static CultureInfo _currentCulture = null;

        /// <summary>
        /// Process-wide culture setting; it stays null until a caller assigns it.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return _currentCulture; }
            set { _currentCulture = value; }
        }

        /// <summary>
        /// Application registry held as a List of pairs rather than a dictionary, so each lookup is
        /// a linear List.Find scan and case folding comes from lower-casing both sides.
        /// </summary>
        static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>> _appList = new List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>>();
        
        public static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>> AppList
        {
            get { return _appList; }
            set { _appList = value; }
        }
        
        /// <summary>
        /// Workbook registry under the same keys as the application registry; several keys may
        /// point at one workbook, and FindWorkbooks collects all of them by full path.
        /// </summary>
        static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>> _workbooklist = new List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>>();
        
        public static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>> Workbooklist
        {
            get { return _workbooklist; }
            set { _workbooklist = value; }
        }
        
        /// <summary>
        /// Worksheet currently selected for each key; SelectDefaultSheet fills it and
        /// ExcelSearchCellReference reads it.
        /// </summary>
        static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet>> _selectedWorksheet = new List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet>>();
        
        public static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet>> SelectedWorksheet
        {
            get { return _selectedWorksheet; }
            set { _selectedWorksheet = value; }
        }
        
        #endregion

        #region Helper functions

        /// <summary>
        /// Matches the Excel WorkbookBeforeClose event signature; Cancel is never set, so the close
        /// always goes ahead.
        /// </summary>
        private static void excelApp_WorkbookBeforeClose(Microsoft.Office.Interop.Excel.Workbook Wb, ref bool Cancel)
        {
            lock (LockObject)   // Cleanup iff still in the list
            {
                try
                {
                    // Switches this thread to en-US before the calls into Excel; the change stays
                    // on the thread after the handler returns.
                    if (!Thread.CurrentThread.CurrentCulture.Name.Equals("en-US"))
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                    // Entries are matched by workbook FullName, ignoring case, so every key
                    // registered for the closing file is found. FindAll returns a new list, so
                    // removing registry entries inside the loop does not disturb this enumeration.
                    List<KeyValuePair<string, Workbook>> wblist = FindWorkbooks(Wb);
                    
                    string key = null;
                    
                    foreach (KeyValuePair<string, Workbook> wb in wblist)
                    {
                        key = wb.Key;
                        
                        // Each key goes to RemoveExcelObjects with false; an exception for any key
                        // ends the loop and is swallowed by the empty catch, leaving the later
                        // keys untouched.
                        RemoveExcelObjects(key, false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        
        #endregion
        
        #region CRUD Applist

        public static KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> AddApplication(string key, Microsoft.Office.Interop.Excel.Application app)
        {
            // A null or empty key, or a null app, returns the default pair, whose Key and Value
            // are both null, so callers can test the returned Key.
            if (string.IsNullOrEmpty(key))
                return default(KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>);
            
            if (app == null)
                return default(KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>);
            
            // For an existing key, the old pair is located again and removed before the new one is
            // added, keeping one entry per key regardless of case. Example: with "book1"
            // registered, AddApplication("Book1", app2) removes it and adds ("book1", app2).
            Microsoft.Office.Interop.Excel.Application excelApp = FindApplication(key);
            
            if (excelApp != null)
            {
                KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> appP = AppList.Find(
                    delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> item)
                    {
                        return item.Key.ToLower().Equals(key.ToLower());
                    }
                );
                
                AppList.Remove(appP);
            }
            
            // The stored and returned key is the lower-cased form, not the caller's spelling.
            KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> acp = new KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>(key.ToLower(), app);
            AppList.Add(acp);
            
            return acp;
        }
        
        /// <summary>
        /// Same replace-then-add rule as AddApplication, but a null or empty key or a null workbook
        /// is ignored and nothing is returned.
        /// </summary>
        public static void AddWorkbook(string key, Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            if (string.IsNullOrEmpty(key))
                return;
            
            if (workbook == null)
                return;
            
            Microsoft.Office.Interop.Excel.Workbook wb = FindWorkbook(key);
            
            if (wb != null)
            {
                KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> wbP = Workbooklist.Find(
                    delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> item)
                    {
                        return item.Key.ToLower().Equals(key.ToLower());
                    }
                );
                
                Workbooklist.Remove(wbP);
            }
            
            Workbooklist.Add(new KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>(key.ToLower(), workbook));
        }
        
        /// <summary>
        /// Same rule for the selected sheet; a second call with the same key replaces the earlier
        /// selection.
        /// </summary>
        public static void AddWorksheet(string key, Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            if (string.IsNullOrEmpty(key))
                return;
            
            if (worksheet == null)
                return;
            
            Microsoft.Office.Interop.Excel.Worksheet sheet = FindWorksheet(key);
            
            if (sheet != null)
            {
                KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet> shP = SelectedWorksheet.Find(
                    delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet> item)
                    {
                        return item.Key.ToLower().Equals(key.ToLower());
                    }
                );
                
                SelectedWorksheet.Remove(shP);
            }
            
            SelectedWorksheet.Add(new KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet>(key.ToLower(), worksheet));
        }
        
        /// <summary>
        /// List.Find returns default(KeyValuePair) when nothing matches; its null Key is what the
        /// IsNullOrEmpty check catches, turning a miss into null.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Application FindApplication(string key)
        {
            KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> accessApp = AppList.Find(
                delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> item)
                {
                    return item.Key.ToLower().Equals(key.ToLower());
                }
            );
            
            if (string.IsNullOrEmpty(accessApp.Key))
                return null;

            return accessApp.Value;
        }

        /// <summary>
        /// Same miss-to-null rule as FindApplication, applied to workbooks.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Workbook FindWorkbook(string key)
        {
            KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> wb = Workbooklist.Find(
                delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> item)
                {
                    return item.Key.ToLower().Equals(key.ToLower());
                }
            );
            
            if (string.IsNullOrEmpty(wb.Key))
                return null;
            
            return wb.Value;
        }

        /// <summary>
        /// Compares the full paths of the workbooks instead of keys and returns every matching
        /// entry, or an empty list when none match.
        /// </summary>
        public static List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>> FindWorkbooks(Microsoft.Office.Interop.Excel.Workbook wb)
        {
            List<KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>> wblist = Workbooklist.FindAll(
                delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> item)
                {
                    return item.Value.FullName.ToLower().Equals(wb.FullName.ToLower());
                }
            );
            return wblist;
        }
        
        /// <summary>
        /// Returns the sheet last recorded for the key, or null on a miss.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Worksheet FindWorksheet(string key)
        {
            KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet> sh = SelectedWorksheet.Find(
                delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet> item)
                {
                    return item.Key.ToLower().Equals(key.ToLower());
                }
            );
            
            if (string.IsNullOrEmpty(sh.Key))
                return null;
            
            return sh.Value;
        }
        
        #endregion
        
        #region Excel Methods

        /// <summary>
        /// Selects the application's first worksheet, index 1 because Excel collections are
        /// 1-based, and records it as the selected sheet for the key, replacing any earlier
        /// selection.
        /// </summary>
        public static void SelectDefaultSheet(string key)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = FindApplication(key);
            
            // ExcelApplicationNotFound always throws, so excelApp is non-null past this check.
            if (excelApp == null)
                ExcelApplicationNotFound();
            
            Microsoft.Office.Interop.Excel.Worksheet worksheet = excelApp.Worksheets.get_Item(1);

            worksheet.Select(Type.Missing);

            AddWorksheet(key, worksheet);
        }

        /// <summary>
        /// Always throws ArgumentException with the resource message, which lets callers use it as
        /// a guard that never returns.
        /// </summary>
        public static void ExcelApplicationNotFound()
        {
            throw new ArgumentException(Solrilor.FormulaEditor.FormulaEditor.ExcelAppNotFound);
        }
        
        /// <summary>
        /// Copies an array whose lower bounds are 1, such as one read from an Excel Range, into a
        /// new 0-based array of the same size. Example: a 2x3 input indexed [1..2,1..3] gives an
        /// output indexed [0..1,0..2], with data[1,1] at [0,0]. The input must start at index 1 in
        /// both dimensions, since the loops read up to GetLength inclusive.
        /// </summary>
        public static object[,] ConvertMultidimensionalArrayToZeroBase(object[,] data)
        {
            object[,] tempData = new object[data.GetLength(0), data.GetLength(1)];

            for (int i = 1; i < data.GetLength(0) + 1; i++)
            {
                for (int j = 1; j < data.GetLength(1) + 1; j++)
                {
                    tempData[i - 1, j - 1] = data[i, j];
                }
            }

            return tempData;
        }

        /// <summary>
        /// Searches the worksheet selected for the key and returns A1-style references of cells
        /// whose whole value equals searchKey. A missing application throws, while a missing
        /// selected sheet gives an empty list. Because ExcelFindNext yields lazily,
        /// ReturnOnlyFirstHit stops before any FindNext call is made.
        /// </summary>
        public static List<string> ExcelSearchCellReference(string excelAppRefKey, Solrilor.ExcelOpenXML.ExcelRange range, string searchKey, bool ReturnOnlyFirstHit)
        {
            List<string> references = new List<string>();
            
            Microsoft.Office.Interop.Excel.Application excelApp = FindApplication(excelAppRefKey);
            
            if (excelApp != null)
            {
                Microsoft.Office.Interop.Excel.Worksheet worksheet = FindWorksheet(excelAppRefKey);
                
                if (worksheet != null)
                {
                    foreach (Microsoft.Office.Interop.Excel.Range r in ExcelFindNext(worksheet, range, searchKey))
                    {
                        references.Add(GetCellReference(r.Column, r.Row));
                        
                        if (ReturnOnlyFirstHit)
                            break;
                    }
                }
            }
            else
                ExcelApplicationNotFound();
            
            return references;
        }
        
        /// <summary>
        /// Column name from ExcelUtils.GetColumnName followed by the 1-based row number.
        /// </summary>
        private static string GetCellReference(int columnIdx, int rowIdx)
        {
            return Solrilor.ExcelOpenXML.ExcelUtils.GetColumnName(columnIdx) + rowIdx.ToString();
        }
        
        /// <summary>
        /// A string naming an existing file is loaded as an image after an extension check; any
        /// other string is treated as a window identifier and snapshotted at the given size. The
        /// returned Image belongs to the caller, and Image.FromFile keeps the file open until that
        /// image is disposed.
        /// </summary>
        public static Image GetImage(string pictureFilepathOrWindow, int width, int height, IExternDisplayElements ExternDisplayElements)
        {
            bool isFilepath = System.IO.File.Exists(pictureFilepathOrWindow);
            Image img = null;

            if (!isFilepath)
            {
                img = ExternDisplayElements.TakeSnapshot(pictureFilepathOrWindow, width, height);

                if (img == null)
                    throw new ArgumentException(Solrilor.FormulaEditor.FormulaEditor.WindowNotFound);
            }
            else
            {
                if (!FileHelper.CheckOnExtensions(pictureFilepathOrWindow, new string[] { ".bmp", ".jpg", ".jpeg", ".png", ".emf" }))
                    throw new ArgumentException("Not supported filetype: Bmp, png, jpg/jpeg and emf only");
                
                img = Image.FromFile(pictureFilepathOrWindow);
            }

            return img;
        }

        public static Microsoft.Office.Interop.Excel.Shape GetFirstShape(Microsoft.Office.Interop.Excel.Worksheet ws)
        {
            // Shapes are 1-based; an empty collection returns null instead of failing on Item(1).
            if (ws.Shapes.Count == 0)
                return null;
            
            return ws.Shapes.Item(1);
        }
        
        /// <summary>
        /// Returns the first shape, in collection order, whose name is not in list, so passing the
        /// names already handled picks the next new one. Returns null when every shape's name is
        /// listed or the sheet has no shapes.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Shape GetShape(Microsoft.Office.Interop.Excel.Worksheet ws, List<string> list)
        {
            for (int i = 1; i < ws.Shapes.Count + 1; ++i)
            {
                Microsoft.Office.Interop.Excel.Shape sh = ws.Shapes.Item(i);
                
                if (!list.Contains(sh.Name))
                    return sh;
            }
            
            return null;
        }

        public static void WriteExcelArray<T>(Microsoft.Office.Interop.Excel.Worksheet sheet, string CellName, bool IsColumnSelected, T[] array)
        {
            Microsoft.Office.Interop.Excel.Range range = null;
            
            {
                // The cell name is resolved to a Range here, and writing is left to the Range
                // overload of WriteExcelArray.
                range = sheet.get_Range(CellName);
            }
            
            WriteExcelArray<T>(sheet, range, IsColumnSelected, array);
        }

        /// <summary>
        /// The application entry decides: if no application has keyOrig, nothing is renamed. The
        /// new keys are added as given, not lower-cased. If a workbook is missing for keyOrig, no
        /// workbook pair is added. If a sheet is missing for keyOrig, its default pair is removed
        /// as a no-op and a pair with a null value is added.
        /// </summary>
        public static void RenameExcelKeys(string keyOrig, string keyNew)
        {
            // Renaming goes through the application entry; the workbook and sheet entries are
            // moved only when this entry exists.
            KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> accessApp = AppList.Find(
                delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Application> item)
                {
                    return item.Key.ToLower().Equals(keyOrig.ToLower());
                }
            );

            if (!string.IsNullOrEmpty(accessApp.Key))
            {
                Microsoft.Office.Interop.Excel.Application app = accessApp.Value;

                // Remove compares pairs by value, so it deletes the exact pair found above. The
                // new key keeps the caller's casing, yet later lookups still match because every
                // key-based Find lower-cases both sides.
                AppList.Remove(accessApp);
                AppList.Add(new KeyValuePair<string, Microsoft.Office.Interop.Excel.Application>(keyNew, app));
                
                KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> wb = Workbooklist.Find(
                    delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook> item)
                    {
                        return item.Key.ToLower().Equals(keyOrig.ToLower());
                    }
                );
                
                Microsoft.Office.Interop.Excel.Workbook wbval = wb.Value;
                
                Workbooklist.Remove(wb);
                if (!string.IsNullOrEmpty(wb.Key))
                    Workbooklist.Add(new KeyValuePair<string, Microsoft.Office.Interop.Excel.Workbook>(keyNew, wbval));
                
                KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet> sh = SelectedWorksheet.Find(
                    delegate(KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet> item)
                    {
                        return item.Key.ToLower().Equals(keyOrig.ToLower());
                    }
                );
                
                Microsoft.Office.Interop.Excel.Worksheet shVal = sh.Value;
                
                SelectedWorksheet.Remove(sh);
                SelectedWorksheet.Add(new KeyValuePair<string, Microsoft.Office.Interop.Excel.Worksheet>(keyNew, shVal));
            }
        }
        
        #endregion

        #region Word methods

        /// <summary>
        /// Runs a case-insensitive regex replace on each non-null header section. Example: a left
        /// header "Report {name}" with pattern \{NAME\} and text "Q1" becomes "Report Q1". Because
        /// text is used as a regex replacement string, a '$' in it is read as a substitution token.
        /// </summary>
        public static void SetHeaderText(Microsoft.Office.Interop.Excel.Worksheet sheet, string pattern, string text)
        {
            if (sheet == null)
                return;
            
            if (sheet.PageSetup.LeftHeader != null)
                sheet.PageSetup.LeftHeader = Regex.Replace(sheet.PageSetup.LeftHeader, pattern, text, RegexOptions.IgnoreCase);
            if (sheet.PageSetup.CenterHeader != null)
                sheet.PageSetup.CenterHeader = Regex.Replace(sheet.PageSetup.CenterHeader, pattern, text, RegexOptions.IgnoreCase);
            if (sheet.PageSetup.RightHeader != null)
                sheet.PageSetup.RightHeader = Regex.Replace(sheet.PageSetup.RightHeader, pattern, text, RegexOptions.IgnoreCase);
        }
        
        public static void SetHeaderText(Microsoft.Office.Interop.Excel.Worksheet sheet, int alignment, string text)
        {
            // Overwrites a whole header section, with no pattern matching; an alignment other than
            // 0, 1 or 2 changes nothing.
            if (sheet == null)
                return;
            
            // Left
            if (alignment == 0)
                sheet.PageSetup.LeftHeader = text;
            // Center
            if (alignment == 1)
                sheet.PageSetup.CenterHeader = text;
            // Right
            if (alignment == 2)
                sheet.PageSetup.RightHeader = text;
        }
        
        /// <summary>
        /// Footer counterpart of the pattern-based SetHeaderText, with the same case-insensitive
        /// replace on each non-null section.
        /// </summary>
        public static void SetFooterText(Microsoft.Office.Interop.Excel.Worksheet sheet, string pattern, string text)
        {
            if (sheet == null)
                return;
            
            if (sheet.PageSetup.LeftFooter != null)
                sheet.PageSetup.LeftFooter = Regex.Replace(sheet.PageSetup.LeftFooter, pattern, text, RegexOptions.IgnoreCase);
            if (sheet.PageSetup.CenterFooter != null)
                sheet.PageSetup.CenterFooter = Regex.Replace(sheet.PageSetup.CenterFooter, pattern, text, RegexOptions.IgnoreCase);
            if (sheet.PageSetup.RightFooter != null)
                sheet.PageSetup.RightFooter = Regex.Replace(sheet.PageSetup.RightFooter, pattern, text, RegexOptions.IgnoreCase);
        }
        
        /// <summary>
        /// Footer counterpart of the alignment-based SetHeaderText: 0, 1 or 2 select left, center
        /// or right, and any other value does nothing.
        /// </summary>
        public static void SetFooterText(Microsoft.Office.Interop.Excel.Worksheet sheet, int alignment, string text)
        {
            if (sheet == null)
                return;
            
            if (alignment == 0)
                sheet.PageSetup.LeftFooter = text;
            if (alignment == 1)
                sheet.PageSetup.CenterFooter = text;
            if (alignment == 2)
                sheet.PageSetup.RightFooter = text;
        }
        
        /// <param name="incrementFileList">contains actually one entry, which is the key filepath and the last integer value in the value member</param>
        /// <returns>incremented filepath</returns>
        public static string IncrementFilePath(string filepath, Dictionary<string, int>incrementFileList, bool create)
        {
            // A path without '#' needs no numbering and is returned unchanged.
            if (!filepath.Contains('#'))
                return filepath;
            
            // For a path seen before, FileHelper.GetInitialFileNameIncrement is called with the
            // list, then every '#' is replaced by the value stored for the path, formatted with at
            // least three digits. Example: 7 turns "plot#.png" into "plot007.png", and 1234 gives
            // "plot1234.png".
            if (_FileInstances.Contains(filepath))
            {
                FileHelper.GetInitialFileNameIncrement(filepath, incrementFileList);
                
                return filepath.Replace("#", incrementFileList[filepath].ToString("000"));
            }

            // On first sight the path is recorded, so later calls take the branch above, and the
            // numbering itself comes from FileHelper.IncrementFileName.
            _FileInstances.Add(filepath);
            return FileHelper.IncrementFileName(filepath, incrementFileList);
        }

        public static void RemoveFileInstance(string filepath)
        {
            // After removal, the next IncrementFilePath call for this path takes the first-time
            // branch again; removing a path that is not listed does nothing.
            _FileInstances.Remove(filepath);
        }
        
        #endregion

        #region Iterator methods

        /// <summary>
        /// Lazy iterator over cells in the sheet's used range whose value matches searchKey as a
        /// whole cell, ignoring case, searched column by column. Nothing is sent to Excel until
        /// enumeration starts.
        /// </summary>
        public static IEnumerable<Microsoft.Office.Interop.Excel.Range> ExcelFindNext(Microsoft.Office.Interop.Excel.Worksheet ws, Solrilor.ExcelOpenXML.ExcelRange range, string searchKey)
        {
            object missing = Type.Missing;
            
            Microsoft.Office.Interop.Excel.Range excelRange = ws.UsedRange; 
                    
            Microsoft.Office.Interop.Excel.Range currentFind = excelRange.Find(searchKey, missing, Microsoft.Office.Interop.Excel.XlFindLookIn.xlValues, Microsoft.Office.Interop.Excel.XlLookAt.xlWhole, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByColumns, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, false, missing, missing);

            Microsoft.Office.Interop.Excel.Range firstHit = currentFind;
  
            while (currentFind != null)
            {
                yield return currentFind;
                
                // FindNext wraps around to the start after the last match, so the loop stops when
                // it returns to the first hit's row and column, or when Excel returns null.
                currentFind = excelRange.FindNext(currentFind);
                
                if (currentFind == null || (currentFind.Column == firstHit.Column && currentFind.Row == firstHit.Row))
                    break;
            }
        }

        #endregion
    }
}
