/*
 * Finds where an Inno Setup installer put a product by reading the InstallLocation value under
 * that product's uninstall registry key in the local machine hive. GetProductVersName builds the
 * key name, so "Tool", 2, 5 gives "Tool_2.5_is1".
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Solrilor.Utils
{
    public class InnoSetupHelper
    {
        private InnoSetupHelper()
        {
        }

        public static string GetProductVersName(string productName, int major, int minor)
        {
            return string.Format("{0}_{1}.{2}_is1", productName, major, minor);
        }

        public static string GetInstallLocation(string productVersName, bool is64Bit)
        {
            string installLocation = null;
            try
            {
                RegistryKey rk = null;
                // The registry view chooses between the 64-bit and 32-bit key layouts, so the flag
                // decides which set of uninstall entries is searched.
                if (is64Bit)
                {
                    rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }

                if (rk != null)
                {
                    string subKeyPath = Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", productVersName);
                    RegistryKey productDataKey = rk.OpenSubKey(subKeyPath, false);
                    if (productDataKey != null)
                    {
                        // If the value is missing, ToString throws, and the catch turns that into
                        // a null result like any other registry error.
                        installLocation = productDataKey.GetValue("InstallLocation").ToString();
                        productDataKey.Dispose();
                    }
                    rk.Dispose();
                }
            }
            catch (Exception)
            {
            }
            return installLocation;
        }
    }
}
