namespace Solrilor.TransPC.ControlPanel
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Images and cursors of the trigger, scale and unit controls (strongly typed access to Resource1.resx).
    /// </summary>
    internal class Resource1
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Solrilor.TransPC.ControlPanel.Resource1", typeof(Resource1).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap ButtonCalibrate
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ButtonCalibrate", resourceCulture); }
        }

        internal static byte[] CursorDragHO
        {
            get { return (byte[])ResourceManager.GetObject("CursorDragHO", resourceCulture); }
        }

        internal static byte[] CursorDragRT
        {
            get { return (byte[])ResourceManager.GetObject("CursorDragRT", resourceCulture); }
        }

        internal static byte[] CursorDragT
        {
            get { return (byte[])ResourceManager.GetObject("CursorDragT", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_Bigger_t_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_Bigger_t_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_Bigger_t_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_Bigger_t_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_inside_t1_t2_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_inside_t1_t2_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_inside_t1_t2_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_inside_t1_t2_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_outside_t1_t2_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_outside_t1_t2_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_outside_t1_t2_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_outside_t1_t2_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_Shorter_t_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_Shorter_t_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delay_Shorter_t_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delay_Shorter_t_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_Bigger_t_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_Bigger_t_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_Bigger_t_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_Bigger_t_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_inside_t1_t2_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_inside_t1_t2_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_inside_t1_t2_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_inside_t1_t2_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_outside_t1_t2_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_outside_t1_t2_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_outside_t1_t2_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_outside_t1_t2_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_Shorter_t_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_Shorter_t_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Period_Shorter_t_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Period_Shorter_t_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap PositionMarkHoldoff
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PositionMarkHoldoff", resourceCulture); }
        }

        internal static System.Drawing.Bitmap PositionMarkRetrigger
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PositionMarkRetrigger", resourceCulture); }
        }

        internal static System.Drawing.Bitmap PositionMarkTrigger
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PositionMarkTrigger", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_Bigger_t_NegPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_Bigger_t_NegPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_Bigger_t_PosPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_Bigger_t_PosPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_inside_t1_t2_NegPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_inside_t1_t2_NegPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_inside_t1_t2_PosPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_inside_t1_t2_PosPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_outside_t1_t2_NegPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_outside_t1_t2_NegPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_outside_t1_t2_PosPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_outside_t1_t2_PosPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_Shorter_t_NegPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_Shorter_t_NegPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Pulse_Shorter_t_PosPulse
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pulse_Shorter_t_PosPulse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Scale
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Scale", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SlewRate_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SlewRate_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SlewRate_PosNegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SlewRate_PosNegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SlewRate_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SlewRate_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Slope_NegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Slope_NegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Slope_PosNegSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Slope_PosNegSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Slope_PosSlope
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Slope_PosSlope", resourceCulture); }
        }

        internal static System.Drawing.Bitmap State_Above
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("State_Above", resourceCulture); }
        }

        internal static System.Drawing.Bitmap State_Below
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("State_Below", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SwapUnits
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SwapUnits", resourceCulture); }
        }

        internal static System.Drawing.Bitmap TrigLevels
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TrigLevels", resourceCulture); }
        }

        internal static System.Drawing.Bitmap TrigOff
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TrigOff", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Windows_In
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Windows_In", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Windows_Out
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Windows_Out", resourceCulture); }
        }
    }
}
