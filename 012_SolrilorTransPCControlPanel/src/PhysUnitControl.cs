/*
 * A Windows Forms control that shows and edits the linear physical scaling (factor, constant and
 * unit) shared by the currently selected inputs, along with the physical range that results from
 * each input's voltage range and offset. ReloadValues and ReloadVirtualValues fill nullable
 * fields, from live inputs or from setting-file objects. UpdateControls then copies those fields
 * into the text boxes, the unit combo box and the range label. User edits go the other way: the
 * Validate methods, SetFCU and the scale buttons write back to every input through the base-class
 * SetAllInputsParameter helpers. SetNewInputs has to run first, because it attaches the system
 * events that trigger ReloadValues on later configuration or error changes.
 */
using System;

using System.Collections.Generic;


using System.Windows.Forms;



using Solrilor.TransPC.Devices.Api2;

using System.Globalization;



namespace Solrilor.TransPC.ControlPanel

{
    public partial class PhysUnitControl : MultipleInputControlBase

    {

        public PhysUnitControl()
        {

            InitializeComponent();

        }



        #region Member Variables - Temporary containers for devices status & parameters

        #region Reload values

        /// <summary>
        /// Reads factor, constant, unit, range, offset and the multiplier flag from all inputs,
        /// then derives the two volt/phys reference points and the constant warning. The early
        /// return happens before inputs[0] is touched, so an invalid selection never reaches the
        /// indexing below.
        /// </summary>
        private void ReloadValues()
        {

            if (!AllInputsAndDevicesOk)
            {
                DisableControls();
                return;
            }


            factor = GetAllInputsParameter<double>(delegate(Input input) { return input.AmplifierSettings.PhysFactor; });

            constant = GetAllInputsParameter<double>(delegate(Input input) { return input.AmplifierSettings.PhysConstant; });

            // A null unit becomes an empty string so that comboBoxUnit.Text and the range label
            // get a string.
            unit = GetAllInputsParameterC<string>(delegate(Input input) { return input.GetAttribute("ChPhysUnitExt"); }) ?? String.Empty;


            range = GetAllInputsParameter<double>(delegate(Input input) { return input.AmplifierSettings.RangeVolt; });

            offset = GetAllInputsParameter<double>(delegate(Input input) { return input.AmplifierSettings.OffsetPercent; });

            inputMultiplier = GetAllInputsParameter<bool>(delegate(Input input) { return input.TriggerSettings.InputMultiplier; });



            // Each input is paired with the input two positions away: indices 0, 1, 4 and 5 pair
            // upward, any other index pairs downward (for example 1 with 3, and 6 with 4). For the
            // upper input of a pair, the multiplier flag comes from its partner and replaces the
            // value read above.
            int index = inputs[0].InputIndex;

            InputCollection allInputCollet = inputs[0].Board.Inputs;



            Input secondInput = null;

            if ((index == 0) || (index == 1) || (index == 4) || (index == 5))

                secondInput = allInputCollet[index + 2];

            else
            {

                secondInput = allInputCollet[index - 2];

                inputMultiplier = secondInput.TriggerSettings.InputMultiplier;

            }

            // The warning shows only when the multiplier flag is true and either input of the pair
            // has a nonzero physical constant. A null flag counts as off.
            if (inputMultiplier == true)
            {

                if ((inputs[0].AmplifierSettings.PhysConstant != 0) || (secondInput.AmplifierSettings.PhysConstant != 0))

                    ConstantZeroWarning.Visible = true;

                else

                    ConstantZeroWarning.Visible = false;

            }

            else
                ConstantZeroWarning.Visible = false;



            // voltA is the bottom of the voltage window, which the offset shifts by a percentage
            // of the range. For example, range 10 and offset 50 give voltA = -5 and voltB = 5.
            if (offset.HasValue && range.HasValue)
            {

                voltA = -offset.Value / 100 * range.Value;

                voltB = voltA.Value + range.Value;

                CalculatePhysAB();

            }

            else
            {

                // Without range and offset, only the zero-volt point is known. It maps to the
                // constant, or to 0 when the constant is unknown too.
                voltA = 0;

                physA = constant ?? 0;

                physB = voltB = null;

            }


            UpdateControls();

        }


