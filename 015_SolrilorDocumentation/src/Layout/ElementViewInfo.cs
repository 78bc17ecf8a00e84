/*
 * Pairs an element's unique name with its view description for XML serialization. The attributes
 * on Description let the serializer pick the element name from the runtime type of the stored
 * object, so the field holds one of the listed types, or a plain string for Text.
 */
using Solrilor.AddIn.Layout;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.Scope;
using Solrilor.TransPC.Devices;
using Solrilor.VideoPlayer;
using System.Xml.Serialization;

namespace Solrilor.Documentation.Layout
{
	public class ElementViewInfo
	{
		public string UniqueName;

		[XmlElement("WaveformDisplay", typeof(WaveformViewDescription))]
		[XmlElement("ScalarFunctionTable", typeof(ScalarFunctionViewDescription))]
		[XmlElement("ScalarFunctionTable_B", typeof(ScalarTables.ScalarTableB.SFTBPageDescription))]
		[XmlElement("HarmonicsTable", typeof(HarmonicsPageDescription))]
		[XmlElementWithInstanceType("VideoDisplay", typeof(VideoPageDescription), "AddVideoPlayer")]
		[XmlElement("ScopeDisplay", typeof(ScopeDescription))]
		[XmlElement("Text", typeof(string))]
		[XmlElement("CustomControl", typeof(CustomControlDescription))]
		public object Description;
	}

}
