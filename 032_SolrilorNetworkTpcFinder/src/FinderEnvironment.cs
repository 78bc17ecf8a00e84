/*
 * Holds static settings-file locations; SetPath builds the relative settings directory from the
 * two names joined by a backslash, so "A" and "B" give A\B.
 */
using System;

namespace Solrilor.NetworkTpcFinder
{
    public class FinderEnvironment
    {
        public static String SettingFile = "TpcFinder.xml";
        public static String DirectoryRelativSettingFile = "";

        private static String _companyName = "";
        private static String _productName = "";

        public static void SetPath(string companyName, string productName)
        {
            _companyName = companyName;
            _productName = productName;
            DirectoryRelativSettingFile = companyName + "\\" + productName;
        }
    }
}