        /// <summary>
        /// Maps both voltage points through phys = volt * factor + constant. For example, factor 2,
        /// constant 1 and voltA -5 give physA -9. If factor or constant is null, physA and physB
        /// keep their previous values.
        /// </summary>
        private void CalculatePhysAB()
        {

            if (factor.HasValue && constant.HasValue)
            {

                if (voltA.HasValue)

                    physA = voltA.Value * factor.Value + constant.Value;

                else

                    physA = null;


                if (voltB.HasValue)

                    physB = voltB.Value * factor.Value + constant.Value;

                else

                    physB = null;

            }

        }

        #endregion



        #region Reload virtual values

        /// <summary>
        /// Fills the same fields from setting-file objects instead of live inputs. The multiplier
        /// flag, the warning and the reference points are left as they are.
        /// </summary>
        public void ReloadVirtualValues(Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Device device, Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Board board, Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Input input)
        {

            var parameters = input.Parameters;

            factor = ControlPanel.GetParameterValue(parameters, "PhysFactor");

            constant = ControlPanel.GetParameterValue(parameters, "PhysConstant");

            unit = ControlPanel.GetAttribute(device, board, input, "ChPhysUnitExt") ?? "";


            range = ControlPanel.GetParameterValue(parameters, "Range");

            offset = ControlPanel.GetParameterValue(parameters, "Offset");



            UpdateControls();
        }

        #endregion

        #endregion



        #region Event Handler - Event handler for system changes/errors



        private void TransPCSystem_Changed(object sender, EventArgs e)
        {

            ReloadValues();

        }

        #endregion



        /// <summary>
        /// Detaches the handlers from the previous system before switching, so events from an old
        /// system no longer reload this control and handlers are never attached twice.
        /// </summary>
        protected override void SetNewInputs(TransPCSystem newSystem, IList<Input> newInputs, List<MarkerInput> newMarkerInputs)
        {

            if (system != null)
            {

                system.ConfigurationChanged -= TransPCSystem_Changed;

                system.ErrorStatusChanged -= TransPCSystem_Changed;

                system = null;

            }

            system = newSystem;

            inputs = newInputs;



            if (system != null)
            {

                // The system is taken from the first input, so a non-null newSystem requires
                // newInputs to contain at least one element.
                system = inputs[0].TransPCSystem;

                system.ConfigurationChanged += TransPCSystem_Changed;

                system.ErrorStatusChanged += TransPCSystem_Changed;

            }

            ReloadValues();

        }



        /// <summary>
        /// Clears and disables the controls but leaves the cached fields unchanged.
        /// </summary>
        private void DisableControls()
        {

            textBoxPhysFact.Enabled = false;

            textBoxPhysFact.Text = "";



            textBoxPhysConst.Enabled = false;

            textBoxPhysConst.Text = "";



            comboBoxUnit.Enabled = false;

            comboBoxUnit.Text = "";



            labelRange.Text = "";



            buttonScale1to1.Enabled = false;

            buttonScale10to1.Enabled = false;

            buttonScalDesigner.Enabled = false;

        }


        /// <summary>
        /// Toggles the editable controls without touching their text or the range label.
        /// </summary>
        public void SetEnabled(bool IsEnabled)
        {
            textBoxPhysFact.Enabled = IsEnabled;

            textBoxPhysConst.Enabled = IsEnabled;

            comboBoxUnit.Enabled = IsEnabled;

            buttonScale1to1.Enabled = IsEnabled;

            buttonScale10to1.Enabled = IsEnabled;

            buttonScalDesigner.Enabled = IsEnabled;
        }



        #region Update Controls

        /// <summary>
        /// Raised while UpdateControls writes to the controls. It is a counter restored in a
        /// finally block, so nesting and exceptions leave it balanced.
        /// </summary>
        int ignoreChangeEvents = 0;



