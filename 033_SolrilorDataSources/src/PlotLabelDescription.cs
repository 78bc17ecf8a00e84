/*
 * Stores the settings of a text label placed on a plot and of a vertical cursor. A label is
 * positioned at a cursor position plus an x and y offset within a band, and may be attached to a
 * waveform and block; its styling and number formatting mirror the arrow indicator's fields.
 * VerticalCursorLayout holds how a cursor line, its crosshair and circle are drawn, whether it
 * stays at a fixed screen position, and how its measured value is shown. Neither class has logic
 * beyond default values.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
	public class PlotLabelDescription
	{
		public string Text;
		public double TimeFractionCursor;
		[Obsolete("Don't use this field anymore! The TimeFractionCursor field contains the whole position due to the axis mode")]
        public DateTime? AbsoluteTimeCursor;
		public double xRelativeToCursor;
		public double yRelativeToCursor;
		public int Band;
		public FontDescription FontDescription;
		public ColorDescription Color;

		public ColorDescription TextColor = System.Drawing.Color.White;
		public ColorDescription BackColor = System.Drawing.Color.Transparent;
		public BorderType BorderType = BorderType.None;
		public ColorDescription BorderColor = System.Drawing.Color.Transparent;
		public float BorderThickness = 0.5f;

		public int NumberOfDigits;
		public NumberFormattingMode NumberFormat;
		public bool ShowUnit;
		public bool ShowArrow;
		public bool ArrowHeadToSample;
		public WaveformDescription AttachedWaveform;
		public int BlockNr;
		public VerticalCursorLayout CursorLayout;
	}

    public class VerticalCursorLayout
	{
		public int color;
        public System.Drawing.Drawing2D.DashStyle shape;
        public float lineWidth;
        public bool showVerticalLine;
        public bool showHorizontalLine;
        public bool showFullHorizontalLine;
        public bool showCircle;
        public int CircleSize;
        public string name;

        public bool isLockedOnScreen;
        public double lockedScreenPos;

        public int NumberOfDigits;
        public NumberFormattingMode NumberFormat;
        public bool ShowUnit;
        public bool MeasureIndicatorEnabled;
        public FontDescription font;

        public bool MoveCursorToSample;

        /// <summary>
        /// By default only the vertical line, the full-width horizontal line and a circle of size 6
        /// are drawn. The measure indicator and the unit are off, and AttachedCursor starts as an
        /// empty string rather than null.
        /// </summary>
        public VerticalCursorLayout()
        {
            showVerticalLine = true;
            showHorizontalLine = false;
            showFullHorizontalLine = true;
            showCircle = true;
            this.CircleSize = 6;
            this.isLockedOnScreen = false;
            ShowUnit = false;
            this.MeasureIndicatorEnabled = false;
            MoveCursorToSample = false;

            AttachedCursor = "";
        }
        public double? CursorPos;
        public string AttachedCursor;
	}
}
