using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.MainDrawings;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.Utils;
using Solrilor.Utils.Command;


namespace Solrilor.Plots
{
	/// <summary>
	/// Plot axis that zooms and shifts its domain by mouse, records each change on the command
	/// stack, and forwards mouse events to locked axes.
	/// </summary>
	public class TransAsAxisBase : CartesianAxis
	{
		private CommandStack _CommandStack;
		const float _HShiftHeight = 5f;  // The height of the shifting area at the top of the axis
		Pen LighterBlackPen;
		bool mouseInside;  // true while the mouse pointer is over the axis
		TaskTimerJob _job;
		#region delegates
		public delegate bool Move(MouseEventArgs e, System.Drawing.PointF point, bool IsSender, MouseState mouseState,CartesianAxis axis);
		public delegate bool Down(MouseEventArgs e, System.Drawing.PointF point, bool IsSender, MouseState mouseState);
		public delegate void Up(MouseEventArgs e, System.Drawing.PointF point, bool IsSender, MouseState mouseState);
		public delegate void Zoom(MouseEventArgs e, System.Drawing.PointF point, bool IsSender, MouseState mouseState);

		public TransAsAxisBase.Zoom OnZooming;
		public TransAsAxisBase.Move OnMoving;
		public TransAsAxisBase.Down OnMouseDown;
		public TransAsAxisBase.Up OnMouseUp;
		#endregion
		TransASPlotBase _plot;

		public TransAsAxisBase(ScaleSide side, CartesianAxisScaling axisScaling,  CommandStack commandStack, DrawingElement ParentElement, TransASPlotBase plot)
			: base(side, axisScaling,  ParentElement)
		{
			_CommandStack = commandStack;
			_plot = plot;
			if (_plot.WfmDisplay.EnableBeginnerMode)
			{
				SetAllColors(Color.White);
			}
		}
		public TransASPlotBase Plot
		{
			get { return _plot; }
		}
		protected CommandStack CommandStack { get { return _CommandStack; } }
		public double ScreenMin
		{
			get
			{
				return axisScaling.ScreenRange.First;
			}
		}
		public double ScreenMax
		{
			get
			{
				return axisScaling.ScreenRange.Last;
			}
		}
		public double DomainMin
		{
			get
			{
				return axisScaling.Domain.First;
			}
		}
		public double DomainMax
		{
			get
			{
				return axisScaling.Domain.Last;
			}
		}
		public override string Label
		{
			get
			{
				if (string.IsNullOrEmpty(base.Label))
				{
					List<TpcWaveformBase> wfms = GetWaveforms();
					if (wfms.Count > 0 && _job == null)
					{
						// The unit list may not be ready yet, so a timer job retries every 1000 ms
						// until it yields a non-empty unit; only one job exists at a time.
						_job = new TaskTimerJob(1000, () =>
						{
							var unit = TransASPlotBase.GetUnitList(
								new List<TpcWaveformBase>(wfms),
								Plot);
							if (!string.IsNullOrEmpty(unit))
							{
								// Setting a non-empty label ends the retries, and later reads take
								// the combined X-label branch below.
								Label = unit;
								_job = null;
								return true;
							}
							return false;
						});
					}
				}
				else
				{
					// A non-empty label is still replaced by the distinct X-axis labels of the
					// waveforms when any exist; e.g. labels "Angle" and a time-based waveform give
					// "Angle ; " plus the time text.
					List<TpcWaveformBase> axiswfms = GetWaveforms();
					if (axiswfms != null)
					{
						HashSet<string> set = new HashSet<string>();
						bool hasTimeAxis = false;
						foreach (TpcWaveformBase wave in axiswfms)
						{
							if (wave.DataSource != null)
							{
								if (!string.IsNullOrEmpty(wave.DataSource.XAxisLabel))
								{
									set.Add(wave.DataSource.XAxisLabel);
								}
								else
								{
									// A waveform without its own X label is taken to be plotted
									// against time.
									hasTimeAxis = true;
								}
							}
						}
						if (set.Count > 0)
						{
							StringBuilder str = new StringBuilder();
							bool first = false;
							if (hasTimeAxis)
							{
								// The time text is added only when at least one explicit X label
								// exists, so a time-only axis keeps its base label.
								set.Add(ResUIPlot.TimeS);
							}
							foreach (string tmp in set)
							{
								if (first)
								{
									str.Append(" ; ");
								}
								str.Append(tmp);
								first = true;
							}
							return str.ToString();
						}
					}
				}
				return base.Label;
			}
			set
			{
				base.Label = value;
			}
		}
		public int AxisIndex { get; set; }

