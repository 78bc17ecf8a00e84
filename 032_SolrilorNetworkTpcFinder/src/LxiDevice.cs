namespace Solrilor.NetworkTpcFinder {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Description of instrument identification interface.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0", AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("LXIDevice", Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0", IsNullable=false)]
    public partial class LXIDevice {
        
        private string manufacturerField;
        
        private string modelField;
        
        private string serialNumberField;
        
        private string userDescriptionField;
        
        private string manufacturerDescriptionField;
        
        private string homepageField;
        
        private string driverField;
        
        private string iviDriverUriField;
        
        private LXIDeviceLXIClass lXIClassField;
        
        /// <summary>
        /// Instrument manufacturer.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        /// <summary>
        /// Give model name and number.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        /// <summary>
        /// Instrument serial number.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        /// <summary>
        /// General description of instrument.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string UserDescription {
            get {
                return this.userDescriptionField;
            }
            set {
                this.userDescriptionField = value;
            }
        }
        
        /// <summary>
        /// Description of manufacturer.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ManufacturerDescription {
            get {
                return this.manufacturerDescriptionField;
            }
            set {
                this.manufacturerDescriptionField = value;
            }
        }
        
        /// <summary>
        /// Hompage for the instrument manufacturer.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Homepage {
            get {
                return this.homepageField;
            }
            set {
                this.homepageField = value;
            }
        }
        
        /// <summary>
        /// URL for driver installation software.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Driver {
            get {
                return this.driverField;
            }
            set {
                this.driverField = value;
            }
        }
        
        /// <summary>
        /// URI to IVI driver installation software, if available.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("IviDriverUri", Order=7)]
        public string IviDriverUri {
            get {
                return this.iviDriverUriField;
            }
            set {
                this.iviDriverUriField = value;
            }
        }
        
        /// <summary>
        /// LXI class for the device.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("LXIClass", Order=8)]
        public LXIDeviceLXIClass LXIClass {
            get {
                return this.lXIClassField;
            }
            set {
                this.lXIClassField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0", AnonymousType=true)]
    public enum LXIDeviceLXIClass {
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        B,
        
        /// <remarks/>
        C,
    }
}
