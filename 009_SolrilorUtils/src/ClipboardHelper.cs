using System;
using System.Windows.Forms;

namespace Solrilor.Utils
{
    /// <summary>
    /// Today there are too few class implement the IXmlDeSerializable interface and assign it a new name.
    /// This class is intended to realize an type independent access to objects which implemented the IXmlDeSerializable interface.
    /// To put new objects into the Clipboard with own names.
    /// </summary>
    public class ClipboardHelper
    {

        /// <summary>
        /// Get an XmlClipboard-Data object from clipboard data.
        /// Get New Object and ReadXml back from Stream
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Get<T>()
        {
            Type type = typeof(T);

            // Clipboard access needs an STA thread. Any failure reading the clipboard here comes
            // back as null.
            var data = XmlClipboardObject<T>.GetData();
            if (data != null)
            {
                if (data.XmlType == type)
                {
                    return ObjectHelper.DeserializeObject<T>(data.XmlSerializableObject);
                }
            }
            else if (Clipboard.ContainsText() && type == typeof(string))
            {
                // Plain text is used only when no XmlClipboardObject<T> is present and T is
                // string.
                return (T)((object)Clipboard.GetText());
            }
            // Anything else gives default(T), including text when T is not string.
            return default(T);
        }

        /// <summary>
        /// Test if there is an item on clipboard wich has the type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool Contains<T>()
        {
            Type type = typeof(T);

            var data = XmlClipboardObject<T>.GetData();
            if (data != null)
            {
                return data.XmlType == type;
            }
            else
            {
                return type == typeof(string) && Clipboard.ContainsText();
            }
        }


        /// <summary>
        /// Get the XmlClipboardObject from clipboard which has been copied before.
        /// If the Data on clipboard don't contains the XmlClipboard-Data null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static XmlClipboardObject<T> GetData<T>()
        {
            XmlClipboardObject<T> reval = null;

            // Unlike XmlClipboardObject<T>.GetData, this lets clipboard exceptions reach the
            // caller. A clipboard object that is not a DataObject gives null.
            DataObject data = Clipboard.GetDataObject() as DataObject;
            if (data == null)
            {
                return null;
            }
            // The format is keyed by the closed generic type, so an object stored for one T is not
            // found for another.
            if (data.GetDataPresent(typeof(XmlClipboardObject<T>)))
            {
                reval = data.GetData(typeof(XmlClipboardObject<T>)) as XmlClipboardObject<T>;
            }

            return reval;
        }
    }
}
