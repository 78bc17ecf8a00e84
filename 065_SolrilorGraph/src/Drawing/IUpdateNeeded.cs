/*
 * Declares one read-write flag through which implementers mark that an update is pending.
 */
namespace Solrilor.Graph.Drawing
{
    public interface IUpdateNeeded
    {
        bool UpdateNeeded { get; set; }
    }
}
