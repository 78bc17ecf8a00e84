using System;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Data class for folding reference informations.
    /// </summary>
    [Serializable]
    public class FoldingInfo
    {
        // Position in the sequence characters within the editor whereby the referenced folding region with its contents begins.
        // (including leading blank and/or newline for indent purposes)
        public int StartOffset;
        // Position in the sequence characters within the editor whereby the referenced folding region with its contents ends.
        // (including tailing blank and/or newline for indent purposes)
        public int EndOffset;
        // Flag whether the folding region which is referenced by this FoldingInfo object is folded
        public bool IsFolded;
    }
}
