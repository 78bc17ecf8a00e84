/*
 * Exposes a PaperView's display and snapping settings as bindable properties. Each getter reads
 * the live value from the view or its Snapping object. Each setter hands the target object and
 * property name to the inherited SetPropertyWithSource, then raises PropertyChanged under the view
 * model's own name. Every accessor dereferences PaperView, so it must be assigned first.
 */
using Solrilor.Documentation.Design;
using Solrilor.Utils;
using Oli.Controls;
using System.Windows.Forms;

namespace Solrilor.Documentation
{
    public class DocumentationViewModel : NotifyPropertyChangedBase
    {
        PaperView _paperView;




        public DocumentationViewModel() { }

        public DocumentationViewModel(PaperView paperView)
        {

            this.PaperView = paperView;
        }

        public PaperView PaperView
        {
            get { return _paperView; }
            // Replacing the view raises no notification; only the setters below notify.
            set { _paperView = value; }
        }

        public bool DrawPaperMargin
        {
            get { return PaperView.DrawPaperMargin; }
            set { SetPropertyWithSource(PaperView, value, "DrawPaperMargin"); RaisePropertyChangedEvent("DrawPaperMargin"); }
        }

        public bool MoreCurveDetails
        {
            get { return PaperView.MoreCurveDetails; }
            set { SetPropertyWithSource(PaperView, value, "MoreCurveDetails"); RaisePropertyChangedEvent("MoreCurveDetails"); }
        }



        public float GridWidth
        {
            get { return PaperView.Snapping.GridWidth.Value; }
            // The write goes to the GridWidth object's own "Value" property, the same path the
            // getter reads.
            set { SetPropertyWithSource(PaperView.Snapping.GridWidth, value, "Value"); RaisePropertyChangedEvent("GridWidth"); }
        }

        public bool ShowGrid
        {
            get { return PaperView.ShowGrid; }
            set { SetPropertyWithSource(PaperView, value, "ShowGrid"); RaisePropertyChangedEvent("ShowGrid"); }
        }

        public bool DrawFullGrid
        {
            get { return PaperView.DrawFullGrid; }
            set { SetPropertyWithSource(PaperView, value, "DrawFullGrid"); RaisePropertyChangedEvent("DrawFullGrid"); }
        }

        public bool EnableSnapping
        {
            get { return PaperView.Snapping.EnableGrid; }
            // The notification uses the view-model name "EnableSnapping", not the underlying
            // EnableGrid.
            set { SetPropertyWithSource(PaperView.Snapping, value, "EnableGrid"); RaisePropertyChangedEvent("EnableSnapping"); }
        }
    }
}
