using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Utils
{
    /// <summary>
    /// File helpers: renaming, copying, deleting, numbered, free and random file names, file
    /// status, and the file dialogs that start in the folder they used last.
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

        /// <summary>
        /// Options of CopyFile.
        /// </summary>
        [Flags]
        public enum CopyFileOptions
        {
            /// <summary>An existing target is replaced.</summary>
            None = 0,
            /// <summary>An existing target makes the copy fail.</summary>
            FailIfExists = 1,
        }

        /// <summary>
        /// Answer of a CopyFileCallback.
        /// </summary>
        public enum CopyFileCallbackAction
        {
            /// <summary>Go on copying.</summary>
            Continue,
            /// <summary>Stop, delete the part copied and fail.</summary>
            Cancel,
        }

        /// <summary>
        /// Called by CopyFile after each piece it copied.
        /// </summary>
        public delegate CopyFileCallbackAction CopyFileCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred);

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
        /// The path of a file with a random name and the extension (given without dot) that does
        /// not exist yet in directory; a null directory means the temporary folder.
        /// </summary>
        public static string GetRandomFileName(string directory, string extensionWithoutDot)
        {
            directory = directory ?? Path.GetTempPath();
            string path;
            do
            {
                path = Path.Combine(directory, GetRandomFileName() + "." + extensionWithoutDot);
            } while (File.Exists(path));
            return path;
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
        /// Numbers a file name that holds '#': each call puts the next number in place of the '#',
        /// padded to digitCount digits, e.g. "data_#.csv" gives "data_001.csv", "data_002.csv", ...
        /// incrementedFiles keeps the last number per path; a path seen first continues after the
        /// highest number already on disk. A name without '#' is returned unchanged.
        /// </summary>
        public static string IncrementFileName(string filepath, Dictionary<string, int> incrementedFiles, int digitCount)
        {
            if (filepath.IndexOf('#') < 0)
                return filepath;
            GetInitialFileNameIncrement(filepath, incrementedFiles);
            int number = incrementedFiles[filepath] + 1;
            incrementedFiles[filepath] = number;
            return filepath.Replace("#", number.ToString("D" + Math.Max(1, digitCount)));
        }

        /// <summary>
        /// Makes sure incrementedFiles holds a number for filepath: for a path not in it yet, the
        /// highest number that the files on disk carry in place of the '#' (0 when there is none).
        /// </summary>
        public static void GetInitialFileNameIncrement(string filepath, Dictionary<string, int> incrementedFiles)
        {
            if (incrementedFiles.ContainsKey(filepath))
                return;
            int highest = 0;
            string directory = Path.GetDirectoryName(filepath);
            string name = Path.GetFileName(filepath);
            if (name.IndexOf('#') >= 0 && Directory.Exists(directory))
            {
                var pattern = new Regex("^" + Regex.Escape(name).Replace(@"\#", @"(\d+)") + "$", RegexOptions.IgnoreCase);
                foreach (string file in Directory.GetFiles(directory, name.Replace('#', '*')))
                {
                    Match match = pattern.Match(Path.GetFileName(file));
                    int number;
                    if (match.Success && int.TryParse(match.Groups[1].Value, out number))
                        highest = Math.Max(highest, number);
                }
            }
            incrementedFiles[filepath] = highest;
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

        /// <summary>
        /// Shows a file dialog, a folder dialog (any dialog with a SelectedPath) in the folder
        /// the dialog with this key used last, else in initialPath. After OK the folder chosen is
        /// remembered for the key.
        /// </summary>
        public static DialogResult ShowDialog(CommonDialog dialog, string key, string initialPath)
        {
            return ShowDialog(dialog, null, key, initialPath);
        }

        public static DialogResult ShowDialog(CommonDialog dialog, IWin32Window owner, string key, string initialPath)
        {
            return ShowDialog(dialog, owner, key, initialPath, null, null);
        }

        /// <summary>
        /// As above; folderOfFile gives the folder to remember for the file chosen (by default
        /// its directory), and showInfoDialog is called when the user confirms a file.
        /// </summary>
        public static DialogResult ShowDialog(FileDialog dialog, IWin32Window owner, string key, string initialPath, Func<string, string> folderOfFile, Action showInfoDialog)
        {
            return ShowDialog((CommonDialog)dialog, owner, key, initialPath, folderOfFile, showInfoDialog);
        }

        private static DialogResult ShowDialog(CommonDialog dialog, IWin32Window owner, string key, string initialPath, Func<string, string> folderOfFile, Action showInfoDialog)
        {
            string folder = StartFolder(key, initialPath);
            var fileDialog = dialog as FileDialog;
            var selectedPath = dialog.GetType().GetProperty("SelectedPath", typeof(string));
            if (fileDialog != null)
            {
                fileDialog.InitialDirectory = folder;
                if (showInfoDialog != null)
                    fileDialog.FileOk += (sender, e) => showInfoDialog();
            }
            else if (selectedPath != null)
            {
                selectedPath.SetValue(dialog, folder, null);
            }

            DialogResult result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (result == DialogResult.OK)
            {
                if (fileDialog != null)
                    AddInitialPath(key, (folderOfFile ?? Path.GetDirectoryName)(fileDialog.FileName));
                else if (selectedPath != null)
                    AddInitialPath(key, (string)selectedPath.GetValue(dialog, null));
            }
            return result;
        }

        /// <summary>
        /// Shows one of the program's own dialogs like the file dialogs above.
        /// </summary>
        public static DialogResult ShowDialog(ICustomDialog dialog, IWin32Window owner, string key, string initialPath)
        {
            dialog.InitialDirectory = StartFolder(key, initialPath);
            DialogResult result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (result == DialogResult.OK)
                AddInitialPath(key, dialog.InitialDirectory);
            return result;
        }

        private static string StartFolder(string key, string initialPath)
        {
            string folder = GetInitialPath(key);
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : initialPath;
        }

        public static void CopyFile(string source, string destination)
        {
            CopyFile(source, destination, CopyFileOptions.None, null, null);
        }

        /// <summary>
        /// Copies source to destination in pieces and keeps its time stamp. callback (may be null)
        /// is called with state after each piece; when it answers Cancel, the part copied is
        /// deleted and OperationCanceledException is thrown.
        /// </summary>
        public static void CopyFile(string source, string destination, CopyFileOptions options, CopyFileCallback callback, object state)
        {
            var sourceInfo = new FileInfo(source);
            var destinationInfo = new FileInfo(destination);
            FileMode mode = (options & CopyFileOptions.FailIfExists) != 0 ? FileMode.CreateNew : FileMode.Create;
            using (FileStream input = sourceInfo.OpenRead())
            {
                bool cancelled = false;
                using (var output = new FileStream(destination, mode, FileAccess.Write))
                {
                    var buffer = new byte[1 << 20];
                    long copied = 0;
                    int read;
                    while (!cancelled && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        copied += read;
                        cancelled = callback != null && callback(sourceInfo, destinationInfo, state, input.Length, copied) == CopyFileCallbackAction.Cancel;
                    }
                }
                if (cancelled)
                {
                    File.Delete(destination);
                    throw new OperationCanceledException(string.Format("Copying {0} was cancelled.", source));
                }
            }
            File.SetLastWriteTimeUtc(destination, sourceInfo.LastWriteTimeUtc);
        }

        /// <summary>
        /// Keeps a copy of a file before it is converted to another format: "run.tpc5" with suffix
        /// "_vers_" and format 3 is copied to "run_vers_3.tpc5" in the same folder.
        /// </summary>
        public static void CopyFile(string filepath, string suffix, int format)
        {
            string name = Path.GetFileNameWithoutExtension(filepath) + suffix + format + Path.GetExtension(filepath);
            CopyFile(filepath, Path.Combine(Path.GetDirectoryName(filepath) ?? "", name));
        }

        /// <summary>
        /// Shortens a path to width pixels in font by putting "..." in place of the leading
        /// folders after the root, e.g. "C:\...\data\run.tpc5"; the file name is shortened last.
        /// </summary>
        public static string TruncatePath(string path, Font font, int width)
        {
            if (string.IsNullOrEmpty(path) || TextRenderer.MeasureText(path, font).Width <= width)
                return path;
            string root = Path.GetPathRoot(path) ?? "";
            string fileName = Path.GetFileName(path);
            string folders = path.Substring(root.Length, path.Length - root.Length - fileName.Length);
            for (int i = 0; i < folders.Length; i++)
            {
                if (folders[i] != Path.DirectorySeparatorChar && folders[i] != Path.AltDirectorySeparatorChar)
                    continue;
                string candidate = root + "..." + folders.Substring(i) + fileName;
                if (TextRenderer.MeasureText(candidate, font).Width <= width)
                    return candidate;
            }
            return StringHelper.TruncateString(fileName, font, width);
        }

        /// <summary>
        /// A file name that is free in directory: proposedFileName, else "name 1.ext", "name 2.ext"
        /// and so on; without its extension when returnWithoutExtension. Null when directory
        /// does not exist.
        /// </summary>
        public static string GetFilename(string directory, string proposedFileName, bool returnWithoutExtension)
        {
            if (!Directory.Exists(directory))
                return null;
            string name = Path.GetFileNameWithoutExtension(proposedFileName);
            string extension = Path.GetExtension(proposedFileName);
            string candidate = Path.GetFileName(proposedFileName);
            for (int number = 1; File.Exists(Path.Combine(directory, candidate)); number++)
                candidate = string.Format("{0} {1}{2}", name, number, extension);
            return returnWithoutExtension ? Path.GetFileNameWithoutExtension(candidate) : candidate;
        }

        /// <summary>
        /// True when filePath is a valid path of an existing file; with showMessage the user is
        /// told when it is not.
        /// </summary>
        public static bool CheckFilePath(string filePath, bool showMessage)
        {
            bool exists;
            try
            {
                exists = File.Exists(Path.GetFullPath(filePath));
            }
            catch (Exception)
            {
                exists = false;
            }
            if (!exists && showMessage)
                MsgBox.Show(string.Format(ResUtils.FileNotFound, filePath), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return exists;
        }
    }
}
