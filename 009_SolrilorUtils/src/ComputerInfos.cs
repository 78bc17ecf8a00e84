using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// This class gives infos about the current computer
    /// </summary>
    public static class ComputerInfos
    {
        /// <summary>
        /// Gets the name of the computer.
        /// </summary>
        public static string ComputerName
        {
            get
            {
                return Environment.MachineName;
            }
        }

        public static string DomainName
        {
            get
            {
                try
                {
                    // Any exception from the lookup becomes an empty string, so callers cannot
                    // tell a failure from having no domain.
                    return UniqueIDHelper.GetDomainName();
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
    }
}
