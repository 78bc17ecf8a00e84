using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Solrilor.Controls;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class ScaleDesignerForm : Form
    {
        /// <summary>
        /// Counter that is above zero while ValuesToControls writes into the text boxes, so the
        /// TextChanged handlers skip recomputing from half-written values. A counter rather than a
        /// flag allows nested calls.
        /// </summary>
        int ignoreChangeEvents;
        double? factor;
        double? constant;
        string unit;
        private double? range;
        private double? offset;
        private double? voltA;
        private double? voltB;
        private double? physA;
        private double? physB;
        private IEnumerable<Input> inputs;
        /// <summary>
        /// The order matters: index 0 and 1 are the two voltages and index 2 and 3 the two physical
        /// values. GetReferencePoints and SetReferencePoints both rely on this order.
        /// </summary>
        private String[] referenceAttr = { "refVolt1", "refVolt2", "refPhys1", "refPhys2" };

        public ScaleDesignerForm()
        {
            InitializeComponent();
            InitImages();
            ForeColorChanged += delegate { InitImages(); };
            SystemColorsChanged += delegate { InitImages(); };
        }

        /// <summary>
        /// Gets or sets units list in the comboboxUnit
        /// </summary>
        public String[] Units
        {
            get
            {
                String[] UnList = new String[comboBoxUnit.Items.Count];
                for(int i=0; i<comboBoxUnit.Items.Count;i++)
                    UnList[i] = comboBoxUnit.Items[i].ToString();
                return UnList;
            }
            set
            {
                foreach (string unit in value)
                {
                    // "V" is kept out of the physical unit list, because voltage is the input side
                    // of the scale.
                    if (unit != "V")  // make sure V is not added to the reference units
                        comboBoxUnit.Items.Add(unit.ToString());
                }
            }
        }
        
        /// <summary>
        /// Load the given array of units into the combobox units dropdown list
        /// </summary>
        public void LoadUnitsIntoComboboxList(String[] units)
        {
            foreach (Object unit in units)
            {
                if(unit.ToString()!="V")  // make sure V is not added to the reference units
                    comboBoxUnit.Items.Add(unit.ToString());
            }
        }
        
        /// <summary>
        /// Initializes this dialog.
        /// Including in the Scale Menu dialog vs and ps scale settings.
        /// </summary>
        /// <param name="factor">Current factor or null to indicate a undefined factor.</param>
        /// <param name="constant">Current constant or null to indicate a undefined constant.</param>
        /// <param name="unit">Current physical unit or null to indicate no physical unit.</param>
        /// <param name="inputs">Inputs to read the reference points from or to write them to.</param>
        /// <param name="range">Scale voltage input range in bipolar mode.</param>
        /// <param name="offset">The offset of input voltage range in bipolar mode.</param>
        public void Init(double? factor, double? constant, string unit, double? range, double? offset, IEnumerable<Input> inputs)
        {
            ignoreChangeEvents = 0;
            this.factor = factor;
            this.constant = constant;
            this.unit = unit;
            this.range = range;
            this.offset = offset;
            this.inputs = inputs;
            
            // When range and offset are available calculate the start and end points of the scale for the given range.
            // e.g input voltage range between -10V and 10V then range = 20; offset = 0; voltA = -10 and voltB = 10; 
            // e.g input voltage range between 0V and 10V then range = 10; offset = 50; voltA = 0; voltB = 10; 
            if (offset != null && range != null)
            {
                // The voltage span is derived from range and offset in percent. For example, range
                // 20 and offset 0 give voltA = -10 and voltB = 10, and range 10 and offset 100
                // give voltA = -10 and voltB = 0.
                voltA = -offset / 100 * range;
                voltB = voltA + range;
                CalculatePhysAB();
            }
            else
            {
                // Without range and offset only point A is set, at volt = phys = constant. Point B
                // stays null, so no stored reference points are loaded below.
                physA = voltA = constant ?? 0;  // For all analog input devices except Scale menu it returns null value for range and offset. 
                physB = voltB = null;
            }
            
            // Stored reference points replace the computed ones only when all four values are
            // known.
            if (voltA != null && voltB != null && physA != null && physB != null)
            {
                GetReferencePoints(inputs);
            }
             
            // Fill the boxes first, then read the factor and constant back from them. This makes
            // the values match the rounded text and recomputes the physical points.
            ValuesToControls(null);
            FactorConstantChanged(textBoxFactor);
            FactorConstantChanged(textBoxConstant);
        }
        
        /// <summary>
        /// Gets the factor of this scale
        /// </summary>
        public double Factor { get { return factor.Value; } }

        /// <summary>
        /// Gets the constant value of this scale
        /// </summary>
        public double Constant { get { return constant.Value; } }

        /// <summary>
        /// Gets the unit of this scale
        /// </summary>
        public string Unit { get { return unit; } }

        /// <summary>
        /// Gets or sets the voltage range with which this dialog was initialized
        /// </summary>
        public double? Range 
        {
            get{
                return range;
            }
            set
            {
                range = value;
            }
        }

        /// <summary>
        /// Gets or sets the offset of voltage range with which this dialog was initialized
        /// </summary>

        public double? Offset 
        { 
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }
        
        /// <summary>
        /// Updates the images that are displayed within the dialog.
        /// </summary>
        private void InitImages()
        {
            IBitmapManipulator manipulator = new MakeTransparentWithForegroundManipulator(ForeColor, Color.Black);
            labelScaleImage.Image = ManipulatedBitmapCache.GetBitmap(Resource1.Scale, manipulator);
            labelScaleImage.Text = string.Empty;
        }
        
        /// <summary>
        /// Updates the physical values from voltage range with new factor and constant.
        /// </summary>
        private void CalculatePhysAB()
        {
            // If factor or constant is missing, the physical values keep their previous contents.
            if (factor != null && constant != null)
            {
                if (voltA != null)
                    physA = voltA.Value * factor.Value + constant.Value;
                else
                    physA = null;
                if (voltB != null)
                    physB = voltB.Value * factor.Value + constant.Value;
                else
                    physB = null;
            }
        }
        
        /// <summary>
        /// Updates factor and constant from the user specified voltage values
        /// </summary>
        private void CalculateFactorConstant()
        {
            if (voltA != null && voltB != null && physA != null && physB != null)
            {
                // Line through two points. For example, (0 V, 0) and (10 V, 100) give factor 10
                // and constant 0. Equal voltages divide by zero, which yields Infinity or NaN
                // instead of an exception. The IsFinite check then keeps OK disabled.
                factor = (physA.Value - physB.Value) / (voltA.Value - voltB.Value);
                constant = physA.Value - voltA.Value * factor;
            }
        }
        
        /// <summary>
        /// Updates a text box with the given value
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="control">Text box to be updated</param>
        private void ValueToControl(double? value, TextBox control)
        {
            // "g7" keeps 7 significant digits, so a value parsed back from the box can differ from
            // the stored one.
            control.Text = value == null ? string.Empty : value.Value.ToString("g7");
        }
        
        /// <summary>
        /// Synchronizes the content of the controls and the properties.
        /// </summary>
        /// <param name="exceptControl">Control not to be updated.</param>
        private void ValuesToControls(Control exceptControl)
        {
            // Raised before any write and lowered in finally, so an exception cannot leave change
            // events blocked.
            ignoreChangeEvents++;
            try
            {
                // The control the user is editing is not rewritten, so the text being typed and
                // the caret position are kept.
                if (exceptControl != textBoxFactor) ValueToControl(factor, textBoxFactor);
                if (exceptControl != textBoxConstant) ValueToControl(constant, textBoxConstant);
                if (exceptControl != comboBoxUnit) comboBoxUnit.Text = unit ?? string.Empty;
                if (exceptControl != textBoxVoltA) ValueToControl(voltA, textBoxVoltA);
                if (exceptControl != textBoxVoltB) ValueToControl(voltB, textBoxVoltB);
                if (exceptControl != textBoxPhysA) ValueToControl(physA, textBoxPhysA);
                if (exceptControl != textBoxPhysB) ValueToControl(physB, textBoxPhysB);
                
                UpdateLabelRange();
                // OK needs a factor, a constant and a unit, and the factor must be finite.
                buttonOk.Enabled = factor != null && constant != null && unit != null && AuxMath.IsFinite(factor.Value);
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        /// <summary>
        /// Updates the label displaying the new acceptable range of the physical values
        /// </summary>
        private void UpdateLabelRange()
        {
            if (offset != null && range != null && factor != null && constant != null && unit != null)
            {
                // Same span formula as in Init. The results are local, so the fields physA and
                // physB are left untouched.
                var startVolt = -offset / 100 * range;
                var endVolt = startVolt + range;
                var physA = startVolt * factor.Value + constant.Value;
                var physB = endVolt * factor.Value + constant.Value;
                labelPhysInputTitle.Visible = true;
                labelRange.Text = string.Format("{0:g6} .. {1:g6} {2}", physA, physB, unit);
            }
            else
            {
                labelPhysInputTitle.Visible = false;
                labelRange.Text = string.Empty;
            }
        }

        /// <summary>
        /// Gets factor/constant value that was user specified in the Factor/Constant text box
        /// </summary>
        /// <param name="control">Control of the factor/constant ( text box).</param>
        /// <returns>Factor or constant.</returns>
        private double? ValueOfControl(TextBox control)
        {
            string text = control.Text.Trim();
            double value;
            // Parses with the current culture. Empty or invalid text gives null, and that value
            // then disables OK.
            bool success = double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
            return success ? value : null;
        }
        
        /// <summary>
        /// Gets all factor and constant values from tha text boxes.
        /// </summary>
        /// <param name="control">If its not null then only strict update from this control is incicated.</param>
        private void ControlsToValues(TextBox control)
        {
            // A null control reads every box. Otherwise only the named box is read.
            if (control == null || control == textBoxFactor) factor = ValueOfControl(textBoxFactor);
            if (control == null || control == textBoxConstant) constant = ValueOfControl(textBoxConstant);
            if (control == null || control == textBoxVoltA) voltA = ValueOfControl(textBoxVoltA);
            if (control == null || control == textBoxVoltB) voltB = ValueOfControl(textBoxVoltB);
            if (control == null || control == textBoxPhysA) physA = ValueOfControl(textBoxPhysA);
            if (control == null || control == textBoxPhysB) physB = ValueOfControl(textBoxPhysB);
        }

        /// <summary>
        /// Gets the reference points at which calibration of the signal was done.
        /// e.g. voltage in the range V1 (e.g. 0V) corresponds to a device value of P1 ( e.g. -0.0003285) 
        /// and voltage in the range V2 ( e.g. 10V) corresponds to a device value of P2 ( e.g. 10.001).
        /// These points were saved as attributes for channel, single input and they are read from the reference properties.
        /// </summary>
        private void GetReferencePoints(IEnumerable<Input> inputs)
        {
            // The first input that has all four attributes supplies the points. Inputs with only
            // some of them are skipped.
            foreach (Input input in inputs)
            {
                double? tempV1 = GetAttributeDoubleValue(input, referenceAttr[0]);
                double? tempV2 = GetAttributeDoubleValue(input, referenceAttr[1]);
                double? tempP1 = GetAttributeDoubleValue(input, referenceAttr[2]);
                double? tempP2 = GetAttributeDoubleValue(input, referenceAttr[3]);
                if (tempV1 != null && tempV2 != null && tempP1 != null && tempP2 != null)
                {
                    voltA = tempV1;
                    voltB = tempV2;
                    physA = tempP1;
                    physB = tempP2;
                    return;
                }
            }
        }
 
        /// <summary>
        /// Sets the reference points at which calibration of the signal was done.
        /// The points are written as an attribute for the channel, single input.
        /// </summary>
        private void SetReferencePoints(IEnumerable<Input> inputs)
        {
            foreach (Input input in inputs)
            {
                try
                {
                    // A null nullable writes an empty string, and that string does not parse back
                    // on reading.
                    input.SetAttribute(referenceAttr[0], voltA.ToString());
                    input.SetAttribute(referenceAttr[1], voltB.ToString());
                    input.SetAttribute(referenceAttr[2], physA.ToString());
                    input.SetAttribute(referenceAttr[3], physB.ToString());
                }
                catch (TransPCException)
                {
                    // Not all inputs my support the attribute, ignore the error.
                }
            }
        }

        /// <summary>
        /// Gets input attribute as a double. Returns null if attribute is not found.
        /// </summary>
        /// <param name="input">Input to read on</param>
        /// <param name="name">Name of the property or attribute to read</param>
        /// <returns></returns>
        private Double? GetAttributeDoubleValue(Input input, string name)
        {
            try
            {
                string attribute = input.GetAttribute(name);
                double value;
                // Parses with the current culture, like the text boxes. An unparsable or missing
                // value gives null.
                bool success = double.TryParse(attribute, out value);
                if (success)
                {
                    return value;
                }
            }
            catch (TransPCException)
            {
                return null;
            }
            return null;

        }

        private void comboBoxUnit_TextChanged(object sender, EventArgs e)
        {
            unit = comboBoxUnit.Text;
            // The unit labels next to both physical boxes follow the typed unit.
            labelPa.Text = labelPb.Text = unit;
            UpdateLabelRange();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Reread every box and refresh the controls before checking buttonOk.Enabled, because
            // that refresh recomputes it.
            ControlsToValues(null);
            ValuesToControls(null); // Updates the Ok button
            // The dialog closes, and the reference points are written, only when the refreshed
            // values allow OK.
            if (buttonOk.Enabled)
            {
                SetReferencePoints(inputs);
                DialogResult = DialogResult.OK;
            }
        }

        private void FactorConstantChanged(object sender)
        {
            ControlsToValues((TextBox)sender);
            CalculatePhysAB();
            ValuesToControls((TextBox)sender);
        }

        private void textBoxFactorConstant_TextChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents == 0)
            {
                FactorConstantChanged(sender);
            }
        }

        private void textBoxFactorConstant_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Marked as handled, so the Enter key is not processed further by the text box
                // after the values are applied.
                e.Handled = true;
                FactorConstantChanged(sender);
            }
        }

        private void ABChanged(object sender)
        {
            ControlsToValues((TextBox)sender);
            CalculateFactorConstant();
            ValuesToControls((TextBox)sender);
        }

        private void textBoxAB_TextChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents == 0)
            {
                ABChanged(sender);
            }
        }


        private void textBoxAB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                ABChanged(sender);
            }
        }

        private void AddPhysicalUnit()
        {
            bool inList = false;
            if (!string.IsNullOrEmpty(comboBoxUnit.Text))
            {
                string type = comboBoxUnit.Text.ToString();
                foreach (string unit in comboBoxUnit.Items)
                {
                    // Case-sensitive match, so "mm" and "MM" are both kept as separate entries.
                    if (type.Equals(unit))
                    {
                        inList = true;
                    }
                }
                if (!inList)
                    comboBoxUnit.Items.Add(type);
            }
        }
        
        private void comboBoxUnit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                AddPhysicalUnit();
            }
        }

        private void comboBoxUnit_Leave(object sender, EventArgs e)
        {
            AddPhysicalUnit();
        }
    }
}
