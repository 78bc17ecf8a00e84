using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.TransPC.Devices.Api2.Internal.SettingFiles
{
    /// <summary>
    /// The hardware settings file (*.tps.xml): per device its boards with the time base parameters,
    /// the inputs with their parameters and the attributes (channel names, units ...).
    /// </summary>
    [XmlRoot("TpcSettings", Namespace = "http://www.vendor.example/schema/transas/tpcsettings-1.x.xsd")]
    public class TpcSettings
    {
        [XmlElement("Device")]
        public List<Device> Devices { get; set; } = new List<Device>();

        [XmlElement("AdditionalSetting")]
        public List<AdditionalSetting> AdditionalSettings { get; set; } = new List<AdditionalSetting>();
    }

    public class Device
    {
        [XmlAttribute]
        public string Url { get; set; }

        /// <summary>
        /// True when the device gives out its sample clock (sync out frequency not 0).
        /// </summary>
        [XmlAttribute]
        public bool SyncClockOut { get; set; }

        [XmlElement("Board")]
        public List<Board> Boards { get; set; } = new List<Board>();

        [XmlElement("Attribute")]
        public List<TpcAttribute> TpcAttributes { get; set; } = new List<TpcAttribute>();
    }

    public class Board
    {
        /// <summary>
        /// The board index (0 for board A).
        /// </summary>
        [XmlAttribute]
        public int Address { get; set; }

        [XmlAttribute]
        public int ClusterNumber { get; set; }

        /// <summary>
        /// Whether the differential inputs of the board are real differential amplifiers; missing in
        /// files of older hardware and then asked for when the file is opened.
        /// </summary>
        public bool? HasRealDifferentialInputs { get; set; }

        public Timebase Timebase { get; set; } = new Timebase();

        [XmlElement("Input")]
        public List<Input> Inputs { get; set; } = new List<Input>();
    }

    public class Timebase
    {
        [XmlElement("Parameter")]
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }

    public class Input
    {
        [XmlAttribute]
        public int Number { get; set; }

        [XmlElement("Parameter")]
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }

    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public double Value { get; set; }
    }

    public class TpcAttribute
    {
        [XmlAttribute]
        public int BoardAddress { get; set; }

        [XmlAttribute]
        public int InputNumber { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    /// <summary>
    /// A setting of the program (not of the hardware) kept in the file, e.g.
    /// "TriggerLevelsPhysicalUnit".
    /// </summary>
    public class AdditionalSetting
    {
        public AdditionalSetting()
        {
        }

        public AdditionalSetting(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
