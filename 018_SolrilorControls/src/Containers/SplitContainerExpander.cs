/*
 * Extends a split container so that either panel can hold an Expander, and collapsing that
 * expander shrinks its side to the expander's header. The splitter position is kept as a relative
 * value: the fraction of the container's height or width, depending on orientation, measured from
 * the far edge. SetSplitterSize turns that fraction back into pixels whenever an expander changes
 * state, the container resizes or the value itself changes. User drags of the splitter update the
 * fraction and raise SplitterMovedByUser, and drags are cancelled while no expander is expanded.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers {
    public class SplitContainerExpander : SplitContainer {
        private Expander _expanderPanel1;
        private Expander _expanderPanel2;
        /// <summary>
        /// Set in SplitterMoving and cleared after SplitterMoved, so only moves that passed through
        /// SplitterMoving count as user moves.
        /// </summary>
        private bool _splitterMovedByMouse;
        private double _splitterDistanceRelative;

        public SplitContainerExpander() {
            SplitterMoving += SplitContainerExpander_SplitterMoving;
            SplitterMoved += SplitContainerExpander_SplitterMoved;
            SizeChanged += SplitContainerExpander_SizeChanged;

            // No expander is set yet, so this only stores 0.3.
            SplitterDistanceRelative = 0.3;
        }

        [Browsable(false)]
        public Expander ExpanderPanel1 {
            get {
                return _expanderPanel1;
            }

            // Moves the StateChanged subscription from the old expander to the new one, then
            // applies the current relative size.
            set {
                if(_expanderPanel1 != null) {
                    _expanderPanel1.StateChanged -= _expanderPanel_StateChanged;
                }

                _expanderPanel1 = value;

                if(_expanderPanel1 != null) {
                    _expanderPanel1.StateChanged += _expanderPanel_StateChanged;
                    SetSplitterSize(ExpanderPanel1 != null, SplitterDistanceRelative);
                }
            }
        }

        [Browsable(false)]
        public Expander ExpanderPanel2 {
            get {
                return _expanderPanel2;
            }

            set {
                if(_expanderPanel2 != null) {
                    _expanderPanel2.StateChanged -= _expanderPanel_StateChanged;
                }

                _expanderPanel2 = value;

                if(_expanderPanel2 != null) {
                    _expanderPanel2.StateChanged += _expanderPanel_StateChanged;
                    SetSplitterSize(ExpanderPanel1 != null, SplitterDistanceRelative);
                }
            }
        }

        public double SplitterDistanceRelative {
            get {
                return _splitterDistanceRelative;
            }

            // An assigned expander gets the new value applied at once.
            set {
                if(_splitterDistanceRelative == value) {
                    return;
                }

                _splitterDistanceRelative = value;

                if(ExpanderPanel1 != null || ExpanderPanel2 != null) {
                    SetSplitterSize(ExpanderPanel1 != null, _splitterDistanceRelative);
                }
            }
        }

        public new int SplitterDistance {
            get {
                return base.SplitterDistance;
            }

            // Assigning pixels also refreshes the relative value, so later resizes keep the same
            // proportion.
            set {
                base.SplitterDistance = value;
                SetSplitterDistanceRelative();
            }
        }

        public event EventHandler SplitterMovedByUser;

        private void SplitContainerExpander_SizeChanged(object sender, EventArgs e) {
            SetSplitterSize(sender.Equals(ExpanderPanel1), SplitterDistanceRelative);
        }

        private void SplitContainerExpander_SplitterMoving(object sender, SplitterCancelEventArgs e) {
            // Splitter drags are cancelled while no assigned expander is expanded.
            if(ExpanderPanel1 != null && ExpanderPanel1.IsExpanded || ExpanderPanel2 != null && ExpanderPanel2.IsExpanded) {
                _splitterMovedByMouse = true;
            } else {
                e.Cancel = true;
            }
        }

        private void SplitContainerExpander_SplitterMoved(object sender, SplitterEventArgs e) {
            // Only moves flagged by SplitterMoving update the relative value and notify listeners,
            // and the flag is cleared either way.
            if(_splitterMovedByMouse) {
                SetSplitterDistanceRelative();

                if(SplitterMovedByUser != null) {
                    SplitterMovedByUser.Invoke(this, EventArgs.Empty);
                }
            }

            _splitterMovedByMouse = false;
        }

        private void _expanderPanel_StateChanged(object sender, EventArgs e) {
            SetSplitterSize(sender.Equals(ExpanderPanel1), SplitterDistanceRelative);
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                SplitterMoving -= SplitContainerExpander_SplitterMoving;
                SplitterMoved -= SplitContainerExpander_SplitterMoved;
                SizeChanged -= SplitContainerExpander_SizeChanged;

                // Setting both panels to null unsubscribes their StateChanged handlers.
                ExpanderPanel1 = ExpanderPanel2 = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Converts the pixel position back to a fraction from the far edge: a height of 400 with
        /// SplitterDistance 280 gives 1 - 0.7 = 0.3. Values above 1 become 1, and negative values
        /// become 0.1.
        /// </summary>
        private void SetSplitterDistanceRelative() {
            double distance;

            if(Orientation == System.Windows.Forms.Orientation.Horizontal) {
                distance = 1 - (double)SplitterDistance / Height;
            } else {
                distance = 1 - (double)SplitterDistance / Width;
            }

            if(distance > 1) {
                distance = 1;
            }

            if(distance < 0) {
                distance = 0.1;
            }

            SplitterDistanceRelative = distance;
        }

        /// <summary>
        /// When the expander is expanded, the splitter goes to size minus size times the fraction,
        /// for example 400 - (int)(400 * 0.3) = 280. When it is collapsed, the splitter sits one
        /// header size from that expander's own edge: the header height for panel 1, or Height
        /// minus it for panel 2. Any exception from the assignment is swallowed, which leaves the
        /// splitter where it was.
        /// </summary>
        private void SetSplitterSize(bool isExpanderPanel1, double splitterDistance) {
            try {
                Expander expanderPanel = isExpanderPanel1 ? ExpanderPanel1 : ExpanderPanel2;

                if(expanderPanel == null) {
                    return;
                }

                if(Orientation == System.Windows.Forms.Orientation.Horizontal) {
                    var y = (int)(Height * splitterDistance);

                    if(expanderPanel.IsExpanded) {
                        base.SplitterDistance = Height - y;
                    } else {
                        base.SplitterDistance = isExpanderPanel1 ? expanderPanel.Header.Height : Height - expanderPanel.Header.Height;
                    }
                } else {
                    var x = (int)(Width * splitterDistance);

                    if(expanderPanel.IsExpanded) {
                        base.SplitterDistance = Width - x;
                    } else {
                        base.SplitterDistance = isExpanderPanel1 ? expanderPanel.Header.Width : Width - expanderPanel.Header.Width;
                    }
                }
            } catch(Exception) {
            }
        }
    }
}
