using System;
using System.Xml.Serialization;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Information about the settings of the input trigger
	/// </summary>
	/// <remarks> You cannot change any value if this object describes values that were made at the start of the current measurementment)</remarks>
	[Serializable]
	public class TriggerSettings
	{
		private Input input;
		private SettingsType settingsType;

		/// <summary>
		/// Gets or sets how the trigger is activated
		/// </summary>
		public TriggerMode TriggerMode
		{
			// InputTriggerMode packs three things into one value: bit 0x8000 is MasterDisable, bit
			// 0x0001 is InputMultiplier, and the remaining bits are the mode. The getter masks
			// both flag bits out, so the mode reads the same whichever flags are set.
			get { return (TriggerMode)((int)GetParameter(Parameter.InputTriggerMode) & ~0x8001); }
			set
			{
				// Only the listed modes are accepted. Anything else throws before the device is
				// touched, so an undefined enum value never reaches the parameter.
				switch(value)
				{
					case TriggerMode.None:
					case TriggerMode.AbsolutLevelA:
					case TriggerMode.AbsolutLevelB:
					case TriggerMode.AbsolutLevelBAbsolutLevelA:
					case TriggerMode.RelativeDeltaLevel:
					case TriggerMode.RelativeDeltaLevelAbsolutLevelA:
					case TriggerMode.RelativeDeltaLevelAbsolutLevelB:
					case  TriggerMode.RelativeDeltaLevelAbsolutLevelBAbsolutLevelA:
					case TriggerMode.SlewrateTrigger:
					case TriggerMode.SlewrateTriggerAbsolutLevelA:
					case TriggerMode.SlewrateTriggerAbsolutLevelB:
					case TriggerMode.SlewrateTriggerAbsolutLevelBAbsolutLevelA:
					case TriggerMode.TimerTrigger:
					case TriggerMode.TimerTriggerAbsolutLevelA:
					case TriggerMode.TimerTriggerAbsolutLevelB:
					case TriggerMode.TimerTriggerAbsolutLevelBAbsolutLevelA:
					case TriggerMode.HardwareTrigger:
					case TriggerMode.DisableTrigger:
						// This is a read-modify-write. The two flag bits are kept and the mode
						// bits are replaced. For example, a stored 0x8001 plus a new mode value m
						// gives 0x8001 | m.
						int temp = (int)GetParameter(Parameter.InputTriggerMode);
						temp &= 0x8001;
						temp |= (int)value;
						SetParameter(Parameter.InputTriggerMode, temp);
						break;
					default:
						throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForTriggerMode);

				}
			}
		}
		/// <summary>
		/// Gets or sets if the trigger is enabled or disabled
		/// </summary>
		public bool MasterDisable
		{
			get { return (((int)GetParameter(Parameter.InputTriggerMode) & 0x8000) != 0); }
			set
			{
				// Only bit 0x8000 is changed. The mode bits and the InputMultiplier bit are
				// written back as they were read.
				int temp = (int)GetParameter(Parameter.InputTriggerMode);
				if(value)
				{
					temp |= 0x8000;
				}
				else
				{
					temp &= ~0x8000;
				}
				SetParameter(Parameter.InputTriggerMode, temp);
			}
		}
		/// <summary>
		/// Gets or sets if special trigger logic is active.
		/// </summary>
		public bool ANDLink
		{
			get
			{
				// CompressionStopConditionChangable holds one bit per input, indexed by
				// InputIndex. For example, input 2 uses mask 1 << 2 = 0x4.
				int tmp = (int)GetParameter(Parameter.CompressionStopConditionChangable);
				return (tmp & (1 << input.InputIndex)) != 0;
			}
			set
			{
				// The bits of other inputs are preserved, so this read-modify-write only changes
				// this input's bit.
				int tmp = (int)GetParameter(Parameter.CompressionStopConditionChangable);
				if (value == true)
				{
					tmp |= (1 << input.InputIndex);
				}
				else
				{
					tmp &= ~(1 << input.InputIndex);
				}
				SetParameter(Parameter.CompressionStopConditionChangable, tmp);
			}
		}
		/// <summary>
		/// Gets or sets if the input sensitivity matches the full measuring range (true) or the selected measuring voltage (false).
		/// </summary>
		public bool InputMultiplier
		{
			get { return (((int)GetParameter(Parameter.InputTriggerMode) & 0x1) != 0); }
			set
			{
				// Only bit 0x0001 is changed. MasterDisable and the mode bits stay as read.
				int temp = (int)GetParameter(Parameter.InputTriggerMode);
				if(value)
				{
					temp |= 0x1;
				}
				else
				{
					temp &= ~0x1;
				}
				SetParameter(Parameter.InputTriggerMode, temp);
			}
		}
		/// <summary>
		/// Gets or sets which comparator defines the trigger event.
		/// </summary>
		public ComparatorMode ComparatorMode
		{
			get { return (ComparatorMode)(int)GetParameter(Parameter.TriggerComparatorMode0); }
			set
			{
				// The accepted range is 0 to 7. The slew rate selector allows 0 to 3 and the stop
				// trigger allows 0 to 5.
				if((int)value < 0 || (int)value > 0x07)
				{
					throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForTriggerComparatorMode);
				}
				SetParameter(Parameter.TriggerComparatorMode0, (int)value);
			}
		}
		/// <summary>
		/// Gets or sets which combination of comparators was chosen to calculate the slew rate.
		/// </summary>
		public ComparatorMode SlewRateComparatorMode
		{
			get { return (ComparatorMode)(int)GetParameter(Parameter.SlewrateTriggerComparatorMode); }
			set
			{
				if((int)value < 0 || (int)value > 0x03)
				{
					throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForTriggerComparatorMode);
				}
				SetParameter(Parameter.SlewrateTriggerComparatorMode, (int)value);
			}
		}
		/// <summary>
		/// Gets or sets the first trigger level in absolute or relative terms.
		/// </summary>
		public double LevelA
		{
			get { return GetParameter(Parameter.TriggerLevelA); }
			set { SetParameter(Parameter.TriggerLevelA, value); }
		}


		/// <summary>
		/// Gets or sets the second trigger level in absolute terms.
		/// </summary>
		public double LevelB
		{
			get { return GetParameter(Parameter.TriggerLevelB); }
			set { SetParameter(Parameter.TriggerLevelB, value); }
		}


		/// <summary>
		/// Gets the hysteresis of the easy trigger in percent, as SetTrigger set it.
		/// </summary>
		public double Hysteresis
		{
			get
			{
				double level, hysteresis;
				input.GetTrigger(out level, out hysteresis);
				return hysteresis;
			}
		}


		/// <summary>
		/// Gets or sets the slew rate hysteresis.
		/// </summary>
		public double SlewRateHysteresis
		{
			get { return GetParameter(Parameter.SlewratetriggerHysteresis); }
			set { SetParameter(Parameter.SlewratetriggerHysteresis, value); }
		}


		/// <summary>
		/// Gets or sets if trigger uses factor of two states of the comparator combination.
		/// </summary>
		public bool ShowProduct
		{
			get { return (GetParameter(Parameter.SlewrateTriggerShowProduct) != 0); }
			set { SetParameter(Parameter.SlewrateTriggerShowProduct, value ? 1 : 0); }
		}


		/// <summary>
		/// Gets or sets the timer trigger interval in units of sample clock.
		/// </summary>
		public int TimerTSamples
		{
			get { return (int)GetParameter(Parameter.TimerTriggerTSamples); }
			set { SetParameter(Parameter.TimerTriggerTSamples, value); }
		}
		public int TimerT1Samples
		{
			get { return (int)GetParameter(Parameter.TimerTriggerT1Samples); }
			set { SetParameter(Parameter.TimerTriggerT1Samples, value); }
		}

		/// <summary>
		/// Gets or sets deltaT of the slew rate in units of sample clock.
		/// </summary>
		public int SlewRateDeltaTSamples
		{
			get { return (int)GetParameter(Parameter.SlewratetriggerDeltaTSamples); }
			set { SetParameter(Parameter.SlewratetriggerDeltaTSamples, value); }
		}


		/// <summary>
		/// Gets or sets on which condition the recording will be stopped.
		/// </summary>
		public ComparatorMode StopTriggerComparatorMode
		{
			get { return (ComparatorMode)(int)GetParameter(Parameter.TriggerComparatorMode1); }
			set
			{
				if((int)value < 0 || (int)value > 0x05)
				{
					throw new ArgumentOutOfRangeException("value", ResApi2.InvalidValueForTriggerComparatorMode);
				}
				SetParameter(Parameter.TriggerComparatorMode1, (int)value);
			}
		}	


		/// <summary>
		/// Gets or sets the first stop trigger level in absolute or relative terms.
		/// </summary>
		public double StopTriggerLevelA
		{
			get { return GetParameter(Parameter.StopTriggerLevelA); }
			set { SetParameter(Parameter.StopTriggerLevelA, value); }
		}


		/// <summary>
		/// Gets or sets the second stop trigger level in absolute terms.
		/// </summary>
		public double StopTriggerLevelB
		{
			get { return GetParameter(Parameter.StopTriggerLevelB); }
			set { SetParameter(Parameter.StopTriggerLevelB, value); }
		}


		/// <summary>
		/// Gets or sets the sensitivity of the overload protection.
		/// </summary>
		public double ResetOverload
		{
			get { return GetParameter(Parameter.ResetOverload); }
			set { SetParameter(Parameter.ResetOverload, value); }
		}
		
		/// <summary>
		/// With SettingsType.Current, reads and writes go to the live parameters. With any other
		/// type, reads come from the metadata of the running measurement and every write throws.
		/// </summary>
		internal TriggerSettings(Input input, SettingsType settingsType)
		{
			this.input = input;
			this.settingsType = settingsType;
		}

		private void SetParameter(Parameter parameter, double value)
		{
			// Writes are only allowed on the current parameter set. The metadata set is read-only.
			if(this.settingsType == SettingsType.Current)
			{
				input.SetParameter(parameter, value);
			}
			else
			{
				throw new NotSupportedException("You cannot change a value of the parameter set that was used at the start of the current measurement.");
			}
		}

		private double GetParameter(Parameter parameter)
		{
			// For the metadata set, values come from GetMetaDataParameter instead of the live
			// parameter.
			return (this.settingsType == SettingsType.Current) ? input.GetParameter(parameter) : input.GetMetaDataParameter(parameter);
		}
	}
}
