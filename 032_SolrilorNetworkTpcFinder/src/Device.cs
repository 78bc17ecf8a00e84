using System.Xml.Serialization;

namespace Solrilor.NetworkTpcFinder
{

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0", IsNullable=false)]
public class LXIDevice : Device {
    private LXIDeviceLXIClass lXIClassField;
    
    private bool lXIClassFieldSpecified;
    
    private byte?[] domainField;
    
    private string lXIVersionField;
    
    private LXIDeviceFunction[] lXIExtendedFunctionsField;
    
    /// <remarks/>
    public LXIDeviceLXIClass LXIClass {
        get {
            return this.lXIClassField;
        }
        set {
            this.lXIClassField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool LXIClassSpecified {
        get {
            return this.lXIClassFieldSpecified;
        }
        set {
            this.lXIClassFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Domain", IsNullable=true)]
    public byte?[] Domain {
        get {
            return this.domainField;
        }
        set {
            this.domainField = value;
        }
    }
    
    /// <remarks/>
    public string LXIVersion {
        get {
            return this.lXIVersionField;
        }
        set {
            this.lXIVersionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Function", IsNullable=false)]
    public LXIDeviceFunction[] LXIExtendedFunctions {
        get {
            return this.lXIExtendedFunctionsField;
        }
        set {
            this.lXIExtendedFunctionsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0")]
public class LXIDeviceFunction {
    
    private System.Xml.XmlElement[] anyField;
    
    private string functionNameField;
    
    private string versionField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAnyElementAttribute()]
    public System.Xml.XmlElement[] Any {
        get {
            return this.anyField;
        }
        set {
            this.anyField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FunctionName {
        get {
            return this.functionNameField;
        }
        set {
            this.functionNameField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(NetworkInformation))]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0")]
public class InterfaceInformation {
    
    private string[] instrumentAddressStringField;
    
    private string interfaceTypeField;
    
    private string interfaceNameField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("InstrumentAddressString")]
    public string[] InstrumentAddressString {
        get {
            return this.instrumentAddressStringField;
        }
        set {
            this.instrumentAddressStringField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string InterfaceType {
        get {
            return this.interfaceTypeField;
        }
        set {
            this.interfaceTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string InterfaceName {
        get {
            return this.interfaceNameField;
        }
        set {
            this.interfaceNameField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0")]
public class NetworkInformation : InterfaceInformation {
    
    private string hostnameField;
    
    private string iPAddressField;
    
    private string subnetMaskField;
    
    private string mACAddressField;
    
    private string gatewayField;
    
    private bool dHCPEnabledField;
    
    private bool autoIPEnabledField;
    
    private NetworkInformationIPType iPTypeField;
    
    /// <remarks/>
    public string Hostname {
        get {
            return this.hostnameField;
        }
        set {
            this.hostnameField = value;
        }
    }
    
    /// <remarks/>
    public string IPAddress {
        get {
            return this.iPAddressField;
        }
        set {
            this.iPAddressField = value;
        }
    }
    
    /// <remarks/>
    public string SubnetMask {
        get {
            return this.subnetMaskField;
        }
        set {
            this.subnetMaskField = value;
        }
    }
    
    /// <remarks/>
    public string MACAddress {
        get {
            return this.mACAddressField;
        }
        set {
            this.mACAddressField = value;
        }
    }
    
    /// <remarks/>
    public string Gateway {
        get {
            return this.gatewayField;
        }
        set {
            this.gatewayField = value;
        }
    }
    
    /// <remarks/>
    public bool DHCPEnabled {
        get {
            return this.dHCPEnabledField;
        }
        set {
            this.dHCPEnabledField = value;
        }
    }
    
    /// <remarks/>
    public bool AutoIPEnabled {
        get {
            return this.autoIPEnabledField;
        }
        set {
            this.autoIPEnabledField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public NetworkInformationIPType IPType {
        get {
            return this.iPTypeField;
        }
        set {
            this.iPTypeField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0")]
public class Device {
    
    private string manufacturerField;
    
    private string modelField;
    
    private string serialNumberField;
    
    private string firmwareRevisionField;
    
    private string manufacturerDescriptionField;
    
    private string homepageURLField;
    
    private string driverURLField;
    
    private string[] connectedDevicesField;
    
    private string userDescriptionField;
    
    private string identificationURLField;
    
    private InterfaceInformation[] interfaceField;
    
    private DeviceIVISoftwareModuleName[] iVISoftwareModuleNameField;
    
    private System.Xml.XmlElement extensionField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Manufacturer {
        get {
            return this.manufacturerField;
        }
        set {
            this.manufacturerField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string Model {
        get {
            return this.modelField;
        }
        set {
            this.modelField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string SerialNumber {
        get {
            return this.serialNumberField;
        }
        set {
            this.serialNumberField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string FirmwareRevision {
        get {
            return this.firmwareRevisionField;
        }
        set {
            this.firmwareRevisionField = value;
        }
    }
    
    /// <remarks/>
    public string ManufacturerDescription {
        get {
            return this.manufacturerDescriptionField;
        }
        set {
            this.manufacturerDescriptionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
    public string HomepageURL {
        get {
            return this.homepageURLField;
        }
        set {
            this.homepageURLField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
    public string DriverURL {
        get {
            return this.driverURLField;
        }
        set {
            this.driverURLField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("DeviceURI", DataType="anyURI", IsNullable=false)]
    public string[] ConnectedDevices {
        get {
            return this.connectedDevicesField;
        }
        set {
            this.connectedDevicesField = value;
        }
    }
    
    /// <remarks/>
    public string UserDescription {
        get {
            return this.userDescriptionField;
        }
        set {
            this.userDescriptionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
    public string IdentificationURL {
        get {
            return this.identificationURLField;
        }
        set {
            this.identificationURLField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Interface")]
    public InterfaceInformation[] Interface {
        get {
            return this.interfaceField;
        }
        set {
            this.interfaceField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("IVISoftwareModuleName", IsNullable=true)]
    public DeviceIVISoftwareModuleName[] IVISoftwareModuleName {
        get {
            return this.iVISoftwareModuleNameField;
        }
        set {
            this.iVISoftwareModuleNameField = value;
        }
    }
    
    /// <remarks/>
    public System.Xml.XmlElement Extension {
        get {
            return this.extensionField;
        }
        set {
            this.extensionField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.lxistandard.org/InstrumentIdentification/1.0")]
public class DeviceIVISoftwareModuleName {
    
    private string commentField;
    
    private string valueField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Comment {
        get {
            return this.commentField;
        }
        set {
            this.commentField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

}
