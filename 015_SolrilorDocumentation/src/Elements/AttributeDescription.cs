using Solrilor.HdfFiles;
using System.Windows.Forms;

namespace Solrilor.Documentation.Elements
{
    /// <summary>
    /// Represents description of attributes.
    /// </summary>
    public class AttributeDescription
    {
        /// <summary>
        /// Initializes a new instance of <see cref="AttributeDescription"/> class.
        /// </summary>
        public AttributeDescription()
        {            
        }
    }
}
