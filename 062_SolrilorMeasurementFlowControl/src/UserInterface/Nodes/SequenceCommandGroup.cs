/*
 * Group row in the sequence table whose single cell value is its text. The constructor turns
 * AssignAssociatedColumns on.
 */
using System.Collections.Generic;

namespace Solrilor.MeasurementFlowControl.UserInterface.Nodes
{
    public class SequenceCommandGroup : Solrilor.Controls.Table.Nodes.Group
    {
        public SequenceCommandGroup(string text, float height)
            : base(text, height)
        {
            AssignAssociatedColumns = true;
        }

        public override List<object> GetCellValues()
        {
            return new List<object>() {Text};
        }
    }
}