        /// <summary>
        /// Format "g7" shows at most seven significant digits, so 0.123456789 appears as 0.1234568.
        /// Null values show as empty text.
        /// </summary>
        protected override void UpdateControls()
        {
            ignoreChangeEvents++;

            try
            {

                textBoxPhysFact.Enabled = true;

                textBoxPhysFact.Text = (factor != null) ? factor.Value.ToString("g7") : string.Empty;



                textBoxPhysConst.Enabled = true;

                textBoxPhysConst.Text = (constant != null) ? constant.Value.ToString("g7") : string.Empty;



                comboBoxUnit.Enabled = true;

                comboBoxUnit.Text = unit;

                // Makes sure the displayed unit also appears in the drop-down list.
                AddPhysicalUnit();



                buttonScale1to1.Enabled = true;

                buttonScale10to1.Enabled = true;

                buttonScalDesigner.Enabled = true;



                // Recomputes the physical range from the fields directly, with the same formula as
                // ReloadValues. For example, range 10, offset 0, factor 2 and constant 1 give b =
                // 1 and e = 21, displayed as "1 .. 21" followed by the unit.
                if ((range != null) && (offset != null) && factor.HasValue && constant.HasValue)
                {

                    double b = -offset.Value / 100 * range.Value;

                    double e = b + range.Value;



                    b = b * factor.Value + constant.Value;

                    e = e * factor.Value + constant.Value;



                    labelRange.Text = string.Format("{0} .. {1} {2}", b, e, unit);

                }

                else

                    labelRange.Text = "";

            }

            finally

            {

                ignoreChangeEvents--;

            }

        }

        #endregion



        #region StringToDouble() - Validate With Localization

        /// <summary>
        /// Parses trimmed text with the current culture. NumberStyles.Float accepts a sign, a
        /// decimal separator and an exponent but no thousands separator, so "1.000,5" fails under a
        /// German culture while "1,5e3" gives 1500. On failure it returns null instead of throwing.
        /// </summary>
        private Nullable<double> StringToDouble(string str)
        {

            str = str.Trim();

            double x;



            bool ok = Double.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out x);



            if (ok)

                return x;



            return null;

        }

        #endregion



        #region SetFCU() - Sets Factor Constant Unit

        /// <summary>
        /// Writes factor, constant and unit to each input in one SetAllInputsParameter call. The
        /// delegate reads the values back after setting them, so the struct reports what the input
        /// actually holds. When the helper fills oldvalue, the three fields are taken from it
        /// before the controls refresh.
        /// </summary>
        private void SetFCU(double factor, double constant, string unit)
        {

            FactorConstantUnit? oldvalue = null;



            SetAllInputsParameter<FactorConstantUnit>(ref oldvalue, new FactorConstantUnit()

                {

                    Factor = factor,

                    Constant = constant,

                    Unit = unit

                },

                delegate(Input input, FactorConstantUnit newValue)
                {

                    input.AmplifierSettings.PhysFactor = newValue.Factor;

                    input.AmplifierSettings.PhysConstant = newValue.Constant;

                    input.SetAttribute("ChPhysUnitExt", newValue.Unit);



                    return new FactorConstantUnit()

                    {

                        Factor = input.AmplifierSettings.PhysFactor,

                        Constant = input.AmplifierSettings.PhysConstant,

                        Unit = input.GetAttribute("ChPhysUnitExt")

                    };

                }

            );



            if (oldvalue != null)
            {

                this.factor = oldvalue.Value.Factor;

                this.constant = oldvalue.Value.Constant;

                this.unit = oldvalue.Value.Unit;

            }



            UpdateControls();

        }

        #endregion





        #region Member Variables

        private Nullable<double> factor;

        private Nullable<double> constant;

        private string unit;

        private Nullable<double> range;

        private Nullable<double> offset;



        /// <summary>
        /// Attribute names for the two stored reference points. Indices 0 and 1 hold voltages, 2
        /// and 3 the matching physical values, and Get/SetReferencePoints rely on this order.
        /// </summary>
        private string[] referenceAttr =

            {

                "refVolt1",

                "refVolt2",

                "refPhys1",

                "refPhys2"

            };


