/*
 * Stores the saved state of one open form: its window placement, its unique name and its custom
 * control description, each exposed as a get/set property over a backing field. The empty
 * constructor lets a serializer create the object, and the other constructor sets all three values
 * through the properties.
 */
using Solrilor.AddIn.Layout;
using Solrilor.Utils;

namespace Solrilor.Skeletons.Layout
{
    public class FormsLayout
    {
        // The current size and position of the form.
        private WindowPlacement _windowPlacement;
        // Unique name for the content.
        private string _unqiueName;
        private CustomControlDescription _customControlDescription;

        public WindowPlacement WindowPlacement
        {
            get { return _windowPlacement; }
            set { _windowPlacement = value; }
        }

        public string UnqiueName
        {
            get { return _unqiueName; }
            set { _unqiueName = value; }
        }

        public CustomControlDescription CustomControlDescription
        {
            get { return _customControlDescription; }
            set { _customControlDescription = value; }
        }

        public FormsLayout() { }

        public FormsLayout(string uniqueName, CustomControlDescription desc, WindowPlacement placement) {
            this.UnqiueName = uniqueName;
            this.CustomControlDescription = desc;
            this.WindowPlacement = placement;
        }
    }
}
