/*
 * Provides a formula row with a radio button and a text box, and checks the formula text once per
 * second. Each timer tick asks ExternDisplayElements to parse the text. A null result or an
 * exception sets Error and shows a syntax error beside the box, while a parsed object clears both.
 * Clicks on the radio button are passed on through RadioButtonClick, and Dispose stops and
 * releases the timer.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public partial class FormulaLine : UserControl
    {
        #region fields
        private IExternDisplayElements _externDisplayElements = null;
        private bool _error;
        #endregion

        #region events
        public event EventHandler RadioButtonClick;

        #endregion

        #region properties
        /// <summary>
        /// used to get externDisplayElements
        /// </summary>
        public IExternDisplayElements ExternDisplayElements
        {
            get { return _externDisplayElements; }
            set { _externDisplayElements = value; }
        }
        #endregion

        /// <summary>
        /// This is a Windows Forms timer, so its ticks run on the UI thread and may touch controls
        /// directly.
        /// </summary>
        Timer timer = new Timer();
        public FormulaLine()
        {
            InitializeComponent();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = 1000;
            timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is stopped and unhooked before it is disposed, so no further tick runs
                // validation.
                timer.Stop();
                timer.Tick -= new EventHandler(timer_Tick);
                timer.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public bool Error
        {
            get { return _error; }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // With no parser source or an empty formula, the check is skipped and Error keeps its
            // last value.
            if (ExternDisplayElements == null || string.IsNullOrEmpty(tbFormula.Text))
            {
                return;
            }
            try
            {
                string errorMessage, displayText;
                object parserObject = ExternDisplayElements.GetParserObjectFromFormula(tbFormula.Text,
                    out errorMessage, out displayText);
                if (parserObject == null)
                {
                    _error = true;
                    errorProvider1.SetError(tbFormula, "Syntax error");
                }
                else 
                {
                    _error = false;
                    errorProvider1.Clear();
                }
            }
            catch (Exception )
            {
                _error = true;
                errorProvider1.SetError(tbFormula, "Syntax error");
            }
        }

        #region additional methods
        public System.Windows.Forms.RadioButton FormulaRadioButton
        {
            get { return rbFormula; }
        }

        /// <summary>
        /// Setting this changes the check state without raising RadioButtonClick, which follows
        /// only the button's Click event.
        /// </summary>
        public bool IsActiveFormula
        {
            get { return rbFormula.Checked; }
            set { rbFormula.Checked = value; }
        }

        public string Formula
        {
            get { return tbFormula.Text; }
            set { tbFormula.Text = value; }
        }

        private void RaiseRadioButtonClickedEvent()
        {
            if (RadioButtonClick != null)
            {
                RadioButtonClick(this, EventArgs.Empty);
            }
        }

        private void rbFormula_Click(object sender, EventArgs e)
        {
            RaiseRadioButtonClickedEvent();
        }

        #endregion
    }
}
