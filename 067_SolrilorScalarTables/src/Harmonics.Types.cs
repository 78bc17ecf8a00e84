/*
 * Stores the settings of one harmonics table page as public fields for XML serialization. The
 * scalar fields share their names with the properties of HarmonicsTableOptions, and the lists keep
 * the grid's column layout and per-cell styles. CustomCellStyle marks its Font and colors
 * XmlIgnore and exposes proxy properties in their place: a FontDescription element and ARGB
 * integers, converted on every get and set.
 */
using System.Collections.Generic;
using System.Drawing;

using System.Xml.Serialization;

using Solrilor.Utils;


namespace Solrilor.ScalarTables
{
	public class HarmonicsPageDescription
	{
		public string WindowName;

		public int CurveIndex;
		public int Cursor1;
		public int Cursor2;
		/// <summary>
		/// NaN means the baseline is chosen automatically, since HarmonicsTableOptions maps NaN to
		/// its checked auto box; Hysteresis follows the same rule.
		/// </summary>
		public double BaseLine;
		public double Hysteresis;
        public int NumHarmonics;
        public NumberFormattingMode NumberFormatPeak;
        public NumberFormattingMode NumberFormatMagnitude;
        public NumberFormattingMode NumberFormatFrequency;
        public NumberFormattingMode NumberFormatPhase;

        public int NumPeakDigits;
        public int NumMagnitudeDigits;
        public int NumDeciBellDigits;
        public int NumFrequencyDigits;
        public int NumPhaseDigits;
        public bool IsActive;
        public List<int> ColumnWidths = new List<int>(); //to keep the widths of columns before the whole(Snippet grid) regenerates when we reopen it
        public List<int> ColumnDisplayIndices = new List<int>(); //to keep the display order of columns before the whole(Snippet grid) regenerates when we reopen it
        public List<CustomCellStyle> CustomCellStyles = new List<CustomCellStyle>();
        public List<bool> ColumnVisibility = new List<bool>();
        public bool IsShowingUnit = true;
	}

    public class CustomCellStyle
    {
        public int Row;
        public int Column;
        [XmlIgnore]
        public System.Drawing.Font Font;
        [XmlIgnore]
        public System.Drawing.Color BackColor;
        [XmlIgnore]
        public System.Drawing.Color ForeColor;
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Deserialization starts from these
        /// defaults and then overwrites the font and colors through the proxy properties for each
        /// element it finds.
        /// </summary>
        public CustomCellStyle()
        {
            Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular);
            BackColor = Color.White;
            ForeColor = Color.Black;
        }

        public CustomCellStyle(int row, int col)
            : this()
        {
            Row = row;
            Column = col;
        }

        [XmlElement("Font")]
        public FontDescription FontXML
        {
            get { return FontDescription.FromFont(Font); }
            set { Font = value.CreateFont(); }
        }
 
        [XmlElement("BackColor")]
        public int BackColorXML
        {
            // ToArgb packs alpha, red, green and blue into one int and FromArgb unpacks it, so
            // white is stored as -1 (0xFFFFFFFF) and read back with the same components.
            get { return BackColor.ToArgb(); }
            set { BackColor = Color.FromArgb(value); }
        }

        [XmlElement("ForeColor")]
        public int ForeColorXML
        {
            get { return ForeColor.ToArgb(); }
            set { ForeColor = Color.FromArgb(value); }
        }
    }
}
