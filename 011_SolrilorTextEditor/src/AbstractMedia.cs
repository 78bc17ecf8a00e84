/*
 * A linked-id element whose media object is supplied by subclasses.
 */
namespace Solrilor.TextEditor
{
    public abstract class AbstractMedia : AbstractLinkedId, IMedia
    {
        public abstract object Media { get; set; }
    }
}
