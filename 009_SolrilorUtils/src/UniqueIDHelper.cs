using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Management;
using System.ComponentModel.Design;

namespace Solrilor.Utils
{
    /// <summary>
    /// Reads hardware identifiers through WMI.
    /// </summary>
    public class UniqueIDHelper
    {
        public class PhysicalDriveInfo
        {
            private String _serialNumber;

            public PhysicalDriveInfo()
            {

            }

            public String SerialNumber { get { return _serialNumber; } set { _serialNumber = value; } }
        }

        /// <summary>
        /// Gets a list of PhysicalDriveInfo with information about all physical hard discs inside the PC.
        /// </summary>
        public static List<PhysicalDriveInfo> PhysicalDriveInfos
        {
            // Queries WMI on every access and returns one entry per Win32_PhysicalMedia instance,
            // in the order WMI returns them. The list is empty when none are found.
            get
            {
                var que = new List<PhysicalDriveInfo>();
                using (var moc = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia"))
                {
                    var i = 0;
                    foreach (var o in moc.Get())
                    {
                        var m = (ManagementObject)o;

                        PhysicalDriveInfo drive = new PhysicalDriveInfo();

                        foreach (var property in m.Properties)
                        {
                            Console.WriteLine(String.Format("Name {0} - Value {1}", property.Name, property.Value));
                        }

                        // A missing serial becomes the literal "None", so several such drives
                        // share the same value.
                        if (m["SerialNumber"] == null)
                            drive.SerialNumber = "None";
                        else
                            drive.SerialNumber = m["SerialNumber"].ToString();

                        i++;

                        que.Add(drive);
                    }
                }
                return que;
            }
        }

        /// <summary>
        /// Gets the domain name. 
        /// Returns null when the information cannot be read.
        /// </summary>
        /// <returns>Domain Name</returns>
        public static string GetDomainName()
        {
            try
            {
                return IPGlobalProperties.GetIPGlobalProperties().DomainName;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Returns the CPU ID from the computer hardware
        /// </summary>
        /// <remarks>
        /// Warning, on computers with more than one CPU, returns the ID of the last CPU found
        /// </remarks>
        /// <returns>String with Cpu ID, or an empty string if none is found</returns>
        public static string GetCpuID()
        {
            //Initialize returning CPU ID with an empty value
            string CPUID = "";
            //Uses WMI object searcher on "Win32_Processor"
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
            {
                //As loop, doesn't know how many CPUs
                foreach (ManagementObject mo in mos.Get())
                {
                    // A null ProcessorId makes the result null rather than empty.
                    CPUID = (string)mo["ProcessorId"];
                }
            }
            //Return the CPU ID
            return CPUID;
        }

        public UniqueIDHelper()
        {

        }
    }
}