        /// <summary>
        /// voltA/physA and voltB/physB are the two points of the scaling line, used by the
        /// reference-point attributes.
        /// </summary>
        private Nullable<bool> inputMultiplier;

        private Nullable<double> voltA;

        private Nullable<double> voltB;

        private Nullable<double> physA;

        private Nullable<double> physB;

        #endregion



        #region GetReferencePoints();

        /// <summary>
        /// Takes the first input whose four reference attributes all exist and parse. If none
        /// qualifies, the four fields keep their current values.
        /// </summary>
        private void GetReferencePoints(IEnumerable<Input> inputs)
        {

            // take the first input with a complete set of reference points



            foreach (var input in inputs)
            {

                var vOne = GetAttributeDoubleValue(input, referenceAttr[0]);

                var vTwo = GetAttributeDoubleValue(input, referenceAttr[1]);

                var pOne = GetAttributeDoubleValue(input, referenceAttr[2]);

                var pTwo = GetAttributeDoubleValue(input, referenceAttr[3]);



                if (vOne.HasValue && vTwo.HasValue && pOne.HasValue && pTwo.HasValue)
                {

                    voltA = vOne;

                    voltB = vTwo;

                    physA = pOne;

                    physB = pTwo;

                    break;

                }

            }

        }

        #endregion



        #region SetReferencePoints();

        /// <summary>
        /// Stores the current four field values as text on each input. An input that throws
        /// TransPCException is skipped, and the remaining inputs are still written.
        /// </summary>
        private void SetReferencePoints(IEnumerable<Input> inputs)
        {

            // always set new reference point... 



            foreach (var input in inputs)
            {

                try

                {

                    input.SetAttribute(referenceAttr[0], voltA.ToString());

                    input.SetAttribute(referenceAttr[1], voltB.ToString());

                    input.SetAttribute(referenceAttr[2], physA.ToString());

                    input.SetAttribute(referenceAttr[3], physB.ToString());

                }

                catch (TransPCException)

                {

                    continue;

                }

            }

        }



        /// <summary>
        /// Returns null both when the attribute is missing (TransPCException) and when its text
        /// does not parse as a double in the current culture.
        /// </summary>
        private Nullable<double> GetAttributeDoubleValue(Input input, string name)
        {

            try
            {

                var value = input.GetAttribute(name);



                double dValue;

                bool ok = Double.TryParse(value, out dValue);



                if (ok)

                    return dValue;

            }

            catch (TransPCException)
            {

                // Attribute not found 

                return null;

            }



            return null;

        }

        #endregion



        #region Value Validation

        /// <summary>
        /// Valid text is written to all inputs and the factor field is updated through the ref
        /// argument. Invalid text is discarded by redisplaying the stored values.
        /// </summary>
        private void ValidateFactor()
        {

            var newValue = StringToDouble(textBoxPhysFact.Text);



            if (newValue.HasValue)
            {

                SetAllInputsParameter(ref factor, newValue.Value, delegate(Input input, double newVal)
                {

                    input.AmplifierSettings.PhysFactor = newVal;

                    return input.AmplifierSettings.PhysFactor;

                });

            }

            else

                UpdateControls();

        }



        private void ValidateConst()
        {

            var newValue = StringToDouble(textBoxPhysConst.Text);



            if (newValue.HasValue)
            {

                SetAllInputsParameter(ref constant, newValue.Value, delegate(Input input, double newVal)
                {

                    input.AmplifierSettings.PhysConstant = newVal;

                    return input.AmplifierSettings.PhysConstant;

                });



                // After a constant change, the current reference points are written to every
                // input.
                SetReferencePoints(inputs);

            }

            else
                UpdateControls();

        }



        /// <summary>
        /// An empty unit is rejected, and the stored unit is shown again.
        /// </summary>
        private void ValidateUnit()
        {

            var newValue = comboBoxUnit.Text;



            if (!string.IsNullOrEmpty(newValue))
            {

                SetAllInputsParameterC(ref unit, newValue, delegate(Input input, string newVal)
                {

                    input.SetAttribute("ChPhysUnitExt", newVal);

                    return input.GetAttribute("ChPhysUnitExt");

                });

            }

            else
                UpdateControls();

        }

