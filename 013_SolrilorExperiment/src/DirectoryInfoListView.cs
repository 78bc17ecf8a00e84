/*
 * A list item for one directory node in the dialog's folder list. It shows the folder name with
 * the experiment image (index 1) or the folder image (index 0), and its Node is what the dialog
 * navigates to on double-click.
 */
using System.IO;
using System.Windows.Forms;

namespace Solrilor.Experiment
{
    public class DirectoryInfoListView : ListViewItem
    {
        private CustomDirectoryNode _node;

        public CustomDirectoryNode Node
        {
            get
            {
                return this._node;
            }
        }
        public DirectoryInfoListView(CustomDirectoryNode node)
        {
            this._node = node;
            if(ExperimentUtils.IsExperiment(node.DirectoryInfo.FullName))
            {
                ImageIndex = 1;
            }
            else
            {
                ImageIndex = 0;
            }
            Text = Node.DirectoryInfo.Name;
        }

        public override string ToString()
        {
            return Node.DirectoryInfo.Name;
        }
    }

}
