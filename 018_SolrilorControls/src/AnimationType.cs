/*
 * Four animation kinds named after the sides, with fixed values zero to three.
 */
namespace Solrilor.Controls
{
    public enum AnimationType
    {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3
    }
}
