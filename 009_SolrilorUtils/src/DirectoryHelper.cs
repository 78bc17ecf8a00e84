/*
 * Wraps common directory operations on System.IO: checking whether a path's parent or the path
 * itself is a directory, recursively copying a tree, finding a directory name not yet taken, and
 * deleting a tree with retries. Three of the public methods turn exceptions into false or null,
 * while IsDirectory and CopyDirectory let them propagate.
 */
namespace Solrilor.Utils
{
    using System;
    using System.IO;
    using System.Threading;

    public class DirectoryHelper
    {
        public static bool IsDirectoryValid(string path)
        {
            // Tests the directory that contains path, not path itself; any exception from the path
            // APIs counts as invalid.
            try
            {
                var directoryPath = Path.GetDirectoryName(path);
                if (Directory.Exists(directoryPath))
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            // File.GetAttributes throws for a path that does not exist, and nothing here catches
            // it.
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }

        public static void CopyDirectory(string sourcePath, string destPath)
        {
            var directory = new DirectoryInfo(sourcePath);

            CopyDirectory(directory, directory.FullName, destPath);
        }

        private static void CopyDirectory(DirectoryInfo directory, string sourcePath, string destPath)
        {
            // sourcePath stays the root's full name through the recursion, so stripping it leaves
            // the relative part: root C:\a with subdirectory C:\a\b\c gives b\c, mapped to
            // destPath\b\c, and the root itself maps to destPath. Leading separators are trimmed
            // because Path.Combine would otherwise treat \b\c as rooted and drop destPath.
            var targetDir = Path.Combine(destPath, directory.FullName.Substring(sourcePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            Directory.CreateDirectory(targetDir);

            foreach (var file in directory.GetFiles())
            {
                var sourceFileName = file.FullName;
                var destFileName = Path.Combine(targetDir, file.Name);

                // Existing destination files are overwritten.
                File.Copy(sourceFileName, destFileName, true);
            }

            foreach (var directories in directory.GetDirectories())
            {
                CopyDirectory(directories, sourcePath, destPath);
            }
        }

        public static string GetDirectoryName(string path, string proposedDirectoryName, bool returnWithoutExtension)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return null;
                }

                if (Path.IsPathRooted(proposedDirectoryName))
                {
                    proposedDirectoryName = Path.GetFileName(proposedDirectoryName);
                }

                var candidate = Path.Combine(path, proposedDirectoryName);

                var directoryNameWithoutExtension = Path.GetFileNameWithoutExtension(proposedDirectoryName);
                var directoryNameExtension = Path.GetExtension(proposedDirectoryName);
                var num = 1;
                // Only existing directories count as taken. A counter goes between name and
                // extension, so with Report and Report 1 taken the result is Report 2.
                while (Directory.Exists(candidate))
                {
                    candidate = Path.Combine(
                        path,
                        string.Format("{0} {1}{2}", directoryNameWithoutExtension, num, directoryNameExtension));
                    num++;
                }

                if (returnWithoutExtension)
                {
                    return Path.GetFileNameWithoutExtension(candidate);
                }

                // Returns only the final name, not a full path.
                return Path.GetFileName(candidate);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool TryToDelete(string path, int retryCount, int retryDelayMs)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (!Directory.Exists(path))
                return false;

            var result = true;

            // result starts true so the first attempt does not sleep, and later attempts wait
            // retryDelayMs first. The pre-decrement makes retryCount the total number of attempts
            // (3 gives three tries and two sleeps), while 0 or less still gives one try.
            do
            {
                if (!result && retryDelayMs != 0)
                {
                    Thread.Sleep(retryDelayMs);
                }

                try
                {
                    Directory.Delete(path, true);
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }

                if (result)
                {
                    break;
                }
            }
            while (--retryCount > 0);

            return result;
        }
    }
}
