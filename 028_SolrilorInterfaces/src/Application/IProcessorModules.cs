/*
 * Declares a mutable holder pairing an identifier with XML text, and a contract exposing only a
 * readable name.
 */
using static Solrilor.Interfaces.Application.ProcessingDescription;

namespace Solrilor.Interfaces.Application
{
    #region ProcessingDescription
    public class ProcessingDescription
    {
        #region constructor
        public ProcessingDescription()
        {

        }
        #endregion
        #region public properties               
        /// <summary>
        /// The empty constructor assigns nothing, so both properties stay null until set.
        /// </summary>
        public string Id { get; set; }
        public string XmlData { get; set; }
        #endregion
    }        
    #endregion
    #region IReferenceSystem
    public interface IReferenceSystem
    {
        /// <summary>
        /// Only a getter is required here.
        /// </summary>
        string Name { get; }               
    }
    #endregion
}
