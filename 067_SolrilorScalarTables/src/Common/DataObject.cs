using System.Windows.Forms;

namespace Solrilor.ScalarTables.Common
{
}
