/*
 * Multiplies each DataGridView column width by the horizontal factor, rounding up; e.g. by 1.25,
 * 100 becomes 125 and 101 becomes 127.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.Utils.GDI
{
    public static class WinFormsScalingHelper
    {
        public static void ScaleDataGridView(System.Drawing.SizeF factor, DataGridView dataGridView)
        {
            foreach (DataGridViewColumn col in dataGridView.Columns)
                col.Width = (int) Math.Ceiling(col.Width*factor.Width);
        }
    }
}
