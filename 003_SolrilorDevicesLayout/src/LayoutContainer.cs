using System.Xml.Serialization;

namespace Solrilor.Devices.Layout
{
    /// <summary>
    /// Written as a "Version" element inside LayoutContainer.
    /// </summary>
    [XmlType("Version")]
    public class LayoutVersion
    {
        public LayoutVersion() { }

        public LayoutVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; set; }
        public int Minor { get; set; }

        /// <summary>
        /// Two versions are equal when their combined numbers match, so 1.4 and 2.0 both give 8 and
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is LayoutVersion)
            {
                var hashCode1 = GetHashCode(this);
                var hashCode2 = GetHashCode((LayoutVersion)obj);
                return hashCode1 == hashCode2;
            }
            return false;
        }

        /// <summary>
        /// Major times 4 plus Minor: version 1.0 gives 4 and 1.3 gives 7.
        /// </summary>
        public static int GetHashCode(LayoutVersion version)
        {
            return version.Major.GetHashCode() * 4 + version.Minor.GetHashCode();
        }

        /// <summary>
        /// Both operands are dereferenced, so comparing a null version throws.
        /// </summary>
        public static bool operator ==(LayoutVersion version1, LayoutVersion version2)
        {
            var hashCode1 = GetHashCode(version1);
            var hashCode2 = GetHashCode(version2);
            return hashCode1 == hashCode2;
        }

        public static bool operator !=(LayoutVersion version1, LayoutVersion version2)
        {
            var hashCode1 = GetHashCode(version1);
            var hashCode2 = GetHashCode(version2);
            return hashCode1 != hashCode2;
        }
    }

    /// <summary>
    /// Root of the XML document, holding a version stamp and one top-level control.
    /// </summary>
    public class LayoutContainer
    {
        public LayoutContainer() {}
        /// <summary>
        /// The argument is not used; the version stays at 1.0.
        /// </summary>
        public LayoutContainer(string version) {}
        public LayoutVersion Version { get; set; } = new LayoutVersion(1, 0);

        /// <summary>
        /// Same list of subtypes as Control.Controls so the root element can be any of them.
        /// </summary>
        [XmlElement(typeof(Label))]
        [XmlElement(typeof(TextBox))]
        [XmlElement(typeof(NumericTextBox))]
        [XmlElement(typeof(CheckBox))]
        [XmlElement(typeof(ComboBox))]
        [XmlElement(typeof(NumericUpDown))]
        [XmlElement(typeof(RadioButton))]
        [XmlElement(typeof(GroupBox))]
        [XmlElement(typeof(TabPage))]
        [XmlElement(typeof(TabControl))]
        [XmlElement(typeof(TableLayoutPanel))]
        [XmlElement(typeof(TableItem))]
        public Control Control { get; set; }
    }
}
