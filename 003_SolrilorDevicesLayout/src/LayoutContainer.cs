/*
 * Holds the root of a saved layout: a version tag plus the single top-level control description,
 * whose XML element name records its subtype. LayoutVersion compares by its major and minor
 * numbers, and its == operator settles null operands before it calls Equals.
 */
using System.Xml.Serialization;

namespace Solrilor.Devices.Layout
{
    /// <summary>
    /// XmlType gives this class the XML type name Version.
    /// </summary>
    [XmlType("Version")]
    public class LayoutVersion
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the object.
        /// </summary>
        public LayoutVersion() { }

        public LayoutVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; set; }
        public int Minor { get; set; }

        /// <summary>
        /// Two versions are equal when both their major and minor numbers match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is LayoutVersion)
            {
                var other = (LayoutVersion)obj;
                return Major == other.Major && Minor == other.Minor;
            }
            return false;
        }

        /// <summary>
        /// Combines the numbers as Major * 4 + Minor, so version 1.2 gives 4 + 2 = 6.
        /// </summary>
        public static int GetHashCode(LayoutVersion version)
        {
            return version.Major.GetHashCode() * 4 + version.Minor.GetHashCode();
        }

        /// <summary>
        /// Two null versions are equal; a null version never equals a non-null one.
        /// </summary>
        public static bool operator ==(LayoutVersion version1, LayoutVersion version2)
        {
            if (ReferenceEquals(version1, null))
                return ReferenceEquals(version2, null);
            return version1.Equals(version2);
        }

        public static bool operator !=(LayoutVersion version1, LayoutVersion version2)
        {
            return !(version1 == version2);
        }
    }

    public class LayoutContainer
    {
        public LayoutContainer() {}
        public LayoutContainer(string version) {}
        /// <summary>
        /// A new container starts at 1.0; when reading, a Version element in the XML replaces it.
        /// </summary>
        public LayoutVersion Version { get; set; } = new LayoutVersion(1, 0);

        /// <summary>
        /// Only the listed subtypes can be the root; the element name picks the type created on
        /// reading.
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
