using System;
using System.Collections.Generic;

namespace Solrilor.Controls.ToolBar
{
    /// <summary>
    /// Saved state of one toolbar: its name, place in the order, visibility and the visibility of
    /// its tagged buttons and labels. Public fields, so the XmlSerializer writes all of it.
    /// </summary>
    [Serializable]
    public class ToolbarDescription
    {
        public string name;
        public int OrderNumber;
        public bool IsAvailable;
        public List<ButtonDescription> buttonDescriptions = new List<ButtonDescription>();
        public List<LabelDescription> labelDescriptions = new List<LabelDescription>();
    }

    /// <summary>
    /// Saved state of one toolbar button, found again by its Tag.
    /// </summary>
    [Serializable]
    public class ButtonDescription
    {
        public string TagName;
        public bool IsAvailable;
        public bool IsChecked;
    }

    /// <summary>
    /// Saved state of one toolbar label, found again by its Tag.
    /// </summary>
    [Serializable]
    public class LabelDescription
    {
        public string TagName;
        public bool IsAvailable;
    }
}
