using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;


namespace Solrilor.Controls
{
    /// <summary>
    /// Реализует элемент ToolStrip, представляющий флаг
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ToolStripCheckBox : ToolStripControlHost
    {
        private FlowLayoutPanel panel;
        private CheckBox chk = new CheckBox();

        /// <summary>
        /// Инициализирует экземпляр ToolStripCheckBox
        /// </summary>
        public ToolStripCheckBox() : base(new FlowLayoutPanel())
        {
            // The hosted Control is the panel given to the base constructor. The CheckBox is a
            // child of it, never the hosted control itself.
            panel = (FlowLayoutPanel)Control;
            panel.BackColor = Color.Transparent;
            // The CheckBox resizes to fit its caption, so long Text is not clipped.
            chk.AutoSize = true;

            panel.Controls.Add(chk);

            // Hover over the inner CheckBox is passed on to the item, so item-level hover
            // behaviour still fires.
            chk.MouseHover += new EventHandler(chk_MouseHover);
            chk.CheckedChanged += new EventHandler(chk_CheckedChanged);
        }

        /// <summary>
        /// Происходит при изменении значения Checked
        /// </summary>
        public event EventHandler CheckedChanged;
      
        /// <summary>
        /// Представляет логическое состояние флага
        /// </summary>
        public bool Checked
        {
            get { return chk.Checked; }
            set { chk.Checked = value; }
        }

        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckedChanged != null)
            {
                // The sender passed on is the inner CheckBox, not this item.
                CheckedChanged.Invoke(sender, e);
            }
        }

        private void chk_MouseHover(object sender, EventArgs e)
        {
            OnMouseHover(e);
        }

        /// <summary>
        /// Вызывает событие TextChanged
        /// </summary>
        /// <param name="e">Объект EventArgs, который содержит данные события.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // The caption only reaches the CheckBox here, after the base has handled the Text
            // change.
            chk.Text = Text;
        }
    }
}
