/*
 * A borderless form using font autoscaling with a 6 by 13 base; when WinForms scales it,
 * ScaleControl receives the current-font factor and passes it to DIP.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Utils.GDI
{
    public class EvaluateDIPForm : Form
    {
        private IContainer components = null;

        public EvaluateDIPForm()
        {
            InitializeComponent();
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Stored before base scaling, for DIP's font-width and font-height conversions.
            DIP.SetFontAutoScaleSize(factor);
            base.ScaleControl(factor, specified);
        }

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
            this.SuspendLayout();
            
            // 
            // EvaluateDIPForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(293, 173);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "EvaluateDIPForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "EvaluateDIPForm";
            this.ResumeLayout(false);

        }
    }
}
