using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ClusterConfiguration
{
    /// <summary>
    /// Dialog of the control panel that assigns the boards of the connected recorders to clusters
    /// (boards of one cluster share a time base and trigger). One row per board; OK writes the
    /// cluster numbers of each device back to the recorder.
    /// </summary>
    public class ClusterConfiguration : Form
    {
        private readonly TransPCSystem _system;
        private readonly DataGridView _grid = new DataGridView();
        private readonly List<Board> _boards = new List<Board>();

        public ClusterConfiguration(TransPCSystem system)
        {
            _system = system;
            Text = "Cluster Configuration";
            ClientSize = new Size(360, 260);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.Columns.Add("Device", "Device");
            _grid.Columns.Add("Board", "Board");
            _grid.Columns.Add("Cluster", "Cluster");
            _grid.Columns[0].ReadOnly = true;
            _grid.Columns[1].ReadOnly = true;
            _grid.Columns[2].ValueType = typeof(int);
            foreach (Device device in system.Devices)
            {
                foreach (Board board in device.Boards)
                {
                    _boards.Add(board);
                    _grid.Rows.Add(device.Info.DeviceName, board.BoardAddress.ToString(), board.ClusterNumber);
                }
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            ok.Click += Ok_Click;
            Controls.Add(_grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            _grid.EndEdit();
            foreach (Device device in _system.Devices)
            {
                // One entry per board slot of the device, in board order (as the control panel's
                // cluster view writes them).
                int[] clusterNumbers = new int[16];
                int i = 0;
                for (int row = 0; row < _boards.Count; row++)
                {
                    if (_boards[row].Device == device)
                        clusterNumbers[i++] = Convert.ToInt32(_grid.Rows[row].Cells[2].Value);
                }
                device.SetClusterNumbers(clusterNumbers);
            }
        }
    }
}
