/*
 * A frequency control for sync output whose choices are two user entries followed by a fixed table
 * of rates. The user entries are mapped to the values 1.0 and 2.0. TextValidation, SetEditValue
 * and GetValue translate between those entry names and values, so the base control's parsing and
 * stepping can work on plain numbers. Stepping goes through GetUpDownValue, which moves by
 * position in the item list rather than by a numeric increment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.TransPC.ControlPanel
{
    public class FrequencyControlSyncOut : FrequencyControl
    {
        /// <summary>
        /// This is a mixed list: strings for the two user entries and doubles for the rates.
        /// GetValue accepts only these two types.
        /// </summary>
        List<Object> _sampleRates = new List<object>{"User1","User2", 10.0,16.0,20.0,33.33,40.0,50.0,66.67,80.0,100.0,160.0,200.0,333.33,400.0,500.0,666.67,
            800.0,1000.0,1600.0,2000.0,3333.33,4000.0,5000.0,6666.67,8000.0,10000.0,16000.0,20000.0,33333.33,40000.0,50000.0,
            66666.67,80000.0,100000.0,160000.0,200000.0,333333.33,400000.0,500000.0,666666.67,800000.0,1000000.0,1600000.0,2000000.0,3333333.33,
            4000000.0,5000000.0,6666666.67,8000000.0,10000000.0};

        public FrequencyControlSyncOut()
        {
            OwnSampleRateList = true;
            UpdateUpDownEdit(_sampleRates);
            // List.Reverse works in place. UpdateUpDownEdit is therefore handed the list in
            // ascending order, while SampleRateList and the SampleRates property see it in
            // descending order.
            _sampleRates.Reverse();
            SampleRateList.AddRange(_sampleRates);
        }

        public List<Object> SampleRates { get { return _sampleRates; } }

        protected override void TextValidation(string text)
        {
            // While a user entry is selected, the typed text is replaced by "1 Hz" or "2 Hz". The
            // base validation then parses that value instead of the entry name.
            if (UpDownEdit.SelectedItem != null && UpDownEdit.SelectedItem.ToString().Equals("User1"))
                base.TextValidation("1 Hz");
            else if (UpDownEdit.SelectedItem != null && UpDownEdit.SelectedItem.ToString().Equals("User2"))
                base.TextValidation("2 Hz");
            else
                base.TextValidation(text);
        }

        protected override void SetEditValue(double newEditValue, bool alwaysUpdate, bool byUser)
        {
            if (EditValue == newEditValue && !alwaysUpdate)
                return;

            editValue = newEditValue;

            // Values other than 1.0 and 2.0 are handed to UpdateUpDownEdit and the method returns.
            // UpdateLabel and OnEditValueChanged below therefore run here only for 1.0 and 2.0.
            if ((editValue != 1.0) && (editValue != 2.0))
            {
                UpdateUpDownEdit();
                return;
            }
            else
            {
                editValue = newEditValue;
                if (editValue == 1.0)
                    UpDownEdit.Text = _sampleRates[0].ToString();
                else if (editValue == 2.0)
                    UpDownEdit.Text = _sampleRates[1].ToString();
            }
            UpdateLabel();
            OnEditValueChanged();
        }

        protected override double GetUpDownValue(int sign)
        {
            int ip = UpDownEdit.SelectedIndex;
            // Sign 1 moves one position toward index 0; any other sign moves one position toward
            // the end; both are clamped. With index 5, sign 1 gives item 4 and sign -1 gives item
            // 6. With no selection (index -1), both directions give item 0.
            if (sign == 1)
            {
                if ((ip - 1) > 0)
                    return GetValue(UpDownEdit.Items[ip - 1]);
                else
                    return GetValue(UpDownEdit.Items[0]);
            }
            if ((ip + 1) < UpDownEdit.Items.Count)
                return GetValue(UpDownEdit.Items[ip + 1]);
            else
                return GetValue(UpDownEdit.Items[UpDownEdit.Items.Count - 1]);
        }

        double GetValue(Object item)
        {
            if (item is double)
                return (double)item;
            else if (item is string)
            {
                string s = item.ToString();
                double value;
                FrequencyEditUnit unit;
                // Numeric parsing is tried first, so only strings it rejects are checked against
                // the user entry names. Any other string, or any item that is neither string nor
                // double, throws.
                bool hasNumeric = StringToValueAndUnit(s, out value, out unit);
                if (hasNumeric)
                    return value;
                else if (s.Equals("User1"))
                {
                    UpDownEdit.Text = "User1";
                    return 1.0;
                }
                else if (s.Equals("User2"))
                {
                    UpDownEdit.Text = "User2";
                    return 2.0;
                }
                else
                    throw new Exception("This type of string is not supported by the FrequencyControlExtended");
            }
            else
                throw new Exception("This type of item is not supported by the FrequencyControlExtended");
        }
    }
}
