using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Solrilor.Utils
{
    /// <summary>
    /// File helpers: renaming, deleting, numbered and random file names, file status, and the
    /// folders last used by file dialogs.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Whether a file can be opened for writing.
        /// </summary>
        public enum FileStatus
        {
            /// <summary>The file can be opened for reading and writing.</summary>
            Ok,
            /// <summary>The file does not exist.</summary>
            NotFound,
            /// <summary>The file is write protected.</summary>
            Locked,
            /// <summary>Another process holds the file open.</summary>
            InUse,
        }

        private static readonly Dictionary<string, string> _dialogPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static bool Rename(string filepath, string newFilepath)
        {
            return Rename(filepath, newFilepath, false);
        }

        /// <summary>
        /// Moves filepath to newFilepath. An existing target is replaced only with overwrite.
        /// Returns false instead of throwing.
        /// </summary>
        public static bool Rename(string filepath, string newFilepath, bool overwrite)
        {
            try
            {
                if (string.Equals(Path.GetFullPath(filepath), Path.GetFullPath(newFilepath), StringComparison.Ordinal))
                    return true;
                if (File.Exists(newFilepath))
                {
                    if (!overwrite)
                        return false;
                    File.Delete(newFilepath);
                }
                File.Move(filepath, newFilepath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves a file; with overwrite an existing target is replaced.
        /// </summary>
        public static void MoveFile(string pathFrom, string pathTo, bool overwrite)
        {
            if (overwrite && File.Exists(pathTo))
                File.Delete(pathTo);
            File.Move(pathFrom, pathTo);
        }

        /// <summary>
        /// Deletes the file if it exists; returns false when it could not be deleted.
        /// </summary>
        public static bool TryToDelete(string filepath)
        {
            try
            {
                if (File.Exists(filepath))
                    File.Delete(filepath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A random name without folder and extension.
        /// </summary>
        public static string GetRandomFileName()
        {
            return Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
        }

        /// <summary>
        /// A random file name with the extension (given without dot) that does not exist in
        /// directory; a null directory means the temporary folder. The name is returned without
        /// the folder.
        /// </summary>
        public static string GetRandomFileName(string directory, string extensionWithoutDot)
        {
            directory = directory ?? Path.GetTempPath();
            string name;
            do
            {
                name = GetRandomFileName() + "." + extensionWithoutDot;
            } while (File.Exists(Path.Combine(directory, name)));
            return name;
        }

        public static bool IsRelativePath(string path)
        {
            return !Path.IsPathRooted(path);
        }

        /// <summary>
        /// True when the path ends with one of the extensions (with dot), ignoring case.
        /// </summary>
        public static bool CheckOnExtensions(string path, string[] extensions)
        {
            string extension = Path.GetExtension(path);
            return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes the bytes to the file; returns false instead of throwing.
        /// </summary>
        public static bool ByteArrayToFile(string filepath, byte[] data)
        {
            try
            {
                File.WriteAllBytes(filepath, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string IncrementFileName(string filepath, Dictionary<string, int> incrementedFiles)
        {
            return IncrementFileName(filepath, incrementedFiles, 3);
        }

        /// <summary>
        /// The next free numbered name for filepath, e.g. "data_001.csv", "data_002.csv", ...
        /// incrementedFiles keeps the last number used per path, so a run of saves counts on.
        /// </summary>
        public static string IncrementFileName(string filepath, Dictionary<string, int> incrementedFiles, int digitCount)
        {
            int number;
            incrementedFiles.TryGetValue(filepath, out number);
            string directory = Path.GetDirectoryName(filepath) ?? "";
            string name = Path.GetFileNameWithoutExtension(filepath);
            string extension = Path.GetExtension(filepath);
            string candidate;
            do
            {
                number++;
                candidate = Path.Combine(directory, name + "_" + number.ToString("D" + Math.Max(1, digitCount)) + extension);
            } while (File.Exists(candidate));
            incrementedFiles[filepath] = number;
            return candidate;
        }

        /// <summary>
        /// The most recently written file in directory that matches the pattern, or null.
        /// </summary>
        public static string GetNewestFile(string directory, string searchPattern)
        {
            if (!Directory.Exists(directory))
                return null;
            return new DirectoryInfo(directory).GetFiles(searchPattern)
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Select(f => f.FullName)
                .FirstOrDefault();
        }

        /// <summary>
        /// Tells whether the file can be opened for writing.
        /// </summary>
        public static FileStatus CheckFileStatus(string filepath)
        {
            if (!File.Exists(filepath))
                return FileStatus.NotFound;
            if ((File.GetAttributes(filepath) & FileAttributes.ReadOnly) != 0)
                return FileStatus.Locked;
            try
            {
                using (new FileStream(filepath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return FileStatus.Ok;
            }
            catch (UnauthorizedAccessException)
            {
                return FileStatus.Locked;
            }
            catch (IOException)
            {
                return FileStatus.InUse;
            }
        }

        /// <summary>
        /// Remembers the folder a file dialog with this key used last.
        /// </summary>
        public static void AddInitialPath(string key, string path)
        {
            _dialogPaths[key] = path;
        }

        /// <summary>
        /// The folder the file dialog with this key used last, or null.
        /// </summary>
        public static string GetInitialPath(string key)
        {
            string path;
            return _dialogPaths.TryGetValue(key, out path) ? path : null;
        }

        public static void ClearDialogDictionary()
        {
            _dialogPaths.Clear();
        }
    }
}
