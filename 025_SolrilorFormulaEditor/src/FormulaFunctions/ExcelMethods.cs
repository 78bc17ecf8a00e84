/*
 * Adds Excel workbook functions, all named with an Xl prefix, to the formula interpreter: creating
 * or opening workbooks, choosing or creating sheets, reading cells, finding cells, inserting
 * images, setting headers and footers, and saving. Each handler has two branches and picks one
 * through IsExcelCOM. That check reads the formula environment's group types, which
 * XlInitializeCOM and XlInitializeXML overwrite; the COM branch drives Excel through ExcelCOM, and
 * any other state takes the OpenXML branch through ExcelXML and ExcelHelper. A workbook is
 * identified by a string key: either the expanded file path or a random .xlsx name. XlOpenFile or
 * XlCreateEmptyFile returns that key, and later calls take it as their first argument to look the
 * workbook up in the static ExcelCOM.AppList or ExcelXML.AppList registries. The Enabled flag
 * follows the license feature "ExcelReport", and CLOSEFILE calls from elsewhere remove a file's
 * entries from both registries.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Windows.Forms;
using Solrilor.ExcelOpenXML;
using Solrilor.FormulaInterface;
using Solrilor.Help;
using Solrilor.Licenses;
using Solrilor.Plots;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using String = System.String;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    /// <summary>
    /// Excel specific methods for the interpreter
    /// </summary>
    public partial class ExcelMethods : AbstractMathFunction
    {
        /// <summary>
        /// Registers every Xl function as a TFuncRec. The second argument is an argument-type code
        /// string such as "S" or "SN". A name registered several times with different codes binds
        /// every form to the same handler, and the handler then tells the forms apart by
        /// args.Length or by the argument type.
        /// </summary>
        public ExcelMethods()
        {
            // Any exception thrown during registration is caught and ignored. Functions added
            // before the failing line stay registered, and Enabled keeps its previous value.
            try
            {
                // Lets Enabled follow later license changes; Dispose removes this subscription
                // again.
                LicenseHelper.Instance.LicenseChanged += Instance_LicenseChanged;

                #region InitialiedExcelAdd-In
                // An empty code string means XlInitializeCOM takes no arguments; it only switches
                // the backend for the calls that follow.
                Functions.Add(new TFuncRec("XLINITIALIZECOM", "", TDataType.dtString, InitializeCOM, "XlInitializeCOM()", "XlInitializeCOM()|", FormulaEditor.ReportGenerator, "XlInitializeCOM()", "*", "XlInitializeCOM()"));
                Functions.Add(new TFuncRec("XLINITIALIZEXML", "", TDataType.dtString, InitializeXML, "XlInitializeXML()", "XlInitializeXML()|", FormulaEditor.ReportGenerator, "XlInitializeXML()", "*", "XlInitializeXML()"));
                Functions.Add(new TFuncRec("XLCREATEEMPTYFILE", "", TDataType.dtString, CreateEmptyFile, "XlCreateEmptyFile()", "XlCreateEmptyFile()|", FormulaEditor.ReportGenerator, "XlCreateEmptyFile()", "*", "XlCreateEmptyFile()"));
                // The one-argument form of XlOpenFile; the "SN" form below adds the leaveOpen
                // flag, which OpenExcelFile reads only when args.Length is greater than 1.
                Functions.Add(new TFuncRec("XLOPENFILE", "S", TDataType.dtString, OpenExcelFile, "XlOpenFile(filepath [, leaveOpen])", "XlOpenFile(\"|\")", FormulaEditor.ReportGenerator, "XlOpenFile(filepath)", "*", "XlOpenFile(filepath)"));
                Functions.Add(new TFuncRec("XLOPENFILE", "SN", TDataType.dtNumber, OpenExcelFile, "XlOpenFile(filepath, leaveOpen)"));
                // Both arguments are strings: the workbook key and the sheet name.
                Functions.Add(new TFuncRec("XLSELECTSHEET", "SS", TDataType.dtNone, SelectExcelSheet, "XlSelectSheet(filepath, sheetname)", "XlSelectSheet(|, \"\")", FormulaEditor.ReportGenerator, "XlSelectSheet(filepath, sheetname)", "*", "XlSelectSheet(filepath, sheetname)"));
                // CreateExcelSheet takes one, two or three string arguments, registered here and
                // in the next two records; missing trailing arguments default to empty strings.
                Functions.Add(new TFuncRec("XLCREATESHEET", "S", TDataType.dtNone, CreateExcelSheet, "XlCreateSheet(filepath [, name [, templateName]])", "XlCreateSheet(|)", FormulaEditor.ReportGenerator, "XlCreateSheet(filepath)", "*", "XlCreateSheet(filepath)"));
                Functions.Add(new TFuncRec("XLCREATESHEET", "SS", TDataType.dtNone, CreateExcelSheet, "XlInsertImage(filepath, name)"));
                Functions.Add(new TFuncRec("XLCREATESHEET", "SSS", TDataType.dtNone, CreateExcelSheet, "XlInsertImage(filepath, name, templateName)"));
                // GetExcelCellValue also needs the name of the variable being assigned, because
                // the shape of the result follows that variable's current value.
                Functions.Add(new TFuncRec("XLGETCELLVALUE", "SS", TDataType.dtEnumerable, GetExcelCellValue, "XlGetCellValue(filepath, cell)", "XlGetCellValue(|, \"\")", FormulaEditor.ReportGenerator, "XlGetCellValue(filepath, cell)", "*", "XlGetCellValue(filepath, cell)"));
                // With the two-argument form only the first match is returned; the "SSN" form can
                // ask for all matches.
                Functions.Add(new TFuncRec("XLGETCELLREFERENCES", "SS", TDataType.dtEnumerable, GetExcelCellReferences, "XlGetCellReferences(filepath, searchkey [, all])", "XlGetCellReferences(|, \"\")", FormulaEditor.ReportGenerator, "XlGetCellReferences(filepath, searchkey)", "*", "XlGetCellReferences(filepath, searchkey)"));
                Functions.Add(new TFuncRec("XLGETCELLREFERENCES", "SSN", TDataType.dtEnumerable, GetExcelCellReferences, "XlGetCellReferences(filepath, searchkey, all)"));
                // XlChangeColumn and XlChangeRow only rewrite a cell reference string and never
                // touch a workbook.
                Functions.Add(new TFuncRec("XLCHANGECOLUMN", "SN", TDataType.dtEnumerable, ChangeColumn, "XlChangeColumn(cell, number)", "XlChangeColumn(\"|\",)", FormulaEditor.ReportGenerator, "XlChangeColumn(cell, number)", "*", "XlChangeColumn(cell, number)", ""));
                Functions.Add(new TFuncRec("XLCHANGEROW", "SN", TDataType.dtEnumerable, ChangeRow, "XlChangeRow(cell, number)", "XlChangeRow(\"|\",)", FormulaEditor.ReportGenerator, "XlChangeRow(cell, number)", "*", "XlChangeRow(cell, number)", ""));
                // XlInsertImage takes the workbook key, an image name and a target cell or range;
                // the next two records add an optional width and an optional height.
                Functions.Add(new TFuncRec("XLINSERTIMAGE", "SSS", TDataType.dtEnumerable, InsertImage, "XlInsertImage(filepath, name, cell)", "XlInsertImage(|, \"\", \"\")", FormulaEditor.ReportGenerator, "XlInsertImage(filepath, name, cell)", "*", "XlInsertImage(filepath, name, cell)"));
                Functions.Add(new TFuncRec("XLINSERTIMAGE", "SSSN", TDataType.dtNumber, InsertImage, "XlInsertImage(filepath, name, cell, width)"));
                Functions.Add(new TFuncRec("XLINSERTIMAGE", "SSSNN", TDataType.dtNumber, InsertImage, "XlInsertImage(filepath, name, cell, width, height)"));
                // XLSETCELLVALUE is registered for five signatures that differ only in the code of
                // the third argument, all bound to SetExcelCellValue.
                Functions.Add(new TFuncRec("XLSETCELLVALUE", "SSN", TDataType.dtNone, SetExcelCellValue, "XlSetCellValue(filepath, cellOrKey, value)", "XlSetCellValue(|, \"\",)", FormulaEditor.ReportGenerator, "XlSetCellValue(filepath, cellOrKey, value)", "*", "XlSetCellValue(filepath, cellOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETCELLVALUE", "SSS", TDataType.dtNumber, SetExcelCellValue, "XlSetCellValue(filepath, cellOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETCELLVALUE", "SSA", TDataType.dtNumber, SetExcelCellValue, "XlSetCellValue(filepath, cellOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETCELLVALUE", "SSL", TDataType.dtNumber, SetExcelCellValue, "XlSetCellValue(filepath, cellOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETCELLVALUE", "SST", TDataType.dtNumber, SetExcelCellValue, "XlSetCellValue(filepath, cellOrKey, value)"));
                // The header functions accept every combination of string or number for the second
                // and third arguments; SetHeader branches on whether the second argument is a
                // string.
                Functions.Add(new TFuncRec("XLSETHEADER", "SSS", TDataType.dtNone, SetHeader, "XlSetHeader(filepath, alignmentOrKey, value)", "XlSetHeader(|, \"\",)", FormulaEditor.ReportGenerator, "XlSetHeader(filepath, alignmentOrKey, value)", "*", "XlSetHeader(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETHEADER", "SSN", TDataType.dtNone, SetHeader, "XlSetHeader(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETHEADER", "SNS", TDataType.dtNone, SetHeader, "XlSetHeader(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETHEADER", "SNN", TDataType.dtNone, SetHeader, "XlSetHeader(filepath, alignmentOrKey, value)"));
                // Footer registrations mirror the header ones and go to SetFooter.
                Functions.Add(new TFuncRec("XLSETFOOTER", "SSS", TDataType.dtNone, SetFooter, "XlSetFooter(filepath, alignmentOrKey, value)", "XlSetFooter(|, \"\",)", FormulaEditor.ReportGenerator, "XlSetFooter(filepath, alignmentOrKey, value)", "*", "XlSetFooter(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETFOOTER", "SSN", TDataType.dtNone, SetFooter, "XlSetFooter(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETFOOTER", "SNS", TDataType.dtNone, SetFooter, "XlSetFooter(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLSETFOOTER", "SNN", TDataType.dtNone, SetFooter, "XlSetFooter(filepath, alignmentOrKey, value)"));
                // XlLeft, XlCenter and XlRight take no arguments and return the numbers 0, 1 and
                // 2, which the header and footer functions accept as their numeric alignment
                // argument.
                Functions.Add(new TFuncRec("XLLEFT", "", TDataType.dtNumber, AlignmentLeft, "XlLeft", "XlLeft|", FormulaEditor.ReportGenerator, "XlLeft", "*", "XlSetHeader(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLCENTER", "", TDataType.dtNumber, AlignmentCenter, "XlCenter", "XlCenter|", FormulaEditor.ReportGenerator, "XlCenter", "*", "XlSetHeader(filepath, alignmentOrKey, value)"));
                Functions.Add(new TFuncRec("XLRIGHT", "", TDataType.dtNumber, AlignmentRight, "XlRight", "XlRight|", FormulaEditor.ReportGenerator, "XlRight", "*", "XlSetHeader(filepath, alignmentOrKey, value)"));
                // XlSave saves to the workbook's own location; the "SS" form saves to a new path.
                Functions.Add(new TFuncRec("XLSAVE", "S", TDataType.dtNone, SaveExcelWorkbook, "XlSave(filepath [, newFilepath])", "XlSave(|)", FormulaEditor.ReportGenerator, "XlSave(filepath)", "*", "XlSave(filepath)"));
                Functions.Add(new TFuncRec("XLSAVE", "SS", TDataType.dtNone, SaveExcelWorkbook, "XlSave(filepath, newFilepath)"));
                #endregion InitializedExcelAddIn
                // Sets the initial enabled state from the license; Instance_LicenseChanged repeats
                // the same test on every change.
                if (LicenseHelper.Instance.HasFeature("ExcelReport")) { Enabled = true; } else { Enabled = false; }
                          }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Recomputes Enabled from the "ExcelReport" feature whenever the license changes.
        /// </summary>
        private void Instance_LicenseChanged(object sender, LicenseEventArgs e)
        {
            if (LicenseHelper.Instance.HasFeature("ExcelReport")) { Enabled = true; } else { Enabled = false; }
        }

        /// <summary>
        /// Returns true, if the Excel file should be opened with COM methods instead of OpenXML methods.
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private static bool IsExcelCOM(IIpContext ctx)
        {
            var groups = ctx.FormulaEnvironment.GroupTypes;
            return groups.Contains("ExcelCOM");
        }

        /// <summary>
        /// Initializes the excelCOM class.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue InitializeCOM(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // Replaces the group-type list with a new one, so any other group types in the
            // environment are dropped.
            ctx.FormulaEnvironment.GroupTypes = new List<string>() { "ExcelCOM" };
            // Stores the thread's current culture in ExcelCOM.CurrentCulture before overwriting
            // it. The thread stays on en-US after this call, and XlInitializeXML does not change
            // the culture back.
            ExcelCOM.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // Returns no value; the call only has side effects on the environment and the thread.
            return null;
        }

        /// <summary>
        /// Initializes the excelXML class
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue InitializeXML(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // Selecting OpenXML only replaces the group list; unlike InitializeCOM, it leaves the
            // thread culture unchanged.
            ctx.FormulaEnvironment.GroupTypes = new List<string>() { "ExcelXML" };
            return null;
        }

        /// <summary>
        /// Creates a new empty excel file.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue CreateEmptyFile(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: the key is a random file name with its extension changed to xlsx. It is
            // only an identifier, and the workbook is not written to disk here.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey;
                KeyValuePair<string, Application> appFromList;
                do
                {
                    excelAppRefKey = FileHelper.GetRandomFileName();
                    excelAppRefKey = Path.ChangeExtension(excelAppRefKey, "xlsx");
                    // AppList is a list of key/value pairs and is searched with a case-insensitive
                    // key comparison. When nothing matches, Find returns the default pair, whose
                    // Key is null, which ends the loop.
                    appFromList = ExcelCOM.AppList.Find(item => item.Key.ToLower().Equals(excelAppRefKey.ToLower()));
                } while (!String.IsNullOrEmpty(appFromList.Key));
                // Starts an Excel application under the new key with false as the second argument,
                // then selects a default sheet so cell functions have a worksheet to work on.
                ExcelCOM.OpenExcel(excelAppRefKey, false);
                ExcelCOM.SelectDefaultSheet(excelAppRefKey);
                return new IpValue(excelAppRefKey);
            }
            // OpenXML branch: draws random .xlsx names the same way until the dictionary has no
            // entry with that key.
            bool nameTaken = false;
            string excelHelperRefKey;
            do
            {
                excelHelperRefKey = FileHelper.GetRandomFileName();
                excelHelperRefKey = Path.ChangeExtension(excelHelperRefKey, "xlsx");
                nameTaken = ExcelXML.AppList.ContainsKey(excelHelperRefKey);
            } while (nameTaken);

            // The helper is created with an empty workbook and stored in AppList directly.
            // OpenExcelFile stores an ExcelHelperWrapper instead, and the other functions read
            // entries back through ExcelXML.TryGetHelper.
            ExcelHelper excel = new ExcelHelper();
            excel.OpenEmptyExcelWorkbook();
            ExcelXML.AppList.Add(excelHelperRefKey, excel);
            ExcelXML.SelectDefaultSheet(excelHelperRefKey);
            // The random key is returned, and scripts pass it as the file path argument to later
            // functions. XlSave with one argument in the COM branch saves to the key expanded by
            // ExtendFilePath.
            return new IpValue(excelHelperRefKey);
        }

        /// <summary>
        /// Opens an excel file.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue OpenExcelFile(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: the path is expanded with ExtendFilePath, and the expanded path becomes
            // the key that is returned.
            if (IsExcelCOM(ctx))
            {
                string filepath = args[0].StringValue;
                filepath = ctx.ExtendFilePath(filepath, false);
                // A missing file raises an ArgumentException instead of returning a value.
                if (!File.Exists(filepath)) { throw new ArgumentException("File does not exist"); }

                #region Check file status

                // A file reported as in use returns NaN instead of a key. The script receives a
                // number, which it can test in place of a path.
                FileHelper.FileStatus status = FileHelper.CheckFileStatus(filepath);
                if (status == FileHelper.FileStatus.InUse)
                {
                    return double.NaN;
                }

                #endregion

                bool leaveOpen = false;
                if (args.Length > 1)
                {
                    leaveOpen = args[1].BoolValue;
                }

                // Reuses an Excel application already associated with this path; otherwise
                // OpenExcel starts one and returns a pair whose Value is the Application.
                Application excelApplication = ExcelCOM.FindApplication(filepath);
                if (excelApplication == null)
                {
                    var _appAndProc2 = ExcelCOM.OpenExcel(filepath, true);
                    excelApplication = _appAndProc2.Value;
                }
                else
                {
                    // Alerts are switched off only on the reused application.
                    excelApplication.DisplayAlerts = false;
                }

                #region Open Workbook

                // A workbook already registered for the path is reused. Otherwise it is opened
                // with ReadOnly set to false (the third positional argument) and recorded with
                // AddWorkbook so later FindWorkbook calls find it.
                Workbook workbook = ExcelCOM.FindWorkbook(filepath);
                if (workbook == null)
                {
                    workbook = excelApplication.Workbooks.Open(filepath, Type.Missing, false, Type.Missing,
                                                                     Type.Missing,
                                                                     Type.Missing, Type.Missing, Type.Missing,
                                                                     Type.Missing,
                                                                     Type.Missing, Type.Missing, Type.Missing,
                                                                     Type.Missing,
                                                                     Type.Missing, true);
                    ExcelCOM.AddWorkbook(filepath, workbook);
                }

                #endregion


                // Selects the default sheet on every open, including when an existing workbook was
                // reused.
                ExcelCOM.SelectDefaultSheet(filepath);
                return new IpValue(filepath);
            }
            else
            {
                // OpenXML branch: the expanded path is the dictionary key.
                string filepath = args[0].StringValue;
                filepath = ctx.ExtendFilePath(filepath, false);
                // A path that is already registered returns at once. The existence and in-use
                // checks are skipped, and no second helper is created, so Add further down cannot
                // hit a duplicate key.
                if (ExcelXML.AppList.ContainsKey(filepath))
                {
                    return new IpValue(filepath);
                }

                if (!File.Exists(filepath)) { throw new ArgumentException("File does not exist"); }

                #region Check file status

                // As in the COM branch, a file in use yields NaN rather than a key.
                FileHelper.FileStatus status = FileHelper.CheckFileStatus(filepath);
                if (status == FileHelper.FileStatus.InUse)
                {
                    return double.NaN;
                }

                #endregion

                // leaveOpen is read as a boolean only when a second argument was passed; otherwise
                // it stays false.
                bool leaveOpen = false;
                if (args.Length > 1)
                {
                    leaveOpen = args[1].BoolValue;
                }

                // Loads the workbook into a new helper and registers it inside a wrapper that also
                // carries the LeaveOpen flag.
                var excel = new ExcelHelper();
                excel.OpenExcelWorkbook(filepath);
                ExcelHelperWrapper ew = new ExcelHelperWrapper();
                ew.Helper = excel;
                ew.LeaveOpen = leaveOpen;
                ExcelXML.AppList.Add(filepath, ew);

                // Selects a default sheet in the freshly loaded helper before the key is returned.
                ExcelXML.SelectDefaultSheet(filepath);
                return new IpValue(filepath);
            }
        }

        /// <summary>
        /// Select another excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue SelectExcelSheet(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: the key and sheet name are used exactly as passed, without
            // ExtendFilePath.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey = args[0].StringValue;
                string sheetName = args[1].StringValue;

                Application excelApplication = ExcelCOM.FindApplication(excelAppRefKey);
                if (excelApplication != null)
                {
                    // Looks the sheet up by name in the application's Worksheets collection.
                    Worksheet workSheet = excelApplication.Worksheets[sheetName];
                    workSheet.Select();
                    // Records the selected sheet under the key. Functions such as
                    // GetExcelCellValue and InsertImage later get their sheet through
                    // ExcelCOM.FindWorksheet with the same key.
                    ExcelCOM.AddWorksheet(excelAppRefKey, workSheet);
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
            else
            {
                string filepath = args[0].StringValue;
                string sheetname = args[1].StringValue;
                ExcelHelper e;
                // OpenXML branch: sheet selection is delegated to the helper; an unknown key goes
                // to the same ExcelCOM.ExcelApplicationNotFound call as in the COM branch.
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    e.SelectSheet(sheetname);
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
        }

        /// <summary>
        /// Creates an excel sheet and select it
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue CreateExcelSheet(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // Sheet name and template name default to empty strings when their arguments are
            // absent; both branches treat empty as "not given".
            string excelAppRefKey = args[0].StringValue;
            string sheetName = "";
            string templateName = "";
            if (args.Length > 1)
            {
                sheetName = args[1].StringValue;
            }
            if (args.Length > 2)
            {
                templateName = args[2].StringValue;
            }

            // COM branch: sheets are looked up through the application's Worksheets collection.
            if (IsExcelCOM(ctx))
            {
                Application excelApplication = ExcelCOM.FindApplication(excelAppRefKey);
                if (excelApplication == null)
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }

                Sheets sheets = excelApplication.Worksheets;

                // Without a name, tries "Empty 1", "Empty 2" and so on, comparing
                // case-insensitively against every sheet. For example, with sheets "Sheet1" and
                // "empty 1", "Empty 1" is taken, so the loop stops at "Empty 2".
                if (string.IsNullOrEmpty(sheetName))
                {
                    string tmpName = "Empty";
                    int i = 1;
                    bool nameIsTaken;
                    do
                    {
                        nameIsTaken = false;
                        sheetName = String.Format("{0} {1}", tmpName, i);
                        foreach (Worksheet workSheet in sheets)
                        {
                            if (workSheet.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase))
                            {
                                nameIsTaken = true;
                            }
                        }
                        i++;
                    } while (nameIsTaken);
                }

                Worksheet newSheet = null;
                // With a template, both the template and a sheet already carrying the target name
                // are looked up case-insensitively, and the first match of each is kept.
                if (!String.IsNullOrEmpty(templateName))
                {
                    Worksheet template = null;
                    foreach (Worksheet workSheet in sheets)
                    {
                        if (workSheet.Name.Equals(templateName, StringComparison.OrdinalIgnoreCase))
                        {
                            template = workSheet;
                            break;
                        }
                    }
                    Worksheet newBasisSheet = null;
                    foreach (Worksheet workSheet in sheets)
                    {
                        if (workSheet.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase))
                        {
                            newBasisSheet = workSheet;
                            break;
                        }
                    }

                    if (template != null)
                    {
                        // If the target sheet already exists, the template's used range is copied
                        // onto the target's used range. newSheet stays null, so that sheet is not
                        // renamed.
                        if (newBasisSheet != null)
                        {
                            template.UsedRange.Copy(newBasisSheet.UsedRange);
                        }
                        else
                        {
                            // Otherwise the template is copied after the last sheet. The copy
                            // becomes the new last sheet, read back with the 1-based index
                            // sheets.Count.
                            template.Copy(Type.Missing, sheets[sheets.Count]);
                            newSheet = sheets[sheets.Count];
                        }
                    }
                    else
                    {
                        // A template name that matches no sheet raises an ArgumentException.
                        throw new ArgumentException("Worksheet template not found");
                    }
                }
                else
                {
                    // Without a template, a blank sheet is added after the current last sheet.
                    newSheet = sheets.Add(Type.Missing, sheets[sheets.Count], Type.Missing, Type.Missing);
                }

                // Only a sheet created here is renamed. In the template case no existing sheet had
                // the target name, so the rename does not collide with an existing name.
                if (newSheet != null)
                {
                    newSheet.Name = sheetName;
                }
                return null;
            }
            else
            {
                // OpenXML branch: chooses the same "Empty n" fallback name, checked
                // case-insensitively against the helper's WorksheetNames, and then lets the helper
                // create the sheet, passing the template name even when it is empty.
                ExcelHelper e;
                if (ExcelXML.TryGetHelper(excelAppRefKey, out e))
                {
                    if (String.IsNullOrEmpty(sheetName))
                    {
                        //Check sheetname for being available
                        string tmpName = "Empty";
                        int i = 1;
                        sheetName = String.Format("{0} {1}", tmpName, i);

                        while (e.WorksheetNames.Find(item => item.Equals(sheetName, StringComparison.OrdinalIgnoreCase)) != null)
                        {
                            i++;
                            sheetName = String.Format("{0} {1}", tmpName, i);
                        }
                    }
                    e.CreateWorksheet(sheetName, templateName);
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }

                return null;
            }
        }

        /// <summary>
        /// Get the cell value of an excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue GetExcelCellValue(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: the cell text is validated as a range before anything else, and an
            // invalid reference throws.
            if (IsExcelCOM(ctx))
            {
                var excelAppRefKey = args[0].StringValue;
                var cell = args[1].StringValue;
                var range = new ExcelRange(cell);
                if (!range.ValidRange)
                {
                    throw new ArgumentException(FormulaEditor.ExcelRangeNotValid);
                }
                // The assignment variable is required because its current value controls both the
                // range read and the shape of the result.
                if (String.IsNullOrEmpty(assingmentVar))
                {
                    throw new ArgumentException("No assignment variable defined");
                }
                // The variable's current value is resolved in the global scope, and CreateNewRange
                // derives from it and the given reference the range that is actually read.
                IpValue val = ctx.GlobalScope.ResolveSymbol(assingmentVar);
                range = ExcelCommonMethods.CreateNewRange(val, range);
                // The application must be registered under the key, compared case-insensitively;
                // the sheet is whichever one ExcelCOM.FindWorksheet holds for the key.
                var appFromList = ExcelCOM.AppList.Find(item => item.Key.ToLower().Equals(excelAppRefKey.ToLower()));
                if (!String.IsNullOrEmpty(appFromList.Key))
                {
                    var worksheet = ExcelCOM.FindWorksheet(excelAppRefKey);
                    if (worksheet != null)
                    {
                        // The range string is passed as both corners, so a reference such as
                        // "A1:B3" selects the whole block.
                        Microsoft.Office.Interop.Excel.Range cellRange = worksheet.Range[range.ToString(), range.ToString()];
                        // A number arrives as double and text as string, and either is returned as
                        // a scalar or spread into a collection variable. A multi-cell block
                        // arrives as a 1-based object[,] and is converted to zero base first. Any
                        // other value type, including an empty single cell, falls through to
                        // return null.
                        object cellValue = cellRange.Value;
                        if (cellValue is double)
                        {
                            if (val != null && val.IsCollectionType)
                            {
                                return ExcelCommonMethods.AssignValuesToCollection(val, (double)cellValue);
                            }
                            else
                            {
                                return new IpValue((double)cellValue);
                            }
                        }
                        else if (cellValue is String)
                        {
                            if (val != null && val.IsCollectionType)
                            {
                                return ExcelCommonMethods.AssignValuesToCollection(val, (string)cellValue);

                            }
                            else
                            {
                                return new IpValue((string)cellValue);
                            }
                        }
                        else if (cellValue is object[,])
                        {
                            var cellValues = (object[,]) cellValue;
                            cellValues = ExcelCOM.ConvertMultidimensionalArrayToZeroBase(cellValues);
                            return ExcelCommonMethods.AssignValuesToCollection(val, cellValues);
                        }
                    }
                }

                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
            else
            {
                // OpenXML branch: the helper is looked up first, and then the reference and
                // assignment variable are checked the same way as in the COM branch.
                string filepath = args[0].StringValue;
                string cell = args[1].StringValue;

                ExcelHelper e;
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    var range = new ExcelRange(cell);
                    if (!range.ValidRange)
                    {
                        throw new ArgumentException(FormulaEditor.ExcelRangeNotValid);
                    }
                    if (String.IsNullOrEmpty(assingmentVar))
                    {
                        throw new ArgumentException("No assignment variable defined");
                    }
                    IpValue val = ctx.GlobalScope.ResolveSymbol(assingmentVar);
                    range = ExcelCommonMethods.CreateNewRange(val, range);
                    // Multi-cell ranges are read as a 2-D array and assigned to the collection. A
                    // single cell returns its value, with NaN in place of null, so an empty cell
                    // reads as NaN here instead of null.
                    if (range.IsRange)
                    {
                        object[,] values = e.GetCellValues(range.ToString());
                        return ExcelCommonMethods.AssignValuesToCollection(val, values);
                    }
                    else
                    {
                        object value = e.GetCellValue(range.ToString());
                        return new IpValue(value != null ? value : double.NaN);
                    }
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                    return null;
                }
            }
        }

        /// <summary>
        /// Return the cell reference found in an excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue GetExcelCellReferences(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: the search starts from an ExcelRange built from a null start reference,
            // so no start cell is supplied.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey = args[0].StringValue;
                string startrange = null;
                string searchValue = args[1].StringValue;
                bool searchFirstValue = true;


                // Only a third argument exactly equal to 1 requests all matches. For example, 1
                // gives searchFirstValue false, while 0 or 2 keep first-match mode.
                if (args.Length == 3) 
                    searchFirstValue = !(args[2].DoubleValue == 1);

                var cellReferences = ExcelCOM.ExcelSearchCellReference(excelAppRefKey, new ExcelRange(startrange), searchValue, searchFirstValue);

                // No match returns NaN; first-match mode returns the first reference as a string;
                // otherwise every reference is returned as a VirtualArray of strings.
                if (cellReferences.Count == 0)
                {
                    return double.NaN;
                }

                if (searchFirstValue)
                {
                    return new IpValue(cellReferences[0]);
                }
                return new IpValue(new VirtualArray<string>(cellReferences.ToArray()));
            }
            else
            {
                // OpenXML branch: it follows the same rules, but the null start reference is
                // passed to the helper directly instead of being wrapped in an ExcelRange.
                string filepath = args[0].StringValue;
                string startrange = null;
                string searchValue = args[1].StringValue;
                bool searchFirstValue = true;


                if (args.Length == 3) 
                    searchFirstValue = !(args[2].DoubleValue == 1);

                ExcelHelper e;
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    var cellReferences = e.GetCellReferences(startrange, searchValue, searchFirstValue);
                    if (cellReferences.Count == 0)
                    {
                        return double.NaN;
                    }

                    if (searchFirstValue)
                    {
                        return new IpValue(cellReferences[0]);
                    }
                    return new IpValue(new VirtualArray<string>(cellReferences.ToArray()));

                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                    return null;
                }

            }
        }

        /// <summary>
        /// Incremets the column of an excel-range.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue ChangeColumn(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // The step is cast to int, which truncates toward zero: 1.9 moves by 1 and -1.5 by -1.
            string refToCell = args[0].StringValue;
            double incremental = args[1].DoubleValue;
            var range = new ExcelRange(refToCell);
            if (!range.ValidRange)
            {
                throw new ArgumentException(FormulaEditor.ExcelRangeNotValid);
            }
            // Only FromCell is shifted and returned, so for a range argument such as "A1:B2" the
            // second corner is dropped from the result.
            range.FromCell.ChangeColumn((int) incremental);
            return new IpValue(range.FromCell.ToString());
        }

        /// <summary>
        /// Incremets the row of an excel-range.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue ChangeRow(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // Same as ChangeColumn but shifts the row; the step is truncated by the same int cast.
            string refToCell = args[0].StringValue;
            double incremental = args[1].DoubleValue;
            var range = new ExcelRange(refToCell);
            if (!range.ValidRange)
            {
                throw new ArgumentException(FormulaEditor.ExcelRangeNotValid);
            }
            range.FromCell.ChangeRow((int) incremental);
            return new IpValue(range.FromCell.ToString());
        }

        /// <summary>
        /// Inserts an image into an Excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue InsertImage(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: width and height stay NaN unless given. Four arguments set only the
            // width, and five set both.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey = args[0].StringValue;
                string name = args[1].StringValue;
                string cell = args[2].StringValue;
                float width = float.NaN;
                float height = float.NaN;
                if (args.Length == 4)
                {
                    width = (float)(args[3].DoubleValue);
                }
                else if (args.Length == 5)
                {
                    width = (float)(args[3].DoubleValue);
                    height = (float)(args[4].DoubleValue);
                }

                Application excelApplication = ExcelCOM.FindApplication(excelAppRefKey);
                if (excelApplication != null)
                {
                    var worksheet = ExcelCOM.FindWorksheet(excelAppRefKey);
                    if (worksheet != null)
                    {
                        // A reference with a second corner becomes a two-corner Range; a single
                        // cell uses Type.Missing for the second corner.
                        ExcelRange range = new ExcelRange(cell);
                        if (!range.ValidRange)
                        {
                            throw new ArgumentException(FormulaEditor.ExcelRangeNotValid);
                        }

                        Range cellRange;
                        if (range.ToCell != null)
                        {
                            cellRange = worksheet.Range[range.FromCell.ToString(), range.ToCell.ToString()];
                        }
                        else
                        {
                            cellRange = worksheet.Range[range.FromCell.ToString(), Type.Missing];
                        }


                        // The display-elements service supplies the rendered image and the
                        // point-to-pixel conversion used below.
                        IExternDisplayElements extern_display_elements =
                            (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
                        // The first image is fetched with the requested size; its pixel height
                        // divided by its width gives the aspect ratio. For example, 400×300 pixels
                        // gives 0.75.
                        var image = ExcelCOM.GetImage(name, (int)width, (int)height, extern_display_elements);

                        var pixelWidth = image.Width;
                        var pixelHeight = image.Height;
                        var aspectRatio = pixelHeight / (float)pixelWidth;
                        // In the COM branch the margin is 2 and is subtracted on each side when
                        // fitting the image to a range.
                        var initialMargin = 2;
                        // For a range, the image is fetched again to fit the cells: the range size
                        // in points is converted to pixels and two margins are subtracted. For
                        // example, 100 px by 40 px gives a 96×36 image.
                        if (range.IsRange)
                        {
                            int pixelCellWidth =
                                extern_display_elements.PointsToPixel((double)cellRange.Width);
                            int pixelCellHeight =
                                extern_display_elements.PointsToPixel((double)cellRange.Height);
                            image =
                                ExcelCOM.GetImage(name, pixelCellWidth - 2 * initialMargin, pixelCellHeight - 2 * initialMargin,
                                    extern_display_elements);
                        }
                        else if (Single.IsNaN(width) && !Single.IsNaN(height))
                        {
                            width = height / aspectRatio;
                            image = ExcelCOM.GetImage(name, (int)width, (int)height, extern_display_elements);
                        }
                        else if (!Single.IsNaN(width) && Single.IsNaN(height))
                        {
                            height = aspectRatio * width;
                            image = ExcelCOM.GetImage(name, (int)width, (int)height, extern_display_elements);
                        }

                        // Send runs the clipboard write synchronously on the main synchronization
                        // context, so the image is on the clipboard before Paste runs. Metafiles
                        // go through the enhanced-metafile helper with the desktop window handle;
                        // other images use Clipboard.SetDataObject.
                        ctx.MainSyncCtx.Send(obj =>
                        {
                            if (image is Metafile)
                            {
                                ClipboardMetafileHelper.PutEnhMetafileOnClipboard(GetDesktopWindow(), (Metafile)image);
                            }
                            else
                            {
                                Clipboard.SetDataObject(image); //must be called from ui thread - using sync context
                            }
                        }, null);


                        //Paste at cursor (only works if sheet is selected)
                        List<String> shapes = new List<string>();
                        // Records the names of all existing shapes (Shapes is 1-based) so the
                        // pasted picture can be told apart from them afterwards.
                        for (int i = 1; i < worksheet.Shapes.Count + 1; i++)
                        {
                            var shape = worksheet.Shapes.Item(i);
                            shapes.Add(shape.Name);
                        }

                        // The target range is selected first because Paste inserts at the current
                        // selection.
                        cellRange.Select();
                        worksheet.Paste();

                        // GetShape looks for the shape that is not in the recorded list; if none
                        // is found, the first shape on the sheet is used instead.
                        var pastedShape = ExcelCOM.GetShape(worksheet, shapes);
                        if (pastedShape == null)
                        {
                            pastedShape = ExcelCOM.GetFirstShape(worksheet);
                        }

                        // Bitmaps are scaled relative to their original size, using msoTrue. Width
                        // 200 on a 200-pixel image gives (200 - 4) / 200 = 0.98. Metafiles are not
                        // rescaled.
                        if (!(image is Metafile))
                        {
                            if (!Double.IsNaN(width) || !Double.IsNaN(height)) //currently no shape checking is done
                            {
                                pastedShape.ScaleWidth((width - 2 * initialMargin) / image.Width, MsoTriState.msoTrue);
                                pastedShape.ScaleHeight((height - 2 * initialMargin) / image.Height, MsoTriState.msoTrue);
                            }
                        }

                        // Moves the pasted picture right and down by the margin so it sits inside
                        // the cell instead of on its top-left corner.
                        if (pastedShape != null)
                        {
                            pastedShape.Left = (float)pastedShape.Left + initialMargin;
                            pastedShape.Top = (float)pastedShape.Top + initialMargin;
                        }
                        // Disposes the image object held at this point once the paste is done.
                        image.Dispose();
                    }
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
            else
            {
                // OpenXML branch: parses the optional width and height the same way as the COM
                // branch, but inserts through the helper instead of through the clipboard.
                string filepath = args[0].StringValue;
                string name = args[1].StringValue;
                string cell = args[2].StringValue;
                float width = float.NaN;
                float height = float.NaN;
                if (args.Length == 4)
                {
                    width = (float)(args[3].DoubleValue);
                }
                else if (args.Length == 5)
                {
                    width = (float)(args[3].DoubleValue);
                    height = (float)(args[4].DoubleValue);
                }

                ExcelHelper e;
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    ExcelRange range = new ExcelRange(cell);
                    if (!range.ValidRange)
                    {
                        throw new ArgumentException(FormulaEditor.ExcelRangeNotValid);
                    }

                    IExternDisplayElements extern_display_elements =
                        (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
                    var image = ExcelCOM.GetImage(name, (int)width, (int)height, extern_display_elements);
                    var pixelWidth = image.Width;
                    var pixelHeight = image.Height;
                    var aspectRatio = pixelHeight / (float)pixelWidth;


                    // The OpenXML margin is 4 and is passed as an offset for each of the four
                    // anchor coordinates.
                    var initialMargin = 4;
                    // For a range, the image is anchored from FromCell to ToCell using row and
                    // column indices with the margin offsets; it is not re-rendered for the range
                    // size.
                    if (range.IsRange)
                    {
                        e.InsertImage(range.FromCell.Row, initialMargin, range.FromCell.ColumnIndex, initialMargin,
                            range.ToCell.Row, initialMargin, range.ToCell.ColumnIndex, initialMargin, image,
                            name);
                    }
                    else if (Single.IsNaN(width) && !Single.IsNaN(height))
                    {
                        width = height / aspectRatio;
                        image = ExcelCOM.GetImage(name, (int)width, (int)height, extern_display_elements);
                        e.InsertImage(range.FromCell.Row, range.FromCell.ColumnIndex, image,
                            (int)((width / image.Width) * 100f), name);
                    }
                    else if (!Single.IsNaN(width) && Single.IsNaN(height))
                    {
                        height = aspectRatio * width;
                        image = ExcelCOM.GetImage(name, (int)width, (int)height, extern_display_elements);
                        e.InsertImage(range.FromCell.Row, range.FromCell.ColumnIndex, image,
                            (int)((width / image.Width) * 100f), name);
                    }
                    else
                    {
                        // When both sizes or neither are given, the image fetched first is
                        // inserted at scale 100.
                        int scale = 100;
                        e.InsertImage(range.FromCell.Row, range.FromCell.ColumnIndex, image, scale, name);
                    }
                    image.Dispose();
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
        }

        /// <summary>
        /// Sets a special header-value in an excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue SetHeader(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // The value is converted with ToString whatever its type. A string second argument is
            // passed to SetHeaderText as alignment text; a number is truncated to an int
            // alignment, where XlLeft, XlCenter and XlRight give 0, 1 and 2.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey = args[0].StringValue;
                object value = args[2].Value;

                Application excelApplication = ExcelCOM.FindApplication(excelAppRefKey);
                // When no application or worksheet is found for the key, the call does nothing and
                // does not report ExcelApplicationNotFound.
                if (excelApplication != null)
                {
                    var worksheet = ExcelCOM.FindWorksheet(excelAppRefKey);
                    if (worksheet != null)
                    {
                        if (args[1].IsString)
                        {
                            string aligment = args[1].StringValue;
                            ExcelCOM.SetHeaderText(worksheet, aligment, value.ToString());
                        }
                        else
                        {
                            double num = args[1].DoubleValue;
                            ExcelCOM.SetHeaderText(worksheet, (int)num, value.ToString());
                        }
                    }
                }
                return null;
            }
            else
            {
                // OpenXML branch: a string second argument is a key whose occurrences in the
                // headers are replaced by the value; a number is a truncated header index. An
                // unknown file key is ignored silently.
                string filepath = args[0].StringValue;
                object value = args[2].Value;
                ExcelHelper e;
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    if (args[1].IsString)
                    {
                        string key = args[1].StringValue;
                        e.ReplaceInHeaders(key, value.ToString());
                    }
                    else
                    {
                        double index = args[1].DoubleValue;
                        e.ReplaceInHeaders((int)index, value.ToString());
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Sets a special footer-value in an excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue SetFooter(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // Mirrors SetHeader for footers: a string second argument is alignment text, a number
            // is a truncated index, and a missing application or sheet makes the call do nothing.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey = args[0].StringValue;
                object value = args[2].Value;

                Application excelApplication = ExcelCOM.FindApplication(excelAppRefKey);
                if (excelApplication != null)
                {
                    var worksheet = ExcelCOM.FindWorksheet(excelAppRefKey);
                    if (worksheet != null)
                    {
                        if (args[1].IsString)
                        {
                            string aligment = args[1].StringValue;
                            ExcelCOM.SetFooterText(worksheet, aligment, value.ToString());
                        }
                        else
                        {
                            double num = args[1].DoubleValue;
                            ExcelCOM.SetFooterText(worksheet, (int)num, value.ToString());
                        }
                    }
                }
                return null;
            }
            else
            {
                // OpenXML footers: a string second argument is replaced as a key in the footers,
                // and a number is a truncated footer index.
                string filepath = args[0].StringValue;
                object value = args[2].Value;
                ExcelHelper e;
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    if (args[1].IsString)
                    {
                        string key = args[1].StringValue;
                        e.ReplaceInFooters(key, value.ToString());
                    }
                    else
                    {
                        double index = args[1].DoubleValue;
                        e.ReplaceInFooters((int)index, value.ToString());
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the number for align left.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue AlignmentLeft(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // The left alignment value, passed as the numeric second argument to XlSetHeader or
            // XlSetFooter.
            return new IpValue(0d);
        }

        /// <summary>
        /// Returns the number for align center.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue AlignmentCenter(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            return new IpValue(1d);
        }

        /// <summary>
        /// Returns the number for align right.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue AlignmentRight(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            return new IpValue(2d);
        }

        /// <summary>
        /// Saves an open excel sheet.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue SaveExcelWorkbook(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // COM branch: a second argument is expanded with ExtendFilePath before use; with one
            // argument saveFilepath stays null.
            if (IsExcelCOM(ctx))
            {
                string excelAppRefKey = args[0].StringValue;
                string saveFilepath = null;
                if (args.Length >= 2)
                {
                    saveFilepath = args[1].StringValue;
                    saveFilepath = ctx.ExtendFilePath(saveFilepath, false);
                }
                Application excelApplication = ExcelCOM.FindApplication(excelAppRefKey);
                if (excelApplication != null)
                {
                    #region Save at original location
                    // With no target path, the workbook is saved in xlsx format to the expanded
                    // key. For a workbook from XlCreateEmptyFile this writes a file under its
                    // random name.
                    if (String.IsNullOrEmpty(saveFilepath))
                    {
                        Workbook workbook = ExcelCOM.FindWorkbook(excelAppRefKey);
                        if (workbook != null)
                        {
                            string tempfilepath = ctx.ExtendFilePath(excelAppRefKey, false);
                            workbook.SaveAs(tempfilepath, XlFileFormat.xlOpenXMLWorkbook,
                                            Type.Missing, Type.Missing, Type.Missing,
                                            Type.Missing, XlSaveAsAccessMode.xlNoChange,
                                            Type.Missing, Type.Missing, Type.Missing,
                                            Type.Missing, Type.Missing);
                        }
                    }
                    #endregion
                    #region Save at a new location
                    else
                    {
                        Workbook workbook = ExcelCOM.FindWorkbook(excelAppRefKey);
                        if (args.Length == 1)
                        {
                            if (workbook != null) { workbook.Save(); }
                        }
                        else
                        {
                            // Refuses a target path whose registered workbook is the same workbook
                            // being saved.
                            Workbook saveWorkbook = ExcelCOM.FindWorkbook(saveFilepath);
                            if (workbook != null && workbook.Equals(saveWorkbook))
                            {
                                throw new ArgumentException("Can not save into the same excel workbook");
                            }
                            if (workbook != null)
                            {
                                try
                                {
                                    // The target path is passed through ExcelCOM.IncrementFilePath
                                    // together with ctx.IncrementedFiles, and the returned path is
                                    // used for the close, the save and the rename that follow.
                                    saveFilepath = ExcelCOM.IncrementFilePath(saveFilepath, ctx.IncrementedFiles, true);
                                    if (saveWorkbook != null)
                                    {
                                        // A different workbook already open at the target path has
                                        // its Excel application closed before the save writes
                                        // there.
                                        ExcelCOM.CloseExcelApplication(saveFilepath, true);
                                    }
                                    workbook.SaveAs(saveFilepath, XlFileFormat.xlOpenXMLWorkbook,
                                                    Type.Missing, Type.Missing, Type.Missing,
                                                    Type.Missing, XlSaveAsAccessMode.xlNoChange,
                                                    Type.Missing, Type.Missing, Type.Missing,
                                                    Type.Missing, Type.Missing);
                                    // After saving, the registry entries move from the old key to
                                    // the new path. The first argument's IpValue is also
                                    // overwritten with the new path, so its holder now refers to
                                    // the saved file.
                                    ExcelCOM.RenameExcelKeys(excelAppRefKey, saveFilepath);
                                    args[0].StringValue = saveFilepath;
                                }

                                catch (COMException comException)
                                {
                                    // COM failures while saving are rethrown as ArgumentException
                                    // with the same message.
                                    throw new ArgumentException(comException.Message);
                                }
                            }
                        }
                    }
                    #endregion Save at a new location
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
            else
            {
                // OpenXML branch: a single argument saves through the helper's SaveExcel.
                string filepath = args[0].StringValue;

                ExcelHelper e;
                if (ExcelXML.TryGetHelper(filepath, out e))
                {
                    if (args.Length == 1)
                    {
                        string realpath = e.FilePath;
                        if (string.IsNullOrEmpty(realpath))
                        {
                            realpath = Path.GetFileNameWithoutExtension(filepath) + ".xlsx";
                        }
                        realpath = ctx.ExtendFilePath(realpath, false);
                        
                        e.SaveExcel();
                    }
                    else
                    {
                        string saveFilepath = args[1].StringValue;
                        // The raw argument is compared with the helper's FilePath before
                        // ExtendFilePath is applied, using case-sensitive string equality.
                        if (e.FilePath != null && saveFilepath.Equals(e.FilePath))
                        {
                            throw new ArgumentException("Can not save into the same excel workbook");
                        }
                        // The target is expanded and passed through IncrementFilePath, then the
                        // helper saves there, closes, and reopens. The old path is reopened, or
                        // the new file when the workbook never had a path, so the registry key
                        // stays unchanged.
                        saveFilepath = ctx.ExtendFilePath(saveFilepath, false);
                        saveFilepath = ExcelCOM.IncrementFilePath(saveFilepath, ctx.IncrementedFiles, true);
                        string oldpath = e.FilePath;
                        e.SaveExcelAs(saveFilepath);
                        e.CloseExcel();

                        if (string.IsNullOrEmpty(oldpath))
                        {
                            oldpath = saveFilepath;
                        }
                        e.OpenExcelWorkbook(oldpath, saveFilepath);
                    }
                }
                else
                {
                    ExcelCOM.ExcelApplicationNotFound();
                }
                return null;
            }
        }

        /// <summary>
        /// Removes the license subscription, ignoring any exception, before the base class
        /// disposes.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                LicenseHelper.Instance.LicenseChanged -= Instance_LicenseChanged;
            }
            catch (Exception)
            {

            }
            base.Dispose();
        }

        /// <summary>
        /// Removes invisible Excel instances through ExcelXML both before and after each
        /// calculation run.
        /// </summary>
        public override void BeforeCalculation()
        {
            ExcelXML.RemoveInvisibleExcelInstances();
        }

        public override void AfterCalculation()
        {
            ExcelXML.RemoveInvisibleExcelInstances();
        }

        /// <summary>
        /// Subscribes to CLOSEFILE calls made by other function sets; FunctionCall below receives
        /// them.
        /// </summary>
        public override List<string> RegisterFunctionCalls()
        {
            List<string> functionCalls = new List<string>();
            functionCalls.Add("CLOSEFILE");
            return functionCalls;
        }

        /// <summary>
        /// On CLOSEFILE, cleans up both backends for the file. The XML registry lookup and
        /// RemoveFileInstance use the expanded path, while CloseExcelApplication gets the argument
        /// as written.
        /// </summary>
        public override void FunctionCall(IIpContext context, string functionName, IpValue[] args)
        {
            if (functionName.Equals("CLOSEFILE"))
            {
                string filepath = context.ExtendFilePath(args[0].StringValue, false);
                // Each backend's cleanup has its own try block, so an exception while closing the
                // COM side does not skip removal of the XML entry.
                try
                {
                    ExcelCOM.RemoveFileInstance(filepath);
                    ExcelCOM.CloseExcelApplication(args[0].StringValue, true);
                }
                catch (Exception)
                {
                    
                }
                try
                {
                    if (ExcelXML.AppList.ContainsKey(filepath))
                    {
                        // The entry is read before it is removed so the helper can still be
                        // disposed afterwards.
                        var excel = ExcelXML.AppList[filepath];
                        // The entry is removed under the key it was found by; the helper's
                        // Dispose removes only its own FilePath, which can differ from that key.
                        ExcelXML.AppList.Remove(filepath);
                        excel.Dispose();
                    }
                }
                catch (Exception)
                {
                    
                }

            }
        }

        /// <summary>
        /// Imports the Win32 GetDesktopWindow call; its handle is passed to the metafile clipboard
        /// helper in InsertImage.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetDesktopWindow();
    }
}
