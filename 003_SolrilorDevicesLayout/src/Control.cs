/*
 * Defines one node of a serializable layout tree: bounds, anchoring, docking, auto-size settings,
 * text, a parameter id and child nodes. The three enums use the same numbers as their Windows
 * Forms counterparts, so WinFormsLayoutHelper converts them by a plain cast. Each child is written
 * as an XML element named after its concrete subtype.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Solrilor.Devices.Layout
{
    [Flags]
    public enum AnchorStyles
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
    }

    public enum AutoSizeMode
    {
        GrowAndShrink,
        GrowOnly,
    }

    public enum DockStyle
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 3,
        Right = 4,
        Fill = 5
    }

    public abstract class Control
    {
        public virtual string Name { get; set; } = "";
        public AutoSizeMode AutoSizeMode { get; set; } = AutoSizeMode.GrowOnly;
        public Rectangle Bounds { get; set; } = Rectangle.Empty;
        public AnchorStyles Anchor { get; set; } = AnchorStyles.Top | AnchorStyles.Left;
        public bool AutoSize { get; set; }
        public DockStyle Dock { get; set; }
        public virtual string Text { get; set; } = "";
        /// <summary>
        /// Each XmlElement entry lets XmlSerializer write a child under its subtype's name and
        /// rebuild that type on reading; a Control subclass missing from this list cannot be
        /// written into this list.
        /// </summary>
        [XmlElement(typeof(Label))]
        [XmlElement(typeof(TextBox))]
        [XmlElement(typeof (NumericTextBox))]
        [XmlElement(typeof(CheckBox))]
        [XmlElement(typeof(ComboBox))]
        [XmlElement(typeof(NumericUpDown))]
        [XmlElement(typeof(RadioButton))]
        [XmlElement(typeof(GroupBox))]
        [XmlElement(typeof(TabPage))]
        [XmlElement(typeof(TabControl))]
        [XmlElement(typeof(TableLayoutPanel))]
        [XmlElement(typeof(TableItem))]
        public List<Control> Controls { get; } = new List<Control>();

        /// <summary>
        /// Filled on save by the evaluateParameterId callback and handed to ReadParameterId on
        /// load; null when never set.
        /// </summary>
        public string ParameterId { get; set; }
    }
}
