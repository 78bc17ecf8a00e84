// Stand-in for WPF's ElementHost (WindowsFormsIntegration; WPF does not exist under Mono): a
// Windows Forms panel that keeps its WPF child; the child is not drawn. A child with text and a
// TextChanged event (AvalonEdit's editor) is shown and edited in a Windows Forms text box.
using System.Reflection;

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Panel
    {
        private System.Windows.UIElement _child;
        private TextBox _textBox;

        public System.Windows.UIElement Child
        {
            get { return _child; }
            set
            {
                _child = value;
                _textBox?.Dispose();
                _textBox = null;
                PropertyInfo text = value?.GetType().GetProperty("Text", typeof(string));
                EventInfo changed = value?.GetType().GetEvent("TextChanged");
                if (text == null || changed == null)
                    return;
                TextBox box = new TextBox { Multiline = true, AcceptsTab = true, WordWrap = false, Dock = DockStyle.Fill };
                box.Text = (string)text.GetValue(value);
                bool syncing = false;
                box.TextChanged += (s, e) =>
                {
                    if (syncing)
                        return;
                    syncing = true;
                    text.SetValue(value, box.Text);
                    syncing = false;
                };
                changed.AddEventHandler(value, new EventHandler((s, e) =>
                {
                    if (syncing || box.IsDisposed)
                        return;
                    syncing = true;
                    box.Text = (string)text.GetValue(value);
                    syncing = false;
                }));
                _textBox = box;
                Controls.Add(box);
            }
        }
    }
}
