namespace Solrilor.Controls.Table
{
    /// <summary>
    /// How clicking a row selects: None leaves the selection alone, One replaces it, Multiple lets
    /// Ctrl and Shift add rows.
    /// </summary>
    public enum TableSelectionMode
    {
        None,
        One,
        Multiple
    }
}
