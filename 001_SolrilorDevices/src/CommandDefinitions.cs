/*
 * String names of the start, stop and manual trigger measurement commands.
 */
namespace Solrilor.Devices
{
    public static class CommandDefinitions
    {
        public const string StartMeasurement = "StartMeasurement";

        public const string StopMeasurement = "StopMeasurement";

        public const string ManualTrigger = "ManualTrigger";
    }
}
