/*
 * Wraps the amplifier parameters of one input behind typed properties, turning enums and booleans
 * into the double values the input stores. Every getter and setter goes through GetParameter or
 * SetParameter. Whether these talk to the live settings or to the metadata of the current
 * measurement depends on the settings type chosen at construction. Only the Current type can be
 * written; on any other type every setter throws NotSupportedException, after any range check has
 * passed. The three invert flags and the InvertMask property all share one stored bitmask.
 */
using System;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Manages all amplifier settings
	/// Most values are stored as doubles instead of using enumerations cause the parameter scope supports a slightly different enum
	/// so type where made explicit here to avoid confusion.
	/// </summary>
    [Serializable]
	public class AmplifierSettings
    {
		/// <summary>
		/// The input that owns the parameters, and whether this instance reads live settings or the
		/// settings stored with the measurement.
		/// </summary>
		Input input;
		SettingsType settingsType;

	    public InputMode InputMode
        {
        	get 
			{
				return (InputMode)GetParameter(Parameter.InputMode);
			}
            set
            {
                // The range check relies on the numeric order of the enum members: anything below
                // Voltage or above ICP is rejected before anything is written.
                if (value < InputMode.Voltage || value > InputMode.ICP)
                    throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForInputMode );
                SetParameter(Parameter.InputMode, (double)value);
            }
        }

	    public Boolean TriggerOnly
        {
            get
            {
                // Any stored value other than zero counts as true. The setter writes only 1 or 0.
                return (GetParameter(Parameter.TriggerOnly) != 0) ? true : false;
            }
            set
            {
                SetParameter(Parameter.TriggerOnly, (value ? 1 : 0));
            }
        }

        public InputCoupling InputCoupling
        {
			get 
			{
				return (InputCoupling)GetParameter(Parameter.InputCoupling);
			}
            set
            {
                if (value < InputCoupling.UnconditionedAC || value > InputCoupling.DC)
                    throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForInputCoupling);
                SetParameter(Parameter.InputCoupling, (double)value);
            }
        }

        public double IcpCurrent
        {
            get
            {
                return GetParameter(Parameter.IcpCurrent);
            }
            set
            {
                // Double properties such as this one are passed through without any range check.
                SetParameter(Parameter.IcpCurrent, (value));
            }
        }

	    public double RangeVolt
        {
            get
            {
                return GetParameter(Parameter.RangeVolt);
            }
            set
            {
                SetParameter(Parameter.RangeVolt, value);
            }
        }

        public double OffsetPercent
        {
            get
            {
                return GetParameter(Parameter.OffsetPercent);
            }
            set
            {
                SetParameter(Parameter.OffsetPercent, value);
            }
        }

        public bool InvertAnalog
        {
            get
            {
                // Converts the stored double to an int and tests only the Analog bit, so other
                // bits in the mask do not affect the result.
                return (((int)GetParameter(Parameter.InvertMask)) & (int)InvertMask.Analog) == (int)InvertMask.Analog;
            }
            set
            {
                // Read-modify-write of the shared mask: only the Analog bit changes, and bits set
                // by the marker properties survive. Two writers working at the same time could
                // overwrite each other's change.
                var invertMask = (InvertMask) (int)GetParameter(Parameter.InvertMask);
                if (value)
                    invertMask |= InvertMask.Analog;
                else
                    invertMask &= ~InvertMask.Analog;
                SetParameter(Parameter.InvertMask, (double) invertMask);
            }
        }

        public bool InvertMarker1
        {
            get
            {
                // Same bit test as InvertAnalog, done on the enum value: the flag is set only if
                // the Marker1 bit is present.
                var invertMask = (InvertMask)(int)GetParameter(Parameter.InvertMask);
                var value = invertMask & InvertMask.Marker1;
                return value == InvertMask.Marker1;
            }
            set
            {
                // Changes only the Marker1 bit of the shared mask and writes the whole mask back.
                var invertMask = (InvertMask)(int)GetParameter(Parameter.InvertMask);
                if (value)
                    invertMask |= InvertMask.Marker1;
                else
                    invertMask &= ~InvertMask.Marker1;
                SetParameter(Parameter.InvertMask, (double)invertMask);
            }
        }

        public bool InvertMarker2
        {
            get
            {
                var invertMask = (InvertMask)(int)GetParameter(Parameter.InvertMask);
                var value = invertMask & InvertMask.Marker2;
                return value == InvertMask.Marker2;
            }
            set
            {
                // Changes only the Marker2 bit of the shared mask and writes the whole mask back.
                var invertMask = (InvertMask)(int)GetParameter(Parameter.InvertMask);
                if (value)
                    invertMask |= InvertMask.Marker2;
                else
                    invertMask &= ~InvertMask.Marker2;
                SetParameter(Parameter.InvertMask, (double)invertMask);
            }
        }

        /// <summary>
        /// Reads or replaces the whole mask at once. A set here overwrites all three individual
        /// invert flags.
        /// </summary>
        public InvertMask InvertMask
        {
            get
            {
                return (InvertMask) GetParameter(Parameter.InvertMask);
            }
            set
            {
                SetParameter(Parameter.InvertMask, (double)value);
            }
        }

        public FilterMode FilterMode
        {
			get 
			{
				return (FilterMode)GetParameter(Parameter.FilterMode);
			}
            set
            {
                // Accepts only values from None through ImpulseResponse, based on the enum's
                // numeric order.
                if (value < FilterMode.None || value > FilterMode.ImpulseResponse)
                    throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForInputCoupling);
                SetParameter(Parameter.FilterMode, (double)value);
            }
		}

		/// <summary>
		/// Holds the frequency in Hz to be used in analog filter.
		/// A value of 0 or less means Off.
		/// </summary>
		public double FilterFreq
        {
            get
            {
                return GetParameter(Parameter.FilterFreq);
            }
            set
            {                
                SetParameter(Parameter.FilterFreq, value);
            }
        }

        public AveragingMode AveragingMode
        {
			get 
			{
				return (AveragingMode)GetParameter(Parameter.AveragingMode);
			}
            set
            {
                // Accepts only values from Off through Filter16Bit, based on the enum's numeric
                // order.
                if (value < AveragingMode.Off || value > AveragingMode.Filter16Bit)
                    throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForInputCoupling);
                SetParameter(Parameter.AveragingMode, (double)value);
            }
        }

		/// <summary>
		/// Holds the raw to phys factor.
		/// </summary>
        public double PhysFactor
        {
            get
            {
                return GetParameter(Parameter.PhysFactor);
            }
            set
            {
                SetParameter(Parameter.PhysFactor, value);
            }
        }

		/// <summary>
		/// Holds the raw to phys constant.
		/// </summary>
        public double PhysConstant
        {
            get
            {
                return GetParameter(Parameter.PhysConstant);
            }
            set
            {
                SetParameter(Parameter.PhysConstant, value);
            }
        }

        /// <summary>
        /// Internal only, so instances are made by the owning code with a fixed input and settings
        /// type.
        /// </summary>
        internal AmplifierSettings(Input input, SettingsType settingsType)
        {
            this.input = input;
            this.settingsType = settingsType;
        }

        /// <summary>
        /// The single write path for every setter. Anything but Current is read-only.
        /// </summary>
        void SetParameter(Parameter parameter, double value)
        {
            if (settingsType == SettingsType.Current)
            {
                input.SetParameter(parameter, value);
            }
            else
            {
                // not supported now
                throw new NotSupportedException("You cannot change a value of the parameter set that was used at the start of the current measurement.");
            }
        }

        /// <summary>
        /// Current reads the live parameter; any other settings type reads the metadata parameter
        /// from the input instead.
        /// </summary>
        double GetParameter(Parameter parameter)
        {
            if (settingsType == SettingsType.Current)
            {
                return input.GetParameter(parameter);
            }
            else
            {
                return input.GetMetaDataParameter(parameter);
            }
        }
    }
}
