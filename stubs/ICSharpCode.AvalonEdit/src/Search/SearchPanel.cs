// Stand-in for AvalonEdit's search panel (AvalonEdit is not served); the code only names the
// namespace; nothing is drawn.
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.Search
{
    public class SearchPanel : Control
    {
    }
}
