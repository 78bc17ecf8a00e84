using System;
using System.Windows.Forms;

namespace Solrilor.Utils
{
    /// <summary>
    /// Stores an ISerializable Object with his right type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class XmlClipboardObject<T>
    {
        /// <summary>
        /// Only this XML string is stored, and the type comes from T when read back. The class must
        /// stay serializable for the clipboard to carry it.
        /// </summary>
        string _xmlSerializableObject;

        /// <summary>
        /// Create ClipboardObject with the given Object.
        /// </summary>
        /// <param name="xmlSerializableObj"></param>
        public XmlClipboardObject(T xmlSerializableObj)
        {
            // Serialized at construction, so later changes to the source object are not reflected.
            this.XmlSerializableObject = ObjectHelper.SerializeObject<T>(xmlSerializableObj);
        }

        /// <summary>
        /// Represent the XML representation of the Object
        /// </summary>
        public string XmlSerializableObject
        {
            get { return _xmlSerializableObject; }
            set { _xmlSerializableObject = value; }
        }

        /// <summary>
        /// Gets the Objecttype.
        /// </summary>
        public Type XmlType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Copy this object to clipboard.
        /// </summary>
        public void CopyToClipboard()
        {
            var data = new DataObject();
            // Stored under this object's type as the format, which is the same key GetData looks
            // up.
            data.SetData(this);
            // Without copy set to true, the data does not stay on the clipboard after this
            // application exits.
            Clipboard.SetDataObject(data);
        }
        
        /// <summary>
        /// Get the XmlClipboardObject from clipboard which has been copied before.
        /// If the Data on clipboard don't contains the XmlClipboard-Data null.
        /// </summary>
        /// <returns></returns>
        public static XmlClipboardObject<T> GetData()
        {
            XmlClipboardObject<T> reval = null;

            // Any clipboard or deserialization error is swallowed and reported as null.
            try
            {
                DataObject data = Clipboard.GetDataObject() as DataObject;
                if (data == null)
                {
                    return null;
                }
                if (data.GetDataPresent(typeof(XmlClipboardObject<T>)))
                {
                    reval = data.GetData(typeof(XmlClipboardObject<T>)) as XmlClipboardObject<T>;
                }
            }
            catch (Exception)
            {
            }
            return reval;
        }
    }
}
