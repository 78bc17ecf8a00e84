using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    /// <summary>
    /// Edits the pause dialog of a Pause step: its message and the variables (name and type) the
    /// user may change while the flow waits.
    /// </summary>
    public class PauseConstraintUserControl : AbstractConstraintControl
    {
        private TableLayoutPanel tableLayoutPanel1;
        private Label lbMessage;
        private TextBox tbMessage;
        private Label lbVariables;
        private DataGridView dgvVariables;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewComboBoxColumn colType;

        public PauseConstraintUserControl() : base()
        {
            InitializeComponent();
            ShowLabel = false;
            lbMessage.Text = Resource.Message;
            lbVariables.Text = Resource.Variables;
            colType.Items.AddRange(ArgumentType.Number, ArgumentType.String);
        }

        /// <summary>
        /// Rows without a variable name are left out of the value.
        /// </summary>
        public override object Value
        {
            get
            {
                var variables = new List<VariableData>();
                foreach (DataGridViewRow row in dgvVariables.Rows)
                {
                    string name = row.Cells[0].Value as string;
                    if (!row.IsNewRow && !string.IsNullOrEmpty(name))
                    {
                        object type = row.Cells[1].Value;
                        variables.Add(new VariableData(name, type is ArgumentType ? (ArgumentType)type : ArgumentType.Number));
                    }
                }
                return new PauseData(tbMessage.Text, variables);
            }
            set
            {
                PauseData data = value as PauseData;
                if (data != null)
                {
                    tbMessage.Text = data.Message;
                    dgvVariables.Rows.Clear();
                    foreach (VariableData variable in data.Variables)
                    {
                        dgvVariables.Rows.Add(variable.VariableName, variable.ArgumentType);
                    }
                }
            }
        }

        private void ValueEdited(object sender, EventArgs e)
        {
            RaiseValueChangedEvent();
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            lbMessage = new Label();
            tbMessage = new TextBox();
            lbVariables = new Label();
            dgvVariables = new DataGridView();
            colName = new DataGridViewTextBoxColumn();
            colType = new DataGridViewComboBoxColumn();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvVariables).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(lbMessage, 0, 0);
            tableLayoutPanel1.Controls.Add(tbMessage, 1, 0);
            tableLayoutPanel1.Controls.Add(lbVariables, 0, 1);
            tableLayoutPanel1.Controls.Add(dgvVariables, 1, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(350, 160);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // lbMessage
            // 
            lbMessage.Anchor = AnchorStyles.Left;
            lbMessage.AutoSize = true;
            lbMessage.Name = "lbMessage";
            lbMessage.Text = "Message";
            // 
            // tbMessage
            // 
            tbMessage.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbMessage.Name = "tbMessage";
            tbMessage.TabIndex = 0;
            tbMessage.TextChanged += new EventHandler(ValueEdited);
            // 
            // lbVariables
            // 
            lbVariables.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            lbVariables.AutoSize = true;
            lbVariables.Name = "lbVariables";
            lbVariables.Text = "Variables";
            // 
            // dgvVariables
            // 
            dgvVariables.AllowUserToResizeRows = false;
            dgvVariables.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvVariables.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvVariables.Columns.AddRange(new DataGridViewColumn[] { colName, colType });
            dgvVariables.Dock = DockStyle.Fill;
            dgvVariables.Name = "dgvVariables";
            dgvVariables.RowHeadersVisible = false;
            dgvVariables.TabIndex = 1;
            dgvVariables.CellValueChanged += new DataGridViewCellEventHandler(ValueEdited);
            dgvVariables.RowsRemoved += new DataGridViewRowsRemovedEventHandler(ValueEdited);
            // 
            // colName
            // 
            colName.HeaderText = "Name";
            colName.Name = "colName";
            // 
            // colType
            // 
            colType.HeaderText = "Type";
            colType.Name = "colType";
            // 
            // PauseConstraintUserControl
            // 
            Controls.Add(tableLayoutPanel1);
            Name = "PauseConstraintUserControl";
            Size = new Size(350, 160);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvVariables).EndInit();
            ResumeLayout(false);
        }
    }
}
