using System.Collections.Generic;
using System.Drawing;
using Solrilor.Plots.UserInterface;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    /// <summary>
    /// Draws a digital bus as a lane of value cells: each run of equal values is one cell with
    /// slanted ends, labelled with the value in the chosen number system or with its mnemonic.
    /// Call PrepareDrawing before DrawOn.
    /// </summary>
    public class BusDrawingPart : AbstractDigitalCurveDrawingPart
    {
        private readonly double[] _xPos;
        private readonly int[] _values;
        private readonly float _yPos;
        private readonly float _height;
        private readonly NumberSystem _numberSystem;
        private readonly MnemonicTable _table;
        private readonly List<PointF[]> _cells = new List<PointF[]>();
        private readonly List<RectangleF> _textBounds = new List<RectangleF>();
        private readonly List<string> _texts = new List<string>();

        public BusDrawingPart(double[] xPos, int[] values, float yPos, float height, NumberSystem numberSystem, MnemonicTable table)
        {
            _xPos = xPos;
            _values = values;
            _yPos = yPos;
            _height = height;
            _numberSystem = numberSystem;
            _table = table;
        }

        public override void PrepareDrawing(Graphics g)
        {
            _cells.Clear();
            _textBounds.Clear();
            _texts.Clear();
            int start = 0;
            for (int i = 1; i <= _values.Length; i++)
            {
                if (i < _values.Length && _values[i] == _values[start])
                    continue;
                float x0 = (float)_xPos[start];
                float x1 = (float)_xPos[i < _values.Length ? i : _values.Length - 1];
                float slant = System.Math.Min(_height / 2, (x1 - x0) / 2);
                float yMid = _yPos + _height / 2;
                _cells.Add(new PointF[]
                {
                    new PointF(x0, yMid), new PointF(x0 + slant, _yPos), new PointF(x1 - slant, _yPos),
                    new PointF(x1, yMid), new PointF(x1 - slant, _yPos + _height), new PointF(x0 + slant, _yPos + _height)
                });
                _textBounds.Add(new RectangleF(x0 + slant, _yPos, x1 - x0 - 2 * slant, _height));
                string mnemonic = _table == null ? null : _table.GetText(_values[start]);
                _texts.Add(mnemonic ?? FormatHelper.ConvertToNumberSystem(_values[start], _numberSystem));
                start = i;
            }
        }

        public void DrawOn(Graphics g, Pen pen, Brush textBrush)
        {
            using (Font font = new Font("Arial Narrow", 7f))
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.None;
                format.FormatFlags = StringFormatFlags.NoWrap;
                for (int i = 0; i < _cells.Count; i++)
                {
                    g.DrawPolygon(pen, _cells[i]);
                    RectangleF bounds = _textBounds[i];
                    // A value is written only where its text fits into the cell.
                    if (bounds.Width > g.MeasureText(_texts[i], font).Width)
                        g.DrawText(_texts[i], font, textBrush, bounds, format);
                }
            }
        }
    }
}
