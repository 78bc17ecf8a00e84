/*
 * Draws a bus trace that merges several single-bit digital traces into one multi-bit value
 * display. Child digital waveforms join by setting their AssignedBusWaveform, which adds them to
 * DigitalWaveforms. Each add or remove fires a handler that moves the child in the band's trace
 * entries so it sits just after the bus. When drawing is prepared, the children's sampled data is
 * grouped by block, combined per block with the bit order from IsMsb, and turned into parts
 * formatted by NumberSystem and MnemonicTable. Descriptions save and restore the bus with its
 * children, holding the children back until a plot exists, and drag-and-drop highlights the bus
 * row and hands the bus on through the event Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using Solrilor.DataSources;
using Solrilor.Utils.Collections;
using System.Drawing;
using Solrilor.Plots.UserInterface;
using Solrilor.TransPC.ColorSystem;

namespace Solrilor.Plots
{
    public class TpcBusWaveform : TpcYTWaveformBase
    {
        /// <summary>
        /// Bit order passed to the signal combiner when the children are merged; changing it forces
        /// a redraw.
        /// </summary>
        private bool _isMsb;

        private NumberSystem _numberSystem;

        private MnemonicTable _mnemonicTable;

        /// <summary>
        /// Member traces of the bus. The constructor hooks the change handler onto this list,
        /// Dispose and Clone unhook it, and a child's position here sets its offset after the bus
        /// in the band's trace entries.
        /// </summary>
        private ListWithEvents<TpcDigitalWaveform> _digitalWaveforms = new ListWithEvents<TpcDigitalWaveform>();

        /// <summary>
        /// Child descriptions read by SetProperties while no plot was set; SetPlot turns them into
        /// waveforms and then empties this list.
        /// </summary>
        private List<WaveformDescription> _cachedChildren = new List<WaveformDescription>();

        /// <summary>
        /// Highlight area while a drag hovers over the bus; RectangleF.Empty means no highlight and
        /// is the value OnDraw tests for.
        /// </summary>
        private RectangleF _selectionRect = RectangleF.Empty;

        public TpcBusWaveform()
        {
            ZOrder = 51;
            CanDragDrop = false;
            DigitalWaveforms.SuspendableListChanged += new EventHandler<ListChangedEventArgs<TpcDigitalWaveform>>(DigitalWaveforms_ListChanged);
        }

        public ListWithEvents<TpcDigitalWaveform> DigitalWaveforms
        {
            get { return _digitalWaveforms; }
            private set { _digitalWaveforms = value; }
        }

        public bool IsMsb
        {
            get
            {
                return _isMsb;
            }
            set
            {
                if (_isMsb == value)
                    return;
                _isMsb = value;
                NeedsRedraw(true);
            }
        }

        public NumberSystem NumberSystem
        {
            get
            {
                return _numberSystem;
            }
            set
            {
                if (_numberSystem == value)
                    return;
                _numberSystem = value;
                NeedsRedraw(true);
            }
        }

        public MnemonicTable MnemonicTable
        {
            get
            {
                return _mnemonicTable;
            }
            set
            {
                // When no table is set yet, any assignment, null included, is stored and triggers
                // a redraw; otherwise an equal table is ignored.
                if (_mnemonicTable != null && _mnemonicTable.Equals(value))
                    return;
                _mnemonicTable = value;
                NeedsRedraw(true);
            }
        }

        /// <summary>
        /// Keeps the band's trace entries in bus order. On add or remove, the child is taken out of
        /// the entries of its Y ruler and put back right after the bus at offset e.Index + 1, so
        /// with the bus at entry 3 and a change at index 0 the child lands at entry 4. Other change
        /// kinds only redraw.
        /// </summary>
        private void DigitalWaveforms_ListChanged(object sender, ListChangedEventArgs<TpcDigitalWaveform> e)
        {
            IList<TpcWaveformBase> lst;
            int index;
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                case ChangeType.ItemRemoved:
                    lst = Band.TraceColors[e.Item.YRuler].Entries;
                    // Removing the child before calling IndexOf means the bus position is read
                    // without the child's old entry shifting it.
                    lst.Remove(e.Item);
                    index = lst.IndexOf(this);
                    lst.Insert(index + e.Index + 1, e.Item);
                    NeedsRedraw(true);
                    break;
                default:
                    NeedsRedraw(true);
                    break;
            }
        }

        /// <summary>
        /// Returns a new bus filled from the description when it names a hardware channel or a
        /// file, and null for anything else; the children are created by SetProperties.
        /// </summary>
        public static TpcBusWaveform FromDescription(WaveformDescription description)
        {
            if (description.IsHardwareChannel)
            {
                var waveform = new TpcBusWaveform();
                waveform.SetProperties(description);
                return waveform;
            }
            if (description.IsFile)
            {
                var waveform = new TpcBusWaveform();
                waveform.SetProperties(description);
                return waveform;
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooking the handler first keeps the child removals below from reordering trace
                // entries during teardown.
                DigitalWaveforms.SuspendableListChanged -= new EventHandler<ListChangedEventArgs<TpcDigitalWaveform>>(DigitalWaveforms_ListChanged);
                // Children are removed from the end. The loop ends only if each RemoveItself call
                // takes that child out of DigitalWaveforms.
                while (DigitalWaveforms.Count != 0)
                {
                    DigitalWaveforms[DigitalWaveforms.Count - 1].RemoveItself();
                }
                DigitalWaveforms.Clear();

            }
            base.Dispose(disposing);
        }

        public override string LegendText
        {
            get
            {
                if (Disposed)
                    return "";

                return "Bus";
            }
        }

        /// <summary>
        /// Each child's description is nested in Children, so one bus description restores the
        /// whole group through SetProperties; the mnemonic table is stored by name only.
        /// </summary>
        public override WaveformDescription GetDescription()
        {
            var desc = base.GetDescription();
            foreach (var waveform in DigitalWaveforms)
            {
                desc.Children.Add(waveform.GetDescription());
            }
            desc.WaveformType = Solrilor.DataSources.WaveformType.MarkerBus;
            desc.IsMsb = IsMsb;
            desc.NumberSystem = NumberSystem;
            if (MnemonicTable != null)
            {
                desc.MnemonicTableName = MnemonicTable.TableName;
            }
            return desc;
        }

        /// <summary>
        /// Children read before a plot was available are built here. Each is added to the plot at
        /// its saved X and Y position and then assigned to this bus, which appends it to
        /// DigitalWaveforms. The cache is emptied so a second call adds nothing.
        /// </summary>
        public override void SetPlot(TransASPlotBase plot)
        {
            if (_cachedChildren.Count > 0)
            {
                foreach (var child in _cachedChildren)
                {
                    var wf = TpcDigitalWaveform.FromDescription(child);
                    plot.AddCurve(wf, new Point(child.XPos, child.YPos), true, -1);
                    wf.AssignedBusWaveform = this;
                }
                _cachedChildren.Clear();
            }
            base.SetPlot(plot);
        }

        public override void SetColor(object sender, ColorInputEventArgs e)
        {
        }
        /// <summary>
        /// Restores base settings first, then the children. With a plot present, each child is
        /// built and added at once; otherwise its description waits in _cachedChildren for SetPlot.
        /// </summary>
        public override void SetProperties(WaveformDescription desc)
        {
            base.SetProperties(desc);
            foreach (WaveformDescription child in desc.Children)
            {
                if (Plot != null)
                {
                    var wf = TpcDigitalWaveform.FromDescription(child);
                    Plot.AddCurve(wf, new Point(child.XPos, child.YPos), true, -1);
                    wf.AssignedBusWaveform = this;
                }
                else
                {
                    _cachedChildren.Add(child);
                }
            }
            IsMsb = desc.IsMsb;
            NumberSystem = desc.NumberSystem;
            // The table is looked up by the stored name among the loaded mnemonic tables; with no
            // mnemonic data the current table is kept.
            if (ExternDisplayElements != null && ExternDisplayElements.MnemonicData != null)
            {
                var tables = ExternDisplayElements.MnemonicData;
                MnemonicTable =
                    tables.Tables.Find(item => item.TableName.Equals(desc.MnemonicTableName));
            }
        }

        /// <summary>
        /// Copies the children by cloning each one. The handler is detached while they are added,
        /// since it reads Band and the fresh clone has not been placed in a plot. IsMsb,
        /// NumberSystem and MnemonicTable are not copied.
        /// </summary>
        public override TpcWaveformBase Clone()
        {
            var clone = new TpcBusWaveform();
            clone.DigitalWaveforms.SuspendableListChanged -= new EventHandler<ListChangedEventArgs<TpcDigitalWaveform>>(clone.DigitalWaveforms_ListChanged);
            foreach (var t in DigitalWaveforms)
            {
                clone.DigitalWaveforms.Add((TpcDigitalWaveform)t.Clone());
            }
            clone.DigitalWaveforms.SuspendableListChanged += new EventHandler<ListChangedEventArgs<TpcDigitalWaveform>>(clone.DigitalWaveforms_ListChanged);
            return clone;
        }

        /// <summary>
        /// Builds the bus drawing parts. Every child's DigitalData items are pooled and grouped by
        /// the BlockNr in their CurveDrawingPartInfo tag. Each group is combined into one multi-bit
        /// signal by AnalyzeSignals with the IsMsb bit order, then converted to parts using
        /// NumberSystem and MnemonicTable. Exceptions are caught and leave whatever parts were
        /// built before them.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            ok = true;
            try
            {
                base.OnPrepareDrawing(c, pass, out ok);
                // A new list on every pass drops the parts from the previous preparation.
                DigitalDrawingParts = new List<AbstractDigitalCurveDrawingPart>();
                List<AbstractCurveData> datas = new List<AbstractCurveData>();
                foreach (var dw in DigitalWaveforms)
                {
                    datas.AddRange(dw.DigitalData);
                }

                var blocks = new Dictionary<int, List<AbstractCurveData>>();
                foreach (AbstractCurveData data in datas)
                {
                    // Tag holds the CurveDrawingPartInfo set when the child prepared its data, so
                    // each block number collects its own list of signals.
                    var dataInfo = data.Tag as CurveDrawingPartInfo;
                    if (blocks.ContainsKey(dataInfo.BlockNr) == false)
                    {
                        blocks.Add(dataInfo.BlockNr, new List<AbstractCurveData>());
                    }
                    blocks[dataInfo.BlockNr].Add(data);
                }

                var mode = Plot.WfmDisplay.Mode;
                bool isSlaveMode = false;

                var ya = Plot.GetYAxis(YRuler, YBand);

                bool isMarkerPlus = ya.MarkerPlusMode;

                foreach (int block in blocks.Keys)
                {
                    List<AbstractCurveData> signals = blocks[block];
                    AbstractCurveData outputData = DigitalDataUtils.AnalyzeSignals(signals, IsMsb);
                    IList<AbstractDigitalCurveDrawingPart> digitalParts = DigitalDataUtils.DigitalConvertDataToDrawingPart(outputData, this, isSlaveMode, NumberSystem, MnemonicTable);
                    foreach (AbstractDigitalCurveDrawingPart part in digitalParts)
                    {
                        part.PrepareDrawing(c.graphics);
                        DigitalDrawingParts.Add(part);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Places the bus below its marker slots, using nRef from GetMarkerPlusIndex, with each
        /// slot 6.5 high and a gap of 2. For nRef 0 and NMarkers 3, nTotal is 2, min = -2 * 8.5 -
        /// 7.15 = -24.15 and max = 0.65. The swap keeps min below max.
        /// </summary>
        public override void GetYRange(out double min, out double max)
        {
            HorizontalBand band = this.Band;
            if (band == null)
                throw new InvalidOperationException();

            int nRef = band.GetMarkerPlusIndex(this);
            int nCurr = nRef;
            int nTotal = nRef + NMarkers - 1;

            double height = 6.5;
            double sep = 2;
            double pos = -nTotal * (height + sep) - (height) * 1.1;
            min = pos;
            max = -(nCurr) * (height + sep) + (height) * 0.1;
            if (min > max)
            {
                double z = min;
                min = max;
                max = z;
            }
        }

        /// <summary>
        /// A translucent yellow fill (alpha 100 of 255) goes under the trace and a yellow outline
        /// over it while a drag hovers.
        /// </summary>
        protected override void OnDraw(DrawingContext context)
        {
            if (_selectionRect != RectangleF.Empty)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(100, Color.Yellow)))
                {
                    context.graphics.FillRectangle(brush, _selectionRect);
                }
            }
            base.OnDraw(context);
            if (_selectionRect != RectangleF.Empty)
            {
                using (Pen selectionPen = new Pen(Color.Yellow, 0.5f))
                {
                    DrawingHelper.DrawRectangle(context.graphics, selectionPen, _selectionRect);
                }
            }
        }

        /// <summary>
        /// The bus is hit only inside its selection row, which spans the whole visible X range.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            bool selected = GetSelectionRectangle().Contains(ctx.Point);
            if (selected)
                yield return new PointTestResult(this, 0, 1);
        }

        public override void OnDragEnter()
        {
            _selectionRect = GetSelectionRectangle();
            RedrawImmediately();
        }

        /// <summary>
        /// Hands the bus to the drop target through e.Tag when it sits in a HorizontalBand, then
        /// clears the highlight.
        /// </summary>
        public override void OnDragDrop(DragDropEventArgs e)
        {
            base.OnDragDrop(e);
            HorizontalBand band = Container as HorizontalBand;
            if (band != null)
            {
                e.Tag = new DragDropBus(this);
            }
            _selectionRect = RectangleF.Empty;
            RedrawImmediately();
        }

        public override void OnDragLeave()
        {
            _selectionRect = RectangleF.Empty;
            RedrawImmediately();
        }

        /// <summary>
        /// The row's top and height come from DigitalDataUtils.GetPositionOnYAxis; the width runs
        /// from the first to the last screen X of the X axis.
        /// </summary>
        private RectangleF GetSelectionRectangle()
        {
            float yPos;
            float height;
            WaveformDisplay.WfmSlaveMode mode = Plot.WfmDisplay.Mode;
            DigitalDataUtils.GetPositionOnYAxis(this, out yPos, out height);
            float startXAxis = (float)this.XAxis.ScreenRange.First;
            float endXAxis = (float)this.XAxis.ScreenRange.Last;
            return new RectangleF(startXAxis, yPos, endXAxis - startXAxis, height);
        }
    }

    /// <summary>
    /// Carries a bus in DragDropEventArgs.Tag; both a dropped bus and a dropped digital trace put
    /// their bus here.
    /// </summary>
    public class DragDropBus
    {
        private TpcBusWaveform _busWaveform;

        public DragDropBus(TpcBusWaveform waveform)
        {
            BusWaveform = waveform;
        }

        public TpcBusWaveform BusWaveform
        {
            get { return _busWaveform;}
            private set {_busWaveform = value;}
        }
    }
}