		/// <summary>
		/// Event that will be raised if auto scrolling should be turned off because a user
		/// has used the scrolling feature of the zooming axis.
		/// </summary>
		public event EventHandler AutoScrollOff;
		private void RaiseAutoScrollOffEventArgs()
		{
			if (AutoScrollOff != null)
			{
				AutoScrollOff(this, EventArgs.Empty);
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && _job != null)
			{
				_job.Dispose();
				_job = null;
			}
			base.Dispose(disposing);
		}
		// User coordinates in domainant axis to screen coordinates i.e. distance from screen origion in pixels
		public double CurrentDomainToScreen(double value)
		{
			return axisScaling.ToScreen(value);
		}
		public double ScreenToCurrentDomain(double screen)
		{
			return axisScaling.FromScreen(screen);
		}
		protected override bool PointInZoomRegion(float x, float y)
		{
			return ZoomRegion().Contains(new PointF(x, y));
		}
		protected override bool PointInShiftRegion(float x, float y)
		{
			return ShiftRegion().Contains(new PointF(x, y));
		}

		protected RectangleF ZoomRegion()
		{
			RectangleF inner = BorderBounds;
			float start = (float)axisScaling.ScreenRange.First;
			float end = (float)axisScaling.ScreenRange.Last;
			if (IsVertical)
			{
				if (side == ScaleSide.Right)
				{
					// Right-side axes take their zoom strip from the left two thirds, leaving the right
					// third for shifting; other vertical axes mirror this.
					return new RectangleF(inner.Left + 5f, end, (2f * inner.Width / 3f) - 5f, start - end);
				}
				else
				{
					return new RectangleF(inner.Left + (inner.Width / 3f), end, ((2f * inner.Width / 3f) - 5f), start - end);
				}
			}
			else
			{
				// Horizontal zoom strip leaves 10 on each end and the 5 tall shift strip at the
				// top; e.g. range 0..400 gives x 10 to 390.
				return new RectangleF(start + 10f, inner.Top + _HShiftHeight, end - start - 20f, inner.Height - _HShiftHeight);
			}
		}

		protected RectangleF ShiftRegion()
		{
			RectangleF inner = BorderBounds;
			float start = (float)axisScaling.ScreenRange.First;
			float end = (float)axisScaling.ScreenRange.Last;
			// only the top shghtly in zoom regin is considered the shifting region
			if (IsVertical)
			{
				if (side == ScaleSide.Right)
				{
					return new RectangleF(inner.Left + (2f * inner.Width / 3f), end, inner.Width / 3f, start - end);
				}
				else
				{
					return new RectangleF(inner.Left, end, inner.Width / 3f, start - end);
				}
			}
			else
			{
				// Only the top _HShiftHeight of a horizontal axis shifts; the rest below it zooms.
				return new RectangleF(start, inner.Top, end - start, _HShiftHeight);
			}
		}

