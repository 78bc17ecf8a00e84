/*
 * Turns a table selection of device, board, input and marker nodes into flat lists. Device and
 * board nodes are expanded into the inputs they hold, and duplicates are dropped so overlapping
 * selections give each input once, in first-seen order. Marker nodes are read separately, each
 * paired with its mask in a small holder that also derives a one-based bit index. Column widths
 * pass straight through to the base table.
 */
using System;
using System.Collections.Generic;
using Solrilor.Controls.Table;
using Solrilor.TransPC.Devices.Api2;
using System.ComponentModel;

namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// extends the table control with special InputNode, DeviceNode and BoardNode handling
    /// </summary>
    public class ChannelListAdv : TableControl
    {
        public ChannelListAdv()
            : base()
        {
            // Every instance has drag and drop switched on from construction.
            EnableDragDrop = true;
        }

        /// <summary>
        /// list of directly and indirectly selected input nodes
        /// </summary>
        [Browsable(false)]
        public List<Nodes.InputNode> SelectedInputNodes
        {
            get
            {
                List<Nodes.InputNode> l = new List<Nodes.InputNode>();
                foreach (Solrilor.Controls.Table.Nodes.Node n in SelectedNodes)
                {
                    if (n is Nodes.InputNode)
                    {
                        Nodes.InputNode inode = (Solrilor.TransPC.ControlPanel.Nodes.InputNode)n;
                        // Contains scans the whole list, so an input selected directly and also
                        // through its device or board is added once; the cost grows with the
                        // square of the result size.
                        if (!l.Contains(inode))
                            l.Add(inode);
                    }
                    else if (n is Nodes.DeviceNode)
                    {
                        Nodes.DeviceNode dnode = (Nodes.DeviceNode)n;
                        // Each child is cast to an input node by the foreach, so a child of any
                        // other type throws at runtime.
                        foreach (Nodes.InputNode inode in dnode.Children)
                        {
                            if (!l.Contains(inode))
                                l.Add(inode);
                        }
                    }
                    else if (n is Nodes.BoardNode)
                    {
                        Nodes.BoardNode bnode = (Nodes.BoardNode)n;
                        // Same expansion as for devices, but one level down: only the board's own
                        // children are added.
                        foreach (Nodes.InputNode inode in bnode.Children)
                        {
                            if (!l.Contains(inode))
                                l.Add(inode);
                        }
                    }
                }
                return l;
            }
        }

        /// <summary>
        /// list of directly and indirectly selected inputs
        /// </summary>
        [Browsable(false)]
        public List<Input> SelectedInputs
        {
            get
            {
                List<Input> l = new List<Input>();
                foreach (Solrilor.Controls.Table.Nodes.Node n in SelectedNodes)
                {
                    if (n is Nodes.InputNode)
                    {
                        Nodes.InputNode inode = (Solrilor.TransPC.ControlPanel.Nodes.InputNode)n;
                        // Deduplication here is on the Input objects, not the nodes, so two nodes
                        // sharing one input yield a single entry.
                        if (!l.Contains(inode.Input))
                            l.Add(inode.Input);
                    }
                    else if (n is Nodes.DeviceNode)
                    {
                        Nodes.DeviceNode dnode = (Nodes.DeviceNode)n;
                        // Unlike SelectedInputNodes, inputs come from the device's boards rather
                        // than from the node's children.
                        foreach (Board board in dnode.Device.Boards)
                        {
                            foreach (Input input in board.Inputs)
                            {
                                if (!l.Contains(input))
                                    l.Add(input);
                            }
                        }
                    }
                    else if (n is Nodes.BoardNode)
                    {
                        Nodes.BoardNode bnode = (Nodes.BoardNode)n;
                        foreach (Input input in bnode.Board.Inputs)
                        {
                            if (!l.Contains(input))
                                l.Add(input);
                        }
                    }
                }
                return l;
            }
        }

        /// <summary>
        /// list of directly selected marker nodes
        /// </summary>
        [Browsable(false)]
        public List<MarkerInput> MarkerInputs
        {
            get
            {
                List<MarkerInput> l = new List<MarkerInput>();
                foreach (Solrilor.Controls.Table.Nodes.Node n in SelectedNodes)
                {
                    if (n is Nodes.MarkerNode)
                    {
                        Nodes.MarkerNode mnode = (Solrilor.TransPC.ControlPanel.Nodes.MarkerNode)n;
                        // Marker nodes are not deduplicated; each selected marker node gives its
                        // own entry, and input, device and board nodes are ignored.
                        l.Add(new MarkerInput(mnode.Input, mnode.MarkerMask));
                    }
                }
                return l;
            }
        }


        /// <summary>
        /// Pair with SetColumnSizes to read and reapply the table's column layout.
        /// </summary>
        public TableColumnWidths GetColumnSizes()
        {
            return GetColumnWidths();
        }

        public void SetColumnSizes(TableColumnWidths colSizes)
        {
            SetColumnWidths(colSizes);
        }
    }


    /// <summary>
    /// utility class holding an input and its marker mask value
    /// </summary>
    public class MarkerInput
    {
        private Input _input;
        private int _markerMask;

        /// <summary>
        /// Values are stored as given; the private setters keep the pair fixed after construction.
        /// </summary>
        public MarkerInput(Input input, int markerMask)
        {
            Input = input;
            MarkerMask = markerMask;
        }

        /// <summary>
        /// an input object of the TransPC library
        /// </summary>
        public Input Input
        {
            get { return _input; }
            private set { _input = value; }
        }

        /// <summary>
        /// marker mask is a bitmask, that describes what markers are selected
        /// </summary>
        public int MarkerMask
        {
            get { return _markerMask; }
            private set { _markerMask = value; }
        }

        /// <summary>
        /// one-based index of the marker bit in the mask
        /// </summary>
        public int MarkerIndex
        {
            // The log is truncated, giving the highest set bit: mask 8 gives log 3, index 4; mask
            // 12 gives about 3.58, still index 4; mask 1 gives index 1.
            get { return (int)Math.Log(MarkerMask, 2d) + 1; }
        }
    }
}
