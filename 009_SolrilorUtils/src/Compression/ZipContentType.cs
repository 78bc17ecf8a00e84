namespace Solrilor.Utils.Compression
{
    /// <summary>
    /// How a ZipContentFile reads and writes its entry: Text as a string, Xml as a serialized
    /// object, Binary as a byte array, Bitmap as an image.
    /// </summary>
    public enum ZipContentType
    {
        Binary,
        Text,
        Xml,
        Bitmap,
    }

    /// <summary>
    /// What happened to an archive entry, reported by ZipContainer.EntriesChanged.
    /// </summary>
    public enum ZipChangeType
    {
        Created,
        Removed,
        Updated,
        Renamed,

        Remove = Removed,
    }

    /// <summary>
    /// Outcome of renaming an archive entry or a file. Success and AlreadyExists are other names
    /// of Ok and NewFilenameAlreadyExists; Zip and Dialog tell where a rename was made.
    /// </summary>
    public enum RenameResult
    {
        Ok,
        Cancel,
        NewFilenameAlreadyExists,
        FileNotFound,
        Failed,
        Zip,
        Dialog,

        Success = Ok,
        AlreadyExists = NewFilenameAlreadyExists,
    }

    /// <summary>
    /// A typed view of one archive entry, as kept in ZipContainer.ZipContentFiles.
    /// </summary>
    public interface IContentFile : System.IDisposable
    {
        string Fullname { get; set; }

        System.IO.Compression.ZipArchiveEntry Entry { get; set; }

        ZipContentType ContentType { get; }

        bool IsDisposed { get; }

        event System.EventHandler<ZipContentArgs> BeforeSaving;

        event System.EventHandler<ZipContentArgs> Saved;

        bool Save();
    }

    /// <summary>
    /// Content that needs to know the archive it was read from; ZipContentFile hands the
    /// container over when it reads the content.
    /// </summary>
    public interface IZipContentExtender
    {
        ZipContainer ZipContainer { get; set; }
    }
}
