/*
 * One row of the if/else editor: a caption label and a formula text box inside a close container,
 * with properties that read and write those controls directly.
 */
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public partial class IfStatementBlock : UserControl
    {
        public IfStatementBlock()
        {
            InitializeComponent();
        }

        #region Properties

        public string IfText
        {
            get
            {
                return lbIfText.Text;
            }
            set
            {
                lbIfText.Text = value;
            }
        }

        public string Formula
        {
            get
            {
                return tbFormula.Text;
            }
            set
            {
                tbFormula.Text = value;
            }
        }

        /// <summary>
        /// The owner subscribes to Close and disables the button through it; its Parent is this
        /// block.
        /// </summary>
        public Solrilor.Controls.Containers.CloseContainer CloseContainer
        {
            get
            {
                return closeContainer1;
            }
        }

        #endregion
    }
}
