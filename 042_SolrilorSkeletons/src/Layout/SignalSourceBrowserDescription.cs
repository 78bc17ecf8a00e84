/*
 * Saved signal source browser state: HDF file list, tree node states and reference objects. The
 * first two start empty.
 */
using Solrilor.DataSources;
using System.Collections.Generic;
using Solrilor.Controls;


namespace Solrilor.Skeletons.Layout
{
    public class SignalSourceBrowserDescription
    {
        public List<string> HdfFiles = new List<string>();
        public List<NodeState> BrowserTreeState = new List<NodeState>();
        public List<ReferenceObject> ReferenceObjects;
    }
}
