// Stand-in for BrightIdeasSoftware.OLVColumn: a list view column that shows one property (its
// AspectName) of each row's model object.
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVColumn : ColumnHeader
    {
        /// <summary>The name of the model's property shown in this column.</summary>
        public string AspectName { get; set; }

        public bool IsTileViewColumn { get; set; }

        public bool Sortable { get; set; } = true;

        public bool UseInitialLetterForGroup { get; set; }

        /// <summary>The text of the column's aspect for model, empty when it has none.</summary>
        internal string GetText(object model)
        {
            if (model == null || string.IsNullOrEmpty(AspectName))
                return string.Empty;
            PropertyInfo property = model.GetType().GetProperty(AspectName);
            object value = property != null ? property.GetValue(model, null) : null;
            return value == null ? string.Empty : value.ToString();
        }
    }
}
