/*
 * Holds a cell's state, a value and a unit string as get-only properties set once by the
 * constructor; the unit is empty when omitted.
 */
namespace Solrilor.Plots
{
    public class CellValue
    {
        public CellValue(CellState state, object value, string unit = "")
        {
            this.State = state;
            this.Value = value;
            this.Unit = unit;
        }

        public CellState State { get; }

        public object Value { get; }

        public string Unit { get; }
    }
}
