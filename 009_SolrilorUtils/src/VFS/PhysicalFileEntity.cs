using System.IO;
namespace Solrilor.Utils.VFS
{
    public class PhysicalFileEntity : SystemEntity
    {
        System.IO.FileInfo _fileInfo;

        /// <summary>
        /// Initailizes a new instance of PhysicalFileEntity
        /// </summary>
        /// <param name="system">File system that this file belongs  to</param>
        /// <param name="fileInfo">The file information</param>
        public PhysicalFileEntity(IFileSystem system, FileInfo fileInfo)
            : base(system)
        {
            _fileInfo = fileInfo;
        }

        /// <summary>
        /// Always false. It is a file.
        /// </summary>
        public override bool IsDirectory
        {
            get { return false; }
        }


        /// <summary>
        /// Full path of the file
        /// </summary>
        public override string Path
        {
            get { return _fileInfo.FullName; }
        }

        public override bool Delete()
        {
            try
            {
                // A file that does not exist does not make FileInfo.Delete throw, so this method
                // still returns true.
                _fileInfo.Delete();
            }
            catch (System.Exception)
            {

                return false;
            }
            return true;
        }
    }
}
