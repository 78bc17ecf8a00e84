/*
 * Gives an object a string identity that IIdManager can release.
 */
namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IId
    {
        string Id { get; }
    }
}
