namespace Solrilor.TransPC.Devices.Api2
{
    using System;
    using Solrilor.TransPC.Devices.Api2.Internal;

    /// <summary>
    /// Hardware specific informations of the input. Contains Resolution, Input and maker mask and adc speeed (these informations are not available in the measurement file),
    /// </summary>
    /// <preliminary />
    public class InputInfo
    {
        private InputHardwareDescription hardwareDescription;

        /// <summary>
        /// Gets the binary resolution of the AD converter.
        /// </summary>
        public int AdcResolutionInBits
        {
            get { return this.hardwareDescription.AdcResolution; }
        }

        /// <summary>
        /// Gets the possible number of markers.
        /// </summary>
        public int MaxMarkerMask
        {
            get { return this.hardwareDescription.MaxMarkerMask; }
        }

        /// <summary>
        /// Gets the possible max speed of the AD converter.
        /// </summary>
        public int MaximumAdcSpeed
        {
            get { return this.hardwareDescription.MaxAdcSpeed; }
        }

        /// <summary>
        /// Gets a value indicating whether the input can use the full range of the AD-converter in Offset-Mode.
        /// </summary>
        public bool SupportsOffsetFullRange
        {
            // Bit 0 (0x01) of OffsetOptions marks full-range offset support. Any other bits are
            // ignored.
            get { return ((int)this.hardwareDescription.OffsetOptions & 0x01) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the input contains low- and high-pass filters.
        /// </summary>
        public bool HasFilterModuleType1
        {
            // Only bit 0 of FilterOptions is tested. Other filter module types would need their
            // own bits.
            get { return ((int)this.hardwareDescription.FilterOptions & 0x01) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the input has a differential amplifier.
        /// </summary>
        public bool HasDifferentialModuleType1
        {
            // Only bit 0 of DiffOptions is tested.
            get { return ((int)this.hardwareDescription.DiffOptions & 0x01) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the input has the ICP option.
        /// </summary>
        public bool SupportsIcp
        {
            // InputCouplingOptions packs three flags: 0x01 for ICP, 0x02 for 50 Ohm and 0x04 for
            // ICP switchable by command. A value of 5, for example, means ICP present and
            // switchable, with no 50 Ohm.
            get { return ((int)this.hardwareDescription.InputCouplingOptions & 0x01) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the inputs ICP is switchable through a command.
        /// </summary>
        public bool SupportsIcpProg
        {
            get { return ((int)this.hardwareDescription.InputCouplingOptions & 0x04) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the input has the 50 Ohm option.
        /// </summary>
        public bool Supports50Ohm
        {
            get { return ((int)this.hardwareDescription.InputCouplingOptions & 0x02) != 0; }
        }

        /// <summary>
        /// Gets the input class.
        /// </summary>
        /// <value>The input class(0=no input,1=class 1,20=ECG-class 20 etc.)</value>
        /// <preliminary />
        public int InputClass
        {
            get { return this.hardwareDescription.InputClass; }
        }

        /// <summary>
        /// Gets the version of the input hardware device.
        /// </summary>
        public Version HardwareVersion
        {
            get { return this.hardwareDescription.HardwareVersion; }
        }

        /// <summary>
        /// Gets a value indicating whether the input is a simulated input.
        /// </summary>
        public bool IsSimulatedInput
        {
            get { return this.hardwareDescription.IsSimulatedInput; }
        }

        /// <summary>
        /// Creates a human readable string representation of the <see cref="InputInfo"/>.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}({1} bits)", this.GetType().Name, this.AdcResolutionInBits);
        }

        internal InputInfo(InputHardwareDescription description)
        {
            // Every property reads through this reference without a null check, so a null
            // description makes each getter throw.
            this.hardwareDescription = description;
        }
    }
}
