/*
 * Block node that keeps a region name separate from its token, with all four block positions at
 * -1; Name is inherited and gives the token text.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpRegionNode : TIpBlockTreeNode
    {
        private string _regionName;

        public TIpRegionNode(string sourcePath, string regionName, TToken token, List<TIpTreeNode> block) : base(sourcePath, token, -1, -1, -1, -1, block)
        {
            _regionName = regionName;
        }

        public string RegionName
        {
            get { return _regionName; }
        }
    }
}
