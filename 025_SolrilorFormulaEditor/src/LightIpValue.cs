using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Pairs a value name with its data type; the name is fixed at construction, while the type
    /// stays at its default until set and may be changed later.
    /// </summary>
    public class LightIpValue
    {
        private string _name;
        private TDataType _dataType;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="name">Name des Wertes.</param>
        public LightIpValue(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="name">Name des Wertes.</param>
        /// <param name="dataType">Datentyp des Wertes.</param>
        public LightIpValue(string name, TDataType dataType)
            : this(name)
        {
            // Chains to the one-argument constructor so the name is stored before the type is
            // assigned.
            DataType = dataType;
        }

        /// <summary>
        /// Name des Wertes.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Datentyp des Wertes.
        /// </summary>
        public TDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
    }
}
