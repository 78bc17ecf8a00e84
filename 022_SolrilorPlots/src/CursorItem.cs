// ReSharper disable CheckNamespace
namespace Solrilor.Plots
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// this class encapsulates a <seealso cref="VerticalCursor"/> so that a list
    /// of cursors can be set as a data source
    /// </summary>
    public class CursorItem
    {
        public CursorItem(VerticalCursor cursor)
        {
            Cursor = cursor;
        }

        public VerticalCursor Cursor { get; }

        /// <summary>
        /// override basic ToString() method
        /// </summary>
        public override string ToString()
        {
            if (Cursor == null)
            {
                return "None"; // should never happen
            }
            // List controls bound to a list of these items show this text, so each entry appears
            // under its cursor's name.
            return Cursor.CursorName;            
        }
    }
}
