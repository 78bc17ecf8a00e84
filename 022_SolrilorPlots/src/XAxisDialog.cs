/*
 * Dialog for choosing the data source that serves as the x reference of an XY display. The combo
 * box starts with a default item for the display's current x axis. It then gains valid sources
 * from this view's waveforms, then from other views' waveforms not yet listed by name, and then
 * the axis reference itself if it is still absent. SelectCurveItem presets the choice.
 * GetWaveformDataSource and GetCurveItem read it, falling back to the default item when nothing is
 * selected.
 */
using System;
using System.Windows.Forms;
using static Solrilor.Plots.TransAsAxis;
using Solrilor.DataSources;

namespace Solrilor.Plots {
    public partial class XAxisDialog : Form {
        private WaveformDisplay _display;

        public XAxisDialog(WaveformDisplay display) {
            InitializeComponent();
            _display = display;
            InitializeTraces();
        }

        public void InitializeTraces() {
            var waveforms = _display.GetWaveforms();

            // Index 0 is always the default item, which SelectCurveItem uses as its fallback.
            CurveItem defaultItem = new CurveItem(_display);
            cbTraces.Items.Add(defaultItem);

            // XY-Waveforms in der aktuellen Plotview
            foreach (TpcXYWaveformBase wfm in waveforms) {
                // The foreach casts every waveform to TpcXYWaveformBase, so this view must hold
                // only XY waveforms; invalid sources are skipped.
                WaveformDataSource ws = wfm.LastLinkedDataSource;
                if(ws.IsValid)
                    cbTraces.Items.Add(new CurveItem(ws));
            }

            // XY-Waveforms aus anderen  Plotviews
            foreach (var otherView in _display.ExternDisplayElements.GetWaveformDisplays(new WaveformDisplay.WfmSlaveMode[1], _display)) {
                if (!_display.Equals(otherView)) {
                    foreach (TpcWaveformBase wfm in otherView.GetWaveforms()) {
                        // found stays true only when no listed item's source has the same Name_BI,
                        // including the source the default item resolves to; items without a
                        // source are passed over.
                        bool found = true;
                        foreach (CurveItem ci in cbTraces.Items)
                            if (ci.DataSource != null && ci.DataSource.Name_BI.Equals(wfm.LastLinkedDataSource.Name_BI))
                                found = false;
                        if (found)
                            if (wfm.LastLinkedDataSource.IsValid)
                                    cbTraces.Items.Add(new CurveItem(wfm.LastLinkedDataSource));
                    }
                }
            }

            // Makes sure the current x reference appears as a named entry even if no view lists
            // it; the default item is left out of the comparison. A reference without a data
            // source adds no entry.
            TransAsXYAxis xAxis = (TransAsXYAxis)_display.MainDrawingBase.GetXAxis();
            bool b = xAxis.XRef.LastLinkedDataSource != null;
            foreach(CurveItem ci in cbTraces.Items)
                if(b && !ci.IsDefaultItem && ci.DataSource.Name_BI.Equals(xAxis.XRef.LastLinkedDataSource.Name_BI))
                    b = false;
            if (b)
                cbTraces.Items.Add(new CurveItem(xAxis.XRef.LastLinkedDataSource));
        }

        /// <summary>
        /// A waveform on the default x axis selects index 0; otherwise the first non-default item
        /// whose source CheckEquality matches the waveform's XDataSource is chosen.
        /// </summary>
        public void SelectCurveItem(TpcXYWaveformBase waveform) {
            for (int i=0; i<cbTraces.Items.Count; i++) {
                var item = (CurveItem)cbTraces.Items[i];
                if (waveform.DefaultXAxis)
                    cbTraces.SelectedIndex = 0;
                else 
                    if(!item.IsDefaultItem && WaveformDataSource.CheckEquality(item.DataSource, waveform.XDataSource)) {
                        cbTraces.SelectedIndex = i;
                        break;
                    }
            }
            // If nothing is selected after the loop, the default item is chosen.
            if (cbTraces.SelectedIndex < 0)
                cbTraces.SelectedIndex = 0;
        }

        /// <summary>
        /// A new default item resolves the display's current x reference source, so this gives the
        /// same result as index 0.
        /// </summary>
        public WaveformDataSource GetWaveformDataSource() {
            CurveItem item = cbTraces.SelectedItem as CurveItem;
            if(item == null) {
                CurveItem defaultItem = new CurveItem(_display);
                return defaultItem.DataSource;
            }
            return item.DataSource;
        }

        public CurveItem GetCurveItem() {
            CurveItem item = cbTraces.SelectedItem as CurveItem;
            if(item == null)
                return new CurveItem(_display);
            return item;

        }

        private void btOK_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
        }

        #region Help Fields
        /// <summary>
        /// Combo entry in one of two modes: built from a display, it is the default item and reads
        /// its source from the display's x axis on every access; built from a data source, it
        /// returns that source.
        /// </summary>
        public class CurveItem {
            private WaveformDataSource _DataSource;
            private WaveformDisplay _display;
            private string _NotValidItem = "Not valid";
            private string _DefaultItem = "Default (xAxis)";
            public CurveItem(WaveformDataSource DataSource) {
                _DataSource = DataSource;
            }

            public CurveItem(WaveformDisplay display) {
                _display = display;
            }
            /// <summary>
            /// Only the display constructor sets _display, so a non-null display marks the default
            /// item.
            /// </summary>
            public bool IsDefaultItem {
                get {
                   return _display != null;
                }
            }

            public WaveformDataSource DataSource {
                get {
                    if (IsDefaultItem) {
                        TransAsXYAxis xAxis = (TransAsXYAxis)_display.MainDrawingBase.GetXAxis();
                        return xAxis.XRef.DataSource;
                    }
                    else
                       return _DataSource;
                }
            }

            /// <summary>
            /// A missing or invalid source shows the not-valid text first, even for the default
            /// item.
            /// </summary>
            public override string ToString() {
                if (DataSource == null || !DataSource.IsValid)
                    return _NotValidItem;
                if (IsDefaultItem)
                    return _DefaultItem;
                return DataSource.Name_BI;
            }
        }
        #endregion
    }
}
