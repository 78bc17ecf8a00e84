// Stand-in for AvalonEdit's Boxes (AvalonEdit is not served): a boxed false, for dependency
// property defaults.
namespace ICSharpCode.AvalonEdit.Utils
{
    public static class Boxes
    {
        public static readonly object False = false;
    }
}
