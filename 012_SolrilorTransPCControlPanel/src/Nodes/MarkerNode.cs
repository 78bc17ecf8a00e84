/*
 * Shows one marker bit of an input as a table row with three cells: an icon, the marker's name and
 * a label for its trigger mode. The name and the label are read from the input on first use and
 * cached. The cache is cleared when TpcSystemHolder reports a configuration change, so the next
 * paint reads fresh values. The constructor subscribes to that static event and OnDisposing
 * unsubscribes.
 */
using System;
using Solrilor.Controls.Table.Nodes;
using System.Drawing;
using Solrilor.Utils.GDI;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils;

namespace Solrilor.TransPC.ControlPanel.Nodes
{
    public class MarkerNode : Node
    {
        #region Fields

        public const int IconId = 0;
        public const int MarkerNameId = 1;
        public const int TriggerModeId = 2;

        private Input _input;
        private string _cachedMarkerName;
        private string _cachedTriggerMode;

        private int _markerMask = -1;

        #endregion

        #region Initialization

        public MarkerNode(Input input, int markerMask, float height) 
            : base(height)
        {
            _input = input;
            this.ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.RowEdit = false;
            this.MarkerMask = markerMask;
            this.AssignAssociatedColumns = true;

            // The static event keeps a reference to this node until OnDisposing removes the
            // handler.
            TpcSystemHolder.ConfigurationChanged += TpcSystemHolder_ConfigurationChanged;
        }

        #endregion

        #region Properties

        public int MarkerMask
        {
            get
            {
                return _markerMask;
            }
            private set
            {
                _markerMask = value;
            }
        }

        public int MarkerIndex
        {
            get
            {
                // Turns the mask's bit into a 1-based index: mask 4 gives log2 4 = 2, plus 1 = 3,
                // so the name attribute read is "MrkName3".
                return (int)Math.Log(MarkerMask, 2) + 1;
            }
        }

        public Input Input
        {
            get
            {
                return _input;
            }
            private set
            {
                _input = value;
            }
        }

        #endregion

        #region Event handlers

        private void TpcSystemHolder_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ClearCache();
        }

        #endregion

        protected override void OnDisposing()
        {
            TpcSystemHolder.ConfigurationChanged -= TpcSystemHolder_ConfigurationChanged;

            base.OnDisposing();
        }

        private void ClearCache()
        {
            _cachedMarkerName = null;
            _cachedTriggerMode = null;
        }

        public string TriggerMode
        {
            get
            {
                // An empty label counts as not cached, so it is rebuilt on the next read.
                if (string.IsNullOrEmpty(_cachedTriggerMode))
                {
                    int triggerSlope = (int)Input.GetParameter(Parameter.TriggersSlope);
                    int triggerReverseSlope = (int)Input.GetParameter(Parameter.TriggersReverse);
                    int triggerTimeBased = (int)Input.GetParameter(Parameter.TriggerTSamples);

                    // Each parameter is a bit set over markers, and only this node's mask bit is
                    // tested.
                    bool hasSlope = (triggerSlope & MarkerMask) > 0;
                    bool hasReverseSlope = (triggerReverseSlope & MarkerMask) > 0;
                    bool hasTimer = (triggerTimeBased & MarkerMask) > 0;

                    // Slope settings win over the timer: both slope bits give "±Slope", and a
                    // pulse label appears only when neither slope bit is set.
                    if (hasSlope && hasReverseSlope)
                        _cachedTriggerMode = "±Slope";
                    else if (hasSlope)
                        _cachedTriggerMode = "+Slope";
                    else if (hasReverseSlope)
                        _cachedTriggerMode = "-Slope";
                    else if (hasTimer)
                    {
                        var fs = Input.Board.TimeBaseSettings.SamplingFrequency;
                        // Converts the sample count to seconds; for example, 1000 samples at
                        // 1,000,000 Hz gives 0.001 s.
                        var t = Input.TriggerSettings.TimerTSamples / fs;
                        _cachedTriggerMode =
                            string.Format("Pulse - {0}", DurationControl.TimeString(t));
                    }
                    else
                        _cachedTriggerMode = "-";
                }

                return _cachedTriggerMode;
            }
        }

        public override string Text
        {
            get
            {
                // If the attribute is empty, it is read again on each access because of the
                // IsNullOrEmpty test.
                if (string.IsNullOrEmpty(_cachedMarkerName))
                    _cachedMarkerName = Input.GetAttribute("MrkName" + MarkerIndex);

                return _cachedMarkerName;
            }
            // Assignments are ignored, since the name always comes from the input's attribute.
            set
            {
                //do nothing
            }
        }

        public override bool PaintCell(Controls.Table.TableGraphicContext ctx, System.Drawing.RectangleF cellBounds, int index, object value)
        {
            // Base painting runs for every index first. The cases below draw the cell content on
            // top and return true only for the three known column ids.
            base.PaintCell(ctx, cellBounds, index, value);
            var graph = ctx.Graphics;

            if (index == IconId)
            {
                var icon = ResTpcControls.DigitalChannel;
                // The icon size is converted to pixels, centred in the cell, and truncated to
                // whole numbers for DrawIcon.
                var pxls = icon.Size.ToPixels();
                var iconBounds = Solrilor.Utils.DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, pxls.Width, pxls.Height), ContentAlignment.MiddleCenter);
                var icon_rect = new System.Drawing.Rectangle((int)iconBounds.X, (int)iconBounds.Y, (int)iconBounds.Width, (int)iconBounds.Height);
                graph.DrawIcon(icon, icon_rect);
                return true;
            }

            if (index == MarkerNameId)
            {
                using (var font = new Font("Microsoft Sans Serif", 8f))
                {
                    var bounds = cellBounds;
                    // A negative inflate narrows the text area by 5 pixels on both the left and
                    // the right.
                    bounds.Inflate((-5).ToPixels(), 0);

                    graph.RenderText(Text, font, System.Drawing.Brushes.Black, bounds, ContentAlignment.MiddleLeft);

                }
                return true;
            }

            if (index == TriggerModeId)
            {
                using (var font = new Font("Microsoft Sans Serif", 8f))
                {
                    // Uses the node's ContentAlignment, which the constructor sets to
                    // MiddleCenter.
                    graph.RenderText(TriggerMode, font, System.Drawing.Brushes.Black, cellBounds, ContentAlignment);
                }
                return true;
            }

            return false;
        }

    }
}
