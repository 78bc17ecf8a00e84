using System;

namespace Solrilor.TpcAccess.Enumerations
{
    // Option bits of the board and input info structs. The VHM contracts (016) carry the same
    // bits under the same names and 039's VHMConnector maps them onto these.

    [Flags]
    public enum OperationModeOptions
    {
        None = 0,
        EcrExtensions = 1,
    }

    [Flags]
    public enum AveragingOptions
    {
        None = 0,
        Avg16 = 1,
    }

    [Flags]
    public enum TriggerExtensionOptions
    {
        None = 0,
        SlewRate = 1,
        Power = 4,
    }

    [Flags]
    public enum OffsetOptions
    {
        None = 0,
        OffsetFullRange = 1,
    }

    [Flags]
    public enum FilterOptions
    {
        None = 0,
        FilterModule1 = 1,
        FilterModule2 = 3,
    }

    [Flags]
    public enum DifferentialInputOptions
    {
        None = 0,
        DiffModule1 = 1,
    }

    [Flags]
    public enum InputCouplingOptions
    {
        None = 0,
        IcpSource = 1,
        Imp50Ohm = 2,
    }
}
