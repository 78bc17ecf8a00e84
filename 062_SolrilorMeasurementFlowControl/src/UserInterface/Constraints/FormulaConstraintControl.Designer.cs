namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    partial class FormulaConstraintControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormulaConstraintControl));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbtStartDebug = new ToolStripBindableButton();
            this.tsbtNextBreakpoint = new ToolStripBindableButton();
            this.tsbtStepOver = new ToolStripBindableButton();
            this.tsbtNextStep = new ToolStripBindableButton();
            this.tsbtStepOut = new ToolStripBindableButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtFunctionBrowser = new ToolStripBindableButton();
            this.tsbtTraces = new ToolStripBindableButton();
            this.tsbtResults = new ToolStripBindableButton();
            this.tsbtHelp = new ToolStripBindableButton();
            this.tsbtErrors = new ToolStripBindableButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtStartDebug,
            this.tsbtNextBreakpoint,
            this.tsbtStepOver,
            this.tsbtNextStep,
            this.tsbtStepOut,
            this.toolStripSeparator1,
            this.tsbtFunctionBrowser,
            this.tsbtTraces,
            this.tsbtResults,
            this.tsbtHelp,
            this.tsbtErrors});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(600, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbtStartDebug
            // 
            this.tsbtStartDebug.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtStartDebug.Image = ((System.Drawing.Image)(resources.GetObject("tsbtStartDebug.Image")));
            this.tsbtStartDebug.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtStartDebug.Name = "tsbtStartDebug";
            this.tsbtStartDebug.Size = new System.Drawing.Size(23, 22);
            this.tsbtStartDebug.Text = "Start Debug";
            // 
            // tsbtNextBreakpoint
            // 
            this.tsbtNextBreakpoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtNextBreakpoint.Image = ((System.Drawing.Image)(resources.GetObject("tsbtNextBreakpoint.Image")));
            this.tsbtNextBreakpoint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtNextBreakpoint.Name = "tsbtNextBreakpoint";
            this.tsbtNextBreakpoint.Size = new System.Drawing.Size(23, 22);
            this.tsbtNextBreakpoint.Text = "Next Breakpoint";
            // 
            // tsbtStepOver
            // 
            this.tsbtStepOver.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtStepOver.Image = ((System.Drawing.Image)(resources.GetObject("tsbtStepOver.Image")));
            this.tsbtStepOver.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtStepOver.Name = "tsbtStepOver";
            this.tsbtStepOver.Size = new System.Drawing.Size(23, 22);
            this.tsbtStepOver.Text = "Step Over";
            // 
            // tsbtNextStep
            // 
            this.tsbtNextStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtNextStep.Image = ((System.Drawing.Image)(resources.GetObject("tsbtNextStep.Image")));
            this.tsbtNextStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtNextStep.Name = "tsbtNextStep";
            this.tsbtNextStep.Size = new System.Drawing.Size(23, 22);
            this.tsbtNextStep.Text = "Step Into";
            // 
            // tsbtStepOut
            // 
            this.tsbtStepOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtStepOut.Image = ((System.Drawing.Image)(resources.GetObject("tsbtStepOut.Image")));
            this.tsbtStepOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtStepOut.Name = "tsbtStepOut";
            this.tsbtStepOut.Size = new System.Drawing.Size(23, 22);
            this.tsbtStepOut.Text = "Step Out";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbtFunctionBrowser
            // 
            this.tsbtFunctionBrowser.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtFunctionBrowser.Image = ((System.Drawing.Image)(resources.GetObject("tsbtFunctionBrowser.Image")));
            this.tsbtFunctionBrowser.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtFunctionBrowser.Name = "tsbtFunctionBrowser";
            this.tsbtFunctionBrowser.Size = new System.Drawing.Size(23, 22);
            this.tsbtFunctionBrowser.Text = "Function Browser";
            // 
            // tsbtTraces
            // 
            this.tsbtTraces.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtTraces.Image = ((System.Drawing.Image)(resources.GetObject("tsbtTraces.Image")));
            this.tsbtTraces.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtTraces.Name = "tsbtTraces";
            this.tsbtTraces.Size = new System.Drawing.Size(23, 22);
            this.tsbtTraces.Text = "Traces";
            // 
            // tsbtResults
            // 
            this.tsbtResults.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtResults.Image = ((System.Drawing.Image)(resources.GetObject("tsbtResults.Image")));
            this.tsbtResults.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtResults.Name = "tsbtResults";
            this.tsbtResults.Size = new System.Drawing.Size(23, 22);
            this.tsbtResults.Text = "Results";
            // 
            // tsbtHelp
            // 
            this.tsbtHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtHelp.Image = ((System.Drawing.Image)(resources.GetObject("tsbtHelp.Image")));
            this.tsbtHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtHelp.Name = "tsbtHelp";
            this.tsbtHelp.Size = new System.Drawing.Size(23, 22);
            this.tsbtHelp.Text = "Help";
            // 
            // tsbtErrors
            // 
            this.tsbtErrors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtErrors.Image = ((System.Drawing.Image)(resources.GetObject("tsbtErrors.Image")));
            this.tsbtErrors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtErrors.Name = "tsbtErrors";
            this.tsbtErrors.Size = new System.Drawing.Size(23, 22);
            this.tsbtErrors.Text = "Errors";
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 375);
            this.panel1.TabIndex = 1;
            // 
            // FormulaConstraintControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FormulaConstraintControl";
            this.Size = new System.Drawing.Size(600, 400);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private ToolStripBindableButton tsbtStartDebug;
        private ToolStripBindableButton tsbtNextBreakpoint;
        private ToolStripBindableButton tsbtStepOver;
        private ToolStripBindableButton tsbtNextStep;
        private ToolStripBindableButton tsbtStepOut;
        private ToolStripBindableButton tsbtFunctionBrowser;
        private ToolStripBindableButton tsbtTraces;
        private ToolStripBindableButton tsbtResults;
        private ToolStripBindableButton tsbtHelp;
        private ToolStripBindableButton tsbtErrors;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
