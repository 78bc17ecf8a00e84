/*
 * A readout layout that flows readouts left to right in a FlowLayoutDrawing, with a context menu
 * whose single entry appends a new digital readout. It has no description format, so
 * GetDescription and SetDescription both throw NotSupportedException.
 */
namespace Solrilor.DigitalAnalogReadouts.Layout
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
   
    using Solrilor.Graph.Drawing;  
    using Solrilor.Graph.Layout;
    using Solrilor.Plots;
    using Solrilor.TransPC.Devices;
    

    public class ReadoutFlowLayout : AbstractReadoutLayout
    {
        public ReadoutFlowLayout(IExternDisplayElements externElements) : base(new FlowLayoutDrawing(), externElements)
        {
            // The base constructor stored the FlowLayoutDrawing created in the base call, so this
            // cast does not produce null.
            FlowLayoutDrawing flowLayoutDrawing = base.LayoutContainer as FlowLayoutDrawing;
            flowLayoutDrawing.FlowDirection = Solrilor.Graph.Layout.FlowDirection.LeftToRight;
            base.EnableSelection = true;
            this.readoutMenuStrip = new ContextMenuStrip();
            this.readoutMenuStrip.Items.Add("Add Digital Readout", null, new EventHandler(this.AddDigitalReadout));
        }

        public void AddDigitalReadout(object sender, EventArgs e)
        {
            DigitalReadout digital = new DigitalReadout(base.ExternElements);
            // Goes through the base AddToContainer, so the readout is appended at the end of the
            // flow.
            this.AddReadout(digital);
        }

        public FlowLayoutDrawing FlowLayout
        {
            get
            {
                return (FlowLayoutDrawing) base.LayoutContainer;
            }
        }

        public override object GetDescription()
        {
            throw new NotSupportedException();
        }

        public override void SetDescription(object desc)
        {
            throw new NotSupportedException();
        }
    }
}
