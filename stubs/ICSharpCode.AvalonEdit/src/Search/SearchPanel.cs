// Stand-in for AvalonEdit's search panel (AvalonEdit is not served); the code only names the
// namespace, and WPF does not run under Mono.
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.Search
{
    public class SearchPanel : Control
    {
    }
}
