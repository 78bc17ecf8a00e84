/*
 * CellData holds the display settings for one cell of scalar table B: the scalar function it
 * shows, its size, fonts, colors, digit count, number format and visibility flags. Font, Color and
 * Function members are hidden from XML serialization and mirrored by companion properties that
 * convert them to FontDescription, ARGB integers and ScalarFunctionDesc. A static default instance
 * is built from ScalarFunctionTable_B.ExternScalarTableElements when that is set.
 * GetDefaultCellData hands out copies of it, and SetDefaultCellData replaces it and writes its
 * number settings back to the external elements.
 */
using System.Drawing;
using System.Xml.Serialization;
using Solrilor.Utils;
using Solrilor.ScalarTables.Common;

namespace Solrilor.ScalarTables.ScalarTableB
{
    public class CellData
    {
        private ScalarFunction _function;
        private int _height;
        private int _width;
        private Font _font;
        private string _HeaderText;
        private Font _headerFont;
        private Color _backColor;
        private Color _foreColor;
        private ConditionalBackColor _conditionalBackColor;
        private int _nDigits;
        private bool _engineeringMode;
        private NumberFormattingMode _numberFormat;
        private bool _showUnit;
        private bool _showCursor;
        private bool _showBNCSource;
        private bool _showFileName;
        private bool _showRenamedCell;


        /// <summary>
        /// Shared template for new cells; it is only read through copies and only replaced through
        /// SetDefaultCellData.
        /// </summary>
        private static CellData _defaultCellData;

        /// <summary>
        /// Fills every field except _showRenamedCell, which stays false; the other constructors
        /// chain here first and then overwrite.
        /// </summary>
        public CellData()
        {
            _function = null;

            _height = 100;
            _width = 20;

            IExternScalarTableElements ExternScalarElements = ScalarFunctionTable_B.ExternScalarTableElements;
            _font = (ExternScalarElements != null) ? ExternScalarElements.Font : new Font("Microsoft Sans Serif", 8f);
            _headerFont = (ExternScalarElements != null) ? ExternScalarElements.Font : new Font("Microsoft Sans Serif", 8f);
            _HeaderText = "";
            _backColor = Color.White;
            _foreColor = Color.Black;
            _conditionalBackColor = new ConditionalBackColor();
            _nDigits = (ExternScalarElements != null) ? ExternScalarElements.NDigits : 3;
            _engineeringMode = (ExternScalarElements != null) ? ExternScalarElements.EngineeringMode : false;
            // An engineering flag read from the external elements is turned into
            // NumberFormattingMode.Engineering, so a fresh cell carries that choice only in
            // _numberFormat.
            if (_engineeringMode) {
                _numberFormat = NumberFormattingMode.Engineering;
                _engineeringMode = false; // only set to engineering format at first load of default settings.
            }
            else {
                _numberFormat = NumberFormattingMode.StandardWithPrefix;
            }

            _showUnit = true;
            _showCursor = true;
            _showBNCSource = true;
            _showFileName = true;
        }

        /// <summary>
        /// The values passed in replace those set by this(), including a null font if one is given;
        /// HeaderText is always reset to an empty string.
        /// </summary>
        public CellData(ScalarFunction function, int width, int height, Font font, Font headerFont, Color backColor, Color foreColor, ConditionalBackColor conditionalBackColor, int nDigits, bool engineeringMode, NumberFormattingMode nrFormat, bool showUnit, bool showCursor, bool showBNCSource, bool showFileName)
            : this()
        {
            _function = function;
            _height = height;
            _width = width;
            _font = font;
            _headerFont = headerFont;
            _HeaderText = "";
            _backColor = backColor;
            _foreColor = foreColor;
            _conditionalBackColor = conditionalBackColor;
            _nDigits = nDigits;
            _engineeringMode = engineeringMode;
            _numberFormat = nrFormat;
            _showUnit = showUnit;
            _showCursor = showCursor;
            _showBNCSource = showBNCSource;
            _showFileName = showFileName;
        }

