/*
 * Keeps a case-insensitive registry of ExcelHelper instances, each wrapped with a LeaveOpen flag.
 * Implicit conversions move between a helper and its wrapper. Disposing a wrapper removes its
 * helper's file path from the registry and closes it, and RemoveInvisibleExcelInstances closes and
 * removes every entry not marked LeaveOpen.
 */
using Solrilor.ExcelOpenXML;
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public class ExcelHelperWrapper : IDisposable
    {
        public ExcelHelperWrapper()
        {
            
        }
        
        public bool LeaveOpen { get; set; }
        
        public ExcelHelper Helper { get; set; }
        
        public void Dispose()
        {
            if (Helper != null)
            {
                // Removes by Helper.FilePath, so an entry stored under a different key stays in
                // AppList; Dictionary.Remove ignores a key that is absent.
                ExcelXML.AppList.Remove(Helper.FilePath);
                Helper.CloseExcel();
            }
        }

        public static implicit operator ExcelHelperWrapper(ExcelHelper helper)
        {
            // A wrapper made this way has LeaveOpen false, so RemoveInvisibleExcelInstances will
            // close it.
            return new ExcelHelperWrapper() { Helper = helper };
        }

        public static implicit operator ExcelHelper(ExcelHelperWrapper wrapper)
        {
            return wrapper.Helper;
        }
    }

    public class ExcelXML
    {
        private static Dictionary<string, ExcelHelperWrapper> _appList = new Dictionary<string, ExcelHelperWrapper>(StringComparer.InvariantCultureIgnoreCase);
        public static Dictionary<string, ExcelHelperWrapper> AppList
        {
            get { return _appList; } 
            set { _appList = value; }
        }

        public static bool TryGetHelper(string key, out ExcelHelper helper)
        {
            ExcelHelperWrapper wrapper;
            
            if (AppList.TryGetValue(key, out wrapper))
            {
                helper = wrapper.Helper;
                return true;
            }
            else
            {
                helper = null;
                return false;
            }
        }

        public static void SelectDefaultSheet(string key)
        {
            if (AppList.ContainsKey(key))
            {
                ExcelHelper helper = (ExcelHelper)AppList[key];
                helper.SelectSheet(1);
            }
            else
                ExcelCOM.ExcelApplicationNotFound();
        }

        public static void RemoveInvisibleExcelInstances()
        {
            List<string> removeKeys = new List<string>();
            
            foreach (string key in AppList.Keys)
            {
                ExcelHelperWrapper wrapper = AppList[key];
                if (!wrapper.LeaveOpen)
                {
                    wrapper.Helper.CloseExcel();
                    removeKeys.Add(key);
                }
            }

            // Keys are removed after the loop because changing a Dictionary while its Keys are
            // enumerated throws.
            foreach (string key in removeKeys)
            {
                AppList.Remove(key);
            }
        }
    }
}