        #endregion



        #region Control Event Handlers

        private void textBoxPhysFact_Leave(object sender, EventArgs e)
        {

            ValidateFactor();

        }



        /// <summary>
        /// Enter commits the value. Setting Handled stops the text box from processing the carriage
        /// return character further.
        /// </summary>
        private void textBoxPhysFact_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (e.KeyChar == '\r')
            {

                ValidateFactor();

                e.Handled = true;

            }

        }



        private void textBoxPhysConst_Leave(object sender, EventArgs e)
        {

            ValidateConst();

        }



        private void textBoxPhysConst_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (e.KeyChar == '\r')
            {

                ValidateConst();

                e.Handled = true;

            }

        }



        /// <summary>
        /// Leaving the combo box commits the unit and adds typed text to the list.
        /// </summary>
        private void comboBoxUnit_Leave(object sender, EventArgs e)
        {

            ValidateUnit();

            AddPhysicalUnit();

        }



        private void comboBoxUnit_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (e.KeyChar == '\r')
            {

                ValidateUnit();

                e.Handled = true;

            }

        }



        /// <summary>
        /// Picking an entry from the list commits it at once, without waiting for Enter or leaving
        /// the control.
        /// </summary>
        private void comboBoxUnit_SelectedIndexChanged(object sender, EventArgs e)
        {

            ValidateUnit();

        }



        /// <summary>
        /// Resets to factor 1 and constant 0, keeping the unit text currently shown.
        /// </summary>
        private void buttonScale1to1_Click(object sender, EventArgs e)
        {

            SetFCU(1, 0, comboBoxUnit.Text);

        }



        private void buttonScale10to1_Click(object sender, EventArgs e)
        {

            SetFCU(10, 0, comboBoxUnit.Text);

        }



        /// <summary>
        /// Passes the current unit list and scaling to the dialog. On OK it applies the dialog's
        /// factor, constant and unit, and replaces the drop-down list with the dialog's units. The
        /// using block disposes the dialog in either case.
        /// </summary>
        private void buttonScalDesigner_Click(object sender, EventArgs e)
        {

            using (ScaleDesignerForm designer = new ScaleDesignerForm())
            {

                string[] units = new string[comboBoxUnit.Items.Count];

                for (int i = 0; i < comboBoxUnit.Items.Count; i++)

                    units[i] = comboBoxUnit.Items[i].ToString();



                designer.LoadUnitsIntoComboboxList(units);

                designer.Init(factor, constant, unit, range, offset, Inputs);



                if (designer.ShowDialog(this) == DialogResult.OK)
                {

                    SetFCU(designer.Factor, designer.Constant, designer.Unit);

                    comboBoxUnit.Items.Clear();

                    comboBoxUnit.Items.AddRange(designer.Units);

                }

            }

        }



        /// <summary>
        /// KeyDown comes before KeyPress, so Enter first adds the typed unit to the list and then
        /// comboBoxUnit_KeyPress commits it.
        /// </summary>
        private void comboBoxUnit_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.KeyCode == Keys.Return)

                AddPhysicalUnit();

        }

        #endregion



        #region AddPhysicalUnit()

        /// <summary>
        /// Appends the combo box text to its list unless an identical entry exists. The comparison
        /// is exact and case-sensitive, and the loop casts every item to string.
        /// </summary>
        private void AddPhysicalUnit()
        {

            bool found = false;



            if (!string.IsNullOrEmpty(comboBoxUnit.Text))
            {

                string text = comboBoxUnit.Text.ToString();



                foreach (string item in comboBoxUnit.Items)
                {

                    if (text.Equals(item))

                        found = true;

                }



                if (!found)

                    comboBoxUnit.Items.Add(text);

            }

        }

        #endregion



        /// <summary>
        /// Carries the three scaling values together through the single SetAllInputsParameter call
        /// in SetFCU.
        /// </summary>
        private struct FactorConstantUnit
        {

            public double Factor;

            public double Constant;

            public string Unit;

        }

    }

}
