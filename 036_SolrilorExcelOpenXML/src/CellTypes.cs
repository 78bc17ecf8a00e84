namespace Solrilor.ExcelOpenXML
{
    /// <summary>
    /// Enum for different cell types in Excel
    /// </summary>
    public enum CellTypes
    {
        /// <summary>
        /// Cell type text. Example: Text cell
        /// </summary>
        Text,
        /// <summary>
        /// Cell type number. Example: 1234.
        /// </summary>
        Number,
        /// <summary>
        /// Cell type formated number. Example: 12.34.
        /// </summary>
        FormatedNumber,
        /// <summary>
        /// Slot type date. Example: "2003-10-22" or "22.10.2003" or "22/10/2003"
        /// </summary>
        Date,
        /// <summary>
        /// Cell type formula. Example: "=IF(A1=10,20,30)".
        /// </summary>
        Formula,
        /// <summary>
        /// Cell type title header.
        /// </summary>
        Header
    }
}
