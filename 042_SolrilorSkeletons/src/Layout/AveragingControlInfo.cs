/*
 * Holds the averaging run count and channel list saved for the averaging control layout.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Solrilor.DataSources;
using Solrilor.Plots;

namespace Solrilor.Skeletons.Layout {
    public class AveragingControlInfo {
        public int AveragingRuns;
        public List<AveragingChannel> AveragingChannelList;
    }
}
