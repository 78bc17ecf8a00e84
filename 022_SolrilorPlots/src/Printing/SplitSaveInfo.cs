using System;
using System.Collections.Generic;

namespace Solrilor.Plots.Printing
{
    /// <summary>
    /// Which scalar tables are printed beside a display, and on which side; stored with the view.
    /// </summary>
    [Serializable]
    public class SplitSaveInfo
    {
        public List<SplitSaveInfoItem> Items = new List<SplitSaveInfoItem>();

        /// <summary>
        /// Binds the items to the tables the host shows, so they follow renamed tables.
        /// </summary>
        public void SetExternDisplayElement(IExternDisplayElements externDisplayElements)
        {
            foreach (SplitSaveInfoItem item in Items)
                item.SetExternDisplayElement(externDisplayElements);
        }
    }
}
