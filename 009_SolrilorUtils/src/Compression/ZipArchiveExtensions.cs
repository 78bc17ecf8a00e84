/*
 * Adds an ExtractToDirectory overload with an overwrite flag. Without overwrite, extraction is
 * handed to the library's two-argument version. With overwrite, each entry is resolved to a full
 * path, checked to stay inside the destination, and written over any existing file.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Solrilor.Utils.Compression
{
    public static class ZipArchiveExtensions
    {
        // 当overwrite为true的时候，覆盖原有文件，出现文件被锁定的情况的时候，直接报错
        // 当为false的时候，调用标准扩展
        public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!Directory.Exists(destinationDirectoryName))
                Directory.CreateDirectory(destinationDirectoryName);

            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            string destinationFullPath = Path.GetFullPath(destinationDirectoryName);
            // The trailing separator makes the prefix test below exact, so a destination of C:\out
            // does not accept C:\out2\a.txt.
            if (!destinationFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                destinationFullPath += Path.DirectorySeparatorChar;

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.GetFullPath(Path.Combine(destinationFullPath, file.FullName));

                // An entry such as ..\x.txt resolves outside the destination and aborts the whole
                // extraction; entries already written stay on disk.
                if (!completeFileName.StartsWith(destinationFullPath, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("Extracting Zip entry would have resulted in a file outside the specified destination directory.");

                if (file.Name == "")
                {
                    // Assuming Empty for Directory
                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                    continue;
                }

                // Parent folders are created for every file because an archive need not contain
                // separate directory entries.
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                file.ExtractToFile(completeFileName, true);
            }
        }
    }

}