		protected override void CalculateGraduation(DrawingContext c)
		{
			/* Find a convinient major division
			 * Start with minumum horizontal distance between two numbers. They usually do not
			 * overlap.
			 * Then iterate until gap between two nunbers is less than twice of number height.*/

			double MajorDivision;
			using (Font font = CreateMarkFont())
			{
				if (IsVertical)
				{
					SizeF size = c.graphics.MeasureText("0123", font);
					// Vertical labels are stacked, so only their height decides spacing: two text
					// heights between majors.
					double gap = size.Height * 2; // Gap required between scale numbers which are longitudinal
					MajorDivision = numberInterpreter.GetMajorDivision(axisScaling.Mapping, gap);
				}
				else	// horizontal
				{
					PointF Start, End;
					GetScaleEndPoints(out Start, out End);
					MarkPlacement placement = new MarkPlacement(axisScaling.Mapping, Start, End);
					// calculate the width of a space (as 'm') and the maximum width of a number (as '1000')
					// they are adjusted for current font size.
					double space = c.graphics.MeasureText("m", font).Width;
					// Start from the width of a four-digit number plus one space, then grow the
					// division until real texts do not crowd.
					double number = c.graphics.MeasureText("1000", font).Width + space;
					MajorDivision = numberInterpreter.GetMajorDivision(axisScaling.Mapping, number);

					// there could be a chance that no major divisions are found in the display,
					// for example, when a region is selected for display.
					while (true)
					{
						// Fewer than two majors means no neighbours to collide, so the current
						// division is kept.
						ScaleGraduation grad = numberInterpreter.GraduateUniformly(axisScaling.Mapping, MajorDivision);
						// there is no need to proceed of this is the case
						if (grad.Count < 2)
						{
							break;
						}

						// Texts must be set before measuring, since their widths decide the gaps.
						RevisitGraduationTexts(grad);

						// calculate the smallest gap between neighbouring major texts
						float startwidth = c.graphics.MeasureText(grad[0].Text, font).Width;
						PointF start = placement.GetMarkPosition(grad[0].Value);
						float gap = Single.PositiveInfinity;

						for (int i = 1; i < grad.Count; i++)
						{
							float endwidth = c.graphics.MeasureText(grad[i].Text, font).Width;
							PointF end = placement.GetMarkPosition(grad[i].Value);
							float distance = end.X - (start.X + startwidth);
							if (distance < gap)
							{
								gap = distance;
							}
							// One gap narrower than a space already fails this division; the
							// remaining pairs need not be measured.
							if (gap < space)
							{
								break;
							}
							startwidth = endwidth;
							start = end;
						}

						if (gap >= space)
						{
							break;
						}

						// Increment the big division and try again
						MajorDivision = numberInterpreter.GetNextGreaterMajorDivision(MajorDivision);
					}
				}
			}
			// Now that the major division is fixed, display minor divisions accordingly
			int[] dv = numberInterpreter.GetMinorDivisions(MajorDivision, graduationMaxLevel);
			graduation = numberInterpreter.GraduateUniformly(axisScaling.Mapping, MajorDivision, dv);
		}

		/// <summary>
		/// Sets the texts of the major graduation lines of a horizontal axis and returns the uniform part of the numbers.
		/// </summary>
		protected string RevisitGraduationTexts(ScaleGraduation graduation)
		{
			if (!IsVertical)
			{
				List<double> MajorValue = new List<double>();
				double smallestDivision = 0;
				// find major values
				for (int i = 0; i < graduation.Count; i++)
				{
					if (graduation[i].Level == 0)
					{
						// Major values
						if (MajorValue.Count == 0)
						{
							// The rounding grid of the first major mark is passed, negated, as the
							// precision for all major texts.
							smallestDivision = (graduation[i].RoundingGrid);
						}
						MajorValue.Add(graduation[i].Value);
					}
				}

				string[] strings;
				string uniform;
				numberInterpreter.NumbersToString(MajorValue.ToArray(), -smallestDivision, CultureInfo.CurrentCulture, out strings, out uniform);
				int j = 0;
				for (int i = 0; i < graduation.Count; i++)
				{
					if (graduation[i].Level == 0)
					{
						// Major values
						graduation[i].Text = strings[j];
						j++;
					}
				}
				return uniform;
			}
			return "";
		}

