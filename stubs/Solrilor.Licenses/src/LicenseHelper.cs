// Stand-in for the licence service of the product (Solrilor.Licenses), which is not in the tree:
// no licence is installed here, so every licensed feature is refused and the licence never changes.
using System;

namespace Solrilor.Licenses
{
    /// <summary>
    /// Tells which licensed features may be used.
    /// </summary>
    public class LicenseHelper
    {
        private static readonly LicenseHelper _instance = new LicenseHelper();

        public static LicenseHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised when the installed licence changes.
        /// </summary>
        public event EventHandler<LicenseEventArgs> LicenseChanged;

        /// <summary>
        /// No licence is installed: no feature is licensed.
        /// </summary>
        public bool HasFeature(string feature)
        {
            return false;
        }
    }

    /// <summary>
    /// Arguments of LicenseHelper.LicenseChanged.
    /// </summary>
    public class LicenseEventArgs : EventArgs
    {
    }
}
