/*
 * Two rotation senses: Clockwise is zero and AntiClockwise is one.
 */
namespace Solrilor.Controls
{
    public enum Direction
    {
        Clockwise = 0,
        AntiClockwise = 1
    }
}
