/*
 * Three hardware connection states; None is the enum's default value, zero.
 */
namespace Solrilor.VirtualSystem.Interfaces
{
    public enum HardwareStatus
    {
        None,
        Connected,
        Error,
    }
}
