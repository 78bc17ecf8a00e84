namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Edge of the external trigger input (parameter tbExternalTriggerMode), 0 to 2. 012 ControlPanel
    /// names them PositiveEdge, NegativeEdge and HighLevelGate (shown as "Off").
    /// </summary>
    public enum ExternalTriggerMode
    {
        None = 0,
        TriggerRising = 1,
        TriggerFalling = 2,

        HighLevelGate = None,
        PositiveEdge = TriggerRising,
        NegativeEdge = TriggerFalling,
    }
}
