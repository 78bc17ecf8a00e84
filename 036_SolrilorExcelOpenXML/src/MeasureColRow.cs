/*
 * Estimates the on-screen pixel sizes of worksheet columns and rows from the workbook XML.
 * GetColumnWidthsInPixels first calls GetNormalFontInfo to find the font of the "Normal" cell
 * style. It measures the digit 0 in that font at 96 DPI. It then turns each column's width in
 * characters into pixels, taking that width from a covering col element, the sheet default or a
 * computed default. GetRowHeightsInPixels turns row heights in points into pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace Solrilor.ExcelOpenXML
{
    public class MeasureColRow
    {
		#region public static int[] GetColumnWidthsInPixels(SpreadsheetDocument sDoc, WorksheetPart worksheet, int maxColumn)
		/// <summary>
		/// Follows the cellStyle named Normal to the cellXfs entry with the same xfId attribute,
		/// and then to the font at position fontId. Both outputs stay null if any link is missing.
		/// </summary>
		private static void GetNormalFontInfo(SpreadsheetDocument sDoc, out string familyName, out string fontSize)
		{
			familyName = null;
			fontSize = null;

			WorkbookStylesPart workbookStylesPart = sDoc.WorkbookPart.WorkbookStylesPart;
			XDocument xDoc = workbookStylesPart.GetXDocument();

			XElement normalStyle = xDoc
				.Root
				.Elements(S.cellStyles)
				.Elements(S.cellStyle)
				.FirstOrDefault(cs => (string)cs.Attribute(SSNoNamespace.name) == "Normal");

			if (normalStyle != null)
			{
				string xfId = (string)normalStyle.Attribute(SSNoNamespace.xfId);
				XElement xf = xDoc
					.Root
					.Elements(S.cellXfs)
					.Elements(S.xf)
					.FirstOrDefault(x => (string)x.Attribute(SSNoNamespace.xfId) == xfId);

				if (xf != null)
				{
					var fontId = (int?)xf.Attribute(SSNoNamespace.fontId);
					if (fontId != null)
					{
						// fontId is a zero-based position in the fonts list, so Skip lands on that
						// element.
						var font = xDoc
							.Root
							.Elements(S.fonts)
							.Elements(S.font)
							.Skip(fontId.Value)
							.FirstOrDefault();

						if (font != null)
						{
							familyName = (string)font.Elements(S.name).Attributes(SSNoNamespace.val).FirstOrDefault();
							fontSize = (string)font.Elements(S.sz).Attributes(SSNoNamespace.val).FirstOrDefault();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns one pixel width for each column from 1 to maxColumn, with column c at index c
		/// minus 1.
		/// </summary>
		public static int[] GetColumnWidthsInPixels(SpreadsheetDocument sDoc, WorksheetPart worksheet, int maxColumn)
		{
			// read the default font info
			string familyName;
			string size;
			GetNormalFontInfo(sDoc, out familyName, out size);

			float dSize = float.Parse(size);
			Font font = new Font(familyName, dSize, GraphicsUnit.Point);
			float digitWidth = 0;

			// this creates an image to be able to measure a string using that font
			System.Drawing.Bitmap img = new System.Drawing.Bitmap(10, 10);
			img.SetResolution(96, 96);
			Graphics g = System.Drawing.Graphics.FromImage(img);
			SizeF sSize = g.MeasureString("0", font, int.MaxValue, StringFormat.GenericTypographic);
			// The measured width is truncated to whole pixels before the width formulas below use
			// it.
			digitWidth = (int)sSize.Width;
			g.Dispose();

			XDocument wsXDoc = worksheet.GetXDocument();

			var colWidthList = Enumerable.Range(1, maxColumn).Select(c =>
			{
				// The first col element whose min..max span contains the column wins, and its
				// width is in characters.
				var colElement = wsXDoc
					.Root
					.Elements(S.cols)
					.Elements(S.col)
					.FirstOrDefault(z => c >= (int)z.Attribute(SSNoNamespace.min) && c <= (int)z.Attribute(SSNoNamespace.max));
				// see if <col> element exists for this column; if so, take the first one
				if (colElement != null)
					return (float)colElement.Attribute(SSNoNamespace.width);
				// otherwise get the default column width
				var defaultColWidth = (float?)wsXDoc
					.Root
					.Elements(S.sheetFormatPr)
					.Attributes(SSNoNamespace.defaultColWidth).FirstOrDefault();
				// Without a sheet default a width is computed: for digitWidth 7, 8*7+5 gives 61,
				// which rounds up to 64 (a value already a multiple of 8 still gains 8), and 64/7
				// truncated to 256ths gives 9.140625.
				if (defaultColWidth != null)
					return (float)defaultColWidth;

				// default width of 8 characters plus padding, in pixels
				var pixelWidth = (int)(8f * digitWidth + 5f);
				// align to the next multiple of 8
				var widthInt = pixelWidth + (8 - pixelWidth % 8);
				// convert back to a character width, the way Excel wants
				float finalWidth = widthInt / digitWidth;
				return (int)(finalWidth * 256f) / 256f;
			}).ToList();

			//return the data, adjusting pixel width as needed
			var colList = colWidthList
				.Select(cw => 
				{ 
					// Characters to pixels: for width 9.140625 and digitWidth 7, (2340 +
					// trunc(128/7) = 18) / 256 is 9.2109375, times 7 is 64.48, truncated to 64.
					var pw = (float)(Math.Truncate(((cw * 256f + (float)Math.Truncate(128f / digitWidth)) / 256f) * (double)digitWidth));
					return (int)pw; 
				
				})
				.ToArray();
			return colList;
		}
		#endregion

		/// <summary>
		/// Rows with customHeight, thickBot or thickTop take their ht attribute, or the default if
		/// ht is absent. Every other row takes the default, which is 15 points when the sheet gives
		/// none.
		/// </summary>
		private static int[] GetRowHeightsInPixels(SpreadsheetDocument sDoc, WorksheetPart worksheet, int maxRow)
		{
			XDocument wsXDoc = worksheet.GetXDocument();
			var defaultRowHeight = (float?)wsXDoc.Root.Elements(S.sheetFormatPr).Attributes(SSNoNamespace.defaultRowHeight).FirstOrDefault();
			if (defaultRowHeight == null)
				defaultRowHeight = 15f;
			// Keyed by the r attribute, so two row elements with the same number make ToDictionary
			// throw.
			var customRowHeights = wsXDoc
				.Root
				.Elements(S.sheetData)
				.Elements(S.row)
				.Where(r => r.Attribute(SSNoNamespace.customHeight) != null
						 || r.Attribute(SSNoNamespace.thickBot) != null
						 || r.Attribute(SSNoNamespace.thickTop) != null)
				.ToDictionary(r => (int)r.Attribute(SSNoNamespace.r), r =>
				{
					float? rh = (float?)r.Attribute(SSNoNamespace.ht);
					if (rh == null)
						rh = defaultRowHeight;
					return (float)rh;
				});

			int[] rowHeightArray = Enumerable.Range(1, maxRow).Select(rowNum =>
			{
				// Points become pixels at 96 DPI by a factor of 4/3: 15 points give 20 pixels, and
				// the cast drops any fraction.
				var rh = (float)defaultRowHeight;
				if (customRowHeights.ContainsKey(rowNum))
					rh = customRowHeights[rowNum];

				// from excel onscreen dimension, 1 inch = 72 point
				var yPixels = (int)(rh * 20f / 15f);

				return yPixels;
			}).ToArray();
			return rowHeightArray;
		}
	}
	
}
