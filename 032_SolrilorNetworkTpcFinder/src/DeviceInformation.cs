/*
 * Holds what the finder knows about one discovered device: its address, IP and port, name, MAC,
 * numeric id, type flags, local DNS endpoint, an optional LXI identification object and VHM
 * settings. Only DeviceAddress, LocalDNSAddress and WebPageAddress raise PropertyChanged when set,
 * so bindings on other properties do not refresh by themselves. Identity is the device address
 * alone: Equals and GetHashCode both compare it lower-cased, so collections treat two instances
 * whose addresses differ only in letter case as one device.
 */
using System;
using System.ComponentModel;

namespace Solrilor.NetworkTpcFinder
{
    public class DeviceInformation : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Set by the caller; the Service_UDP and Service_Bonjour constants declared in this class
        /// name the two service kinds.
        /// </summary>
        public string ServiceType
        {
            set { _serviceType = value;  }
            get { return _serviceType; }
        }

        public string DeviceAddress
        {
            set 
            { 
                _deviceAddress = value; 
                Notify("DeviceAddress");
            }
            get { return _deviceAddress; }
        }

        public string DeviceAddressFamily
        {
            set { _deviceAddressFamily = value; }
            get { return _deviceAddressFamily; }
        }
       

        public string LocalDNSAddress
        {
            set { _localDNSAddress = value; Notify("LocalDNSAddress"); }
            get { return _localDNSAddress; }
        }

        public int LocalDNSPort
        {
            set { _localDNSPort = value; }
            get { return _localDNSPort; }
        }

        public string WebPageAddress
        {
            set { _webPageAddress = value; Notify("WebPageAddress"); }
            get
            {
                if (String.IsNullOrEmpty(_webPageAddress))
                {
                    return "http://" + _deviceIP; 
                }
                else
                {
                    return _webPageAddress;
                }
            }
        }

        public String DeviceIP
        {
            set { _deviceIP = value; }
            get { return _deviceIP; }
        }

        public int DevicePort
        {
            set { _devicePort = value; }
            get { return _devicePort; }
        }

        public String DeviceName
        {
            set { _deviceName = value; }
            get { return _deviceName; }
        }

        public String DeviceDescription
        {
            set { this._deviceDescription = value; }
            get { return _deviceDescription; }
        }

        public String DeviceMac
        {
            set { this._deviceMac = value; }
            get { return _deviceMac; }
        }

        public ulong DeviceId
        {
            set { this._deviceId = value; }
            get { return _deviceId; }
        }

        public String DeviceIdHex
        {
            // Uppercase hex with no padding or prefix: DeviceId 255 gives FF.
            get { return String.Format("{0:X}", DeviceId); }
        }
        
        public bool IsTraNET
        {
            // Also overwrites DeviceType with "TraNET FE" when true or "PC" when false, so a
            // DeviceType set before this property is replaced; set DeviceType afterwards to keep a
            // custom value.
            set
            {
                _isTraNET = value; 
                if (_isTraNET == true)
                {
                    DeviceType = _traNET;
                }
                else
                {
                    DeviceType = _noTraNET;
                }
            }
            get { return this._isTraNET; }
        }

        public bool IsDevice2In1 
        {
            set { this._isDevice2In1 = value; }
            get { return this._isDevice2In1; }
        }

        public String DeviceType
        {
            set { this._type = value; }
            get { return _type; }
        }

        public bool IsLoopbackAddress
        {
            set { this._isLoopback = value; }
            get { return this._isLoopback; }
        }

        public const string Service_UDP = "UDPService";
        public const string Service_Bonjour = "BonjourService";

        private string _deviceAddress;
        private string _deviceAddressFamily;
        private String _deviceIP;
        private int _devicePort;
        private String _deviceName;
        private String _deviceDescription;
        private String _deviceMac;
        private ulong _deviceId;
        private bool _isTraNET;
        private bool _isDevice2In1;
        private String _type;
        private String _noTraNET = "PC";
        private String _traNET = "TraNET FE";
        private bool _isLoopback;
        private string _localDNSAddress;
        private int _localDNSPort;
        private string _webPageAddress;
        private string _serviceType;


        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name only when at least one handler is
        /// attached.
        /// </summary>
        private void Notify(String propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        
        /// <summary>
        /// Shows the device by its address, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return DeviceAddress;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DeviceInformation))
                return false;

            DeviceInformation a = (DeviceInformation)obj;

            // Case-insensitive through ToLower on both sides; no other property takes part in
            // equality.
            if (!a.DeviceAddress.ToLower().Equals(DeviceAddress.ToLower()))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the same lower-cased address that Equals compares, so equal objects get equal
            // hash codes; a null address hashes to 0.
            int hashCode = DeviceAddress != null ? DeviceAddress.ToLower().GetHashCode() : 0;

            return hashCode;
        }

        public LXIDevice LxiObject
        {
            set { _lxiObj = value; }
            get { return _lxiObj; }
        }

        public bool IsVhm
        {
            set { _isVhm = value; }
            get { return this._isVhm; }
        }

        private bool _isVhm;
        /// <summary>
        /// Used as the port until a caller sets VhmServicePort.
        /// </summary>
        private int _vhmServicePort = 8888;

        public int VhmServicePort
        {
            get { return _vhmServicePort; }
            set { _vhmServicePort = value; }
        }

        private LXIDevice _lxiObj;
    }
}
