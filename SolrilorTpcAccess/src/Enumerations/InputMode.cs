namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Input amplifier mode (parameter InputMode). The names after each value are the spellings of
    /// 012 and 017; NotAvailable marks an input without amplifier.
    /// </summary>
    public enum InputMode
    {
        NotAvailable = -1,
        Off = 0,
        /// <summary>Single ended voltage input.</summary>
        Voltage = 1,
        /// <summary>Differential with the next input; that input is then unused.</summary>
        Differential = 2,
        ICP = 3,
        DualBlock = 4,

        Disabled = Off,
        OFF = Off,
        INPUT_MODE_OFF = Off,
        SingleEnded = Voltage,
        SE = Voltage,
        INPUT_MODE_SINGLE_ENDED = Voltage,
        DIFF = Differential,
        INPUT_MODE_DIFF = Differential,
    }
}
