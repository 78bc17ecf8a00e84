/*
 * Lets the user choose which plot waveforms go into a slice. The upper list holds the chosen
 * waveforms and the lower list holds the rest of the plot's waveforms. Double-clicking moves the
 * selected entries across and adds them to, or removes them from, the SliceWindow's Waveforms
 * list. Setting SliceWindow hooks the display's add and delete events, which rebuild the lower
 * list, and the window's list-change event, which returns removed waveforms to the lower list in
 * plot order. Slice asks the window to raise its save event, and every close of the form hands
 * control to SliceWindow.AbortSlicing.
 */
using Solrilor.DataSources;
using Solrilor.Utils.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public partial class SliceWaveformDialog : Form
    {
        SliceWindow _sliceWindow;
        WaveformDisplay _display;

        /// <summary>
        /// All waveforms in the plot.
        /// </summary>
        List<TpcWaveformBase> _allItems = new List<TpcWaveformBase>();

        public SliceWaveformDialog()
        {
            InitializeComponent();
            // Slice stays disabled while the upper list is empty; the move methods recompute this
            // from its item count.
            btSlice.Enabled = false;
        }

        public SliceWindow SliceWindow
        {
            get { return _sliceWindow; }
            set
            {
                // remove event(s) on waveform list of previous slice window
                if (_sliceWindow != null)
                {
                    _display.WaveformsAdded -= _display_WaveformsAdded;
                    _display.WaveformsDeleted -= _display_WaveformsDeleted;
                    _sliceWindow.Waveforms.SuspendableListChanged -= Waveforms_ListChanged;
                }

                _sliceWindow = value;
                if (_sliceWindow != null)
                {
                    // add event(s) on waveform list of new slice window
                    _display = _sliceWindow.Plot.WfmDisplay;
                    // The lower list is filled before the handlers are attached;
                    // UpdateWaveformList reads _sliceWindow.Plot, so _sliceWindow must already be
                    // assigned.
                    UpdateWaveformList();
                    _display.WaveformsAdded += _display_WaveformsAdded;
                    _display.WaveformsDeleted += _display_WaveformsDeleted;

                    _sliceWindow.Waveforms.SuspendableListChanged += Waveforms_ListChanged;
                }
            }
        }

        public WaveformDisplay Display
        {
            get { return _display; }
        }
        /// <summary>
        /// Only removals are handled. When a waveform leaves the window's list, its upper entry,
        /// matched by data-source equality rather than by reference, goes back into the lower list
        /// at its plot position.
        /// </summary>
        private void Waveforms_ListChanged(object sender, ListChangedEventArgs<TpcWaveformBase> e)
        {
            switch (e.ChangeType)
            {
                case Solrilor.Utils.Collections.ChangeType.Remove:
                    int ind = -1;
                    for (int i = 0; i < lbWaveformsToSlice.Items.Count; i++)
                    {
                        TpcWaveformBase wfm = (TpcWaveformBase)lbWaveformsToSlice.Items[i];
                        if (WaveformDataSource.CheckEquality(e.Item.DataSource, wfm.DataSource))
                        {
                            ind = i;
                            break;
                        }
                    }
                    if (ind >= 0)
                    {
                        var itemToBePushed = (TpcWaveformBase)lbWaveformsToSlice.Items[ind];
                        lbWaveformsToSlice.Items.Remove(itemToBePushed);
                        InsertBack(_allItems, new List<TpcWaveformBase>(new[] { itemToBePushed }), lbWaveformList.Items);
                    }
                    break;
            }
        }
        private void _display_WaveformsDeleted(object sender, WaveformEventArgs e)
        {
            UpdateWaveformList();
        }

        private void _display_WaveformsAdded(object sender, WaveformEventArgs e)
        {
            UpdateWaveformList();
        }

        /// <summary>
        /// RaiseSaveEvent ends by closing this dialog, and that close runs
        /// SliceWaveformDialog_FormClosing, which tears the slice window down.
        /// </summary>
        private void btSlice_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;

            SliceWindow.RaiseSaveEvent();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Selected items are copied out first because removing them from the list box changes
        /// SelectedIndices while it is being read. Adding to Waveforms makes the window re-sort
        /// into plot order and redraw.
        /// </summary>
        private void lbWaveformList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var indices = new List<TpcWaveformBase>();
            foreach (int i in lbWaveformList.SelectedIndices)
            {
                indices.Add((TpcWaveformBase)lbWaveformList.Items[i]);
            }

            foreach (var it in indices)
            {
                lbWaveformList.Items.Remove(it);
            }
            foreach (var it in indices)
            {
                lbWaveformsToSlice.Items.Add(it);
                SliceWindow.Waveforms.Add(it);
            }

            btSlice.Enabled = lbWaveformsToSlice.Items.Count > 0;
        }

        private void lbWaveformsToSlice_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var indices = new List<TpcWaveformBase>();
            foreach (int i in lbWaveformsToSlice.SelectedIndices)
            {
                indices.Add((TpcWaveformBase)lbWaveformsToSlice.Items[i]);
            }

            // Entries leave the upper list before Waveforms.Remove below, so Waveforms_ListChanged
            // no longer finds them there and does not put them back a second time.
            foreach (var it in indices)
            {
                lbWaveformsToSlice.Items.Remove(it);
            }

            InsertBack(_allItems, indices, lbWaveformList.Items);

            foreach (var it in indices)
            {
                SliceWindow.Waveforms.Remove(it);
            }

            btSlice.Enabled = lbWaveformsToSlice.Items.Count > 0;
        }

        /// <summary>
        /// Puts each item back into listToInsert at its position in fullList, assuming listToInsert
        /// holds items of fullList in the same order. It walks fullList up to the item by reference
        /// and advances the insertion index whenever the walked element is the next one in
        /// listToInsert. Example: fullList A,B,C,D, listToInsert A,D, item C: A matches so the
        /// index becomes 1, B is not D, the walk stops at C, and C goes in at 1, giving A,C,D. Each
        /// item must be in fullList by reference, because the walk only stops on reaching it.
        /// </summary>
        private void InsertBack<T>(List<T> fullList, List<T> itemsToPushBack, IList listToInsert)
            where T : class
        {
            foreach (var item in itemsToPushBack)
            {
                int indexOfWfmInFullList = 0;
                int indexOfInsertion = 0;
                for (;
                     !ReferenceEquals(fullList[indexOfWfmInFullList], item);
                     /* empty */)
                {
                    if (indexOfInsertion < listToInsert.Count && ReferenceEquals(fullList[indexOfWfmInFullList], (T)listToInsert[indexOfInsertion]))
                    {
                        ++indexOfInsertion;
                    }
                    ++indexOfWfmInFullList;
                }
                listToInsert.Insert(indexOfInsertion, item);
            }
        }

        /// <summary>
        /// Slice, Cancel and the title-bar close all end here; true tells AbortSlicing not to call
        /// Close again.
        /// </summary>
        private void SliceWaveformDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            SliceWindow.AbortSlicing(true);
        }

        /// <summary>
        /// Leaves the window's Waveforms list alone, since SliceWindow's constructor calls it for
        /// waveforms already there. The closing rebuild hides from the lower list any waveform
        /// whose data source equals one in the upper list.
        /// </summary>
        public void AddWaveformToSlice(TpcWaveformBase wfm)
        {
            lbWaveformsToSlice.Items.Add(wfm);
            lbWaveformList.Items.Remove(wfm);

            btSlice.Enabled = lbWaveformsToSlice.Items.Count > 0;

            UpdateWaveformList();
        }

        /// <summary>
        /// Updates the waveform list to show all waveforms in the plot.
        /// </summary>
        private void UpdateWaveformList()
        {
            // _allItems is rebuilt in plot order, the order InsertBack relies on.
            _allItems.Clear();
            lbWaveformList.Items.Clear();
            var newItems = _sliceWindow.Plot.GetWaveforms();
            foreach (var it in newItems)
            {
                _allItems.Add(it);
                bool found = false;
                foreach (TpcWaveformBase wfm in lbWaveformsToSlice.Items)
                {
                    if ((found = WaveformDataSource.CheckEquality(it.DataSource, wfm.DataSource)))
                    {
                        break;
                    }
                }
                if (!found)
                {
                    lbWaveformList.Items.Add(it);
                }
            }
        }
    }
}