        /// <summary>
        /// Shallow copy: the same ScalarFunction, Font and ConditionalBackColor objects end up
        /// shared with cd. HeaderText is not copied and ShowRenamedCell keeps its default false.
        /// </summary>
        public CellData(CellData cd) : this()
        {
            _function = cd.Function;
            _height = cd.Height;
            _width = cd.Width;
            _font = cd.Font;
            _headerFont = cd.HeaderFont;
            _HeaderText = "";
            _backColor = cd.BackColor;
            _foreColor = cd.ForeColor;
            _conditionalBackColor = cd.ConditionalBackColor;
            _nDigits = cd.NDigits;
            _engineeringMode = cd.EngineeringMode;
            _numberFormat = cd.NumberFormat;
            _showUnit = cd.ShowUnit;
            _showCursor = cd.ShowCursor;
            _showBNCSource = cd.ShowBNCSource;
            _showFileName = cd.ShowFileName;
        }

        [XmlIgnore]
        public ScalarFunction Function { 
            get { return _function; }
            set { _function = value; }
        }

        /// <summary>
        /// The getter returns null when no function is set. The setter needs a non-null
        /// description: it looks the function up by ID, then copies cursors, primary trace and
        /// parameters by index, so the description must not list more parameters than the function
        /// has.
        /// </summary>
        [XmlElement("Function")]
        public ScalarFunctionDesc FunctionXML {
            get {
                ScalarFunctionDesc sfdsc = null;
                if (_function != null) {
                    sfdsc = _function.GetDescription();
                }

                return sfdsc;

            }
            set {
                _function = ScalarFunctionList.GetScalarFunction(value.ID);
                _function.Cursor1 = value.Cursor1;
                _function.Cursor2 = value.Cursor2;
                _function.TraceParameter.SetDescription(value.PrimaryTrace);
                for (int i = 0; i < value.Parameters.Count; i+=1) {
                    _function.Parameters[i].SetDescription(value.Parameters[i]);
                }
            }

        }

        public int Height {
            get { return _height; }
            set {_height = value; }
        }
        
        public int Width {
            get {return _width;}
            set {_width = value;  }
        }

        [XmlIgnore]
        public Font Font { 
            get { return _font; }
            set { _font = value; }
        }

        /// <summary>
        /// Fonts round-trip through FontDescription, so the object read back is a new Font, not the
        /// one that was saved.
        /// </summary>
        [XmlElement("Font")]
        public FontDescription FontXML
        {
            get { return FontDescription.FromFont(_font); }
            set { _font = value.CreateFont(); }
        }

        [XmlIgnore]
        public Font HeaderFont
        {
            get { return _headerFont; }
            set { _headerFont = value; }
        }

        [XmlElement("HeaderFont")]
        public FontDescription HeaderFontXML
        {
            get { return FontDescription.FromFont(_headerFont); }
            set { _headerFont = value.CreateFont(); }
        }

        [XmlElement("HeaderText")]
        public string HeaderText {
            get { return _HeaderText; }
            set { _HeaderText = value; }
        }

        [XmlIgnore]
        public Color BackColor { 
            get { return _backColor; }
            set { _backColor = value; }
        }

        /// <summary>
        /// Stored as a signed ARGB integer; for example Color.White is 0xFFFFFFFF, which serializes
        /// as -1.
        /// </summary>
        [XmlElement("BackColor")]
        public int BackColorXML
        {
            get { return _backColor.ToArgb(); }
            set { _backColor = Color.FromArgb (value); }
        }

