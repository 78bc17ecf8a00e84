/*
 * Adapts the video player control to the resizable selection interface so it can sit on a design
 * page. Time changes mark the element for update. Page descriptions and display names pass
 * straight through to the base control. Of the two element sets given to SetExternElements, only
 * the display elements reach the player.
 */
using System;
using System.Windows.Forms;
using Solrilor.Plots;
using Solrilor.VideoPlayer;
using Solrilor.ScalarTables;

namespace Solrilor.Documentation.Elements
{
    public class VideoPlayerElement : EmguPlayerControl, IResizableSelectionElement, IUpdateControl
    {
        public VideoPlayerElement()
        {
            // Every time change sets NeedsUpdate; Dispose removes this handler again.
            base.TimeChanged += VideoPlayerElement_TimeChanged;
        }

        public string DefaultIdentifierName
        {
            get { return "Video"; }
        }

        public bool RenderElementOnZooming
        {
            get { return true; }
        }

        public bool ShowControlOnDoubleClick
        {
            get { return true; }
        }

        public bool NeedsUpdate
        {
            get;
            set;
        }

        public bool UpdateParent
        {
            get { return true; }
        }

        void VideoPlayerElement_TimeChanged(Object sender, EventArgs e)
        {
            this.NeedsUpdate = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.TimeChanged -= VideoPlayerElement_TimeChanged;
            }
            base.Dispose(disposing);
        }

        public void SetPageDescription(Object description)
        {
            // A description of any other type throws InvalidCastException here.
            VideoPageDescription videoPaperDesc = (VideoPageDescription)description;
            base.SetPageDescription(videoPaperDesc);
        }

        Object IResizableSelectionElement.GetPageDescription()
        {
            return base.GetPageDescription();
        }

        public void SetExternElements(IExternDisplayElements displayElements, IExternScalarTableElements scalarElements)
        {
            // The scalar table elements are not passed on.
            base.SetExternElements(displayElements);
        }

        Boolean IResizableSelectionElement.Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }       
        }

        void IResizableSelectionElement.FinishSetDisplayName()
        {
            base.FinishSetDisplayName();
        }
    }
}
