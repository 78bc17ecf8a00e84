using System;
using System.IO;

namespace Solrilor.Utils
{
    /// <summary>
    /// Names of the running product and the folders it keeps its files in. The folders are made
    /// on first use.
    /// </summary>
    public static class ApplicationInfo
    {
        private static string _productName;

        /// <summary>
        /// Company of the entry assembly.
        /// </summary>
        public static string AssemblyCompany
        {
            get { return AssemblyReader.FromEntryAssembly().CompanyName; }
        }

        /// <summary>
        /// Product of the entry assembly.
        /// </summary>
        public static string AssemblyProduct
        {
            get { return AssemblyReader.FromEntryAssembly().ProductName; }
        }

        /// <summary>
        /// Product name used in the folder names; AssemblyProduct until a program sets its own.
        /// </summary>
        public static string ProductName
        {
            get { return _productName ?? AssemblyProduct; }
            set { _productName = value; }
        }

        /// <summary>
        /// The user's folder for experiments and data: Documents\ProductName.
        /// </summary>
        public static string DataPath
        {
            get { return CreateFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ProductName)); }
        }

        /// <summary>
        /// The user's settings folder: ApplicationData\AssemblyCompany\ProductName.
        /// </summary>
        public static string ApplicationDataPath
        {
            get { return CreateFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyCompany, ProductName)); }
        }

        /// <summary>
        /// The folder shared by all users (templates, logs): CommonApplicationData\AssemblyCompany\ProductName.
        /// </summary>
        public static string CommonApplicationDataPath
        {
            get { return CreateFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyCompany, ProductName)); }
        }

        private static string CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
