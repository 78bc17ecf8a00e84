namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Input coupling and impedance (parameter InputCoupling), UnconditionedAC to DC. The other names
    /// are the spellings of 012 and 017.
    /// </summary>
    public enum InputCoupling
    {
        /// <summary>AC, 1 MOhm.</summary>
        UnconditionedAC = 0,
        /// <summary>AC, 50 Ohm.</summary>
        AC50 = 1,
        /// <summary>Constant current supply for ICP sensors.</summary>
        ICP = 2,
        /// <summary>DC, 50 Ohm.</summary>
        DC50 = 3,
        /// <summary>DC, 1 MOhm.</summary>
        DC = 4,

        AC1M = UnconditionedAC,
        AC_1M = UnconditionedAC,
        INPUT_COUPLING_AC = UnconditionedAC,
        AC_50 = AC50,
        INPUT_COUPLING_AC_50E = AC50,
        INPUT_COUPLING_ICP = ICP,
        DC_50 = DC50,
        INPUT_COUPLING_DC_50E = DC50,
        DC1M = DC,
        DC_1M = DC,
        INPUT_COUPLING_DC = DC,
    }
}
