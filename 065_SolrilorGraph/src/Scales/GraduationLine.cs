namespace Solrilor.Graph.Scales
{
    /// <summary>
    /// One mark of a scale: its value, the text shown at level 0, the grid step it belongs to
    /// (used to round the text) and its level (0 major, higher levels finer subdivisions).
    /// </summary>
    public class GraduationLine
    {
        public GraduationLine(double value, double roundingGrid, int level)
            : this(value, null, roundingGrid, level)
        {
        }

        public GraduationLine(double value, string text, double roundingGrid, int level)
        {
            Value = value;
            Text = text;
            RoundingGrid = roundingGrid;
            Level = level;
        }

        public double Value { get; set; }

        public string Text { get; set; }

        public double RoundingGrid { get; set; }

        public int Level { get; set; }
    }
}
