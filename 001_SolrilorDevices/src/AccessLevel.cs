/*
 * Access levels for a device, a board or a channel, numbered from zero.
 */
namespace Solrilor.Devices
{
    public enum AccessLevel
    {
        Device=0,
        Board,
        Channel
    }
}
