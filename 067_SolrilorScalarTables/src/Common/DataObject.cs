using Solrilor.Utils.Serialization;
using System.Windows.Forms;

namespace Solrilor.ScalarTables.Common
{
}
