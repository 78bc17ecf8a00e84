using System.Collections.Generic;

namespace Solrilor.Plots.Printing
{
    /// <summary>
    /// The scalar tables printed beside a display, as the print layout takes them.
    /// </summary>
    public static class TablePrintDialog
    {
        /// <summary>
        /// The print splits of the stored items that name a table.
        /// </summary>
        public static List<SplitInfo> GetSplitInfo(SplitSaveInfo saveInfo)
        {
            List<SplitInfo> result = new List<SplitInfo>();
            if (saveInfo != null)
            {
                foreach (SplitSaveInfoItem item in saveInfo.Items)
                {
                    if (!string.IsNullOrEmpty(item.TableName))
                        result.Add(new SplitInfo(item.Side, item.TableName));
                }
            }
            return result;
        }
    }
}
