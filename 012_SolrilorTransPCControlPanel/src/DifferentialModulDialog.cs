/*
 * Lets the user tick, among every board of every device in a settings object, the boards that have
 * differential inputs. The constructor builds one DifferentialItem per board and puts the same
 * object into both the private list and the checked list box. Reading DifferentialItemList after
 * the dialog closes therefore marks the ticked boards through the box and returns the whole list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class DifferentialModulDialog : Form
    {
        Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.TpcSettings _settings;
        List<DifferentialItem> _list = new List<DifferentialItem>();

        public DifferentialModulDialog(Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.TpcSettings settings)
        {
            InitializeComponent();
            _settings = settings;
            FillList();
        }

        /// <summary>
        /// Items follow the settings order: each device in turn, then that device's boards.
        /// Settings with no devices leave the box empty.
        /// </summary>
        void FillList()
        {
            foreach (var device in _settings.Devices)
                foreach (var board in device.Boards)
                {
                    var item = new DifferentialItem(device, board);
                    _list.Add(item);
                    clbBoardList.Items.Add(item);
                }
        }

        public List<DifferentialItem> DifferentialItemList
        {
            get
            {
                // This only ever sets flags to true. An unticked item keeps the value it already
                // had, which is false unless an earlier read set it.
                foreach (DifferentialItem item in clbBoardList.CheckedItems)
                    item.HasRealDifferentialInputs = true;
                return _list;
            }
        }

        public class DifferentialItem
        {
            public Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Device device;
            public Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Board board;
            public bool HasRealDifferentialInputs = false;
            public DifferentialItem(Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Device device,
                Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Board board)
            {
                this.device = device;
                this.board = board;
            }

            /// <summary>
            /// This is the text the box shows for the item: the device URL, then "  -&gt;  Board:
            /// ", then the board address.
            /// </summary>
            public override string ToString()
            {
                return device.Url + "  ->  Board: " + board.Address.ToString();
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it. Cancel is handled by the form's
            // CancelButton instead.
            DialogResult = DialogResult.OK;
        }
    }
}
