using System.Windows.Forms;

namespace Solrilor.Controls
{
    /// <summary>
    /// Picture box that can take the focus, so the drawings hosted on it receive keyboard input: a
    /// mouse press focuses it and the arrow keys reach its key events.
    /// </summary>
    public class PictureBoxWithInput : PictureBox
    {
        public PictureBoxWithInput()
        {
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }
    }
}
