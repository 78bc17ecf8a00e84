/*
 * Holds border and checked-background settings for a control and repaints that control whenever
 * any of them is set.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    public class FlatButtonAppearanceDpi
    {
        private Control _control;

        public FlatButtonAppearanceDpi(Control control)
        {
            // Every setter calls Refresh on this control, so it must not be null.
            this._control = control;
        }

        private Color _borderColor = Color.Empty;

        [DefaultValue(typeof(Color)), Browsable(true)]
        public Color BorderColor
        {
            get { return this._borderColor; }
            set
            {
                this._borderColor = value;
                // Refresh runs on every assignment, even when the value has not changed.
                this._control.Refresh();
            }
        }

        /// <summary>
        /// ButtonCheckboxDpi uses this value both to inset its border rectangle and as the pen
        /// width.
        /// </summary>
        private int _borderSize = 1;

        [DefaultValue(1), Browsable(true)]
        public int BorderSize
        {
            get { return this._borderSize; }
            set
            {
                this._borderSize = value;
                this._control.Refresh();
            }
        }

        private Color _checkedBackColor = Color.Empty;

        [DefaultValue(typeof(Color)), Browsable(true)]
        public Color CheckedBackColor
        {
            get { return this._checkedBackColor; }
            set
            {
                this._checkedBackColor = value;
                this._control.Refresh();
            }
        }
    }
}
