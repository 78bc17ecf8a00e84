using Solrilor.Utils.Events;

namespace Solrilor.Utils.Collections
{
}
