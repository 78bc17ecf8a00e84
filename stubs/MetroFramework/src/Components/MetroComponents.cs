// Stand-in for MetroFramework.Components: the Metro tool tip (a WinForms ToolTip in the theme's
// colours) and the style manager type it may be given.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework.Components
{
    /// <summary>Holds the style of the controls given to it; the startup page gives none.</summary>
    public class MetroStyleManager : Component
    {
    }

    public class MetroToolTip : ToolTip
    {
        private MetroThemeStyle _theme = MetroThemeStyle.Light;

        public MetroToolTip()
        {
            ApplyTheme();
        }

        public MetroColorStyle Style { get; set; }

        public MetroStyleManager StyleManager { get; set; }

        public MetroThemeStyle Theme
        {
            get { return _theme; }
            set { _theme = value; ApplyTheme(); }
        }

        private void ApplyTheme()
        {
            // Light theme: dark text on white.
            BackColor = Color.White;
            ForeColor = Color.FromArgb(17, 17, 17);
        }
    }
}
