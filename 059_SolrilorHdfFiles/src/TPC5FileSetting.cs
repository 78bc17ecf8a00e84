using System.Linq; 
using System.Xml.Serialization;

namespace Solrilor.HdfFiles
{
    public class TPC5FileSetting
    {
        /// <summary>
        /// One settings instance shared by the whole process.
        /// </summary>
        public static TPC5FileSetting TheSettings
        {
            get
            {
                return _TheSettings;
            }
        }

        /**
        * <summary>property <c> CompressionLevel </c></summary>
        *
        * original fileformat algoriththm (gzip with level of compression from 1 to 9)
        * Or no compression(0)
        *
        **/
        public int CompressionLevel
        {
            get
            {
                return this.compressionLevel;
            }
            set
            {
                this.compressionLevel = value;
            }
        }

        public bool[] AdditionalSettings
        {
            get { return _AdditionalSettings; }
            set { _AdditionalSettings = value; }
        }//enf of  AdditionalSettings

        #region "fields"

        /// <summary>
        /// Seven flags with no names; callers depend on fixed positions in the array.
        /// </summary>
        private bool[ ] _AdditionalSettings = new bool[ 7 ] ;
    
        /// <summary>
        /// -1 lies outside the documented range of 0 to 9.
        /// </summary>
        private int compressionLevel = -1;
    
        private static TPC5FileSetting _TheSettings = new TPC5FileSetting();
    
        #endregion
    } 
    //enf of class TPC5FileSetting
}
