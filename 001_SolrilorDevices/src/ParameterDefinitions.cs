/*
 * Shared descriptors of well-known parameter ids, such as the channel name that Input.Name reads
 * and writes. All of them are readable and writable except the input range limits, which are
 * read-only.
 */
namespace Solrilor.Devices
{
    public static class ParameterDefinitions
    {
        public static ParameterAccess DeviceName = new ParameterAccess("DevName", AccessLevel.Device);
        public static ParameterAccess ManageData = new ParameterAccess("ManageData", AccessLevel.Device);
        public static ParameterAccess ChannelName = new ParameterAccess("ChName", AccessLevel.Channel);
        public static ParameterAccess ChannelType = new ParameterAccess("ChType", AccessLevel.Channel);
        public static ParameterAccess ChannelUnit = new ParameterAccess("ChPhysUnit", AccessLevel.Channel);
        public static ParameterAccess InputMinRange = new ParameterAccess("RangeMin", AccessLevel.Channel, true, false);
        public static ParameterAccess InputMaxRange = new ParameterAccess("RangeMax", AccessLevel.Channel, true, false);
    }
}
