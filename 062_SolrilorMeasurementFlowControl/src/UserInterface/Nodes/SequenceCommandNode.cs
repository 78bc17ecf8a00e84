/*
 * Table row for one sequence that shows the sequence name in a single cell. When HasRemoteMfc is
 * set and the sequence is external, the row appends a resource note to the name and PaintCell
 * draws that first cell in bold. Other cells, and the first cell in the plain case, are drawn by
 * the base node.
 */
using Solrilor.Controls.Table;
using Solrilor.Utils;
using System.Collections.Generic;
using System.Drawing;

namespace Solrilor.MeasurementFlowControl.UserInterface.Nodes
{
    public class SequenceCommandNode : Solrilor.Controls.Table.Nodes.Node
    {
        private bool _hasRemoteMfc;

        public SequenceCommandNode(float height, AbstractSequence sequence)
            : base(height)
        {
            AssignAssociatedColumns = true;

            Sequence = sequence;
        }

        public AbstractSequence Sequence { get; set; }

        public bool HasRemoteMfc
        {
            get { return _hasRemoteMfc; }
            set
            {
                // Returns early on an unchanged value, so Refresh runs only on a real change.
                if (_hasRemoteMfc == value)
                    return;
                _hasRemoteMfc = value;
                Refresh();
            }
        }

        public override List<object> GetCellValues()
        {
            // Sequence must be set before the row is shown or painted, because both this method
            // and PaintCell dereference it.
            string text = Sequence.Name;

            if (HasRemoteMfc && Sequence.IsExternalSequence)
            {
                text += " (" + Resource.AvailableForRemote + ")";
            }

            var cellValues = new List<object>() { text };

            return cellValues;
        }

        public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            if (index == 0)
            {
                // The text comes from GetCellValue(0) rather than from value. It is drawn with a
                // temporary bold font, which is disposed right after drawing.
                object text = GetCellValue(0);
                if (HasRemoteMfc && Sequence.IsExternalSequence)
                {
                    using (var font = new Font(Control.Font, FontStyle.Bold))
                    {
                        DrawingHelper.RenderText(ctx.Graphics, text.ToString(), font, Brushes.Black, cellBounds, ContentAlignment.MiddleLeft);
                    }
                }
                else
                {
                    return base.PaintCell(ctx, cellBounds, index, value);
                }
            }
            else
            {
                return base.PaintCell(ctx, cellBounds, index, value);
            }
            // Only the custom bold path reaches this false. The other paths return the base
            // result.
            return false;
        }
    }
}
