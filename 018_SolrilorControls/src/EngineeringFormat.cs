/*
 * Provides a user control for choosing how numbers are shown: a digit count, a formatting mode,
 * whether the unit is shown, and a minimum and maximum SI prefix built around a base unit. The
 * format list is rebuilt from every NumberFormattingMode value not found in NumberFormatFilters.
 * Any change to that filter list rebuilds it and selects its first entry. Changing the mode
 * enables the two prefix range lists only for SI and raises NumberFormatChanged, while a digit
 * change raises NumberOfDigitsChanged. NumberFormatItem and PrefixItem are the combo box entries,
 * and they supply their display text through ToString.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Utils;
using System.ComponentModel.Design;
using Solrilor.Utils.Collections;

namespace Solrilor.Controls
{
	public partial class EngineeringFormat : UserControl
	{
		#region Construction
		public EngineeringFormat()
		{
			InitializeComponent();
			// Initialize runs before the filter subscription below, so the first fill uses the
			// still empty filter list and shows every mode.
			Initialize();
			_numberFormatFilters.SuspendableListChanged+=new EventHandler<ListChangedEventArgs<NumberFormattingMode>>(_numberFormatFilters_ListChanged);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Modes in this list are left out of cbFormat, and each SuspendableListChanged
		/// notification from it rebuilds that combo box.
		/// </summary>
		private ListWithEvents<NumberFormattingMode> _numberFormatFilters = new ListWithEvents<NumberFormattingMode>();
		
		[DefaultValue(3)]
		[Browsable(true)]
		public int NumberOfDigits
		{
			get
			{
				return (int)nudDigits.Value;
			}
			set
			{
				// NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum
				// and Maximum. The event is raised directly on the next line, so it fires even
				// when the assigned value equals the current one.
				nudDigits.Value=value;
				RaiseNumberOfDigitsChangedEvent();
			}
		}

		[DefaultValue(NumberFormattingMode.FixedPoint)]
		[Browsable(true)]
		public NumberFormattingMode NumberFormat
		{
			get
			{
				// Returns None when nothing is selected, for example when every mode is filtered
				// out and the list is empty.
				NumberFormatItem nfi=cbFormat.SelectedItem as NumberFormatItem;
				if(nfi!=null) return nfi.NumberFormat;
				return NumberFormattingMode.None;
			}
			set
			{
				// A mode absent from the list because it is filtered out leaves the selection
				// unchanged. A match at a different index changes SelectedIndex, which raises
				// NumberFormatChanged through cbFormat_SelectedIndexChanged.
				for(int i = 0 ; i < cbFormat.Items.Count ; i++)
				{
					NumberFormatItem nfi=cbFormat.Items[i] as NumberFormatItem;
					if(nfi.NumberFormat==value)
					{
						cbFormat.SelectedIndex=i;
						break;
					}
				}
				EnableOrDisableLockUnit();
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		public bool SIRangeVisible
		{
			get
			{
				// Control.Visible reports false while the control or any parent is hidden, so this
				// can read false right after being set to true.
				return tableLayoutPanel2.Visible;
			}
			set
			{
				lbLockSIUnit.Visible = value;
				tableLayoutPanel2.Visible = value;
			}
		}

		private string _baseSIUnit;
		[DefaultValue("")]
		[Browsable(true)]
		public string BaseSIUnit
		{
			get
			{
				return _baseSIUnit;
			}
			set
			{
				_baseSIUnit = value;
				// Rebuilds both prefix lists so their labels carry the new unit, keeping the
				// selected positions.
				InitializeSIPrefixes();
			}
		}

		[DefaultValue(1e-18)]
		[Browsable(true)]
		public double MinSIRange
		{
			get
			{
				if(cbSIMinRange.SelectedItem==null) return 1e-18;
				PrefixItem pi=(PrefixItem)cbSIMinRange.SelectedItem;
				return pi.Scale;
			}
			set
			{
				// Matching uses exact double equality and the loop does not stop at the first hit.
				// So 1e-6, shared by the "u" and "μ" entries, ends on "μ" at index 5, and a value
				// with no match leaves the selection as it was.
				for(int i=0;i<cbSIMinRange.Items.Count;i++)
				{
					PrefixItem pi=(PrefixItem)cbSIMinRange.Items[i];
					if(pi.Scale==value) cbSIMinRange.SelectedIndex=i;	
				}
			}
		}

		[DefaultValue(1e18)]
		[Browsable(true)]
		public double MaxSIRange
		{
			get
			{
				if(cbSIMaxRange.SelectedItem==null) return 1e18;
				PrefixItem pi=(PrefixItem)cbSIMaxRange.SelectedItem;
				return pi.Scale;
			}
			set
			{
				// Same matching as MinSIRange; with nothing selected the getter reports 1e18.
				for(int i=0;i<cbSIMaxRange.Items.Count;i++)
				{
					PrefixItem pi=(PrefixItem)cbSIMaxRange.Items[i];
					if(pi.Scale==value) cbSIMaxRange.SelectedIndex=i;	
				}
			}
		}

		[DefaultValue(true)]
		[Browsable(true)]
		public bool ShowUnit
		{
			get
			{
				return cbShowUnit.Checked;
			}
			set
			{
				cbShowUnit.Checked=value;
			}
		}

		[DefaultValue(true)]
		[Browsable(true)]
		public bool EnableUnit
		{
			get
			{
				return cbShowUnit.Enabled;
			}
			set
			{
				cbShowUnit.Enabled=value;
			}
		}

		[Browsable(false)]
		public ListWithEvents<NumberFormattingMode> NumberFormatFilters
		{
			get
			{
				return _numberFormatFilters;
			}
		}

		#endregion

		#region Events

		public event EventHandler NumberOfDigitsChanged;
		protected void RaiseNumberOfDigitsChangedEvent()
		{
			// Copying the delegate first means a handler removed on another thread between the
			// null check and the call cannot cause a NullReferenceException.
			EventHandler handler = this.NumberOfDigitsChanged;
 			if(handler!= null) handler(this, EventArgs.Empty);
		}

		public event EventHandler NumberFormatChanged;
		protected void RaiseNumberFormatChangedEvent()
		{
			EventHandler handler = this.NumberFormatChanged;
 			if(handler!= null) handler(this, EventArgs.Empty);
		}
		#endregion

		#region Event Handlers
		private void nudDigits_ValueChanged(object sender, EventArgs e)
		{
			RaiseNumberOfDigitsChangedEvent();
		}

		private void cbFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOrDisableLockUnit();    
			RaiseNumberFormatChangedEvent();
		}

		private void _numberFormatFilters_ListChanged(object sender,ListChangedEventArgs<NumberFormattingMode> e)
		{
			// Rebuilding selects the first remaining entry, so a previously chosen mode is not
			// kept across filter changes.
			Initialize();
		}
		#endregion

		private void InitializeSIPrefixes()
		{
			// Each label is the prefix letter followed by BaseSIUnit, so with the unit "V" the
			// kilo entry reads "kV". Because "u" and "μ" both scale by 1e-6, the 14 entries hold
			// two of equal scale.
			PrefixItem atto=new PrefixItem("a"+(BaseSIUnit), 1e-18);
			PrefixItem femto=new PrefixItem("f"+(BaseSIUnit), 1e-15);
			PrefixItem piko=new PrefixItem("p"+(BaseSIUnit), 1e-12);
			PrefixItem nano=new PrefixItem("n"+(BaseSIUnit), 1e-9);
			PrefixItem mikro=new PrefixItem("u"+(BaseSIUnit), 1e-6);
			PrefixItem mu=new PrefixItem("μ"+(BaseSIUnit), 1e-6);
			PrefixItem milli=new PrefixItem("m"+(BaseSIUnit), 1e-3);
			PrefixItem none=new PrefixItem(""+(BaseSIUnit), 1.0);
			PrefixItem kilo=new PrefixItem("k"+(BaseSIUnit), 1e3);
			PrefixItem mega=new PrefixItem("M"+(BaseSIUnit), 1e6);
			PrefixItem giga=new PrefixItem("G"+(BaseSIUnit), 1e9);
			PrefixItem tera=new PrefixItem("T"+(BaseSIUnit), 1e12);
			PrefixItem peta=new PrefixItem("P"+(BaseSIUnit), 1e15);
			PrefixItem exa=new PrefixItem("E"+(BaseSIUnit), 1e18);


			// Selections are kept by position, not by scale. On the first call both indexes are
			// -1, which is below the count and is reapplied, leaving nothing selected, so
			// MinSIRange and MaxSIRange report 1e-18 and 1e18.
			int minsel=cbSIMinRange.SelectedIndex;
			int maxsel=cbSIMaxRange.SelectedIndex;

			cbSIMinRange.Items.Clear();
			cbSIMinRange.Items.Add(atto);
			cbSIMinRange.Items.Add(femto);
			cbSIMinRange.Items.Add(piko);
			cbSIMinRange.Items.Add(nano);
			cbSIMinRange.Items.Add(mikro);
			cbSIMinRange.Items.Add(mu);
			cbSIMinRange.Items.Add(milli);
			cbSIMinRange.Items.Add(none);
			cbSIMinRange.Items.Add(kilo);
			cbSIMinRange.Items.Add(mega);
			cbSIMinRange.Items.Add(giga);
			cbSIMinRange.Items.Add(tera);
			cbSIMinRange.Items.Add(peta);
			cbSIMinRange.Items.Add(exa);
			if(minsel<cbSIMinRange.Items.Count) cbSIMinRange.SelectedIndex=minsel;
			else cbSIMinRange.SelectedIndex=0;

			cbSIMaxRange.Items.Clear();
			// The same PrefixItem objects are shared by both combo boxes.
			cbSIMaxRange.Items.Add(atto);
			cbSIMaxRange.Items.Add(femto);
			cbSIMaxRange.Items.Add(piko);
			cbSIMaxRange.Items.Add(nano);
			cbSIMaxRange.Items.Add(mikro);
			cbSIMaxRange.Items.Add(mu);
			cbSIMaxRange.Items.Add(milli);
			cbSIMaxRange.Items.Add(none);
			cbSIMaxRange.Items.Add(kilo);
			cbSIMaxRange.Items.Add(mega);
			cbSIMaxRange.Items.Add(giga);
			cbSIMaxRange.Items.Add(tera);
			cbSIMaxRange.Items.Add(peta);
			cbSIMaxRange.Items.Add(exa);
			if(maxsel<cbSIMaxRange.Items.Count) cbSIMaxRange.SelectedIndex=maxsel;
			else cbSIMaxRange.SelectedIndex=cbSIMaxRange.Items.Count-1;
		}
		/// <summary>
		/// Populate the number format combo box and the SI prefix ranges.
		/// </summary>
		private void Initialize()
		{
			cbFormat.Items.Clear();

			// Enum.GetValues returns the values in the order of their underlying numbers, and that
			// order becomes the list order.
			foreach(NumberFormattingMode numFormat in Enum.GetValues(typeof(NumberFormattingMode)))
			{
				if(!NumberFormatFilters.Contains(numFormat))
				{
					cbFormat.Items.Add(new NumberFormatItem(numFormat));
				}
			}

			// Selecting the first entry raises NumberFormatChanged. With every mode filtered out
			// nothing is selected, so NumberFormat reports None.
			if(cbFormat.Items.Count>0) cbFormat.SelectedIndex=0;

			InitializeSIPrefixes();
			EnableOrDisableLockUnit();
		}

		private void EnableOrDisableLockUnit()
		{
			// Only SI mode uses the prefix range, so both range lists are disabled for any other
			// mode, including None when nothing is selected.
			bool e=(NumberFormat==NumberFormattingMode.SI);
			cbSIMinRange.Enabled=e;
			cbSIMaxRange.Enabled=e;
		}
	}

	/// <summary>
	/// Combo box entry for one formatting mode; the control reads NumberFormat back from the
	/// selected entry, and the list displays ToString.
	/// </summary>
	public class NumberFormatItem
	{
		#region Construction
		public NumberFormatItem(NumberFormattingMode numberFormat)
		{
			this.NumberFormat=numberFormat;
		}
		#endregion

		#region Properties
		private NumberFormattingMode _numberFormat=NumberFormattingMode.None;
		public NumberFormattingMode NumberFormat
		{
			get
			{
				return _numberFormat;
			}
			private set
			{
				_numberFormat=value;
			}
		}

		public override string ToString()
		{
			switch(NumberFormat)
			{
				case NumberFormattingMode.None : return "None";
				case NumberFormattingMode.Engineering : return "Engineering";
				case NumberFormattingMode.FixedPoint : return "Fixed Point";
				case NumberFormattingMode.Scientific : return "Scientific";
				case NumberFormattingMode.SI : return "SI-Prefix";
				// Values not listed above fall back to the same "None" label as the None mode.
				default : return "None";
			}
		}
		#endregion
	}

	/// <summary>
	/// Combo box entry pairing a label with a scale factor; MinSIRange and MaxSIRange return the
	/// Scale of the selected entry.
	/// </summary>
	public class PrefixItem
	{
		#region Construction
		public PrefixItem(string prefixSymbol,double scale)
		{
			this.PrefixSymbol=prefixSymbol;
			this.Scale=scale;
		}
		#endregion

		#region Properties
		private string _prefixSymbol;
		public string PrefixSymbol
		{
			get
			{
				return _prefixSymbol;
			}
			set
			{
				_prefixSymbol=value;
			}
		}

		private double _scale;
		public double Scale
		{
			get
			{
				return _scale;
			}
			set
			{
				_scale=value;
			}
		}
		public override string ToString()
		{
			// The symbol already includes the base unit added in InitializeSIPrefixes, so the list
			// shows "kV" rather than "k".
			return _prefixSymbol;
		}
		#endregion
	}
}