		private Brush MakeContrast()
		{
			Solrilor.Graph.MainDrawings.Drawing surface = this.DrawingSurface;
			if (surface != null)
			{
				return new SolidBrush(DrawingHelper.MakeContrast(_plot.BackgroundColor, labelTextColor));
			}
			return base.CreateLabelTextBrush();
		}

		protected override Brush CreateLabelTextBrush()
		{
			return MakeContrast();
		}

		protected override Brush CreateMarkTextBrush()
		{
			return MakeContrast();
		}

		protected override void AllocateDrawingResources()
		{
			LighterBlackPen = new Pen(Color.FromArgb(50, Color.Black), 0.25f);
		}

		protected override void FreeDrawingResources()
		{
			LighterBlackPen.Dispose();
		}

		protected override void OnDraw(DrawingContext c)
		{
			List<MarkInfo> marks;
			PointF root;
			// The zoom outline is a hover hint and is left out of printed output.
			if (mouseInside && !c.IsPrinter)
			{
				// outline the zoom region while the mouse pointer is over the axis
				RectangleF rec = ZoomRegion();
				if (IsVertical)
				{
					c.graphics.DrawLine(LighterBlackPen, rec.Left, rec.Top, rec.Left, rec.Bottom);
					c.graphics.DrawLine(LighterBlackPen, rec.Right, rec.Top, rec.Right, rec.Bottom);
				}
				else
				{
					c.graphics.DrawLine(LighterBlackPen, rec.Left, rec.Top, rec.Right, rec.Top);
				}
			}

			// Draw axis line and Scale
			CalculateMarks(graduation, out root, out marks);

			// Make a clip since this axis may extend beyond cell boundary
			RectangleF innerBounds = InnerBounds;
			if (IsVertical)
			{
				// Inflating by half a pixel keeps line edges on the bounds from being clipped.
				innerBounds.Inflate(0.5f, 1);
			}
			else
			{
				innerBounds.Inflate(0, 0.5f);
			}
			c.graphics.SetClip(innerBounds);

			DrawScaleMarks(c, root, marks);
			DrawScaleTexts(c, root, marks);
			DrawAxisLine(c);
			DrawAxisLabel(c);
		}

		public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
		{
			if (!this.IsInvisible())
			{
				if (CurrentMouseState == MouseState.Inactive && !mouseInside)
				{
					mouseInside = true;
					NeedsRedraw();
				}

				// Only the axis that received the event forwards it; forwarded calls pass false so
				// they do not forward again.
				if (IsAxisLocked & isSender)
				{
					if (e.Button.Equals(MouseButtons.Left) && OnMoving != null)
					{
						if (ParentElement is HorizontalBand)
						{
							HorizontalBand b = ParentElement as HorizontalBand;
							// A fresh group command collects one scale change per locked Y axis of
							// the band before it runs.
							b.AxisLockedCommand = new MultiLockAxesCommand(new List<TransAsAxis>(b.YAxes));
						}

						OnMoving(e, point, false, CurrentMouseState, this);
					}
				}
				return base.MouseMove(e, point, isSender, mouseState, axis);
			}
			return false;
		}

		public override void MouseLeave()
		{
			if (mouseInside)
			{
				mouseInside = false;
				NeedsRedraw();
			}
			base.MouseLeave();
		}

		public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
		{
			if (!this.IsInvisible())
			{
				bool result;
				// The base call always runs as sender in the Down state, whatever was passed in.
				result = base.MouseDown(e, point, true, MouseState.Clicked);
				if (result)
				{
					// A new drag must not merge into the previous undo entry.
					_CommandStack.BreakMerging();
					if (CurrentMouseState == MouseState.Shifting)
					{
						RaiseAutoScrollOffEventArgs();
					}
				}
				if (IsAxisLocked & isSender && OnMouseDown != null)
				{
					OnMouseDown(e, point, false, mouseState);
				}
				return result;
			}
			return false;
		}

