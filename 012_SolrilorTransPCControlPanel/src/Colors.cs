/*
 * Fixed palette for device status backgrounds (normal, calibrating, error) and for input or board
 * rows, with alternating even and odd row backgrounds and normal or error text colors.
 */
using System.Drawing;
using System.Windows.Forms;


namespace Solrilor.TransPC.ControlPanel
{
	public static class Colors 
	{
		public static Color DeviceNormalBack
		{ 
			get {return Color.Honeydew;}	
		}
		
		public static Color DeviceCalibratingBack
		{ 
			get {return Color.Gold;}	
		}
		
		public static Color DeviceErrorBack
		{ 
			get {return Color.Coral;}	
		}
		
		public static Color DeviceFore
		{ 
			get {return Color.Black;}	
		}

	  public static Color InputSelectedBack
	  {
	    get {return Color.PaleTurquoise;}
	  }

	  public static Color InputOrBoardLinesEvenBack
    {
	    get {return Color.White;}
	  }

	  public static Color InputOrBoardLinesOddBack
    {
      // Computed on each access from a lightened light gray, so odd rows stand slightly apart from
      // the white even rows.
      get {return ControlPaint.Light(Color.LightGray);}
    }

    public static Color InputFore
	  {
	    get { return Color.Black; }
	  }

	  public static Color InputForeError
	  {
	    get { return Color.Red; }
	  }
	}
}
