using Solrilor.Controls;

namespace Solrilor.VideoPlayer
{
	partial class EmguPlayerControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmguPlayerControl));
			this.tbLayout = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.tbDuration = new System.Windows.Forms.TrackBar();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.lbEventTime = new System.Windows.Forms.Label();
			this.lbFramePosition = new System.Windows.Forms.Label();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.btNextFrame = new Solrilor.Controls.ButtonDpi();
			this.btPreviousFrame = new Solrilor.Controls.ButtonDpi();
			this.ntbFramePos = new Solrilor.Controls.NumericTextbox();
			this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.btStop = new Solrilor.Controls.ButtonDpi();
			this.btPause = new Solrilor.Controls.ButtonDpi();
			this.btPlay = new Solrilor.Controls.ButtonDpi();
			this.btOpen = new Solrilor.Controls.ButtonDpi();
			this.cbRepeat = new Solrilor.Controls.ButtonCheckboxDpi();
			this.panel1 = new System.Windows.Forms.Panel();
			this.ckbEnableCursorVideoBoundary = new System.Windows.Forms.CheckBox();
			this.btSetCrsBBoundary = new System.Windows.Forms.Button();
			this.btSetCrsABoundary = new System.Windows.Forms.Button();
			this.btOrigin = new System.Windows.Forms.Button();
			this.lbFPS = new System.Windows.Forms.Label();
			this.ncFPSEvent = new Solrilor.Controls.NumericControl();
			this.lbMovieName = new System.Windows.Forms.Label();
			this.pbVideo = new Solrilor.VideoPlayer.EmguDrawingSurface();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.tbLayout.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbDuration)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbLayout
			// 
			resources.ApplyResources(this.tbLayout, "tbLayout");
			this.tbLayout.Controls.Add(this.tableLayoutPanel6, 0, 4);
			this.tbLayout.Controls.Add(this.lbMovieName, 0, 1);
			this.tbLayout.Controls.Add(this.pbVideo, 0, 2);
			this.tbLayout.Name = "tbLayout";
			this.toolTip1.SetToolTip(this.tbLayout, resources.GetString("tbLayout.ToolTip"));
			// 
			// tableLayoutPanel6
			// 
			resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
			this.tbLayout.SetColumnSpan(this.tableLayoutPanel6, 2);
			this.tableLayoutPanel6.Controls.Add(this.tableLayoutPanel3, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this.tableLayoutPanel5, 0, 0);
			this.tableLayoutPanel6.Controls.Add(this.panel1, 0, 1);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			this.toolTip1.SetToolTip(this.tableLayoutPanel6, resources.GetString("tableLayoutPanel6.ToolTip"));
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.tbDuration, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel1, 1, 1);
			this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.toolTip1.SetToolTip(this.tableLayoutPanel3, resources.GetString("tableLayoutPanel3.ToolTip"));
			// 
			// tbDuration
			// 
			resources.ApplyResources(this.tbDuration, "tbDuration");
			this.tbDuration.Maximum = 10000;
			this.tbDuration.Name = "tbDuration";
			this.tbDuration.TickFrequency = 0;
			this.tbDuration.TickStyle = System.Windows.Forms.TickStyle.None;
			this.toolTip1.SetToolTip(this.tbDuration, resources.GetString("tbDuration.ToolTip"));
			this.tbDuration.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tbDuration_MouseDown);
			this.tbDuration.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tbDuration_MouseMove);
			this.tbDuration.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbDuration_MouseUp);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.toolTip1.SetToolTip(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.ToolTip"));
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
			this.tableLayoutPanel2.Controls.Add(this.lbEventTime, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.lbFramePosition, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.toolTip1.SetToolTip(this.tableLayoutPanel2, resources.GetString("tableLayoutPanel2.ToolTip"));
			// 
			// lbEventTime
			// 
			resources.ApplyResources(this.lbEventTime, "lbEventTime");
			this.lbEventTime.AutoEllipsis = true;
			this.lbEventTime.Name = "lbEventTime";
			this.toolTip1.SetToolTip(this.lbEventTime, resources.GetString("lbEventTime.ToolTip"));
			// 
			// lbFramePosition
			// 
			resources.ApplyResources(this.lbFramePosition, "lbFramePosition");
			this.lbFramePosition.AutoEllipsis = true;
			this.lbFramePosition.Name = "lbFramePosition";
			this.toolTip1.SetToolTip(this.lbFramePosition, resources.GetString("lbFramePosition.ToolTip"));
			// 
			// tableLayoutPanel4
			// 
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.Controls.Add(this.btNextFrame, 2, 0);
			this.tableLayoutPanel4.Controls.Add(this.btPreviousFrame, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.ntbFramePos, 1, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.toolTip1.SetToolTip(this.tableLayoutPanel4, resources.GetString("tableLayoutPanel4.ToolTip"));
			// 
			// btNextFrame
			// 
			resources.ApplyResources(this.btNextFrame, "btNextFrame");
			this.btNextFrame.Image = ((System.Drawing.Image)(resources.GetObject("btNextFrame.Image")));
			this.btNextFrame.Name = "btNextFrame";
			this.toolTip1.SetToolTip(this.btNextFrame, resources.GetString("btNextFrame.ToolTip"));
			this.btNextFrame.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btNextFrame_MouseDown);
			// 
			// btPreviousFrame
			// 
			resources.ApplyResources(this.btPreviousFrame, "btPreviousFrame");
			this.btPreviousFrame.Image = ((System.Drawing.Image)(resources.GetObject("btPreviousFrame.Image")));
			this.btPreviousFrame.Name = "btPreviousFrame";
			this.toolTip1.SetToolTip(this.btPreviousFrame, resources.GetString("btPreviousFrame.ToolTip"));
			this.btPreviousFrame.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btPreviousFrame_MouseDown);
			// 
			// ntbFramePos
			// 
			resources.ApplyResources(this.ntbFramePos, "ntbFramePos");
			this.ntbFramePos.IsFloatingPoint = false;
			this.ntbFramePos.IsSigned = false;
			this.ntbFramePos.MaximumValue = 0;
			this.ntbFramePos.MinimumValue = 0;
			this.ntbFramePos.MinText = null;
			this.ntbFramePos.Name = "ntbFramePos";
			this.toolTip1.SetToolTip(this.ntbFramePos, resources.GetString("ntbFramePos.ToolTip"));
			this.ntbFramePos.Value = 0;
			this.ntbFramePos.NumberChanged += new System.EventHandler(this.ntbFramePos_NumberChanged);
			// 
			// tableLayoutPanel5
			// 
			resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
			this.tableLayoutPanel5.Controls.Add(this.btStop, 3, 0);
			this.tableLayoutPanel5.Controls.Add(this.btPause, 2, 0);
			this.tableLayoutPanel5.Controls.Add(this.btPlay, 1, 0);
			this.tableLayoutPanel5.Controls.Add(this.btOpen, 0, 0);
			this.tableLayoutPanel5.Controls.Add(this.cbRepeat, 4, 0);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			this.toolTip1.SetToolTip(this.tableLayoutPanel5, resources.GetString("tableLayoutPanel5.ToolTip"));
			// 
			// btStop
			// 
			resources.ApplyResources(this.btStop, "btStop");
			this.btStop.Image = ((System.Drawing.Image)(resources.GetObject("btStop.Image")));
			this.btStop.Name = "btStop";
			this.toolTip1.SetToolTip(this.btStop, resources.GetString("btStop.ToolTip"));
			this.btStop.Click += new System.EventHandler(this.btStop_Click);
			// 
			// btPause
			// 
			resources.ApplyResources(this.btPause, "btPause");
			this.btPause.Image = ((System.Drawing.Image)(resources.GetObject("btPause.Image")));
			this.btPause.Name = "btPause";
			this.toolTip1.SetToolTip(this.btPause, resources.GetString("btPause.ToolTip"));
			this.btPause.Click += new System.EventHandler(this.btPause_Click);
			// 
			// btPlay
			// 
			resources.ApplyResources(this.btPlay, "btPlay");
			this.btPlay.Image = ((System.Drawing.Image)(resources.GetObject("btPlay.Image")));
			this.btPlay.Name = "btPlay";
			this.toolTip1.SetToolTip(this.btPlay, resources.GetString("btPlay.ToolTip"));
			this.btPlay.Click += new System.EventHandler(this.btPlay_Click);
			// 
			// btOpen
			// 
			resources.ApplyResources(this.btOpen, "btOpen");
			this.btOpen.Image = ((System.Drawing.Image)(resources.GetObject("btOpen.Image")));
			this.btOpen.Name = "btOpen";
			this.toolTip1.SetToolTip(this.btOpen, resources.GetString("btOpen.ToolTip"));
			this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
			// 
			// cbRepeat
			// 
			resources.ApplyResources(this.cbRepeat, "cbRepeat");
			this.cbRepeat.Appearance = System.Windows.Forms.Appearance.Button;
			this.cbRepeat.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbRepeat.Image = ((System.Drawing.Image)(resources.GetObject("cbRepeat.Image")));
			this.cbRepeat.Name = "cbRepeat";
			this.toolTip1.SetToolTip(this.cbRepeat, resources.GetString("cbRepeat.ToolTip"));
			this.cbRepeat.CheckedChanged += new System.EventHandler(this.cbRepeat_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.tableLayoutPanel6.SetColumnSpan(this.panel1, 2);
			this.panel1.Controls.Add(this.ckbEnableCursorVideoBoundary);
			this.panel1.Controls.Add(this.btSetCrsBBoundary);
			this.panel1.Controls.Add(this.btSetCrsABoundary);
			this.panel1.Controls.Add(this.btOrigin);
			this.panel1.Controls.Add(this.lbFPS);
			this.panel1.Controls.Add(this.ncFPSEvent);
			this.panel1.Name = "panel1";
			this.toolTip1.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
			// 
			// ckbEnableCursorVideoBoundary
			// 
			resources.ApplyResources(this.ckbEnableCursorVideoBoundary, "ckbEnableCursorVideoBoundary");
			this.ckbEnableCursorVideoBoundary.Name = "ckbEnableCursorVideoBoundary";
			this.toolTip1.SetToolTip(this.ckbEnableCursorVideoBoundary, resources.GetString("ckbEnableCursorVideoBoundary.ToolTip"));
			this.ckbEnableCursorVideoBoundary.UseVisualStyleBackColor = true;
			this.ckbEnableCursorVideoBoundary.CheckedChanged += new System.EventHandler(this.ckbEnableCursorVideoBoundary_CheckedChanged);
			// 
			// btSetCrsBBoundary
			// 
			resources.ApplyResources(this.btSetCrsBBoundary, "btSetCrsBBoundary");
			this.btSetCrsBBoundary.Name = "btSetCrsBBoundary";
			this.toolTip1.SetToolTip(this.btSetCrsBBoundary, resources.GetString("btSetCrsBBoundary.ToolTip"));
			this.btSetCrsBBoundary.UseVisualStyleBackColor = true;
			this.btSetCrsBBoundary.Click += new System.EventHandler(this.btSetCrsBBoundary_Click);
			// 
			// btSetCrsABoundary
			// 
			resources.ApplyResources(this.btSetCrsABoundary, "btSetCrsABoundary");
			this.btSetCrsABoundary.Name = "btSetCrsABoundary";
			this.toolTip1.SetToolTip(this.btSetCrsABoundary, resources.GetString("btSetCrsABoundary.ToolTip"));
			this.btSetCrsABoundary.UseVisualStyleBackColor = true;
			this.btSetCrsABoundary.Click += new System.EventHandler(this.btSetCrsABoundary_Click);
			// 
			// btOrigin
			// 
			resources.ApplyResources(this.btOrigin, "btOrigin");
			this.btOrigin.Name = "btOrigin";
			this.toolTip1.SetToolTip(this.btOrigin, resources.GetString("btOrigin.ToolTip"));
			this.btOrigin.UseVisualStyleBackColor = true;
			this.btOrigin.Click += new System.EventHandler(this.btOrigin_Click);
			// 
			// lbFPS
			// 
			resources.ApplyResources(this.lbFPS, "lbFPS");
			this.lbFPS.Name = "lbFPS";
			this.toolTip1.SetToolTip(this.lbFPS, resources.GetString("lbFPS.ToolTip"));
			// 
			// ncFPSEvent
			// 
			resources.ApplyResources(this.ncFPSEvent, "ncFPSEvent");
			this.ncFPSEvent.Name = "ncFPSEvent";
			this.toolTip1.SetToolTip(this.ncFPSEvent, resources.GetString("ncFPSEvent.ToolTip"));
			this.ncFPSEvent.Value = 1000;
			// 
			// lbMovieName
			// 
			resources.ApplyResources(this.lbMovieName, "lbMovieName");
			this.tbLayout.SetColumnSpan(this.lbMovieName, 2);
			this.lbMovieName.Name = "lbMovieName";
			this.toolTip1.SetToolTip(this.lbMovieName, resources.GetString("lbMovieName.ToolTip"));
			// 
			// pbVideo
			// 
			resources.ApplyResources(this.pbVideo, "pbVideo");
			this.pbVideo.BackColor = System.Drawing.Color.Black;
			this.tbLayout.SetColumnSpan(this.pbVideo, 2);
			this.pbVideo.Image = null;
			this.pbVideo.Name = "pbVideo";
			this.toolTip1.SetToolTip(this.pbVideo, resources.GetString("pbVideo.ToolTip"));
			// 
			// timer1
			// 
			this.timer1.Interval = 25;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Interval = 25;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// EmguPlayerControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tbLayout);
			this.Name = "EmguPlayerControl";
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Resize += new System.EventHandler(this.EmguPlayerControl_Resize);
			this.tbLayout.ResumeLayout(false);
			this.tbLayout.PerformLayout();
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbDuration)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.tableLayoutPanel5.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label lbMovieName;
		private System.Windows.Forms.Label lbFPS;
		private System.Windows.Forms.Button btOrigin;
		private NumericControl ncFPSEvent;
		private System.Windows.Forms.TableLayoutPanel tbLayout;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.TrackBar tbDuration;
		private ButtonDpi btNextFrame;
		private ButtonDpi btPreviousFrame;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private ButtonDpi btStop;
		private ButtonDpi btPause;
		private ButtonDpi btPlay;
		private ButtonDpi btOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolTip toolTip1;
		private EmguDrawingSurface pbVideo;
		private System.Windows.Forms.Label lbEventTime;
		private System.Windows.Forms.Label lbFramePosition;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private ButtonCheckboxDpi cbRepeat;
		private NumericTextbox ntbFramePos;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btSetCrsABoundary;
		private System.Windows.Forms.CheckBox ckbEnableCursorVideoBoundary;
		private System.Windows.Forms.Button btSetCrsBBoundary;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
	}
}
