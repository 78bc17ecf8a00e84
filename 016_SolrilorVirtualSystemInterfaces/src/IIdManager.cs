/*
 * Issues new string ids, and frees the id of an IId object.
 */
namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IIdManager
    {
        string GetID();

        bool RemoveId(IId idObject);
    }
}
