using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;

namespace Solrilor.Scope
{
    /// <summary>
    /// Stellt Umschaltung der Sample- bzw. der Blockrate zur Verfügung.
    /// Wurde die Blockrate geändert,  so wird "Auto-Sampling-Struktur" bei der Übernahme der Änderung 
    /// ausgeschaltet und die Sampling-Struktur bekommt die entsprechende Samplerate fest zugewiesen.
    ///
    /// Bei der Druecken von "Übernehmen" wird das Fenster gelöscht
    /// Bei Druecken von "Abbrechen" wird das Fenster gelöscht
    /// In beiden Fällen wird dem aufrufendem Objekt ein Event geworfen
    /// 
    /// Um das Fenster zu löschen muss das Objekt einem LayoutDrawing auf einem Drawing-Surface 
    /// übergeben werden siehe
    /// ((Solrilor.Graph.Layout.LayoutDrawing)((Solrilor.Graph.Drawing.DrawingElement)_panel).DrawingSurface).AddDrawing(_sampleRateControl, clientLocation, true);
    /// oder setzen Sie das Objekt in ein anders passendes Layout ein (preferred).
    /// Senden sie vorher die aktuelle Position des Mauszeigers an das Objekt wie in 
    /// _sampleRateControl.Location = clientLocation;
    /// </summary>
    public partial class SampleRateControl : UserControl
    {
        #region Declarations

        private PanelDrawing _panel;
        private TimebaseInfos _timebaseInfo;
        private double maxFrequency;
        #endregion

        public SampleRateControl(PanelDrawing panel, TimebaseInfos timebaseInfo)
        {
            InitializeComponent();
            this._panel = panel;
            _timebaseInfo = timebaseInfo;

            TransPCSystem device = TpcSystemHolder.TheTpcSystem;
            if (device != null)
            {
                // Subscribes to the global device so the panel reloads on configuration changes;
                // Dispose detaches it, otherwise the device would keep this control alive.
                device.ConfigurationChanged += system_ConfigurationChanged;
            }
            ReloadValues();
        }

        #region Public Stuff

        #region Properties
        /// <summary>
        /// Bestimmt den Modus der Umschaltung. Wird er true gesetzt, so wird die Blockrate konstant gehalten,
        /// wird er false gesetzt,  so wird die Samplerate konstant gehalten. 
        /// </summary>
        public bool AutoBlocksize
        {
            get
            {
                return rbSamplingRateMax.Checked;
            }
            set
            {
                // Setting false checks the other radio button so that exactly one mode is
                // selected; setting true only checks this one.
                if (value)
                {
                    rbSamplingRateMax.Checked = value;
                }
                else
                {
                    rbFixedBlocksize.Checked = true;
                }
            }
        }

        /// <summary>
        /// Liest die aktuell eingestellte Samplerate aus.
        /// </summary>
        public double Frequency
        {
            get
            {
                return frequencyControl.Frequency;
            }
        }

        /// <summary>
        /// Liest die aktuell eingestellte Blockrate aus.
        /// </summary>
        public int BlockSize
        {
            get
            {
                BlocksizeItem item = cbBlockSize.SelectedItem as BlocksizeItem;
                if (item == null)
                {
                    // -1 is returned when no entry is selected, including when the list is empty.
                    return -1;
                }
                else
                {
                    return item.Blocksize;
                }
            }
        }
        #endregion

        #region Events

        public event EventHandler OkClicked;
        public event EventHandler CancelClicked;
        #endregion
        #endregion

        #region Private Stuff

        #region Events
        private void RaiseOkClickedEvent()
        {
            if(this.OkClicked != null)
            {
                OkClicked(this,EventArgs.Empty);
            }
        }

        private void RaiseCancelClickedEvent()
        {
            if (this.CancelClicked != null)
            {
                CancelClicked(this, EventArgs.Empty);
            }
        }
        #endregion

        private void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ReloadValues();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            try
            {
                // erstmal an den Scope senden
                if (rbSamplingRateMax.Checked)
                {
                    SetBasicSamplerate(this.frequencyControl.Frequency);
                }
                else
                {
                    // A null selection throws on item.Blocksize inside SetBasicBlocksize; the
                    // catch below swallows it, so the panel stays open and OkClicked is not
                    // raised.
                    SetBasicBlocksize(this.cbBlockSize.SelectedItem as BlocksizeItem);
                }
                // und dann auch auf Timebaseinfos kopieren
                // die überschreiben sich ja nicht gegenseitig und bleiben auch konsistent
                _timebaseInfo.AutoBlockSize = this.AutoBlocksize;
                // Frequency and BlockSize are copied regardless of mode; both were reloaded from
                // the device after the send, so they reflect what it accepted.
                _timebaseInfo.Frequency = this.Frequency;
                _timebaseInfo.BlockSize = this.BlockSize;
                _panel.DrawingSurface.RemoveDrawingFromTop(_panel);
                // Raised only when the settings have been applied.
                RaiseOkClickedEvent();
            }
            catch (Exception)
            {
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            _panel.DrawingSurface.RemoveDrawingFromTop(_panel);
            RaiseCancelClickedEvent();
        }

