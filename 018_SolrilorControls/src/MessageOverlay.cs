/*
 * Fills the control with white and draws its Text in black, centered from the measured size of the
 * string.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solrilor.Controls
{
	public class MessageOverlay : System.Windows.Forms.Control
	{
    private System.ComponentModel.IContainer components;

    public MessageOverlay()
    {
      InitializeComponent();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      g.Clear (Color.White);

      SizeF s = g.MeasureString (Text, Font);

      // Offsets are half the control size minus half the text size: a 200 by 100 control with text
      // measured 80 by 20 draws at (60, 40).
      g.DrawString (Text, Font, Brushes.Black, new Point ((int)(Width/2 - s.Width/2), (int)(Height/2 - s.Height/2)));
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
	}
}
