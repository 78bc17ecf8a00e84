/*
 * Names one input by device index, board letter, zero-based input index and calculation type, with
 * all four fields public and writable after construction.
 */
using Solrilor.Utils;

namespace Solrilor.DataSources
{
    public class InputDesignation
    {
        public int DevIx;
        public char Board;
        public int InputIx; //Starting at 0
        public CalculationType MathType;
        public InputDesignation(int DevIx, char Board, int InputIx, CalculationType MathType)
        {
            this.DevIx = DevIx;
            this.Board = Board;
            this.InputIx = InputIx;
            this.MathType = MathType;
        }
    }
}
