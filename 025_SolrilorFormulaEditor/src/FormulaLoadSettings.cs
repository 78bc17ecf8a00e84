namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// How a formula file is opened in the editor pages.
    /// </summary>
    public class FormulaLoadSettings
    {
        public FormulaLoadSettings()
        {
        }

        public FormulaLoadSettings(bool isMainFormula, bool loadIntoMainFormula)
        {
            IsMainFormula = isMainFormula;
            LoadIntoMainFormula = loadIntoMainFormula;
        }

        /// <summary>
        /// The opened editor becomes the main formula.
        /// </summary>
        public bool IsMainFormula { get; set; }

        /// <summary>
        /// The file is loaded into the main formula's editor instead of a new one.
        /// </summary>
        public bool LoadIntoMainFormula { get; set; }

        /// <summary>
        /// A new editor goes onto the formula page rather than a tab page of its own.
        /// </summary>
        public bool LoadIntoSeparateFormulaPage { get; set; }

        /// <summary>
        /// Function to show once the file is open; null or empty shows the start.
        /// </summary>
        public string GoToFunctionName { get; set; }
    }
}
