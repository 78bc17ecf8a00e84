using System;

namespace Solrilor.Controls.ToolBar
{
    /// <summary>
    /// The toolbar part of a saved window layout (LayoutInfo.ToolBarLayout and the formula
    /// editor's FormulaEditorInfo.ToolBarLayout).
    /// </summary>
    [Serializable]
    public class ToolBarDockLayout
    {
    }
}
