namespace Solrilor.Skeletons.Layout
{
    /// <summary>
    /// A page the host builds itself (e.g. a formula editor): which control it is and its XML layout.
    /// </summary>
    public class TabDescription
    {
        public string ControlIdentifier;
        public string XmlLayout;

        public TabDescription()
        {
        }

        public TabDescription(string controlIdentifier, string xmlLayout)
        {
            ControlIdentifier = controlIdentifier;
            XmlLayout = xmlLayout;
        }
    }
}
