/*
 * Root object of a layout file, wrapping a single LayoutInfo. Clone makes a deep copy by
 * XML-serializing this object to temporary.lay in the folder from Path.GetTempPath, replacing any
 * file already there, and then deserializing it again. Only the state that XmlSerializer writes
 * survives into the copy.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Solrilor.Skeletons.Layout {
    [XmlRoot(Namespace = "http://www.solrilor.example/schema/transas/transas-layout-1.x.xsd", ElementName = "LayoutFile")]
    public class LayoutFile : ICloneable {
        #region IClonable Members

        public object Clone() {

            object o;
            string tempDir = Path.GetTempPath();
            string layoutFilename = tempDir + "temporary.lay";
            XmlSerializer serializer = new XmlSerializer(typeof(LayoutFile));
            using(Stream stream = new FileStream(layoutFilename, FileMode.Create))
                serializer.Serialize(stream, this);
            using(Stream stream = new FileStream(layoutFilename, FileMode.Open))
                o = serializer.Deserialize(stream);

            return o;

        }

        #endregion
        public LayoutInfo LayoutInfo;
        public LayoutFile() { }
        public LayoutFile(LayoutInfo layoutInfo)
        {
            this.LayoutInfo = layoutInfo;
        }
    }
}
