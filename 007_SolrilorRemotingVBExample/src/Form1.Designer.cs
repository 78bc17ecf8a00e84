using System;

namespace Solrilor.Remoting.VBExample
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Form1 : System.Windows.Forms.Form
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            SplitContainer1 = new System.Windows.Forms.SplitContainer();
            Panel1 = new System.Windows.Forms.Panel();
            btSaveTpc5 = new System.Windows.Forms.Button();
            btExit = new System.Windows.Forms.Button();
            btStopMeasurement = new System.Windows.Forms.Button();
            btStartMeasurement = new System.Windows.Forms.Button();
            TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            btSetCursorB = new System.Windows.Forms.Button();
            Label1 = new System.Windows.Forms.Label();
            Label2 = new System.Windows.Forms.Label();
            tbCursorA = new System.Windows.Forms.TextBox();
            tbCursorB = new System.Windows.Forms.TextBox();
            btSetCursorA = new System.Windows.Forms.Button();
            graph = new ZedGraph.ZedGraphControl();
            timer1 = new System.Windows.Forms.Timer(components);
            Button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)SplitContainer1).BeginInit();
            SplitContainer1.Panel1.SuspendLayout();
            SplitContainer1.Panel2.SuspendLayout();
            SplitContainer1.SuspendLayout();
            Panel1.SuspendLayout();
            TableLayoutPanel1.SuspendLayout();
            TableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // SplitContainer1
            // 
            SplitContainer1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            SplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            SplitContainer1.Location = new System.Drawing.Point(0, 0);
            SplitContainer1.Name = "SplitContainer1";
            // 
            // SplitContainer1.Panel1
            // 
            SplitContainer1.Panel1.Controls.Add(Panel1);
            // 
            // SplitContainer1.Panel2
            // 
            SplitContainer1.Panel2.Controls.Add(TableLayoutPanel1);
            SplitContainer1.Size = new System.Drawing.Size(628, 360);
            SplitContainer1.SplitterDistance = 202;
            SplitContainer1.TabIndex = 0;
            // 
            // Panel1
            // 
            Panel1.BackColor = System.Drawing.SystemColors.Control;
            Panel1.Controls.Add(Button1);
            Panel1.Controls.Add(btSaveTpc5);
            Panel1.Controls.Add(btExit);
            Panel1.Controls.Add(btStopMeasurement);
            Panel1.Controls.Add(btStartMeasurement);
            Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            Panel1.Location = new System.Drawing.Point(0, 0);
            Panel1.Name = "Panel1";
            Panel1.Size = new System.Drawing.Size(202, 360);
            Panel1.TabIndex = 0;
            // 
            // btSaveTpc5
            // 
            btSaveTpc5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btSaveTpc5.Location = new System.Drawing.Point(3, 119);
            btSaveTpc5.Name = "btSaveTpc5";
            btSaveTpc5.Size = new System.Drawing.Size(196, 52);
            btSaveTpc5.TabIndex = 3;
            btSaveTpc5.Text = "Save Data";
            btSaveTpc5.UseVisualStyleBackColor = true;
            // 
            // btExit
            // 
            btExit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btExit.Location = new System.Drawing.Point(3, 177);
            btExit.Name = "btExit";
            btExit.Size = new System.Drawing.Size(196, 52);
            btExit.TabIndex = 2;
            btExit.Text = "Exit";
            btExit.UseVisualStyleBackColor = true;
            // 
            // btStopMeasurement
            // 
            btStopMeasurement.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btStopMeasurement.Enabled = false;
            btStopMeasurement.Location = new System.Drawing.Point(3, 61);
            btStopMeasurement.Name = "btStopMeasurement";
            btStopMeasurement.Size = new System.Drawing.Size(196, 52);
            btStopMeasurement.TabIndex = 1;
            btStopMeasurement.Text = "Stop Measurement";
            btStopMeasurement.UseVisualStyleBackColor = true;
            // 
            // btStartMeasurement
            // 
            btStartMeasurement.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btStartMeasurement.Location = new System.Drawing.Point(3, 3);
            btStartMeasurement.Name = "btStartMeasurement";
            btStartMeasurement.Size = new System.Drawing.Size(196, 52);
            btStartMeasurement.TabIndex = 0;
            btStartMeasurement.Text = "Start Measurement";
            btStartMeasurement.UseVisualStyleBackColor = true;
            // 
            // TableLayoutPanel1
            // 
            TableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            TableLayoutPanel1.ColumnCount = 1;
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            TableLayoutPanel1.Controls.Add(TableLayoutPanel2, 0, 1);
            TableLayoutPanel1.Controls.Add(graph, 0, 0);
            TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            TableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            TableLayoutPanel1.Name = "TableLayoutPanel1";
            TableLayoutPanel1.RowCount = 2;
            TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 72.77778F));
            TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 27.22222F));
            TableLayoutPanel1.Size = new System.Drawing.Size(422, 360);
            TableLayoutPanel1.TabIndex = 0;
            // 
            // TableLayoutPanel2
            // 
            TableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
            TableLayoutPanel2.ColumnCount = 3;
            TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.32895F));
            TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 74.67105F));
            TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 116F));
            TableLayoutPanel2.Controls.Add(btSetCursorB, 2, 1);
            TableLayoutPanel2.Controls.Add(Label1, 0, 0);
            TableLayoutPanel2.Controls.Add(Label2, 0, 1);
            TableLayoutPanel2.Controls.Add(tbCursorA, 1, 0);
            TableLayoutPanel2.Controls.Add(tbCursorB, 1, 1);
            TableLayoutPanel2.Controls.Add(btSetCursorA, 2, 0);
            TableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            TableLayoutPanel2.Location = new System.Drawing.Point(3, 265);
            TableLayoutPanel2.Name = "TableLayoutPanel2";
            TableLayoutPanel2.RowCount = 2;
            TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            TableLayoutPanel2.Size = new System.Drawing.Size(416, 92);
            TableLayoutPanel2.TabIndex = 0;
            // 
            // btSetCursorB
            // 
            btSetCursorB.Location = new System.Drawing.Point(302, 49);
            btSetCursorB.Name = "btSetCursorB";
            btSetCursorB.Size = new System.Drawing.Size(80, 25);
            btSetCursorB.TabIndex = 5;
            btSetCursorB.Text = "Set Cursor B";
            btSetCursorB.UseVisualStyleBackColor = true;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Location = new System.Drawing.Point(3, 7);
            Label1.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(47, 13);
            Label1.TabIndex = 0;
            Label1.Text = "Cursor A";
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Location = new System.Drawing.Point(3, 53);
            Label2.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            Label2.Name = "Label2";
            Label2.Size = new System.Drawing.Size(47, 13);
            Label2.TabIndex = 1;
            Label2.Text = "Cursor B";
            // 
            // tbCursorA
            // 
            tbCursorA.Dock = System.Windows.Forms.DockStyle.Fill;
            tbCursorA.Location = new System.Drawing.Point(78, 3);
            tbCursorA.Name = "tbCursorA";
            tbCursorA.Size = new System.Drawing.Size(218, 20);
            tbCursorA.TabIndex = 2;
            // 
            // tbCursorB
            // 
            tbCursorB.Dock = System.Windows.Forms.DockStyle.Fill;
            tbCursorB.Location = new System.Drawing.Point(78, 49);
            tbCursorB.Name = "tbCursorB";
            tbCursorB.Size = new System.Drawing.Size(218, 20);
            tbCursorB.TabIndex = 3;
            // 
            // btSetCursorA
            // 
            btSetCursorA.Location = new System.Drawing.Point(302, 3);
            btSetCursorA.Name = "btSetCursorA";
            btSetCursorA.Size = new System.Drawing.Size(80, 25);
            btSetCursorA.TabIndex = 4;
            btSetCursorA.Text = "Set Cursor A";
            btSetCursorA.UseVisualStyleBackColor = true;
            // 
            // graph
            // 
            graph.Dock = System.Windows.Forms.DockStyle.Fill;
            graph.Location = new System.Drawing.Point(3, 3);
            graph.Name = "graph";
            graph.ScrollGrace = 0D;
            graph.ScrollMaxX = 0D;
            graph.ScrollMaxY = 0D;
            graph.ScrollMaxY2 = 0D;
            graph.ScrollMinX = 0D;
            graph.ScrollMinY = 0D;
            graph.ScrollMinY2 = 0D;
            graph.Size = new System.Drawing.Size(416, 256);
            graph.TabIndex = 1;
            // 
            // timer1
            // 
            timer1.Interval = 500;
            // 
            // Button1
            // 
            Button1.Location = new System.Drawing.Point(37, 282);
            Button1.Name = "Button1";
            Button1.Size = new System.Drawing.Size(133, 36);
            Button1.TabIndex = 4;
            Button1.Text = "Button1";
            Button1.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(628, 360);
            Controls.Add(SplitContainer1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "Form1";
            Text = "Visual Basic - TranAX Remoting Example";
            SplitContainer1.Panel1.ResumeLayout(false);
            SplitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)SplitContainer1).EndInit();
            SplitContainer1.ResumeLayout(false);
            Panel1.ResumeLayout(false);
            TableLayoutPanel1.ResumeLayout(false);
            TableLayoutPanel2.ResumeLayout(false);
            TableLayoutPanel2.PerformLayout();
            ResumeLayout(false);
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("SplitContainer1")]
        private System.Windows.Forms.SplitContainer _SplitContainer1;

        internal virtual System.Windows.Forms.SplitContainer SplitContainer1
        {
            get
            {
                return _SplitContainer1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _SplitContainer1 = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("Panel1")]
        private System.Windows.Forms.Panel _Panel1;

        internal virtual System.Windows.Forms.Panel Panel1
        {
            get
            {
                return _Panel1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Panel1 = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("btSaveTpc5")]
        private System.Windows.Forms.Button _btSaveTpc5;

        internal virtual System.Windows.Forms.Button btSaveTpc5
        {
            get
            {
                return _btSaveTpc5;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btSaveTpc5_Click;
                if (_btSaveTpc5 is object)
                {
                    _btSaveTpc5.Click -= handler;
                }

                _btSaveTpc5 = value;
                if (_btSaveTpc5 is object)
                {
                    _btSaveTpc5.Click += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("btExit")]
        private System.Windows.Forms.Button _btExit;

        internal virtual System.Windows.Forms.Button btExit
        {
            get
            {
                return _btExit;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btExit_Click;
                if (_btExit is object)
                {
                    _btExit.Click -= handler;
                }

                _btExit = value;
                if (_btExit is object)
                {
                    _btExit.Click += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("btStopMeasurement")]
        private System.Windows.Forms.Button _btStopMeasurement;

        internal virtual System.Windows.Forms.Button btStopMeasurement
        {
            get
            {
                return _btStopMeasurement;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btStopMeasurement_Click;
                if (_btStopMeasurement is object)
                {
                    _btStopMeasurement.Click -= handler;
                }

                _btStopMeasurement = value;
                if (_btStopMeasurement is object)
                {
                    _btStopMeasurement.Click += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("btStartMeasurement")]
        private System.Windows.Forms.Button _btStartMeasurement;

        internal virtual System.Windows.Forms.Button btStartMeasurement
        {
            get
            {
                return _btStartMeasurement;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btStartMeasurement_Click;
                if (_btStartMeasurement is object)
                {
                    _btStartMeasurement.Click -= handler;
                }

                _btStartMeasurement = value;
                if (_btStartMeasurement is object)
                {
                    _btStartMeasurement.Click += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("TableLayoutPanel1")]
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel1;

        internal virtual System.Windows.Forms.TableLayoutPanel TableLayoutPanel1
        {
            get
            {
                return _TableLayoutPanel1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _TableLayoutPanel1 = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("TableLayoutPanel2")]
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel2;

        internal virtual System.Windows.Forms.TableLayoutPanel TableLayoutPanel2
        {
            get
            {
                return _TableLayoutPanel2;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _TableLayoutPanel2 = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("btSetCursorB")]
        private System.Windows.Forms.Button _btSetCursorB;

        internal virtual System.Windows.Forms.Button btSetCursorB
        {
            get
            {
                return _btSetCursorB;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btSetCursorB_Click;
                if (_btSetCursorB is object)
                {
                    _btSetCursorB.Click -= handler;
                }

                _btSetCursorB = value;
                if (_btSetCursorB is object)
                {
                    _btSetCursorB.Click += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("Label1")]
        private System.Windows.Forms.Label _Label1;

        internal virtual System.Windows.Forms.Label Label1
        {
            get
            {
                return _Label1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("Label2")]
        private System.Windows.Forms.Label _Label2;

        internal virtual System.Windows.Forms.Label Label2
        {
            get
            {
                return _Label2;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label2 = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("tbCursorA")]
        private System.Windows.Forms.TextBox _tbCursorA;

        internal virtual System.Windows.Forms.TextBox tbCursorA
        {
            get
            {
                return _tbCursorA;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _tbCursorA = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("tbCursorB")]
        private System.Windows.Forms.TextBox _tbCursorB;

        internal virtual System.Windows.Forms.TextBox tbCursorB
        {
            get
            {
                return _tbCursorB;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _tbCursorB = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("btSetCursorA")]
        private System.Windows.Forms.Button _btSetCursorA;

        internal virtual System.Windows.Forms.Button btSetCursorA
        {
            get
            {
                return _btSetCursorA;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btSetCursorA_Click;
                if (_btSetCursorA is object)
                {
                    _btSetCursorA.Click -= handler;
                }

                _btSetCursorA = value;
                if (_btSetCursorA is object)
                {
                    _btSetCursorA.Click += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("graph")]
        private ZedGraph.ZedGraphControl _graph;

        internal virtual ZedGraph.ZedGraphControl graph
        {
            get
            {
                return _graph;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _graph = value;
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("timer1")]
        private System.Windows.Forms.Timer _timer1;

        internal virtual System.Windows.Forms.Timer timer1
        {
            get
            {
                return _timer1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = timer1_Tick;
                if (_timer1 is object)
                {
                    _timer1.Tick -= handler;
                }

                _timer1 = value;
                if (_timer1 is object)
                {
                    _timer1.Tick += handler;
                }
            }
        }

        [System.Runtime.CompilerServices.AccessedThroughProperty("Button1")]
        private System.Windows.Forms.Button _Button1;

        internal virtual System.Windows.Forms.Button Button1
        {
            get
            {
                return _Button1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Button1_Click;
                if (_Button1 is object)
                {
                    _Button1.Click -= handler;
                }

                _Button1 = value;
                if (_Button1 is object)
                {
                    _Button1.Click += handler;
                }
            }
        }
    }
}
