using System.IO;
using System.Linq;
using System.Windows.Forms;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.HdfFiles.Viewer;
using Xunit;

namespace Solrilor.Tests
{
    // Compiled once the ObjectListView stand-in (branch stubs-ui) is in the tree, like the viewer.
    public partial class HdfFilesTests
    {
        [Fact]
        public void ViewerShowsTheTreeOfATpc5File()
        {
            string path = WriteTwoChannelFile(TestPaths.NewTempDirectory());
            using (var viewer = new HdfViewer())
            {
                viewer.SetFile(path);
                viewer.Show();
                Application.DoEvents();
                Assert.Equal("HDF Viewer - " + path, viewer.Text);
                var split = (SplitContainer)viewer.Controls[0];
                var tree = (ListView)split.Panel1.Controls[0];
                // file, its measurement and the measurement's channels are expanded
                Assert.Equal(new[] { "two.tpc5", "M1", "A1", "B1" }, Enumerable.Range(0, tree.VirtualListSize).Select(i => tree.Items[i].Text));
                Assert.IsType<Tpc5File>(((PropertyGrid)split.Panel2.Controls[0]).SelectedObject);
            }
        }
    }
}
