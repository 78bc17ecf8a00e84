namespace Solrilor.AddIn.Layout
{
    /// <summary>
    /// Definiert alle Layoutbeschreibungen eines Steuerelements
    /// </summary>
    public class CustomControlDescription
    {
        /// <summary>
        /// All fields start as null, and the parameterless constructor leaves them so; each
        /// property reads and writes its field with no checks, so null or empty values pass through
        /// unchanged.
        /// </summary>
        private string _uniqueNameAddIn;
        private string _uniqueNameControl;
        private string _dllPath;
        private string _xmlLayout;

        /// <summary>
        /// Only the single-argument constructor or the Identifier setter assigns this; the
        /// three-argument constructor leaves it null.
        /// </summary>
        private string _identifier;

        ///<summary>
        /// Standardkonstruktor
        ///</summary>
        public CustomControlDescription()
        {
            
        }

        ///<summary>
        /// Konstruktor zur Sonderbehandlung
        ///</summary>
        public CustomControlDescription(string identifier)
        {
            // Only the identifier is set here; add-in name, control name, DLL path and layout stay
            // null until their setters run.
            _identifier = identifier;
        }

        /// <summary>
        /// Erstellung der Layoutbeschreibung
        /// </summary>
        /// <param name="uniqueNameAddIn">Assemby-Name des Plugins</param>
        /// <param name="uniqueNameControl">Namespace des Plugins</param>
        /// <param name="dllPath">Pfad der zug0rdneten DLL</param>
        public CustomControlDescription(string uniqueNameAddIn, string uniqueNameControl, string dllPath)
        {
            // The XML layout is not taken here, so it stays null until XmlLayout is assigned.
            _uniqueNameAddIn = uniqueNameAddIn;
            _uniqueNameControl = uniqueNameControl;
            _dllPath = dllPath;
        }

        /// <summary>
        /// Assemby-Name des Plugins
        /// </summary>
        public string UniqueNameAddIn
        {
            get { return _uniqueNameAddIn; }
            set { _uniqueNameAddIn = value; }
        }

        /// <summary>
        /// Namespace des Plugins
        /// </summary>
        public string UniqueNameControl
        {
            get { return _uniqueNameControl; }
            set { _uniqueNameControl = value; }
        }

        /// <summary>
        /// Pfad der zug0rdneten DLL
        /// </summary>
        public string DllPath
        {
            get { return _dllPath; }
            set { _dllPath = value; }
        }

        ///<summary>
        /// Sonderidentifikator falls notwendig
        ///</summary>
        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        ///<summary>
        /// Enthält die XML-Representation des Layoutzustandes
        ///</summary>
        public string XmlLayout
        {
            // Holds the serialized layout as a plain string; its XML content is neither parsed nor
            // validated here.
            get { return _xmlLayout; }
            set { _xmlLayout = value; }
        }

    }
}
