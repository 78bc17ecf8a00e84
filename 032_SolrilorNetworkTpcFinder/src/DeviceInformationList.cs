/*
 * Wraps a list of DeviceInformation and looks devices up by their DeviceAddress or their DeviceIP,
 * singly or for a whole batch of keys. Batch lookups return a new DeviceInformationList holding
 * the matches in the order of the requested keys and skip keys with no match. GetDeviceNames and
 * GetIpAddresses project the stored devices into name pairs and "ip:port" strings.
 */
using System;
using System.Collections.Generic;
using static Solrilor.NetworkTpcFinder.Setting;

namespace Solrilor.NetworkTpcFinder
{
    public class DeviceInformationList
    {
        private List<DeviceInformation> _DeivceInformationList;

        public DeviceInformationList()
        {
            _DeivceInformationList = new List<DeviceInformation>();
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes made through either
        /// side are seen by both.
        /// </summary>
        public DeviceInformationList(List<DeviceInformation> list)
        {
            _DeivceInformationList = list;
        }

        /// <summary>
        /// Suche nach DeviceIp. Wenn nichts gefunden wird, wird null zurückgegeben
        /// </summary>
        public DeviceInformation Find(String DeviceIP)
        {
            // Matches DeviceAddress with exact, case-sensitive string equality, unlike
            // DeviceInformation.Equals which ignores case; the first match in list order wins.
            foreach (DeviceInformation info in _DeivceInformationList)
            {
                string deviceAddress=info.DeviceAddress;
                if (deviceAddress.Equals(DeviceIP))
                {
                    return info;
                }
            }
            return null;
        }

        public DeviceInformation FindIp(String DeviceIP)
        {
            foreach (DeviceInformation info in _DeivceInformationList)
            {
                // String == compares values ordinally, so the IP text must match exactly; the
                // first match wins.
                if (info.DeviceIP == DeviceIP)
                {
                    return info;
                }
            }
            return null;
        }

        public void AddItem(DeviceInformation info)
        {
            _DeivceInformationList.Add(info);
        }

        public DeviceInformationList Find(List<IPNamePair> names)
        {
            DeviceInformationList devList=new DeviceInformationList(); //return value
            // A key listed twice yields the same device twice in the result.
            foreach (IPNamePair pair in names)
            {
                DeviceInformation _foundDevice = Find(pair.DeviceAddress);
                if (_foundDevice != null)
                {
                    devList._DeivceInformationList.Add(_foundDevice);
                }
            }
            return devList;
        }

        public DeviceInformationList FindIp(List<string> ips)
        {
            DeviceInformationList devList=new DeviceInformationList(); //return value
            foreach (String ip in ips)
            {
                DeviceInformation _foundDevice = FindIp(ip);
                if (_foundDevice != null)
                {
                    devList._DeivceInformationList.Add(_foundDevice);
                }
            }
            return devList;
        }


        /// <summary>
        /// returns the device addresses and names in a list of IP-Name pairs
        /// </summary>
        public List<IPNamePair> GetDeviceNames()
        {
            List<IPNamePair> result = new List<IPNamePair>();
            foreach (DeviceInformation i in _DeivceInformationList)
            {
                // Each pair copies only address, name and MAC from the stored device.
                IPNamePair np = new IPNamePair();
                np.DeviceAddress = i.DeviceAddress;
                np.DeviceName = i.DeviceName;
                np.DeviceMac = i.DeviceMac;
                result.Add(np);
            }
            return result;
        }

        public List<string> GetIpAddresses()
        {
            List<String> ips = new List<string>();
            foreach (DeviceInformation info in _DeivceInformationList)
            {
                ips.Add(String.Format("{0}:{1}", info.DeviceIP, info.DevicePort));

            }
            return ips;
        }

        public int Count
        {
            get { return _DeivceInformationList.Count; }
        }
    }
}