        [XmlIgnore]
        public Color ForeColor { 
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        /// <summary>
        /// Same ARGB conversion as BackColorXML; Color.Black is 0xFF000000, written as -16777216.
        /// </summary>
        [XmlElement("ForeColor")]
        public int ForeColorXML
        {
            get { return _foreColor.ToArgb(); }
            set { _foreColor = Color.FromArgb (value); }
        }

        public ConditionalBackColor ConditionalBackColor {
            get { return _conditionalBackColor; }
            set { _conditionalBackColor = value; }
        }

        public int NDigits {
            get { return _nDigits; }
            set { _nDigits = value; }
        }

        public bool EngineeringMode {
            get { return _engineeringMode; }
            set { _engineeringMode = value; }
        }

        public NumberFormattingMode NumberFormat {
            get { return _numberFormat; }
            set { _numberFormat = value; }
        }

        public bool ShowUnit {
            get { return _showUnit; }
            set { _showUnit = value; }
        }

        public bool ShowCursor {
            get { return _showCursor; }
            set { _showCursor = value; }
        }

        public bool ShowRenamedCell {
            get { return _showRenamedCell; }
            set { _showRenamedCell = value; }
        }

        /// <summary>
        /// The XML element name is ShowSource, so renaming it would break reading of files already
        /// saved.
        /// </summary>
        [XmlElement("ShowSource")]
        public bool ShowBNCSource {
            get { return _showBNCSource; }
            set { _showBNCSource = value; }
        }

        public bool ShowFileName {
            get { return _showFileName; }
            set { _showFileName = value; }
        }

        /// <summary>
        /// Returns an empty string without a function, the error text when the result has one, and
        /// otherwise the value with two decimals and group separators in the current culture, for
        /// example 1234.567 gives "1,234.57" under an English culture.
        /// </summary>
        public override string ToString()
        {
            if (this._function == null)
                return string.Empty;

            if (this._function.Result.Error == null)
                return string.Format("{0:N2}", this._function.Result.DoubleValue);

            else
                return this._function.Result.Error.ToString();
        }

        /// <summary>
        /// Runs once, before the first use of CellData. Without external elements both fonts here
        /// are null, unlike the instance constructor's fallback font, because the explicit
        /// arguments overwrite what this() set. Unlike the instance constructor, the number format
        /// is taken directly from the external elements.
        /// </summary>
        static CellData()
        {
            IExternScalarTableElements ExternScalarElements = ScalarFunctionTable_B.ExternScalarTableElements;
            Font DefaultFont = (ExternScalarElements != null) ? ExternScalarElements.Font : null;
            int nDigits = (ExternScalarElements != null) ? ExternScalarElements.NDigits : 3;
            bool engineeringMode = (ExternScalarElements != null) ? ExternScalarElements.EngineeringMode : false;
            NumberFormattingMode numberFormat = (ExternScalarElements != null) ? ExternScalarElements.NumberFormat : NumberFormattingMode.StandardWithPrefix;
            _defaultCellData = new CellData(null, 100, 20, DefaultFont, DefaultFont, Color.White, Color.Black, new ConditionalBackColor(), nDigits, engineeringMode, numberFormat, true, true, true, true);   
        }

        /// <summary>
        /// Returns a copy so callers can change size, colors or flags without touching the
        /// template; the referenced Font and ConditionalBackColor objects are still shared with it.
        /// </summary>
        public static CellData GetDefaultCellData()
        {
            return new CellData(_defaultCellData);
        }

        /// <summary>
        /// Stores a copy with Function cleared, so the template never points at a live function
        /// while cd keeps its own. The external elements must be non-null; they receive NDigits,
        /// EngineeringMode and NumberFormat, so later constructors that read from them pick up
        /// these values.
        /// </summary>
        public static void SetDefaultCellData(CellData cd, IExternScalarTableElements ExternScalarElements)
        {
            _defaultCellData = new CellData(cd);
            _defaultCellData.Function = null;

            ExternScalarElements.NDigits = cd.NDigits;
            ExternScalarElements.EngineeringMode = cd.EngineeringMode;
            ExternScalarElements.NumberFormat = cd.NumberFormat;
            
        }


    }

}