        private void frequencyControl_EditValueChanged(object sender, EventArgs e)
        {
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes even when called from the finalizer path, mirroring the constructor
            // subscription.
            TransPCSystem device = TpcSystemHolder.TheTpcSystem;
            if (device != null)
            {
                device.ConfigurationChanged -= system_ConfigurationChanged;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
        #region Misc. Implementation


        private void ReloadValues()
        {
            var settings = TimebaseInfos.GetTbSettings();
            if (settings == null)
            {
                // Without device settings the controls keep their previous or designer values.
                return;
            }
            maxFrequency = settings.GetMaximumSampleFrequency();
            SetSamplerate();
            SetBlocksize();
        }

        private void SetBasicSamplerate(double value)
        {
            // NaN or infinite values, such as the designer's initial NaN, are never sent to the
            // device.
            if (!AuxMath.IsFinite(value))
            {
                return;
            }

            TimeBaseSettings tbSettings = TimebaseInfos.GetTbSettings();
            if (tbSettings != null)
            {
                try
                {
                    tbSettings.SamplingFrequency = value;
                    // The value is read back from the device, so the control shows the rate it
                    // actually accepted rather than the typed one.
                    SetSamplerate();
                }
                catch (TransPCException)
                {
                    SetSamplerate();
                }
            }
        }

        private void SetSamplerate()
        {
            var settings = TimebaseInfos.GetTbSettings();
            // Unlike the other readers this does not check for null settings; ReloadValues and
            // SetBasicSamplerate check before calling.
            double frequency = settings.SamplingFrequency;

            // The device maximum is passed as ClockFrequency while MaxFrequency stays unbounded.
            frequencyControl.ClockFrequency = this.maxFrequency;
            frequencyControl.MaxFrequency = double.PositiveInfinity;
            frequencyControl.Frequency = frequency;
        }

        private void SetBasicBlocksize(BlocksizeItem item)
        {
            TimeBaseSettings tbSettings = TimebaseInfos.GetTbSettings();
            if (tbSettings != null)
            {
                try
                {
                    tbSettings.ScopeBlockLength = item.Blocksize;
                    // The list is rebuilt and reselected from the device block length, which
                    // reflects what was actually applied.
                    SetBlocksize();
                }
                catch (TransPCException)
                {
                    SetBlocksize();
                }
            }
        }

        private void SetBlocksize()
        {
            TimeBaseSettings tbSettings = TimebaseInfos.GetTbSettings();
            if (tbSettings != null)
            {
                int maxBlocksize = tbSettings.GetMaximumBlockLength();
                List<BlocksizeItem> items = new List<BlocksizeItem>();
                // Candidates halve from the device maximum down to 1024 inclusive; e.g. a maximum
                // of 8192 yields 8192, 4096, 2048, 1024. A maximum below 1024 leaves the list
                // empty, and a maximum that is not a power of two yields its halvings (6000 gives
                // 6000, 3000, 1500).
                for (int iValue = maxBlocksize; iValue >= 1024; iValue /= 2)
                {
                    items.Add(new BlocksizeItem(iValue));
                }

                cbBlockSize.Items.Clear();
                cbBlockSize.Items.AddRange(items.ToArray());
                BlocksizeItem selectedItem = null;
                foreach (BlocksizeItem item in cbBlockSize.Items)
                {
                    if (item.Blocksize == tbSettings.ScopeBlockLength)
                    {
                        selectedItem = item;
                        break;
                    }
                }
                // If the device block length is not one of the listed sizes, nothing is selected
                // and BlockSize then reads -1.
                cbBlockSize.SelectedItem = selectedItem;
            }
        }

        #endregion

        public class BlocksizeItem
        {
            private int _blocksize;

            public BlocksizeItem(int blocksize)
            {
                _blocksize = blocksize;
            }

            public int Blocksize { get { return _blocksize; } }

            /// <summary>
            /// The combo box displays items through ToString, so this text is what the user sees.
            /// </summary>
            public override string ToString()
            {
                return BlkBlockSizeControl.BlockSizeToString(Blocksize);
            }
        }

        #endregion
    }
}
