using System.Collections.Generic;

namespace Solrilor.Utils
{
    /// <summary>
    /// Wskazuje operację z listą katalogów źródłowych na docelowy
    /// </summary>
    public class CopyPathItem
    {
        #region Fields
        string _destPath;
        List<string> _srcPaths = new List<string>();
        bool _copyOnlySrcChildren;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves DestPath null, SrcPaths empty and CopyOnlySrcChildren false.
        /// </summary>
        public CopyPathItem()
        {            
        }

        /// <summary>
        /// Wskazuje operację z listą katalogów źródłowych na docelowy
        /// </summary>
        /// <param name="srcPath">Katalog źródłowy</param>
        /// <param name="destPath">Katalog docelowy</param>
        public CopyPathItem(string srcPath, string destPath)
        {
            this.SrcPaths.Add(srcPath);
            this.DestPath = destPath;
        }

        /// <summary>
        /// Wskazuje operację z listą katalogów źródłowych na docelowy
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="destPath"></param>
        /// <param name="copyOnlySrcChildren">Skopiuj tylko wnętrze katalogu zamiast całego katalogu</param>
        public CopyPathItem(string srcPath, string destPath, bool copyOnlySrcChildren) : this(srcPath, destPath)
        {
            // When false, the source folder itself is created inside DestPath. When true, only its
            // contents are copied there.
            this.CopyOnlySrcChildren = copyOnlySrcChildren;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Katalogi źródłowe które należy skopiować
        /// </summary>
        public List<string> SrcPaths
        {
            get { return _srcPaths; }
            // Replacing or extending the list after the item has been added to CopyItems changes
            // what gets copied. The file count, however, was taken when the item was added.
            set { _srcPaths = value; }
        }

        /// <summary>
        /// Katalog docelowy do którego należy skopiować
        /// </summary>
        public string DestPath
        {
            get { return _destPath; }
            set { _destPath = value; }
        }

        /// <summary>
        /// Skopiuj tylko zawartość katalogu, wszystko co wewnątrz, zamiast całego katalogu
        /// </summary>
        public bool CopyOnlySrcChildren
        {
            get { return _copyOnlySrcChildren; }
            set { _copyOnlySrcChildren = value; }
        }
        #endregion
    }
}
