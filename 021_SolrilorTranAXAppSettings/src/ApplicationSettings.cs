/*
 * Holds one shared settings object with three path strings. Load replaces it with the contents of
 * an XML file, Reset replaces it with empty defaults, and callers read whichever instance is
 * current through AppzSettings.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Solrilor.TranAX.AppSettings
{
    /// <summary>
    /// The apps settings serialized to an XML file.
    /// </summary>
	[XmlRoot(Namespace = "http://www.solrilor.ch/schema/transas/transas-global-settings-1.x.xsd",ElementName ="GlobalSettings")]
    public class ApplicationSettings
    {
        private static ApplicationSettings _AppzSettings = new ApplicationSettings();
        public static ApplicationSettings AppzSettings
        { get { return _AppzSettings; } }

        /// <summary>
        /// These are public fields, so the XmlSerializer maps them to elements, and any element
        /// missing from the file keeps its empty-string default.
        /// </summary>
        public String ExperimentPath = "";
        public String SettingsPath = "";
        public String CommonSettingsPath = "";

        private ApplicationSettings() { }
        
        static public void Load(String filename)
        {
            using (Stream stream = new FileStream(filename, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplicationSettings));
                // The shared instance is replaced only after Deserialize returns, so a malformed
                // file throws and leaves the previous settings in place.
                _AppzSettings = (ApplicationSettings) serializer.Deserialize(stream);
            }
        }

        static public void Reset() {
            _AppzSettings = new ApplicationSettings();
        }



    }
}
