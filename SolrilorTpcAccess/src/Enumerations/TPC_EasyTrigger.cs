using System;

namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Mode of the easy trigger of an input (TPC_SetTrigger/TPC_GetTrigger).
    /// </summary>
    public enum TPC_EasyTriggerMode
    {
        TEM_Off = 0,
    }

    /// <summary>
    /// Comparator of the easy trigger.
    /// </summary>
    public enum TPC_EasyTriggerComperatorMode
    {
        TECM_EasyMode = 0,
    }

    /// <summary>
    /// Options of the easy trigger.
    /// </summary>
    [Flags]
    public enum TPC_EasyTriggerFlags
    {
        TEF_None = 0,
    }
}
