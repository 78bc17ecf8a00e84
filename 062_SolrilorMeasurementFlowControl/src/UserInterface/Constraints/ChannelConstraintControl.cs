/*
 * Lets the user build a list of channel-group strings from the inputs of the current system. The
 * constructor fills a checked list with the inputs of the global system object. Add Channels
 * groups the checked inputs by device and board, collapses neighbouring input indices into ranges,
 * and renders each range with an optional reduction suffix. The joined text becomes one closable
 * label in a reorderable panel. Value reads those labels back in panel order, and its setter
 * appends new ones, so the list of strings is the only data passed in and out.
 */
using Solrilor.TransPC.Devices.Api2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public class ChannelConstraintControl : AbstractConstraintControl
    {
        /// <summary>
        /// InitializeComponent must run first because InitializeControls fills and configures the
        /// designer-created controls. The two flags then override the base defaults of label shown
        /// and preferred width off.
        /// </summary>
        public ChannelConstraintControl()
        {
            InitializeComponent();

            InitializeControls();
            SetPreferredWidth = true;
            ShowLabel = false;
        }

        public override object Value
        {
            get
            {
                return GetValue();
            }

            set
            {
                // Any value other than a List<string> throws InvalidCastException. New groups are
                // appended after the existing ones and do not replace them.
                SetValue((List<string>)value);
            }
        }

        private bool IsSameBlock
        {
            // When true, RenderSaveBlock writes a single block number instead of a from-to block
            // range.
            get { return ntbFromBlock.Value == ntbToBlock.Value; }
        }

        public bool EnableReduction
        {
            // Turns the whole reduction group box on or off. RenderSaveBlock still reads the
            // reduction type, factor and block numbers while the box is disabled.
            get { return groupBox1.Enabled; }
            set { groupBox1.Enabled = value; }
        }

        private void btAddChannels_Click(object sender, EventArgs e)
        {
            // All checked channels become one comma-separated group string. Nothing is added when
            // no channel is checked.
            var sb = new StringBuilder();
            // Each list keeps the checked-list order of its inputs. A key is the device index text
            // followed directly by the board address text.
            var deviceBoardDict = new Dictionary<string, List<Input>>();
            foreach (ChannelItem item in clbChannels.CheckedItems)
            {
                Input input = item.Input;
                string deviceBoardKey = string.Format("{0}{1}", input.Device.DeviceIndex, input.Board.BoardAddress);
                if (!deviceBoardDict.ContainsKey(deviceBoardKey))
                {
                    deviceBoardDict.Add(deviceBoardKey, new List<Input>());
                }
                deviceBoardDict[deviceBoardKey].Add(input);
            }

            int i = 0;
            foreach (string key in deviceBoardDict.Keys)
            {
                List<Input> list = deviceBoardDict[key];

                // -1 in both means no run has started yet, so the first input opens a run at its
                // own index.
                int firstIndex = -1;
                int lastIndex = -1;
                for (int k = 0; k < list.Count; k++)
                {
                    Input input = list[k];
                    if (firstIndex == -1 && lastIndex == -1)
                    {
                        firstIndex = input.InputIndex;
                        lastIndex = input.InputIndex;
                    }
                    // If index is sequential
                    if (Math.Abs(input.InputIndex - lastIndex) <= 1)
                    {
                        // An index within one of the run's last index, equal or lower included,
                        // extends the run. firstIndex stays where it is.
                        lastIndex = input.InputIndex;
                    }
                    else
                    {
                        // A gap writes out the current run followed by a comma, then starts a new
                        // run at this input.
                        sb.Append(RenderSaveBlock(key, firstIndex, lastIndex));
                        sb.Append(", ");
                        firstIndex = input.InputIndex;
                        lastIndex = input.InputIndex;
                    }
                    // The last input always flushes the open run. For example, with reduction
                    // None, key "01" and indices 0, 1, 2 and 5, the output is "011-3, 016",
                    // because indices are printed one-based.
                    if (k == list.Count - 1)
                    {
                        sb.Append(RenderSaveBlock(key, firstIndex, lastIndex));
                    }
                }
                // Puts a comma between device/board groups but not after the last one.
                if (i != deviceBoardDict.Keys.Count - 1)
                {
                    sb.Append(", ");
                }
                i++;
            }

            string renderedText = sb.ToString();
            // An empty string means nothing was checked, so no blank group is created.
            if (!string.IsNullOrEmpty(renderedText))
            {
                AddCloseContainer(renderedText);
            }
        }

        private void AddCloseContainer(string renderedText)
        {
            // GetValue reads the group text back from this label, and it expects the label to be
            // the container's first child.
            Label label = new Label();
            label.AutoSize = true;
            label.Text = renderedText;

            var container = new Solrilor.Controls.Containers.CloseContainer();
            container.AutoSize = true;
            container.EnableCloseButton = true;
            container.Close += closeContainer_Close;
            container.Controls.Add(label);
            rflpChannelGroups.Controls.Add(container);
        }

        private void closeContainer_Close(object sender, EventArgs e)
        {
            var container = (Solrilor.Controls.Containers.CloseContainer)sender;
            // Unsubscribes before removal so the discarded container no longer references this
            // control through its Close event.
            container.Close -= closeContainer_Close;
            rflpChannelGroups.Controls.Remove(container);
        }

        private string RenderSaveBlock(string deviceBoardKey, int firstIndex, int lastIndex)
        {
            var sb = new StringBuilder();
            // "None" (any case) writes only the key and the one-based index or range. Any other
            // type appends a bracket holding the block or block range, a colon, then the type text
            // directly followed by the factor.
            if (cbReductionType.Text.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                if (firstIndex == lastIndex)
                {
                    sb.AppendFormat("{0}{1}", deviceBoardKey, firstIndex + 1);
                }
                else
                {
                    sb.AppendFormat("{0}{1}-{2}", deviceBoardKey, firstIndex + 1, lastIndex + 1);
                }
            }
            else
            {
                if (firstIndex == lastIndex)
                {
                    if (IsSameBlock)
                    {
                        sb.AppendFormat("{0}{1}[{2}:{3}{4}]", deviceBoardKey, firstIndex + 1, ntbFromBlock.Value, cbReductionType.Text, ntbReductionFactor.Value);
                    }
                    else
                    {
                        sb.AppendFormat("{0}{1}[{2}-{3}:{4}{5}]", deviceBoardKey, firstIndex + 1, ntbFromBlock.Value, ntbToBlock.Value, cbReductionType.Text, ntbReductionFactor.Value);
                    }
                }
                else
                {
                    if (IsSameBlock)
                    {
                        // Example: key "01", indices 0 to 2, both blocks 3 and factor 4 give
                        // "011-3[3:" then the type text and "4]".
                        sb.AppendFormat("{0}{1}-{2}[{3}:{4}{5}]", deviceBoardKey, firstIndex + 1, lastIndex + 1, ntbFromBlock.Value, cbReductionType.Text, ntbReductionFactor.Value);
                    }
                    else
                    {
                        sb.AppendFormat("{0}{1}-{2}[{3}-{4}:{5}{6}]", deviceBoardKey, firstIndex + 1, lastIndex + 1, ntbFromBlock.Value, ntbToBlock.Value, cbReductionType.Text, ntbReductionFactor.Value);
                    }
                }
            }
            return sb.ToString();
        }

        private void cbReductionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // True for any selection other than None, so the factor and block fields are editable
            // only when a reduction is chosen.
            var nonetype = !cbReductionType.SelectedItem.ToString().Equals("None", StringComparison.OrdinalIgnoreCase);
            ntbReductionFactor.Enabled = nonetype;
            ntbFromBlock.Enabled = nonetype;
            ntbToBlock.Enabled = nonetype;
        }

        private void btCheckAllChannels_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbChannels.Items.Count; i++)
            {
                // btAddChannels_Click reads CheckedItems, so after this loop it will include every
                // listed input.
                clbChannels.SetItemChecked(i, true);
            }
        }

        private void btUncheckAllChannels_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbChannels.Items.Count; i++)
            {
                clbChannels.SetItemChecked(i, false);
            }
        }

        private void InitializeControls()
        {
            // When the static holder has no system, the list stays empty and Add Channels produces
            // nothing.
            TransPCSystem system = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
            if (system != null)
            {
                foreach (Input input in system.GetAllInputs())
                {
                    var item = new ChannelItem(input);
                    clbChannels.Items.Add(item);
                }
            }

            // Setting index 0 fires cbReductionType_SelectedIndexChanged. The explicit disabling
            // that follows leaves the factor and block fields off whatever the handler set.
            cbReductionType.SelectedIndex = 0;
            ntbReductionFactor.Text = "1";
            ntbReductionFactor.Enabled = false;

            ntbFromBlock.Enabled = false;
            ntbToBlock.Enabled = false;
        }

        private List<string> GetValue()
        {
            var list = new List<string>();
            // Texts come back in the panel's current child order, which the reordering panel lets
            // the user change.
            for (int i = 0; i < rflpChannelGroups.Controls.Count; i++)
            {
                // Each child is cast as a CloseContainer holding a Label first, as
                // AddCloseContainer builds it.
                var container = rflpChannelGroups.Controls[i] as Solrilor.Controls.Containers.CloseContainer;
                var control = container.Controls[0] as Label;
                string txt = control.Text;

                list.Add(txt);
            }
            return list;
        }

        private void SetValue(List<string> values)
        {
            foreach (string txt in values)
            {
                // Null or empty strings are skipped so no blank groups appear.
                if (string.IsNullOrEmpty(txt) || string.IsNullOrEmpty(txt))
                    continue;
                AddCloseContainer(txt);
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelConstraintControl));
            this.clbChannels = new System.Windows.Forms.CheckedListBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btAddChannels = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cbReductionType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ntbReductionFactor = new Solrilor.Controls.NumericTextbox();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.ntbFromBlock = new Solrilor.Controls.NumericTextbox();
            this.ntbToBlock = new Solrilor.Controls.NumericTextbox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rflpChannelGroups = new Solrilor.Controls.Containers.ReorderingFlowLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btUncheckAllChannels = new Solrilor.Controls.ButtonDpi();
            this.btCheckAllChannels = new Solrilor.Controls.ButtonDpi();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // clbChannels
            // 
            this.clbChannels.CheckOnClick = true;
            resources.ApplyResources(this.clbChannels, "clbChannels");
            this.clbChannels.FormattingEnabled = true;
            this.clbChannels.Name = "clbChannels";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btAddChannels, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox3, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btAddChannels
            // 
            resources.ApplyResources(this.btAddChannels, "btAddChannels");
            this.tableLayoutPanel1.SetColumnSpan(this.btAddChannels, 2);
            this.btAddChannels.Name = "btAddChannels";
            this.btAddChannels.UseVisualStyleBackColor = true;
            this.btAddChannels.Click += new System.EventHandler(this.btAddChannels_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.cbReductionType, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.ntbReductionFactor, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 1, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // cbReductionType
            // 
            resources.ApplyResources(this.cbReductionType, "cbReductionType");
            this.cbReductionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReductionType.FormattingEnabled = true;
            this.cbReductionType.Items.AddRange(new object[] {
            resources.GetString("cbReductionType.Items"),
            resources.GetString("cbReductionType.Items1"),
            resources.GetString("cbReductionType.Items2"),
            resources.GetString("cbReductionType.Items3")});
            this.cbReductionType.Name = "cbReductionType";
            this.cbReductionType.SelectedIndexChanged += new System.EventHandler(this.cbReductionType_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ntbReductionFactor
            // 
            resources.ApplyResources(this.ntbReductionFactor, "ntbReductionFactor");
            this.ntbReductionFactor.IsFloatingPoint = false;
            this.ntbReductionFactor.IsSigned = false;
            this.ntbReductionFactor.MinText = null;
            this.ntbReductionFactor.Name = "ntbReductionFactor";
            this.ntbReductionFactor.Value = 0D;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.ntbFromBlock, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.ntbToBlock, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.label4, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // ntbFromBlock
            // 
            resources.ApplyResources(this.ntbFromBlock, "ntbFromBlock");
            this.ntbFromBlock.IsFloatingPoint = false;
            this.ntbFromBlock.IsSigned = false;
            this.ntbFromBlock.MinText = null;
            this.ntbFromBlock.Name = "ntbFromBlock";
            this.ntbFromBlock.Value = 0D;
            // 
            // ntbToBlock
            // 
            resources.ApplyResources(this.ntbToBlock, "ntbToBlock");
            this.ntbToBlock.IsFloatingPoint = false;
            this.ntbToBlock.IsSigned = false;
            this.ntbToBlock.MinText = null;
            this.ntbToBlock.Name = "ntbToBlock";
            this.ntbToBlock.Value = 0D;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // groupBox3
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox3, 2);
            this.groupBox3.Controls.Add(this.rflpChannelGroups);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // rflpChannelGroups
            // 
            this.rflpChannelGroups.AllowDrop = true;
            resources.ApplyResources(this.rflpChannelGroups, "rflpChannelGroups");
            this.rflpChannelGroups.Name = "rflpChannelGroups";
            this.rflpChannelGroups.SelectionColor = System.Drawing.Color.Orange;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.clbChannels, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.btUncheckAllChannels);
            this.panel2.Controls.Add(this.btCheckAllChannels);
            this.panel2.Name = "panel2";
            // 
            // btUncheckAllChannels
            // 
            resources.ApplyResources(this.btUncheckAllChannels, "btUncheckAllChannels");
            this.btUncheckAllChannels.Image = ((System.Drawing.Image)(resources.GetObject("btUncheckAllChannels.Image")));
            this.btUncheckAllChannels.Name = "btUncheckAllChannels";
            this.btUncheckAllChannels.Click += new System.EventHandler(this.btUncheckAllChannels_Click);
            // 
            // btCheckAllChannels
            // 
            resources.ApplyResources(this.btCheckAllChannels, "btCheckAllChannels");
            this.btCheckAllChannels.Image = ((System.Drawing.Image)(resources.GetObject("btCheckAllChannels.Image")));
            this.btCheckAllChannels.Name = "btCheckAllChannels";
            this.btCheckAllChannels.Click += new System.EventHandler(this.btCheckAllChannels_Click);
            // 
            // ChannelConstraintControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ChannelConstraintControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckedListBox clbChannels;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button btAddChannels;
        private Solrilor.Controls.Containers.ReorderingFlowLayoutPanel rflpChannelGroups;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ComboBox cbReductionType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Solrilor.Controls.NumericTextbox ntbReductionFactor;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private Solrilor.Controls.NumericTextbox ntbFromBlock;
        private Solrilor.Controls.NumericTextbox ntbToBlock;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Panel panel2;
        private Solrilor.Controls.ButtonDpi btUncheckAllChannels;
        private Solrilor.Controls.ButtonDpi btCheckAllChannels;
    }
}
