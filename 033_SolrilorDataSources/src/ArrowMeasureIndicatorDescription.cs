/*
 * Describes an arrow between two vertical cursor positions that shows a measured value. It holds
 * the two positions with their cursor layouts, the text styling, the number formatting and the
 * waveform it belongs to, and has no behaviour of its own.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
    public class ArrowMeasureIndicatorDescription
	{
		public double CrsPos1;
        public double CrsPos2;
        public VerticalCursorLayout CursorLayout1;
        public VerticalCursorLayout CursorLayout2;
        public double ArrowPosition;
        public FontDescription FontDescription;
		public ColorDescription Color;
	
        /// <summary>
        /// Color values are assigned straight to ColorDescription fields, so an implicit conversion
        /// from Color exists; text starts white on a transparent background with no border.
        /// </summary>
        public ColorDescription TextColor = System.Drawing.Color.White;
        public ColorDescription BackColor = System.Drawing.Color.Transparent;
        public BorderType BorderType = BorderType.None;
        public ColorDescription BorderColor = System.Drawing.Color.Transparent;
        public float BorderThickness = 0.5f;
        
        public int NumberOfDigits;
		public NumberFormattingMode NumberFormat;
		public bool ShowUnit;
		public int BlockNr = 0;
        public MeasureType Type = MeasureType.Time;
        public string Text;
        public string AttachedWaveformID;
	}
}