		public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
		{
			if (!IsInvisible())
			{
				base.MouseUp(e, mousePosMm, isSender, MouseState.Inactive);
				_CommandStack.BreakMerging();
				if (IsAxisLocked & isSender && OnMouseUp != null)
				{
					OnMouseUp(e, mousePosMm, false, mouseState);
				}
			}
		}
		public override void MouseWheel(MouseEventArgs e, PointF point, bool IsSender, MouseState mouseState)
		{
			if (!IsInvisible())
			{
				InvertedZoom = Plot.WfmDisplay.ExternDisplayElements.InvertedZoom;
				InvertedScroll = Plot.WfmDisplay.ExternDisplayElements.InvertedScroll;
				// Work around: derive the mouse state from the pointer position when no state is set yet.
				if (mouseState == MouseState.Inactive)
				{
					if (PointInShiftRegion(point.X, point.Y))
					{
						mouseState = MouseState.ShiftingWheel;
					}
					else if (PointInZoomRegion(point.X, point.Y))
					{
						mouseState = MouseState.ZoomingWheel;
					}
				}
				if (IsAxisLocked & IsSender && OnZooming != null)
				{
					if (ParentElement is HorizontalBand)
					{
						HorizontalBand b = ParentElement as HorizontalBand;
						b.AxisLockedCommand = new MultiLockAxesCommand(new List<TransAsAxis>(b.YAxes));
					}
					OnZooming(e, point, false, mouseState);
				}

				base.MouseWheel(e, point, IsSender, mouseState);
				if (PointInShiftRegion(point.X, point.Y))
				{
					// Wheel scrolling in the shift region counts as manual scrolling and turns
					// auto scroll off.
					RaiseAutoScrollOffEventArgs();
				}
			}
		}
		protected override void SetDomainFromMouse(Interval<double> interval, MouseManipulationType type)
		{
			ScaleCommand c = new ScaleCommand(axisScaling, interval.First, interval.Last);
			// With locked axes each change is only collected; the group runs once every visible Y
			// axis has added its command.
			if (IsAxisLocked && ParentElement is HorizontalBand)
			{
				HorizontalBand b = ParentElement as HorizontalBand;
				b.AxisLockedCommand.Commands.Add(c);
			}

			if (IsAxisLocked)
			{
				if (ParentElement is HorizontalBand)
				{
					HorizontalBand band = ParentElement as HorizontalBand;
					// Until the count matches, no change is applied; a count above it never runs
					// the group.
					if (band.AxisLockedCommand.Commands.Count == band.GetVisibleYAxes())
					{
						_CommandStack.ExecuteCommand(band.AxisLockedCommand);
					}
				}
			}
			else
			{
				_CommandStack.ExecuteCommand(c);
			}
			NeedsRedraw();
		}

		protected override float GetLabelOffset(SizeF textSize)
		{
			HorizontalBand band = ParentElement as HorizontalBand;
			if (band != null && AxisIndex < band.TraceColors.Length)
			{
				TraceColorBoxes colors = band.TraceColors[AxisIndex];
				List<TpcWaveformBase> wfms = GetWaveforms();
				float colorBottom = colors.BorderBounds.Bottom;
				float txtTop = colors.BorderBounds.Top + ((CellBounds.Bottom - colors.BorderBounds.Top) / 2) - (textSize.Width / 2);
				// The label sits beside the trace color boxes only when its centred top falls
				// below their bottom.
				if (txtTop > colorBottom)
				{
					return 1.5f;
				}
				return base.GetLabelOffset(textSize);
			}
			return base.GetLabelOffset(textSize);
		}

		public List<TpcWaveformBase> GetWaveforms()
		{
			HorizontalBand band = ParentElement as HorizontalBand;
			if (band != null)
			{
				return band.GetWaveforms(axisScaling);
			}
			TransASPlotBase plot = ParentElement as TransASPlotBase;
			// Axes not in a band must belong directly to a TransASPlotBase.
			return plot.GetWaveforms();
		}
	}
}
