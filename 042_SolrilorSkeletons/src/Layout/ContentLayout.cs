/*
 * Serializable record of one content area's saved layout, keyed by a unique name. Depending on
 * which constructor filled it, it carries either a raw tab-page layout blob with the list of open
 * page descriptions, or a custom control description. Fields the chosen constructor skips stay
 * null. The parameterless constructor leaves every field null, so a serializer can create the
 * object and fill it through the property setters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.AddIn;
using Solrilor.AddIn.Layout;
using Solrilor.FormulaEditor;
using Solrilor.Utils;

namespace Solrilor.Skeletons.Layout {
    [Serializable]
    public class ContentLayout {
     
        // Unique name for the content.
        private string _unqiueName;
        // The layout for all open TabPages in it's temporary state. 
        private byte[] _tabPageLayout;
        // All open TabPages. 
        private List<DisplayPageInfo> _description;

        // Available for the custom control layout
        private CustomControlDescription _customControlDescription;

        public string UnqiueName
        {
            get { return _unqiueName; }
            set { _unqiueName = value; }
        }
        public byte[] TabPageLayout {
            get { return _tabPageLayout; }
            set { _tabPageLayout = value; }
        }
        public List<DisplayPageInfo> PageInfos {
            get { return _description; }
            set { _description = value; }
        }
        public CustomControlDescription CustomControlDescription
        {
            get { return _customControlDescription; }
            set { _customControlDescription = value; }
        }

        public ContentLayout() { }

        /// <summary>
        /// The byte array and the list are stored by reference as given.
        /// </summary>
        public ContentLayout(string uniqueName, byte[] tabPageLayout, List<DisplayPageInfo> listPageInfo) {
            _unqiueName = uniqueName;
            _tabPageLayout = tabPageLayout;
            _description = listPageInfo;
        }
        public ContentLayout(string uniqueName, CustomControlDescription desc)
        {
            _unqiueName = uniqueName;
            _customControlDescription = desc;

        }
    }
}
