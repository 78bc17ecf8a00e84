/*
 * Converts between a live Windows Forms control tree and the serializable layout description, in
 * both directions. Saving walks the tree recursively, maps each recognized control to a layout
 * type, copies geometry, anchoring, docking and auto-size settings, and wraps each child of a
 * table panel in a TableItem cell record before writing XML. Loading copies each description onto
 * an existing control, then asks the settings' CreateControl factory for each child and recurses.
 * Every control suspended during one load is collected in the static _suspendedControls list, and
 * the public loader resumes them all once the tree is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Utils.Collections;
using CheckBox = Solrilor.Devices.Layout.CheckBox;
using ComboBox = Solrilor.Devices.Layout.ComboBox;
using ExTabControl = System.Windows.Forms.TabControl;
using ExTabPage = System.Windows.Forms.TabPage;
using Label = Solrilor.Devices.Layout.Label;
using LayControl = Solrilor.Devices.Layout.Control;
using NumericUpDown = Solrilor.Devices.Layout.NumericUpDown;
using RadioButton = Solrilor.Devices.Layout.RadioButton;
using TabControl = Solrilor.Devices.Layout.TabControl;
using TabPage = Solrilor.Devices.Layout.TabPage;
using TextBox = Solrilor.Devices.Layout.TextBox;
using WinFormsControl = System.Windows.Forms.Control;
using ExCheckBox = System.Windows.Forms.CheckBox;
using ExComboBox = System.Windows.Forms.ComboBox;
using ExGroupBox = System.Windows.Forms.GroupBox;
using ExLabel = System.Windows.Forms.Label;
using ExNumericUpDown = System.Windows.Forms.NumericUpDown;
using ExRadioButton = System.Windows.Forms.RadioButton;
using ExTextBox = System.Windows.Forms.TextBox;
using ExTableLayoutPanel = System.Windows.Forms.TableLayoutPanel;

namespace Solrilor.Devices.Layout
{
    /// <summary>
    /// Lets the caller bind a loaded control to its stored parameter id, which is null when the
    /// description had none.
    /// </summary>
    public delegate void ReadParameterId(WinFormsControl control, string parameterId);

    /// <summary>
    /// Called for each child during loading with the WinForms type to create, the size and location
    /// from the description's Bounds, and the intended parent.
    /// </summary>
    public delegate WinFormsControl CreateControl(Type controlType, Size size, Point location, WinFormsControl parentControl);

    /// <summary>
    /// Bundles the loading callbacks; a null ReadParameterId is skipped, and null settings make
    /// PropagateLayoutInfo do nothing.
    /// </summary>
    public class LayoutDeserializeSettings
    {
        public LayoutDeserializeSettings(ReadParameterId readParameterId, CreateControl createControl, bool hookEventsUp = false)
        {
            ReadParameterId = readParameterId;
            CreateControl = createControl;
        }

        public ReadParameterId ReadParameterId { get; }
        public CreateControl CreateControl { get; }
        public bool HookEventsUp { get; }
    }

    public static class WinFormsLayoutHelper
    {
        /// <summary>
        /// Returns the XML for the tree under rootControl, or an empty string if anything throws;
        /// evaluateParameterId runs once per recognized control.
        /// </summary>
        public static string SerializeLayout(WinFormsControl rootControl, Func<WinFormsControl, string> evaluateParameterId)
        {
            try
            {
                var container = new LayoutContainer();

                // A root of no recognized type yields a container with no control.
                var layControlRoot = IterateLayoutInfo(rootControl, evaluateParameterId);
                container.Control = layControlRoot;

                return LayoutXmlSerializer.Serialize(container);
            }
            catch (Exception)
            {
            }

            return "";
        }

        /// <summary>
        /// parentControl is set only in recursive calls, so the top-level result is never wrapped
        /// in a TableItem.
        /// </summary>
        private static LayControl IterateLayoutInfo(WinFormsControl control, Func<WinFormsControl, string> evaluateParameterId, WinFormsControl parentControl = null)
        {
            LayControl layControl = null;
            
            // Tests run in order and the first match wins, so a subtype has to be tested before
            // any base type that another branch also tests.
            if (control is ExTabControl tabCtrl)
            {
                layControl = new TabControl { Name = tabCtrl.Name };
            }
            else if (control is ExTabPage tabPage)
            {
                layControl = new TabPage { Text = tabPage.Text };
            }
            else if (control is ExCheckBox)
            {
                layControl = new CheckBox();
            }
            else if (control is ExComboBox)
            {
                layControl = new ComboBox();
            }
            else if (control is ExGroupBox)
            {
                layControl = new GroupBox();
            }
            else if (control is ExLabel)
            {
                layControl = new Label();
            }
            else if (control is ExRadioButton)
            {
                layControl = new RadioButton();
            }
            else if (control is NumericTextbox)
            {
                layControl = new NumericTextBox();
            }
            else if (control is ExTextBox)
            {
                layControl = new TextBox();
            }
            else if (control is ExNumericUpDown)
            {
                layControl = new NumericUpDown();
            }
            else if (control is ExTableLayoutPanel tableLayoutPanel)
            {
                // SizeType is cast by number, and Width or Height is copied for every SizeType, so
                // a Percent column of 50 is stored as Width 50.
                var lay = new TableLayoutPanel
                {
                    ColumnCount = tableLayoutPanel.ColumnCount
                };
                foreach (System.Windows.Forms.ColumnStyle style in tableLayoutPanel.ColumnStyles)
                {
                    lay.ColumnStyles.Add(new ColumnStyle
                    {
                        SizeType = (SizeType)style.SizeType,
                        Width = style.Width
                    });
                }
                lay.RowCount = tableLayoutPanel.RowCount;
                foreach (System.Windows.Forms.RowStyle style in tableLayoutPanel.RowStyles)
                {
                    lay.RowStyles.Add(new RowStyle
                    {
                        SizeType = (SizeType)style.SizeType,
                        Height = style.Height
                    });
                }
                layControl = lay;
            }
            
            // An unmatched control leaves layControl null, so neither its properties nor its
            // children are read.
            if (layControl != null)
            {
                layControl.Text = control.Text;
                layControl.Name = control.Name;
                layControl.ParameterId = evaluateParameterId(control);
                // A 120x23 control at (8, 40) becomes Rectangle(8, 40, 120, 23).
                layControl.Bounds = new Rectangle(control.Location, control.Size);
                layControl.Anchor = (AnchorStyles)control.Anchor;
                layControl.Dock = (DockStyle)control.Dock;
                layControl.AutoSize = control.AutoSize;
                // Read by reflection because only some WinForms types have an AutoSizeMode
                // property; where it is missing the description keeps its GrowOnly default.
                var autoSizeModeMember = control.GetType().GetProperty("AutoSizeMode");
                if (autoSizeModeMember != null)
                {
                    // The boxed WinForms enum unboxes to int, its underlying type, before the cast
                    // to the layout enum.
                    layControl.AutoSizeMode = (AutoSizeMode) (int) autoSizeModeMember.GetValue(control);
                }

                foreach (WinFormsControl childControl in control.Controls)
                {
                    // Passing the current control as parent makes a child of a table panel come
                    // back wrapped in its cell record.
                    var childLayControl = IterateLayoutInfo(childControl, evaluateParameterId, control);
                    if (childLayControl != null)
                    {
                        layControl.Controls.Add(childLayControl);
                    }
                }
            }

            // E.g. a label set to column 2, row 1 and spanning two columns becomes a TableItem
            // with Column 2, ColumnSpan 2, Row 1, RowSpan 1 and the label as its only child.
            if (parentControl != null && parentControl is ExTableLayoutPanel)
            {
                var tableLayoutPanel = (ExTableLayoutPanel) parentControl;
                var childLayControl = new TableItem(layControl)
                {
                    Column = tableLayoutPanel.GetCellPosition(control).Column,
                    ColumnSpan = tableLayoutPanel.GetColumnSpan(control),
                    Row = tableLayoutPanel.GetCellPosition(control).Row,
                    RowSpan = tableLayoutPanel.GetRowSpan(control)
                };
                layControl = childLayControl;
            }

            return layControl;
        }

        /// <summary>
        /// The root takes the top description's properties; its children are created through
        /// settings.CreateControl.
        /// </summary>
        public static void DeserializeLayout(string xmlLayout, WinFormsControl rootControl, LayoutDeserializeSettings settings)
        {
            _suspendedControls.Clear();
            // Suspension nests: once PropagateLayoutInfo is reached the root is suspended twice,
            // and the finally block resumes it twice, from the list and directly.
            rootControl.SuspendLayout();
            try
            {
                // Exceptions from parsing or applying, such as malformed XML or a description
                // whose type doesn't match the target control, are swallowed, and the tree may be
                // left partly updated.
                var container = LayoutXmlSerializer.Deserialize(xmlLayout);
                PropagateLayoutInfo(container.Control, rootControl, settings);
            }
            catch (Exception)
            {
            }
            finally
            {
                // No messy layout painting in the main form.
                foreach (var control in _suspendedControls)
                {
                    // Controls suspended before an exception are resumed as well.
                    control.ResumeLayout();
                }
                rootControl.ResumeLayout();
            }
        }

        /// <summary>
        /// A null container gives an empty tab control; unlike DeserializeLayout there is no catch,
        /// so exceptions reach the caller.
        /// </summary>
        public static WinFormsControl CreateLayout(LayoutContainer layoutContainer, LayoutDeserializeSettings settings)
        {
            var tabCtrl = new ExtTabControl
            {
                AddExtraSpaceForScrollbars = true,
                AutoSizeOnlyVertically = true
            };

            if (layoutContainer != null)
            {
                _suspendedControls.Clear();
                PropagateLayoutInfo(layoutContainer.Control, tabCtrl, settings);
                foreach (var control in _suspendedControls)
                {
                    control.ResumeLayout();
                }
                // Cleared again so the static list keeps no references to the new controls.
                _suspendedControls.Clear();
            }
            // Set after the layout is applied, so it replaces any Dock stored for the root
            // description.
            tabCtrl.Dock = System.Windows.Forms.DockStyle.Fill;

            return tabCtrl;
        }

        /// <summary>
        /// Shared across calls: each public loader clears it, PropagateLayoutInfo appends each
        /// control it suspends, and the loader resumes them at the end, so one load has to finish
        /// before another begins.
        /// </summary>
        static List<WinFormsControl> _suspendedControls = new List<WinFormsControl>();

        /// <summary>
        /// A null control, e.g. from a description type CreateControlFromLayout doesn't map, or
        /// null settings make the call a no-op.
        /// </summary>
        private static void PropagateLayoutInfo(LayControl layControl, WinFormsControl control, LayoutDeserializeSettings settings)
        {
            if (control == null || settings == null)
            {
                return;
            }

            _suspendedControls.Add(control);
            control.SuspendLayout();

            control.Name = layControl.Name;
            control.Bounds = layControl.Bounds;
            control.Anchor = (System.Windows.Forms.AnchorStyles)layControl.Anchor;
            control.Dock = (System.Windows.Forms.DockStyle)layControl.Dock;
            control.Text = layControl.Text;
            control.AutoSize = layControl.AutoSize;
            var autoSizeModeMember = control.GetType().GetProperty("AutoSizeMode");
            if (autoSizeModeMember != null)
            {
                // Converted through int into the WinForms enum, as both types share numeric values.
                autoSizeModeMember.SetValue(control, Enum.ToObject(autoSizeModeMember.PropertyType, (int)layControl.AutoSizeMode));
            }

            // Runs after the control's own properties are set and before any of its children
            // exist.
            if (settings.ReadParameterId != null)
            {
                settings.ReadParameterId(control, layControl.ParameterId);
            }

            // The foreach casts each child, so every child of a TabControl description must be a
            // TabPage, and the target must be a WinForms tab control.
            if (layControl is TabControl)
            {
                var tabControl = (TabControl) layControl;
                var exTabCtrl = (ExTabControl)control;
                // Pages are removed first, so the pages and their order come from the description.
                exTabCtrl.TabPages.Clear();
                int tabIndex = 0;
                foreach (TabPage tabPage in tabControl.Controls)
                {
                    ExTabPage exTabPage = null;
                    if (!exTabCtrl.TabPages.WithinRange(tabIndex))
                    {
                        var tabCount = exTabCtrl.TabCount;
                        // The factory may add the page to exTabCtrl itself; comparing TabCount
                        // before and after stops a second add, e.g. with 2 pages and a factory
                        // that doesn't add, the count stays 2 and the page is added as the third.
                        exTabPage = (ExTabPage)settings.CreateControl(typeof(ExTabPage), tabPage.Bounds.Size, tabPage.Bounds.Location, exTabCtrl);
                        exTabPage.UseVisualStyleBackColor = true;
                        if (tabCount == exTabCtrl.TabCount)
                        {
                            exTabCtrl.TabPages.Add(exTabPage);
                        }
                    }
                    else
                    {
                        exTabPage = exTabCtrl.TabPages[tabIndex];
                    }
                    // Same description as tabPage, so the page's children go through the general
                    // branch below.
                    PropagateLayoutInfo(tabControl.Controls[tabIndex], exTabPage, settings);
                    tabIndex++;
                }
            }
            else if (layControl is TableLayoutPanel)
            {
                var tableLayoutPanel = (TableLayoutPanel) layControl;
                var exTableLayoutPanel = (ExTableLayoutPanel)control;
                exTableLayoutPanel.ColumnCount = tableLayoutPanel.ColumnCount;
                // A target table with fewer styles than the description, e.g. a new one from the
                // factory, gets the missing styles added.
                for (int columnIndex = 0; columnIndex < tableLayoutPanel.ColumnStyles.Count; columnIndex++)
                {
                    var columnStyle = tableLayoutPanel.ColumnStyles[columnIndex];
                    // With one existing style and three described, index 0 is overwritten and
                    // indices 1 and 2 each append, since each equals the count at that moment;
                    // styles beyond the description stay as they were.
                    if (columnIndex == exTableLayoutPanel.ColumnStyles.Count)
                        exTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    exTableLayoutPanel.ColumnStyles[columnIndex].SizeType = (System.Windows.Forms.SizeType)columnStyle.SizeType;
                    exTableLayoutPanel.ColumnStyles[columnIndex].Width = columnStyle.Width;
                }
                exTableLayoutPanel.RowCount = tableLayoutPanel.RowCount;
                for (int rowIndex = 0; rowIndex < tableLayoutPanel.RowStyles.Count; rowIndex++)
                {
                    var rowStyle = tableLayoutPanel.RowStyles[rowIndex];
                    if (rowIndex == exTableLayoutPanel.RowStyles.Count)
                        exTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
                    exTableLayoutPanel.RowStyles[rowIndex].SizeType = (System.Windows.Forms.SizeType)rowStyle.SizeType;
                    exTableLayoutPanel.RowStyles[rowIndex].Height = rowStyle.Height;
                }
                // Every child of a table description must be a TableItem, the cell record written
                // on save.
                foreach (TableItem item in tableLayoutPanel.Controls)
                {
                    var childControl = CreateControlFromLayout(item.InnerControl, exTableLayoutPanel, settings);
                    // Runs before the null check below; a null childControl makes it return at
                    // once.
                    PropagateLayoutInfo(item.InnerControl, childControl, settings);
                    if (childControl == null)
                    {
                        continue;
                    }
                    // Nothing here adds the child to the panel's Controls; only its cell and spans
                    // are set, e.g. Column 1 with ColumnSpan 2 covers columns 1 and 2.
                    exTableLayoutPanel.SetColumn(childControl, item.Column);
                    exTableLayoutPanel.SetColumnSpan(childControl, item.ColumnSpan);
                    exTableLayoutPanel.SetRow(childControl, item.Row);
                    exTableLayoutPanel.SetRowSpan(childControl, item.RowSpan);
                }
            }
            else
            {
                for (int controlIndex = 0; controlIndex < layControl.Controls.Count; controlIndex++)
                {
                    var childLayControl = layControl.Controls[controlIndex];
                    var childControl = CreateControlFromLayout(childLayControl, control, settings);
                    PropagateLayoutInfo(childLayControl, childControl, settings);
                    // Added after its own subtree is configured, in description order.
                    control.Controls.Add(childControl);
                }
            }
        }

        /// <summary>
        /// TabControl, TabPage and TableItem descriptions, and any type not listed, get null.
        /// </summary>
        private static WinFormsControl CreateControlFromLayout(LayControl layControl, WinFormsControl parentControl, LayoutDeserializeSettings settings)
        {
            WinFormsControl control = null;
            if (layControl is CheckBox)
            {
                // The cast throws if the factory returns a control that isn't an ExCheckBox.
                control = (ExCheckBox)settings.CreateControl(typeof(ExCheckBox), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is GroupBox)
            {
                control = settings.CreateControl(typeof(ExGroupBox), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is RadioButton)
            {
                control = settings.CreateControl(typeof(ExRadioButton), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is Label)
            {
                control = settings.CreateControl(typeof(ExLabel), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is TextBox)
            {
                control = settings.CreateControl(typeof(ExTextBox), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is NumericUpDown)
            {
                control = settings.CreateControl(typeof(ExNumericUpDown), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is TableLayoutPanel)
            {
                control = settings.CreateControl(typeof(ExTableLayoutPanel), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is NumericTextBox)
            {
                control = settings.CreateControl(typeof(NumericTextbox), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
            }
            else if (layControl is ComboBox)
            {
                // DropDownList limits the box to its list items; the cast expects the factory to
                // return an ExComboBox.
                control = settings.CreateControl(typeof(ExComboBox), layControl.Bounds.Size, layControl.Bounds.Location, parentControl);
                ((ExComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
            }
            return control;
        }
    }
}
