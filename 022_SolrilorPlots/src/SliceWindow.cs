/*
 * Shows a slice selection on a plot: two vertical cursors, both starting at the same x position,
 * bound a window in which the chosen waveforms are highlighted. The constructor registers the
 * window with the plot and preselects the attached waveform plus plot waveforms matching
 * descriptions remembered from the previous slice. It then adds the cursors and itself to the plot
 * layout and opens a modeless SliceWaveformDialog that edits the Waveforms list. Changes to that
 * list re-sort it into plot order and trigger a redraw. RaiseSaveEvent passes the cursor range and
 * data sources to the plot display and closes the dialog, and the dialog's closing calls
 * AbortSlicing to remember the selection and remove everything.
 */
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Solrilor.Plots
{
    public class SliceWindow : DrawingElement
    {
        /// <summary>
        /// The left cursor.
        /// </summary>
        SliceCursor _cursor1;

        /// <summary>
        /// The right cursor.
        /// </summary>
        SliceCursor _cursor2;

        /// <summary>
        /// The waveform to which the window is attached.
        /// </summary>
        TpcWaveformBase _attachedWaveform;

        /// <summary>
        /// The plot of this window.
        /// </summary>
        TransASPlotBase _plot;

        /// <summary>
        /// Dialog of this window; it is null after AbortSlicing, which makes any later AbortSlicing
        /// call return at once.
        /// </summary>
        SliceWaveformDialog _dlg;
        /// <summary>
        /// The plot's waveforms as taken when the window was built; waveforms added to the plot
        /// later are not in it.
        /// </summary>
        List<TpcWaveformBase> _allWaveforms;

        /// <summary>
        /// The waveforms in the party being cut.
        /// </summary>
        ListWithEvents<TpcWaveformBase> _waveforms = new ListWithEvents<TpcWaveformBase>();

        /// <summary>
        /// The waveform descriptions of the last waveforms saved.
        /// </summary>
        static List<WaveformDescription> _lastSavedObjects = new List<WaveformDescription>();

        public SliceWindow(double xPos, TpcWaveformBase attachedWfm, TransASPlotBase plot)
        {
            // Registers with the plot first; AbortSlicing clears this again.
            plot.SliceWindow = this;

            ZOrder = 100;
            _attachedWaveform = attachedWfm;
            Waveforms.Add(attachedWfm);
            _allWaveforms = plot.GetWaveforms();

            // Restores the previous selection: each remembered description adds the first plot
            // waveform with an equal description, unless Waveforms already holds one with it.
            foreach (var desc in _lastSavedObjects)
            {
                bool descriptionAbsent = Waveforms.Find(item => item.GetDescription().Equals(desc, false)) == null;
                TpcWaveformBase waveformWithSameDescription =
                    _allWaveforms.Find(item => item.GetDescription().Equals(desc, false));
                descriptionAbsent &= waveformWithSameDescription != null;
                if (descriptionAbsent)
                {
                    Waveforms.Add(waveformWithSameDescription);
                }
            }

            _plot = plot;
            // Both cursors start at xPos, so the window has zero width until a cursor moves.
            _cursor1 = new SliceCursor(CursorType.Vertical, new Solrilor.Graph.DataDependency.ValueHolder<double>(xPos),
                plot.xScaling, Color.White, "", plot.CommandStack,
                plot, attachedWfm, this);
            _cursor2 = new SliceCursor(CursorType.Vertical, new Solrilor.Graph.DataDependency.ValueHolder<double>(xPos),
                plot.xScaling, Color.White, "", plot.CommandStack,
                plot, attachedWfm, this);
            plot.layout.Add(_cursor1, 1, 1, 1, 1);
            plot.layout.Add(_cursor2, 1, 1, 1, 1);
            plot.layout.Add(this, 1, 1, 1, 1);

            // The handler is attached only now, after _plot is set, because SortWaveforms reads
            // Plot; the adds above are not sorted by it.
            Waveforms.SuspendableListChanged += new EventHandler<ListChangedEventArgs<TpcWaveformBase>>(Waveforms_ListChanged);

            _dlg = new SliceWaveformDialog();
            _dlg.Show(Plot.WfmDisplay);
            _dlg.Location = Plot.WfmDisplay.PointToScreen(Plot.WfmDisplay.Location);
            // SliceWindow must be set before AddWaveformToSlice, which rebuilds the dialog's lists
            // from this window's plot.
            _dlg.SliceWindow = this;
            foreach (var wfm in Waveforms)
            {
                _dlg.AddWaveformToSlice(wfm);
            }
        }

        /// <summary>
        /// Gets the left cursor.
        /// </summary>
        public SliceCursor Cursor1
        {
            get { return _cursor1; }
        }

        /// <summary>
        /// Gets the right cursor.
        /// </summary>
        public SliceCursor Cursor2
        {
            get { return _cursor2; }
        }

        /// <summary>
        /// Gets the waveform to which the window is attached.
        /// </summary>
        public TpcWaveformBase AttachedWaveform
        {
            get { return _attachedWaveform; }
        }

        /// <summary>
        /// Gets the plot of the wave.
        /// </summary>
        public TransASPlotBase Plot
        {
            get { return _plot; }
        }

        /// <summary>
        /// Gets the waveforms in the party that is being created.
        /// </summary>
        public ListWithEvents<TpcWaveformBase> Waveforms
        {
            get { return _waveforms; }
        }

        private void Waveforms_ListChanged(object sender, ListChangedEventArgs<TpcWaveformBase> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Add:
                    SortWaveforms();
                    NeedsRedraw();
                    break;
                case Solrilor.Utils.Collections.ChangeType.Remove:
                    SortWaveforms();
                    NeedsRedraw();
                    break;
                // A changed item keeps its place in the list, so it needs no re-sort, only a
                // redraw.
                case ChangeType.ChangedItem:
                    NeedsRedraw();
                    break;
            }
        }

        /// <summary>
        /// Orders Waveforms by each waveform's index in the plot's current list; for example, plot
        /// A,B,C and Waveforms C,A becomes A,C. A waveform no longer in the plot gets index -1 and
        /// sorts first.
        /// </summary>
        private void SortWaveforms()
        {
            var plotList = Plot.GetWaveforms();
            Waveforms.Sort((wfm1, wfm2) =>
            {
                var ind1 = plotList.IndexOf(wfm1);
                var ind2 = plotList.IndexOf(wfm2);
                if (ind1 < ind2) return -1;
                if (ind1 > ind2) return 1;
                return 0;
            });
        }

        public void RaiseSaveEvent()
        {
            // Min and max make the range independent of which cursor is on which side; positions
            // 5.0 and 2.0 give start 2.0 and end 5.0.
            double start = Math.Min(Cursor1.Position, Cursor2.Position),
                end = Math.Max(Cursor1.Position, Cursor2.Position);

            var wfms = new List<WaveformDataSource>();
            foreach (var wfm in Waveforms)
            {
                wfms.Add(wfm.DataSource);
            }

            Plot.WfmDisplay.RaiseSaveCurrentWaveformsEvent(
                new WaveformDisplay.SliceWindowEventArgs(_plot.WfmDisplay,
                    start, end,
                    wfms));

            // Closing the dialog runs its FormClosing handler, which calls AbortSlicing(true) and
            // removes this window from the plot.
            _dlg.Close();
        }

        /// <summary>
        /// isClosing is true when the call comes from the dialog's own FormClosing, so Close is
        /// skipped there; the dialog is disposed either way.
        /// </summary>
        public void AbortSlicing(bool isClosing)
        {
            if (_dlg == null)
                return;

            // Saves the current selection in the static list shared by all instances, which the
            // next constructor reads; this runs after a save as well as after a cancel.
            _lastSavedObjects.Clear();
            foreach (var item in Waveforms)
            {
                _lastSavedObjects.Add(item.GetDescription());
            }
            Cursor1.RemoveItself();
            Cursor2.RemoveItself();
            RemoveItself();
            if (!isClosing)
            {
                _dlg.Close();
            }
            _dlg.Dispose();
            _dlg = null;
            _plot.SliceWindow = null;

        }

        /// <summary>
        /// Lists all waveforms whose curves are covered by the blue rectangle, even if the curves 
        /// are only minimally over the blue area.
        /// </summary>
        /// <returns>The list of the found curves.</returns>
        public List<TpcWaveformBase> GetIncludedWaveforms()
        {
            // Matches by description against the snapshot taken at construction. One selected
            // waveform can therefore yield several plot waveforms, and one missing from the
            // snapshot yields none unless another entry shares its description.
            var retval = new List<TpcWaveformBase>();
            foreach (var item in Waveforms)
            {
                WaveformDescription includedDesc = item.GetDescription();
                List<TpcWaveformBase> em = _allWaveforms.FindAll(
                    item1 => item1.GetDescription().Equals(includedDesc, false));
                retval.AddRange(em);
            }
            return retval;
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);
            var gr = c.graphics;
            var b = this.InnerBounds;
            var screenPos1 = Cursor1.ScreenPos();
            var screenPos2 = Cursor2.ScreenPos();
            // Cursor screen x positions, ordered so that start is left of end.
            float start = (float)Math.Min(screenPos1, screenPos2),
                end = (float)Math.Max(screenPos1, screenPos2);
            // Full-height band between the cursors, used for waveforms that have no drawing parts.
            var chosenRect = new RectangleF(start, InnerBounds.Top, end - start, InnerBounds.Bottom - InnerBounds.Top);
            foreach (var item in GetIncludedWaveforms())
            {
                if (item.DrawingParts != null && item.DrawingParts.Count > 0)
                {
                    // Half the height of the highlight band: the upper edge is traced 1 pixel
                    // above the curve and the lower edge 1 pixel below.
                    float offset = 1.0f;
                    for (int j = 0; j < item.DrawingParts.Count; j++)
                    {
                        var part = item.DrawingParts[j];
                        using (var curve = new GraphicsPath())
                        {
                            switch (part.Type)
                            {
                                case CurveDrawingPart.ItemType.LineStretch:
                                    // Upper edge: the segments with both ends between start and
                                    // end, shifted up. With start 10, end 20 and points at x 8,
                                    // 12, 18 and 22, only the segment from 12 to 18 qualifies.
                                    for (int i = 0; i < part.Points.Length; i++)
                                    {
                                        if ((i + 1) < part.Points.Length)
                                        {
                                            float x1 = part.Points[i].X, y1 = part.Points[i].Y,
                                                x2 = part.Points[i + 1].X, y2 = part.Points[i + 1].Y;
                                            if (start <= x1 && x2 <= end)
                                                curve.AddLine(x1, y1 - offset, x2, y2 - offset);
                                        }
                                    }
                                    // Lower edge: the same segments walked backwards and shifted
                                    // down, so the path returns along the curve.
                                    for (int i = part.Points.Length - 1; i >= 0; i--)
                                    {
                                        if (i - 1 >= 0)
                                        {
                                            float x1 = part.Points[i].X, y1 = part.Points[i].Y,
                                                x2 = part.Points[i - 1].X, y2 = part.Points[i - 1].Y;
                                            if (x2 >= start && end >= x1)
                                                curve.AddLine(x1, y1 + offset, x2, y2 + offset);
                                        }
                                    }
                                    // Joins the last point to the first to close the band; this is
                                    // skipped when no segment fell inside the window.
                                    if (curve.PathData.Points.Length != 0)
                                        curve.AddLine(curve.PathPoints[curve.PathPoints.Length - 1].X,
                                            curve.PathPoints[curve.PathPoints.Length - 1].Y,
                                            curve.PathPoints[0].X, curve.PathPoints[0].Y);
                                    break;
                                // An envelope border uses the following part as its lower edge, so that
                                // part must exist. j++ skips it.
                                case CurveDrawingPart.ItemType.EnvelopeBorder:
                                    var upperTrianglePart = part;
                                    var lowerTrianglePart = item.DrawingParts[j + 1];
                                    // The upper border is traced forward and shifted up, and the
                                    // following part's border is traced backward and shifted down,
                                    // outlining the area between them inside the window.
                                    for (int i = 0; i < upperTrianglePart.Points.Length; i++)
                                    {
                                        if ((i + 1) < upperTrianglePart.Points.Length)
                                        {
                                            float x1 = upperTrianglePart.Points[i].X, y1 = upperTrianglePart.Points[i].Y,
                                                x2 = upperTrianglePart.Points[i + 1].X, y2 = upperTrianglePart.Points[i + 1].Y;
                                            if (start <= x1 && x2 <= end)
                                                curve.AddLine(x1, y1 - offset, x2, y2 - offset);
                                        }
                                    }

                                    for (int i = lowerTrianglePart.Points.Length - 1; i >= 0; i--)
                                    {
                                        if (i - 1 >= 0)
                                        {
                                            float x1 = lowerTrianglePart.Points[i].X, y1 = lowerTrianglePart.Points[i].Y,
                                                x2 = lowerTrianglePart.Points[i - 1].X, y2 = lowerTrianglePart.Points[i - 1].Y;
                                            if (x2 >= start && end >= x1)
                                                curve.AddLine(x1, y1 + offset, x2, y2 + offset);
                                        }
                                    }
                                    if (curve.PathData.Points.Length != 0)
                                        curve.AddLine(curve.PathPoints[curve.PathPoints.Length - 1].X, curve.PathPoints[curve.PathPoints.Length - 1].Y,
                                            curve.PathPoints[0].X, curve.PathPoints[0].Y);

                                    j++;
                                    break;
                            }

                            // The outline colour follows the plot background, blue on white and
                            // yellow otherwise; the fill uses the waveform's own colour.
                            using (var pen = new Pen(Plot.WhiteBackground ? Color.Blue : Color.Yellow, 0.5f))
                            using (var brush = new SolidBrush(item.Color))
                            {
                                gr.FillPath(brush, curve);
                                gr.DrawPath(pen, curve);
                            }
                        }
                    }
                }
                else
                {
                    // Without drawing parts, the whole band is tinted with the waveform colour at
                    // alpha 100 out of 255.
                    using (var brush = new SolidBrush(Color.FromArgb(100, item.Color)))
                    {
                        gr.FillRectangle(brush, chosenRect);
                    }
                }
            }
        }
    }
}
