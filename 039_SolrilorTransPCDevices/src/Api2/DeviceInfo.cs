namespace Solrilor.TransPC.Devices.Api2
{
    using Solrilor.TransPC.Devices.Api2.Internal;

    /// <summary>
    /// Information about a device.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Set once by the constructors and never changed afterwards, so every DeviceInfo instance
        /// is an immutable snapshot.
        /// </summary>
        private string _url;

        private ulong _FreeDiskSpace;

        private ulong _TotalDiskSpace;

        /// <summary>
        /// May be null when only the url was known. Each property below then falls back to a
        /// sentinel ("Empty", -1, false, an empty Version or SyncLinkMode.Error) instead of
        /// throwing.
        /// </summary>
        private DeviceHardwareDescription _HardwareDescription;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfo"/> class.
        /// </summary>
        /// <param name="url">The url.</param>
        internal DeviceInfo(string url)
        {
            // Only the url is stored here. The hardware description and disk figures stay at null
            // and zero until the four-argument constructor fills them.
            this._url = url;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfo"/> class.
        /// </summary>
        /// <param name="url">The url.</param>
        internal DeviceInfo(string url, DeviceHardwareDescription hwDesc, ulong freeDiskSpace, ulong totalDiskSpace)
            : this(url)
        {
            // A null hwDesc is accepted and gives the same sentinel results as the url-only
            // constructor.
            this._HardwareDescription = hwDesc;
            // The disk figures are kept apart from the hardware description, so they stay readable
            // even when the description is null.
            this._FreeDiskSpace = freeDiskSpace;
            this._TotalDiskSpace = totalDiskSpace;
        }

        /// <summary>
        /// Gets url address of the device.
        /// </summary>
        /// <value>Url address as specified in the device finder.</value>
        public string Url
        {
            get
            {
                return this._url;
            }
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.DeviceName;
                }

                // The literal "Empty" is returned as text, not null, so callers can't tell a
                // missing description from a device actually named "Empty".
                return "Empty";
            }
        }

        /// <summary>
        /// Gets the TPC Id of the device.
        /// </summary>
        public long DeviceId
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.DeviceId;
                }

                // -1 marks an unknown device and can't be mistaken for a real id coming from the
                // description.
                return -1;
            }
        }

        /// <summary>
        /// Gets the device server software version.
        /// </summary>
        public System.Version ServerSoftwareVersion
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.ServerSoftwareVersion;
                }

                // new Version() yields 0.0, so a missing description compares lower than any real
                // server version.
                return new System.Version();
            }
        }

        /// <summary>
        /// Gets a value indicating whether all of the device input are simulated virtual inputs.
        /// </summary>
        public bool IsSimulatedHardware
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.SimulatedHardware;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the name of the user device.
        /// </summary>
        public string DeviceDescription
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.DeviceDescription;
                }

                return "Empty";
            }
        }

        /// <summary>
        /// Gets the device's MAC address.
        /// </summary>
        /// <value>An integer representation of the hardware's MAC address.</value>
        public long DeviceMACAddress
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.DeviceMACAddress;
                }

                // -1 marks an unknown MAC address. A real address packed into a long doesn't go
                // negative, so the value can't collide.
                return -1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether <c>true</c> local time is used as timestamp, otherwise <c>false</c> UTC time is used. If <c>true</c>, <see cref="Solrilor.TransPC.Devices.Api2.TriggerTimes"/> always returns UTC time.
        /// </summary>
        public bool UseLocalTime
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.UseLocalTime;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a measurement is automatically started on device power on.
        /// </summary>
        public bool AutoStartMeasurement
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.AutoStartMeasurement;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an auto sequence measurement is automatically started on device power on.
        /// </summary>
        public bool AutoStartAutoSequence
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.AutoStartAutoSequence;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the TransPC connection port.
        /// </summary>
        /// <value>The TransPC connection server port.</value>
        public int ServerPort1
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.ServerPort1;
                }

                // -1 can never be a valid TCP port, so callers can test for it before connecting.
                return -1;
            }
        }

        /// <summary>
        /// Gets the service connection port.
        /// </summary>
        /// <value>The TransPC service connection port.</value>
        public int ServerPort2
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.ServerPort2;
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets the TCP Connection port to a 2in1-PC.
        /// </summary>
        public int TargetPort
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.TargetPort;
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether gets wether the TWOIN1 protocol is enabled.
        /// </summary>
        public bool TwoinOneEnabled
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.TwoinOneEnabled;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the TCP Connection password to a 2in1-PC.
        /// </summary>
        public string TwoInOnepassword
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.TwoInOnepassword;
                }

                // The password falls back to the literal "Empty", just like the name fields.
                return "Empty";
            }
        }

        /// <summary>
        /// Gets the main data file name, if Streaming to HD is used.
        /// </summary>
        public string DataFileName
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.DataFileName;
                }

                return "Empty";
            }
        }

        /// <summary>
        /// Gets the number of backup files, in case the main data file can not be written.
        /// </summary>
        public int NumberOfBackupFiles
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.NumberOfBackupFiles;
                }

                // -1 means unknown and must not be read as a count of backup files.
                return -1;
            }
        }

        /// <summary>
        /// Gets the interval, data is flushed to the HD regardless the amount of data available.
        /// </summary>
        public int HdFlushInterval
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.HdFlushInterval;
                }

                // -1 means unknown and must not be used as a flush interval.
                return -1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether caching the data flushed to the HD (including flushes due to HdFlushInterval) is disabled.
        /// </summary>
        public bool WriteTroughCache
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.WriteTroughCache;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the model type of the device.
        /// </summary>
        public int ModelType
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.ModelType;
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets the device's current sync link mode.
        /// </summary>
        /// <value>The SyncLinkMode (0=master mode, 1=slave mode, 2=link is in stabilization). The ErrorCode ERROR_INVALID_PARAMETER is returned, if the current device does not support synclink.</value>
        /// <remarks>ModelTypes with "slave mode only" always return 1 as SyncLinkMode.<br /><br /></remarks>
        public SyncLinkMode SyncLinkMode
        {
            get
            {
                if (this._HardwareDescription != null)
                {
                    return this._HardwareDescription.SyncLinkMode;
                }

                // Without a description this reports SyncLinkMode.Error rather than master or
                // slave.
                return SyncLinkMode.Error;
            }
        }

        /// <summary>
        /// Gets the amount of free space available on the drive where the data files are stored.
        /// </summary>
        public ulong FreeDiskSpace
        {
            get
            {
                // Zero here means either the four-argument constructor was not used or the drive
                // really is full.
                return this._FreeDiskSpace;
            }
        }

        /// <summary>
        /// Gets the total amount of space on the drive where the data files are stored.
        /// </summary>
        public ulong TotalDiskSpace
        {
            get
            {
                return this._TotalDiskSpace;
            }
        }

        /// <summary>
        /// Gets the range of a given input.
        /// </summary>
        public double[] GetInputRange(int boardIdx)
        {
            // Unlike the properties above, this has no null fallback, so it throws when the
            // hardware description is missing. Only input 0 of the board is queried, which treats
            // all inputs on a board as sharing the same ranges.
            var inputDesc = this._HardwareDescription.GetInputInfo(boardIdx, 0);
            return inputDesc.InputRanges;
        }

        /// <summary>
        /// Creates a human readable string representation of the <see cref="DeviceInfo"/>.
        /// </summary>
        public override string ToString()
        {
            // The placeholders are numbered out of argument order: {2} is Url, {3} is DeviceName
            // and {1} is DeviceId. Example output: "DeviceInfo(Url:x, Name:y, DeviceId:5)".
            return string.Format("{0}(Url:{2}, Name:{3}, DeviceId:{1})", this.GetType().Name, this.DeviceId, this.Url, this.DeviceName);
        }
    }
}
