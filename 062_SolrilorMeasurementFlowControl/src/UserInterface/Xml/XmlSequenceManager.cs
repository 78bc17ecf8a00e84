/*
 * Root element, named MeasurementFlowControl, of the saved XML document: global flags, a row count
 * and the task list. The constructor's defaults, including an empty task list, remain when the XML
 * leaves an element out.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Solrilor.MeasurementFlowControl.UserInterface.Xml
{
    [XmlRoot("MeasurementFlowControl")]
    public class XmlSequenceManager
    {
        public XmlSequenceManager()
        {
            AutostartOnLoad = false;
            RunFast = false;
            ShowSequenceBrowser = true;
            NrOfRows = 1;
            Tasks = new List<XmlSequenceTask>();
        }

        public bool RunFast { get; set; }

        public bool AutostartOnLoad { get; set; }

        public bool ShowSequenceBrowser { get; set; }

        public int NrOfRows { get; set; }

        public List<XmlSequenceTask> Tasks { get; set; }
    }
}
