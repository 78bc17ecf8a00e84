/*
 * Shows the editable values of an AbstractSequence as rows of a three-column table holding a
 * label, a constraint control and a tick or cross icon, and tracks which values currently
 * validate. Assigning Sequence rebuilds the table and validates it. Each control's ValueChanged
 * runs ValidateAllConstraints again, which swaps an icon only when its state flips.
 * WriteValidValuesBack then copies the values that pass validation into the sequence. With
 * RenderPerParameter every rendered argument gets its own row; otherwise the sequence's own
 * constraint fills a single row. _renderedControls lists the constraints in row order and is
 * shared by rendering, validation, write-back and disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Solrilor;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class ConstraintRendererControl : UserControl
    {
        private AbstractSequence _sequence;
        /// <summary>
        /// Becomes true once any created control reports SetPreferredWidth and stays true for later
        /// rebuilds; it gates the width set during rendering and in SetToPreferredWidth.
        /// </summary>
        private bool _setPreferredWidth;
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;

        public ConstraintRendererControl()
        {
            InitializeComponent();
        }

        public AbstractSequence Sequence
        {
            get
            {
                return _sequence;
            }
            set
            {
                // A null value only clears the field; the rows already shown and ShowStatusBar
                // keep their current state.
                this._sequence = value;
                if (_sequence != null)
                {
                    ShowStatusBar = _sequence.ShowStatusBar;
                    RenderSequenceParameters();
                }
            }
        }

        [DefaultValue(false)]
        public bool ShowStatusBar { get; set; }

        private void textbox_TextChanged(object sender, EventArgs e)
        {
            ValidateAllConstraints();
        }

        protected override void Dispose(bool disposing)
        {
            // Each constraint's control is unhooked before it is disposed, so no late ValueChanged
            // reaches this control's handler.
            if (disposing)
            {
                foreach (var item in _renderedControls)
                {
                    Constraint constraint = item.Item2;
                    constraint.Control.ValueChanged -= constraintControl_ValueChanged;
                    constraint.DisposeControl();
                }
                _renderedControls.Clear();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void RenderSequenceParameters()
        {
            // Clearing the list and the table together makes row numbers restart at zero and stay
            // equal to list indices.
            _renderedControls.Clear();

            tableLayoutPanel1.Controls.Clear();
            tableLayoutPanel1.RowCount = 0;
            if (Sequence != null)
            {
                int paramCount = 0;
                // Counts every parameter, including those with RenderArgument false. The rendered
                // ones fill the top rows, so with four parameters of which one is hidden, rows 0
                // to 2 are used and row 3 stays empty.
                tableLayoutPanel1.RowCount = this.Sequence.Parameters.Keys.Count;
                
                if (Sequence.RenderPerParameter)
                {
                    tableLayoutPanel1.RowStyles.Clear();
                    
                    for (int i = 0; i < tableLayoutPanel1.RowCount; i++)
                    {
                        // Every row sizes to its content, so rows never clip their controls.
                        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    }

                    int maxWidth = 0;
                    int height = 0;

                    foreach (string key in Sequence.Parameters.Keys)
                    {
                        var arg = Sequence.Parameters[key];

                        if (arg.RenderArgument)
                        {
                            Constraint constraint = arg.Constraint;

                            // Column 0 is handed to the constraint here, while the control itself
                            // is placed further down by columnSpan.
                            Constraints.IConstraintControl constraintControl = CreateConstraintControl(Sequence, constraint, arg.Value, tableLayoutPanel1, paramCount, 0);

                            if (maxWidth < constraintControl.Width)
                                maxWidth = constraintControl.Width;
                            height += constraintControl.Height;

                            // columnSpan really holds the column index. It is 1 when the control
                            // sits beside a label; for a BoolConstraint the control shows the
                            // label text itself. It is 0 when there is no label, and the control
                            // is then widened over columns 0 and 1.
                            int columnSpan = 1;
                            if (constraint is BoolConstraint)
                            {
                                constraintControl.LabelText = arg.LabelText;
                            }
                            else if (constraintControl.ShowLabel)
                            {
                                Label l = new Label();
                                l.AutoSize = true;
                                l.Anchor = AnchorStyles.Left;
                                l.Text = arg.LabelText;

                                tableLayoutPanel1.Controls.Add(l, 0, paramCount);
                            }
                            else
                            {
                                columnSpan = 0;
                            }

                            tableLayoutPanel1.Controls.Add((Control)(object)constraintControl, columnSpan, paramCount);

                            if (columnSpan == 0)
                                tableLayoutPanel1.SetColumnSpan((Control)(object)constraintControl, 2);

                            // The icon always starts as a tick; the ValidateAllConstraints call
                            // after the loop turns it into a cross wherever the value fails.
                            if (arg.Validate)
                            {
                                tableLayoutPanel1.Controls.Add(GetPictureBox(true), 2, paramCount);
                            }

                            // WriteValidValuesBack uses this name as the key into
                            // Sequence.Parameters, so it must equal the parameter's key.
                            _renderedControls.Add(new Tuple<string, Constraint>(constraint.Name, constraint));
                            paramCount++;
                        }
                    }

                    if (_setPreferredWidth)
                        tableLayoutPanel1.Width = maxWidth;

                    tableLayoutPanel1.Height = height;
                }
                else
                {
                    // In whole-sequence mode row 0 holds the control in column 1 and its icon in
                    // column 2. The Sequence passed as value is ignored, because
                    // CreateConstraintControl takes the value from SendDataToConstraintControl.
                    Constraints.IConstraintControl control = CreateConstraintControl(this.Sequence, Sequence.Constraint, Sequence, tableLayoutPanel1, paramCount, 1);
                    tableLayoutPanel1.Controls.Add((Control)(object)control, 1, paramCount);
                    tableLayoutPanel1.Controls.Add(GetPictureBox(true), 2, paramCount);
                    _renderedControls.Add(new Tuple<string, Constraint>(Sequence.Constraint.Name, Sequence.Constraint));
                }

                this.ValidateAllConstraints();
            }
        }

        private Constraints.IConstraintControl CreateConstraintControl(AbstractSequence sequence, Constraint constraint, object value, TableLayoutPanel table, int rowIdx, int colIdx)
        {
            // Validation, write-back and disposal later reach this control through
            // constraint.Control, not through the returned reference.
            Constraints.IConstraintControl control = constraint.CreateControl(table, rowIdx, colIdx);
            control.MpcExternals = this.MpcExternals;

            // The compound OR means one control asking for preferred width is enough to switch it
            // on.
            _setPreferredWidth |= control.SetPreferredWidth;

            if (!sequence.RenderPerParameter)
            {
                control.Value = sequence.SendDataToConstraintControl();
            }
            else
            {
                control.Value = value;
            }

            // Hooked for every created control; Dispose removes the handler again.
            control.ValueChanged += new EventHandler(constraintControl_ValueChanged);

            return control;
        }

        void constraintControl_ValueChanged(object sender, EventArgs e)
        {
            // Values can change while no sequence is assigned, and validation needs one.
            if (_sequence != null)
                this.ValidateAllConstraints();
        }

        private PictureBox GetPictureBox(bool valid)
        {
            PictureBox pb = new PictureBox();

            pb.Anchor = AnchorStyles.Left;
            pb.AutoSize = true;

            if (valid)
                pb.Image = Resource.Tick_16x16;
            else
                pb.Image = Resource.Cross_16x16;
            // Tag records the validity, so ValidateAllConstraints can compare states without
            // inspecting the image.
            pb.Tag = valid;
            
            return pb;
        }

        /// <summary>
        /// Item1 is the constraint name and Item2 the constraint; the list index equals the table
        /// row.
        /// </summary>
        private List<Tuple<string, Constraint>> _renderedControls = new List<Tuple<string, Constraint>>();

        /// <summary>
        /// Expects Sequence to be assigned and the table built by RenderSequenceParameters, because
        /// it looks up the icons by row in column 2.
        /// </summary>
        public void ValidateAllConstraints()
        {
            int paramCount = 0;
            if (Sequence.RenderPerParameter)
            {
                foreach (string key in Sequence.Parameters.Keys)
                {
                    var arg = Sequence.Parameters[key];
                    Constraint constraint = arg.Constraint;

                    // The count of rendered parameters before this one doubles as the table row
                    // and the _renderedControls index.
                    if (arg.RenderArgument && paramCount < _renderedControls.Count)
                    {
                        // With arguments A, B (hidden) and C, A uses row 0 and index 0, B is
                        // skipped, and C uses row 1 and index 1.
                        Tuple<string, Constraint> renderedItem = _renderedControls[paramCount];

                        if (arg.Validate)
                        {
                            // The value is checked in its string form, together with the
                            // argument's IsOptional flag.
                            bool valid = constraint.Validate(renderedItem.Item2.Control.Value.ToString(), arg.IsOptional);

                            var picturebox = tableLayoutPanel1.GetControlFromPosition(2, paramCount) as PictureBox;

                            // A picture box is removed and re-added only when validity flips, not
                            // on every value change.
                            if ((bool)picturebox.Tag != valid)
                            {
                                tableLayoutPanel1.Controls.Remove(picturebox);
                                tableLayoutPanel1.Controls.Add(GetPictureBox(valid), 2, paramCount);
                            }
                        }
                    }
                    // Only rendered arguments advance the counter, so hidden ones do not shift
                    // later rows.
                    if (arg.RenderArgument)
                        paramCount++;
                }
            }
            else
            {
                // Whole-sequence mode uses the first rendered item and row 0, and validates the
                // control's value as an AbstractSequence with optional set to false.
                Tuple<string, Constraint> renderedItem = _renderedControls[0];
                AbstractSequence control = renderedItem.Item2.Control.Value as AbstractSequence;
                bool valid = renderedItem.Item2.Validate(control, false);

                var picturebox = tableLayoutPanel1.GetControlFromPosition(2, paramCount) as PictureBox;

                if ((bool)picturebox.Tag != valid)
                {
                    tableLayoutPanel1.Controls.Remove(picturebox);
                    tableLayoutPanel1.Controls.Add(GetPictureBox(valid), 2, paramCount);
                }
            }
        }

        /// <summary>
        /// Invalid values leave the sequence unchanged. AfterParametersChanged runs once at the
        /// end, whether or not anything was written.
        /// </summary>
        public void WriteValidValuesBack()
        {
            foreach (var pair in _renderedControls)
            {
                Constraint constraint = pair.Item2;

                if (Sequence.RenderPerParameter)
                {
                    var arg = Sequence.Parameters[pair.Item1];
                    if (constraint.Validate(constraint.Control.Value.ToString(), arg.IsOptional))
                    {
                        // The control's value is wrapped in a new SequenceArgument and stored
                        // under the constraint name.
                        Sequence.SetParameter(pair.Item1, new SequenceArgument(constraint.Control.Value));
                    }
                }
                else
                {
                    if (constraint.Validate(constraint.Control.Value, false))
                    {
                        Sequence.ReceiveDataFromConstraintControl(constraint.Control.Value);
                    }
                }
            }

            Sequence.AfterParametersChanged();
        }

        internal Size GetPreferredTableSize()
        {
            return tableLayoutPanel1.PreferredSize;
        }

        internal void SetToPreferredHeight()
        {
            this.Height = tableLayoutPanel1.PreferredSize.Height;
        }

        internal void SetToPreferredWidth()
        {
            // Applies only when some control asked for preferred width; otherwise the width set
            // from outside stays.
            if (_setPreferredWidth)
                this.Width = tableLayoutPanel1.PreferredSize.Width;
        }

        /// <summary>
        /// Copied into each control when it is created, so it must be set before Sequence for the
        /// controls to receive it.
        /// </summary>
        public IMfcExternals MpcExternals { get; set; }

        /// <summary>
        /// Columns 0 (labels) and 2 (icons) size to their content, while column 1 takes all the
        /// remaining width. The table fills the control and grows or shrinks with its rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(286, 29);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // ConstraintRendererControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ConstraintRendererControl";
            this.Size = new Size(286, 29);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
