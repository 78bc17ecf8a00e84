namespace Solrilor.TransPC.ControlPanel
{
  partial class FormDeviceInfo
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDeviceInfo));
      System.Windows.Forms.DataGridViewCellStyle headerStyle = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle deviceStyle = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle boardStyle = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle nrInpStyle = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle maxSpeedStyle = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle memoryStyle = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle temperatureStyle = new System.Windows.Forms.DataGridViewCellStyle();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.dataGridView1 = new System.Windows.Forms.DataGridView();
      this.ColumnDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnBoard = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnNrInp = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnMaxSpeed = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnMemory = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnTemperature = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
      this.panel2 = new System.Windows.Forms.Panel();
      this.btWebsite = new System.Windows.Forms.Button();
      this.lbSelectedDevice = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.buttonCalibrate = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
      this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
      // 
      // dataGridView1
      // 
      this.dataGridView1.AllowUserToAddRows = false;
      this.dataGridView1.AllowUserToDeleteRows = false;
      this.dataGridView1.AllowUserToResizeRows = false;
      this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
      this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
      this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleVertical;
      headerStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      headerStyle.BackColor = System.Drawing.SystemColors.Control;
      headerStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
      headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      headerStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.dataGridView1.ColumnHeadersDefaultCellStyle = headerStyle;
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.ColumnDevice,
        this.ColumnBoard,
        this.ColumnNrInp,
        this.ColumnMaxSpeed,
        this.ColumnMemory,
        this.ColumnTemperature});
      resources.ApplyResources(this.dataGridView1, "dataGridView1");
      this.dataGridView1.GridColor = System.Drawing.SystemColors.Control;
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.ReadOnly = true;
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.RowTemplate.Height = 18;
      this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView1.ShowCellToolTips = false;
      this.dataGridView1.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dataGridView1_RowPostPaint);
      this.dataGridView1.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.dataGridView1_RowPrePaint);
      this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
      // 
      // ColumnDevice
      // 
      this.ColumnDevice.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      deviceStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      this.ColumnDevice.DefaultCellStyle = deviceStyle;
      resources.ApplyResources(this.ColumnDevice, "ColumnDevice");
      this.ColumnDevice.Name = "ColumnDevice";
      this.ColumnDevice.ReadOnly = true;
      this.ColumnDevice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnBoard
      // 
      this.ColumnBoard.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      boardStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      this.ColumnBoard.DefaultCellStyle = boardStyle;
      resources.ApplyResources(this.ColumnBoard, "ColumnBoard");
      this.ColumnBoard.Name = "ColumnBoard";
      this.ColumnBoard.ReadOnly = true;
      this.ColumnBoard.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnNrInp
      // 
      this.ColumnNrInp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      nrInpStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      this.ColumnNrInp.DefaultCellStyle = nrInpStyle;
      resources.ApplyResources(this.ColumnNrInp, "ColumnNrInp");
      this.ColumnNrInp.Name = "ColumnNrInp";
      this.ColumnNrInp.ReadOnly = true;
      this.ColumnNrInp.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnMaxSpeed
      // 
      this.ColumnMaxSpeed.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      maxSpeedStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      this.ColumnMaxSpeed.DefaultCellStyle = maxSpeedStyle;
      resources.ApplyResources(this.ColumnMaxSpeed, "ColumnMaxSpeed");
      this.ColumnMaxSpeed.Name = "ColumnMaxSpeed";
      this.ColumnMaxSpeed.ReadOnly = true;
      this.ColumnMaxSpeed.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnMemory
      // 
      this.ColumnMemory.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      memoryStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      this.ColumnMemory.DefaultCellStyle = memoryStyle;
      resources.ApplyResources(this.ColumnMemory, "ColumnMemory");
      this.ColumnMemory.Name = "ColumnMemory";
      this.ColumnMemory.ReadOnly = true;
      this.ColumnMemory.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnTemperature
      // 
      temperatureStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      this.ColumnTemperature.DefaultCellStyle = temperatureStyle;
      resources.ApplyResources(this.ColumnTemperature, "ColumnTemperature");
      this.ColumnTemperature.Name = "ColumnTemperature";
      this.ColumnTemperature.ReadOnly = true;
      this.ColumnTemperature.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.propertyGrid1, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // propertyGrid1
      // 
      // Set through reflection: Mono's PropertyGrid has no DisabledItemForeColor.
      typeof(System.Windows.Forms.PropertyGrid).GetProperty("DisabledItemForeColor")?.SetValue(this.propertyGrid1, System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(1)))), ((int)(((byte)(0)))), ((int)(((byte)(0))))));
      resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
      this.propertyGrid1.Name = "propertyGrid1";
      this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
      this.propertyGrid1.ToolbarVisible = false;
      this.propertyGrid1.ViewForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.btWebsite);
      this.panel2.Controls.Add(this.lbSelectedDevice);
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Name = "panel2";
      // 
      // btWebsite
      // 
      resources.ApplyResources(this.btWebsite, "btWebsite");
      this.btWebsite.Name = "btWebsite";
      this.btWebsite.UseVisualStyleBackColor = true;
      this.btWebsite.Click += new System.EventHandler(this.btWebsite_Click);
      // 
      // lbSelectedDevice
      // 
      resources.ApplyResources(this.lbSelectedDevice, "lbSelectedDevice");
      this.lbSelectedDevice.Name = "lbSelectedDevice";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.buttonCalibrate);
      this.panel1.Controls.Add(this.buttonOK);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // buttonCalibrate
      // 
      resources.ApplyResources(this.buttonCalibrate, "buttonCalibrate");
      this.buttonCalibrate.Image = Resource1.ButtonCalibrate;
      this.buttonCalibrate.Name = "buttonCalibrate";
      this.buttonCalibrate.UseVisualStyleBackColor = true;
      this.buttonCalibrate.Click += new System.EventHandler(this.buttonCalibrate_Click);
      // 
      // buttonOK
      // 
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // FormDeviceInfo
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonOK;
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.panel1);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormDeviceInfo";
      this.ShowIcon = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDeviceInfo_FormClosing);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    private System.Windows.Forms.DataGridView dataGridView1;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.PropertyGrid propertyGrid1;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCalibrate;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Button btWebsite;
    private System.Windows.Forms.Label lbSelectedDevice;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDevice;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnBoard;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNrInp;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnMaxSpeed;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnMemory;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTemperature;
  }
}
