/*
 * Describes an argument chosen from a list of items. The list is not stored but fetched through
 * FetchItemsFunc, which CreateControl hands to a new ComboBoxConstraintControl to fill its combo
 * box. Every Validate overload accepts any input, and the parsed result is the string itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    public class ComboBoxConstraint : Constraint
    {
        private IConstraintControl _control;

        public ComboBoxConstraint(string name, Func<List<object>> fetchItemsFunc)
            : base(name)
        {
            FetchItemsFunc = fetchItemsFunc;
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        /// <summary>
        /// Can be replaced after construction; a control already built keeps the delegate it was
        /// given.
        /// </summary>
        public Func<List<object>> FetchItemsFunc { get; set; }

        public override IConstraintControl CreateControl(TableLayoutPanel layoutPanel, int rowIdx, int colIdx)
        {
            _control = new ComboBoxConstraintControl();
            (_control as ComboBoxConstraintControl).InitializeComboBox(FetchItemsFunc);
            return _control;
        }

        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)_control).Dispose();
            _control = null;
        }

        public override bool Validate(object data, bool isOptional)
        {
            return true;
        }

        public override bool Validate(string value, bool isOptional)
        {
            return true;
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            // No conversion happens: the stored result is the raw text, not one of the fetched
            // items.
            result = value;
            return true;
        }
    }
}
