/*
 * Static helpers for zip archives: extracting a whole archive to a folder, copying entries with
 * chosen extensions between containers, splitting a combined "archive.zip/inner/path" string into
 * the archive path and the entry name, and testing whether such a path exists.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Solrilor.Utils.Compression
{
    public class ZipHelper
    {
        public static void ExtractArchive(string sourceArchiveFilepath, string destPath, bool overwrite)
        {
            // FileMode.Open throws if the archive file does not exist.
            using (FileStream zipToOpen = new FileStream(sourceArchiveFilepath, FileMode.Open))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen))
                {
                    archive.ExtractToDirectory(destPath, overwrite);
                }
            }
        }

		/// <summary>
		/// Copies an entry only when its extension exactly equals one of the given strings; with no
		/// extensions given, nothing is copied.
		/// </summary>
		public static void CopyFrom(ZipContainer source, ZipContainer target, params string[] extensionsToCopy)
		{
			var extensions = new List<string>(extensionsToCopy);

			foreach (var entry in source.Entries)
			{
				var extension = PathHelper.GetExtension(entry.FullName, extensions);
				
				if (!string.IsNullOrEmpty(extensions.Find(item => item.Equals(extension))))
				{
					target.AddFile(entry);
				}
			}
		}

        /// <summary>
        /// Succeeds only when ".zip" occurs exactly once, matched case-sensitively, and something
        /// follows it. "c:/data/pack.zip/img/a.png" gives "c:/data/pack.zip" and "img/a.png".
        /// "pack.zip" alone returns false with the archive path set. Two occurrences return false
        /// with the whole input as the archive path.
        /// </summary>
        public static bool ExtractZipPathFromString(string filepath, out string zipFilepath, out string zipFullname)
        {
            if (filepath != null && filepath.Contains(".zip"))
            {
                var splittedResult = filepath.Split(new string[] { ".zip" }, System.StringSplitOptions.None);

                if (splittedResult.Length == 2)
                {
                    zipFilepath = splittedResult[0] + ".zip";

                    if (!string.IsNullOrEmpty(splittedResult[1]))
                    {
                        // Drops the one separator character that follows ".zip".
                        zipFullname = splittedResult[1].Substring(1);
                        return true;
                    }

                    zipFullname = null;
                    return false;
                }

                zipFilepath = filepath;
                zipFullname = null;
                return false;
            }
            zipFilepath = filepath;
            zipFullname = null;
            return false;
        }

        /// <summary>
        /// A bare archive path returns false, because the split succeeds only when an entry name is
        /// present.
        /// </summary>
        public static bool FileExists(string fullfilepath)
        {
            string filepath;
            string zipFullname;

            return (ExtractZipPathFromString(fullfilepath, out filepath, out zipFullname) && FileExists(filepath, zipFullname));
        }

        /// <summary>
        /// Checks the archive file on disk first. An empty entry name means the archive's existence
        /// is enough. Otherwise the archive is opened and closed again just to look the entry up.
        /// </summary>
        public static bool FileExists(string filepath, string zipFullname)
        {
            if (!File.Exists(filepath))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(zipFullname))
            {
                using (var zip = ZipContainerManager.OpenZipForWrite(filepath))
                {
                    if (!zip.EntryExists(zipFullname))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

     
    }
}
