/*
 * A control that draws the global recording log as text lines: a bold header, then one "time, two
 * tabs, text" line per entry. It copies the log into _recLogs at construction and whenever the
 * global holder raises LogChanged, then repaints. Painting goes through DrawOn using the snapping
 * zoom factor. The static LogChanged subscription is removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Solrilor.Documentation.Design;
using Solrilor.GlobalRecordingLogs;
using Solrilor.HdfFiles;
using Solrilor.Interfaces.Gdi;
using System.Drawing;
using System.Drawing.Drawing2D;
using Solrilor.Utils.GDI;

namespace Solrilor.Documentation.Elements {
	public class RecordingLogsElement : Control, IControlDrawing {
		Snapping _snapping;

		/// <summary>
		/// Each row is a two-element array holding the time text and the entry text. Row 0 is
		/// always the header.
		/// </summary>
		List<string[]> _recLogs = new List<string[]>();

		public RecordingLogsElement(Snapping snapping) {
			_snapping = snapping;

			this.Width = 0;
			this.Height = 0;

			UpdateRecordingLogs();

			// The event is static, so this subscription keeps the control referenced until Dispose
			// removes it.
			GlobalRecordingLogHolder.LogChanged += new EventHandler(GlobalRecordingLogHolder_LogChanged);

			this.Paint += new PaintEventHandler(RecordingLogsElement_Paint);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				GlobalRecordingLogHolder.LogChanged -= new EventHandler(GlobalRecordingLogHolder_LogChanged);

				this.Paint -= new PaintEventHandler(RecordingLogsElement_Paint);
			}
			base.Dispose(disposing);
		}

		private void RecordingLogsElement_Paint(object sender, PaintEventArgs e) {
			Graphics g = e.Graphics;

			float zoomFactor = _snapping.ZoomFactor;

			GdiDrawingContext drawingContext = new GdiDrawingContext(g, zoomFactor, false);
			// The client rectangle is passed unchanged, so after DrawOn's scale transform the clip
			// covers the client size multiplied by the zoom.
			this.DrawOn(drawingContext, this.ClientRectangle);
		}

		private void GlobalRecordingLogHolder_LogChanged(object sender, EventArgs e) {
			UpdateRecordingLogs();
		}

		public SizeF CurrentSizeOnScreen {
			get {
				return (SizeF)this.Size;
			}
		}

		private void UpdateRecordingLogs() {
			var recLog = GlobalRecordingLogHolder.TheLog;
			_recLogs.Clear();
			_recLogs.Add(new string[] { "Recording Log", " " });
			foreach (var entry in recLog.RecordingLogEntries) {
				_recLogs.Add(new string[] { entry.Time.ToString(), entry.Text });
			}

			this.Refresh();
		}

		public void DrawOn(GdiDrawingContext context, RectangleF rect) {
			Graphics g = context.Graphics;

			GraphicsState oldState = g.Save();
			g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);
			g.SetClip(rect);

			// The page unit decides whether the 5-pixel header gap is converted to pixels or
			// millimetres.
			var unit = (g.PageUnit == GraphicsUnit.Pixel) ? Unit.Pixel : Unit.mm;
			Font fo = new Font("Arial", 10.0f);
			float dpi = 96;
			// The 96 is only a starting value; it is always replaced by this control's actual
			// horizontal DPI.
			using (Graphics dc = this.CreateGraphics()) {
				dpi = dc.DpiX;
			}
			float y = rect.Y;
			float x = rect.X;
			bool first = true;
			for (int i = 0; i < _recLogs.Count; i++) {
				String s1 = _recLogs[i][0];
				String s2 = _recLogs[i][1];
				String s3 = String.Format("{0}\t\t{1}", s1, s2);
				SizeF size = SizeF.Empty;
				// Only the first row, the header, uses 12pt bold, and it is followed by an extra
				// 5-pixel gap converted into the page unit.
				if (first) {
					using (Font ftmp = new Font("Arial", 12.0f, FontStyle.Bold)) {
						g.DrawString(s3, ftmp, Brushes.Black, new PointF(x, y));
						size = g.MeasureString(s3, ftmp);
					}
					first = false;
					UnitScalar us = new UnitScalar(5.0f, Unit.Pixel);
					y += us.Convert(dpi, unit);
				}
				else {
					g.DrawString(s3, fo, Brushes.Black, new PointF(x, y));
					size = g.MeasureString(s3, fo);
				}
				// Advancing by the measured height stacks the lines without overlap.
				y += size.Height;
			}
			fo.Dispose();

			g.Restore(oldState);
		}

	}

	public class RecordingLogDescription {
		public RecordingLogDescription() {
		}
	}

}
