// Stand-in for WPF's ElementHost (WindowsFormsIntegration; WPF does not exist under Mono): a
// Windows Forms panel that keeps its WPF child; the child is not drawn.
namespace System.Windows.Forms.Integration
{
    public class ElementHost : Panel
    {
        public System.Windows.UIElement Child { get; set; }
    }
}
