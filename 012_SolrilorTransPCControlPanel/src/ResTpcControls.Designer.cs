namespace Solrilor.TransPC.ControlPanel
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Texts and images of the TransPC control panel (strongly typed access to ResTpcControls.resx).
    /// </summary>
    internal class ResTpcControls
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Solrilor.TransPC.ControlPanel.ResTpcControls", typeof(ResTpcControls).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddCluster
        {
            get { return ResourceManager.GetString("AddCluster", resourceCulture); }
        }

        internal static string AlsoStopDual
        {
            get { return ResourceManager.GetString("AlsoStopDual", resourceCulture); }
        }

        internal static string ArrangeColumns
        {
            get { return ResourceManager.GetString("ArrangeColumns", resourceCulture); }
        }

        internal static System.Drawing.Icon BNCIcon
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("BNCIcon", resourceCulture); }
        }

        internal static System.Drawing.Icon BNCIconDeactivated
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("BNCIconDeactivated", resourceCulture); }
        }

        internal static System.Drawing.Icon BNCSimulated
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("BNCSimulated", resourceCulture); }
        }

        internal static System.Drawing.Icon BNCSimulatedDeac
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("BNCSimulatedDeac", resourceCulture); }
        }

        internal static System.Drawing.Icon Board_22x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Board_22x16", resourceCulture); }
        }

        internal static string BoardTemperatureToHigh
        {
            get { return ResourceManager.GetString("BoardTemperatureToHigh", resourceCulture); }
        }

        internal static string CalibrateInstruments
        {
            get { return ResourceManager.GetString("CalibrateInstruments", resourceCulture); }
        }

        internal static System.Drawing.Icon ClusterIcon_16x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("ClusterIcon_16x16", resourceCulture); }
        }

        internal static string ComboDelayEqual
        {
            get { return ResourceManager.GetString("ComboDelayEqual", resourceCulture); }
        }

        internal static string ComboDelayLonger
        {
            get { return ResourceManager.GetString("ComboDelayLonger", resourceCulture); }
        }

        internal static string ComboDelayNotEqual
        {
            get { return ResourceManager.GetString("ComboDelayNotEqual", resourceCulture); }
        }

        internal static string ComboDelayShorter
        {
            get { return ResourceManager.GetString("ComboDelayShorter", resourceCulture); }
        }

        internal static string ComboPeriodEqual
        {
            get { return ResourceManager.GetString("ComboPeriodEqual", resourceCulture); }
        }

        internal static string ComboPeriodLonger
        {
            get { return ResourceManager.GetString("ComboPeriodLonger", resourceCulture); }
        }

        internal static string ComboPeriodNotEqual
        {
            get { return ResourceManager.GetString("ComboPeriodNotEqual", resourceCulture); }
        }

        internal static string ComboPeriodShorter
        {
            get { return ResourceManager.GetString("ComboPeriodShorter", resourceCulture); }
        }

        internal static string ComboPulseEqual
        {
            get { return ResourceManager.GetString("ComboPulseEqual", resourceCulture); }
        }

        internal static string ComboPulseLonger
        {
            get { return ResourceManager.GetString("ComboPulseLonger", resourceCulture); }
        }

        internal static string ComboPulseNotEqual
        {
            get { return ResourceManager.GetString("ComboPulseNotEqual", resourceCulture); }
        }

        internal static string ComboPulseShorter
        {
            get { return ResourceManager.GetString("ComboPulseShorter", resourceCulture); }
        }

        internal static string ComboSlewRate
        {
            get { return ResourceManager.GetString("ComboSlewRate", resourceCulture); }
        }

        internal static string ComboSlope
        {
            get { return ResourceManager.GetString("ComboSlope", resourceCulture); }
        }

        internal static string ComboState
        {
            get { return ResourceManager.GetString("ComboState", resourceCulture); }
        }

        internal static string ComboWindow
        {
            get { return ResourceManager.GetString("ComboWindow", resourceCulture); }
        }

        internal static System.Drawing.Icon Computer_16x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Computer_16x16", resourceCulture); }
        }

        internal static string CouldNotConnectDevice
        {
            get { return ResourceManager.GetString("CouldNotConnectDevice", resourceCulture); }
        }

        internal static System.Drawing.Icon CPU_16x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("CPU_16x16", resourceCulture); }
        }

        internal static string CpuTemperatureToHigh
        {
            get { return ResourceManager.GetString("CpuTemperatureToHigh", resourceCulture); }
        }

        internal static string Delay_Trigger
        {
            get { return ResourceManager.GetString("Delay_Trigger", resourceCulture); }
        }

        internal static string DifferentialError
        {
            get { return ResourceManager.GetString("DifferentialError", resourceCulture); }
        }

        internal static System.Drawing.Icon DigitalChannel
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("DigitalChannel", resourceCulture); }
        }

        internal static string ErrorSettingProperty
        {
            get { return ResourceManager.GetString("ErrorSettingProperty", resourceCulture); }
        }

        internal static string ExpectedClkFreq
        {
            get { return ResourceManager.GetString("ExpectedClkFreq", resourceCulture); }
        }

        internal static string HWSettingsWrong
        {
            get { return ResourceManager.GetString("HWSettingsWrong", resourceCulture); }
        }

        internal static string Hysteresis
        {
            get { return ResourceManager.GetString("Hysteresis", resourceCulture); }
        }

        internal static string Level
        {
            get { return ResourceManager.GetString("Level", resourceCulture); }
        }

        internal static string LevelA
        {
            get { return ResourceManager.GetString("LevelA", resourceCulture); }
        }

        internal static string LevelB
        {
            get { return ResourceManager.GetString("LevelB", resourceCulture); }
        }

        internal static string LongDelay
        {
            get { return ResourceManager.GetString("LongDelay", resourceCulture); }
        }

        internal static System.Drawing.Icon Lxi_Receiving_32x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Lxi_Receiving_32x16", resourceCulture); }
        }

        internal static System.Drawing.Icon Lxi_Receiving_Sending_32x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Lxi_Receiving_Sending_32x16", resourceCulture); }
        }

        internal static System.Drawing.Icon Lxi_Sending_32x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Lxi_Sending_32x16", resourceCulture); }
        }

        internal static string NegPulse
        {
            get { return ResourceManager.GetString("NegPulse", resourceCulture); }
        }

        internal static string NoHardwareSettings
        {
            get { return ResourceManager.GetString("NoHardwareSettings", resourceCulture); }
        }

        internal static string Off
        {
            get { return ResourceManager.GetString("Off", resourceCulture); }
        }

        internal static string Period_Trigger
        {
            get { return ResourceManager.GetString("Period_Trigger", resourceCulture); }
        }

        internal static string PeriodGreater
        {
            get { return ResourceManager.GetString("PeriodGreater", resourceCulture); }
        }

        internal static string PeriodSmaller
        {
            get { return ResourceManager.GetString("PeriodSmaller", resourceCulture); }
        }

        internal static string PosPulse
        {
            get { return ResourceManager.GetString("PosPulse", resourceCulture); }
        }

        internal static string Postrigger
        {
            get { return ResourceManager.GetString("Postrigger", resourceCulture); }
        }

        internal static System.Drawing.Icon PPS_32x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("PPS_32x16", resourceCulture); }
        }

        internal static string Pretrigger
        {
            get { return ResourceManager.GetString("Pretrigger", resourceCulture); }
        }

        internal static string pSlope
        {
            get { return ResourceManager.GetString("pSlope", resourceCulture); }
        }

        internal static string Pulse
        {
            get { return ResourceManager.GetString("Pulse", resourceCulture); }
        }

        internal static string Pulse_Trigger
        {
            get { return ResourceManager.GetString("Pulse_Trigger", resourceCulture); }
        }

        internal static string PulseGreater
        {
            get { return ResourceManager.GetString("PulseGreater", resourceCulture); }
        }

        internal static string ResetSystem
        {
            get { return ResourceManager.GetString("ResetSystem", resourceCulture); }
        }

        internal static string SampleRate
        {
            get { return ResourceManager.GetString("SampleRate", resourceCulture); }
        }

        internal static string SelectedDevice
        {
            get { return ResourceManager.GetString("SelectedDevice", resourceCulture); }
        }

        internal static string ShortDelay
        {
            get { return ResourceManager.GetString("ShortDelay", resourceCulture); }
        }

        internal static string SlewRate1G423
        {
            get { return ResourceManager.GetString("SlewRate1G423", resourceCulture); }
        }

        internal static string Slope
        {
            get { return ResourceManager.GetString("Slope", resourceCulture); }
        }

        internal static string StateAbove
        {
            get { return ResourceManager.GetString("StateAbove", resourceCulture); }
        }

        internal static string StateBelow
        {
            get { return ResourceManager.GetString("StateBelow", resourceCulture); }
        }

        internal static string StopTrigger
        {
            get { return ResourceManager.GetString("StopTrigger", resourceCulture); }
        }

        internal static System.Drawing.Icon SyncLink_16x16
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("SyncLink_16x16", resourceCulture); }
        }

        internal static string TimeSamples
        {
            get { return ResourceManager.GetString("TimeSamples", resourceCulture); }
        }

        internal static string TimeT1Samples
        {
            get { return ResourceManager.GetString("TimeT1Samples", resourceCulture); }
        }

        internal static string TimeT2Samples
        {
            get { return ResourceManager.GetString("TimeT2Samples", resourceCulture); }
        }

        internal static string TriggerDelayControlDoesNotSupportECRModeAnyLonger
        {
            get { return ResourceManager.GetString("TriggerDelayControlDoesNotSupportECRModeAnyLonger", resourceCulture); }
        }

        internal static string Warning
        {
            get { return ResourceManager.GetString("Warning", resourceCulture); }
        }

        internal static string WindIn
        {
            get { return ResourceManager.GetString("WindIn", resourceCulture); }
        }

        internal static string WindOut
        {
            get { return ResourceManager.GetString("WindOut", resourceCulture); }
        }

        internal static string WindowIn
        {
            get { return ResourceManager.GetString("WindowIn", resourceCulture); }
        }

        internal static string WindowOut
        {
            get { return ResourceManager.GetString("WindowOut", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Write_16x16
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Write_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap WriteProtection2_16x16
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("WriteProtection2_16x16", resourceCulture); }
        }
    }
}
