// Stand-in for MetroFramework.Controls: thin subclasses of the WinForms controls that 006's Metro
// startup page places (user control, tab control, panel, label, link, tile, combo box, button,
// check box).
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    public class MetroUserControl : UserControl
    {
        /// <summary>Whether the control can take the focus.</summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    public class MetroTabControl : TabControl
    {
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    public class MetroPanel : Panel
    {
        // The plain panel draws system scroll bars; these keep the Metro bar settings.
        public bool HorizontalScrollbarBarColor { get; set; }
        public bool HorizontalScrollbarHighlightOnWheel { get; set; }
        public int HorizontalScrollbarSize { get; set; } = 10;
        public bool VerticalScrollbarBarColor { get; set; }
        public bool VerticalScrollbarHighlightOnWheel { get; set; }
        public int VerticalScrollbarSize { get; set; } = 10;
    }

    public class MetroLabel : Label
    {
        private MetroLabelSize _fontSize = MetroLabelSize.Medium;
        private MetroLabelWeight _fontWeight = MetroLabelWeight.Light;

        public MetroLabelSize FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; Font = MetroFonts.Label(Font, _fontSize, _fontWeight); }
        }

        public MetroLabelWeight FontWeight
        {
            get { return _fontWeight; }
            set { _fontWeight = value; Font = MetroFonts.Label(Font, _fontSize, _fontWeight); }
        }
    }

    /// <summary>A flat button drawn as a link.</summary>
    public class MetroLink : Button
    {
        private bool _useStyleColors;

        public MetroLink()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Cursor = Cursors.Hand;
        }

        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        /// <summary>Draws the text in the style's accent colour.</summary>
        public bool UseStyleColors
        {
            get { return _useStyleColors; }
            set { _useStyleColors = value; ForeColor = value ? MetroFonts.StyleColor : SystemColors.ControlText; }
        }
    }

    /// <summary>A large flat button in the style colour with its text at the bottom left.</summary>
    public class MetroTile : Button
    {
        private MetroTileTextSize _tileTextFontSize = MetroTileTextSize.Medium;

        public MetroTile()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            BackColor = MetroFonts.StyleColor;
            ForeColor = Color.White;
            TextAlign = ContentAlignment.BottomLeft;
        }

        /// <summary>The control shown on the tile.</summary>
        public Control ActiveControl { get; set; }

        public MetroTileTextSize TileTextFontSize
        {
            get { return _tileTextFontSize; }
            set { _tileTextFontSize = value; Font = MetroFonts.Tile(Font, value); }
        }

        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    public class MetroComboBox : ComboBox
    {
        public MetroComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    public class MetroButton : Button
    {
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    public class MetroCheckBox : CheckBox
    {
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }
}
