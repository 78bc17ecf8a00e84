/*
 * A node exposes a name and an object, both read-only.
 */
namespace Solrilor.HdfFiles.Viewer
{
    public interface IHdfNode
    {
        string Name { get; }

        object NodeObject { get; }
    }
}
