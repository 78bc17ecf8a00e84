namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Commands of TPC_ExecuteSystemCommandSystem, sent to all devices of a system. 025's formula
    /// function passes the number itself.
    /// </summary>
    public enum TPC_SystemCommand
    {
        /// <summary>Starts a new measurement.</summary>
        StartMeasurement = 0,
        /// <summary>Stops (aborts) the running measurement.</summary>
        StopMeasurement = 1,
        /// <summary>Triggers all armed boards.</summary>
        SoftwareTrigger = 2,
        /// <summary>Starts a new measurement synchronised to the GPS pulse per second.</summary>
        StartGPSSync = 3,
        /// <summary>Arms the external start input.</summary>
        ArmExternalStart = 4,
        /// <summary>Disarms the external start input.</summary>
        DisarmExternalStart = 5,
    }
}
