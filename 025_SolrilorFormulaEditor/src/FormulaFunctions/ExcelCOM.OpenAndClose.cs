using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public partial class ExcelCOM
    {
        /// <summary>
        /// Starts an Excel application without alerts and keeps it under key. For a file that is
        /// opened afterwards (<paramref name="forExistingFile"/>) it gets no workbook; otherwise a new
        /// empty workbook is added and kept under the same key.
        /// </summary>
        public static KeyValuePair<string, Application> OpenExcel(string key, bool forExistingFile)
        {
            Application excelApp = new Application();
            excelApp.DisplayAlerts = false;
            excelApp.WorkbookBeforeClose += excelApp_WorkbookBeforeClose;
            if (!forExistingFile)
            {
                AddWorkbook(key, excelApp.Workbooks.Add());
            }
            return AddApplication(key, excelApp);
        }

        /// <summary>
        /// Closes the workbook kept under key without saving and forgets its application,
        /// workbook and sheet; with <paramref name="quit"/> the application is ended too.
        /// </summary>
        public static void CloseExcelApplication(string key, bool quit)
        {
            Workbook workbook = FindWorkbook(key);
            if (workbook != null)
            {
                workbook.Close(false);
            }
            RemoveExcelObjects(key, quit);
        }

        /// <summary>
        /// Drops the application, workbook and selected sheet kept under key; with
        /// <paramref name="quit"/> the application is ended.
        /// </summary>
        public static void RemoveExcelObjects(string key, bool quit)
        {
            Application excelApp = FindApplication(key);
            AppList.RemoveAll(item => item.Key.ToLower().Equals(key.ToLower()));
            Workbooklist.RemoveAll(item => item.Key.ToLower().Equals(key.ToLower()));
            SelectedWorksheet.RemoveAll(item => item.Key.ToLower().Equals(key.ToLower()));
            if (quit && excelApp != null)
            {
                excelApp.WorkbookBeforeClose -= excelApp_WorkbookBeforeClose;
                excelApp.Quit();
            }
        }

        /// <summary>
        /// Writes the values in one block from the range's first cell on: down the column when
        /// <paramref name="IsColumnSelected"/>, else along the row. NaN leaves its cell empty.
        /// </summary>
        public static void WriteExcelArray<T>(Worksheet sheet, Range range, bool IsColumnSelected, T[] array)
        {
            if (array.Length == 0)
                return;
            object[,] values = IsColumnSelected ? new object[array.Length, 1] : new object[1, array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                object value = array[i];
                if (value is double && double.IsNaN((double)value))
                    value = null;
                if (IsColumnSelected)
                    values[i, 0] = value;
                else
                    values[0, i] = value;
            }
            int lastRow = IsColumnSelected ? range.Row + array.Length - 1 : range.Row;
            int lastColumn = IsColumnSelected ? range.Column : range.Column + array.Length - 1;
            sheet.get_Range(GetCellReference(range.Column, range.Row), GetCellReference(lastColumn, lastRow)).Value = values;
        }
    }
}
