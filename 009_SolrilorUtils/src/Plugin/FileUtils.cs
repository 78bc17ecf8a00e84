using System;
using System.IO;

namespace Solrilor.Utils.Plugin
{
    internal static class FileUtils
    {
        public static bool IsCaseSensitive
        {
            get
            {
                // Only Windows uses ':' as the volume separator, so every other platform is
                // treated as case sensitive.
                bool isCaseSensitive = Path.VolumeSeparatorChar != ':'; // not Windows
                return isCaseSensitive;
            }
        }

        // Path attributes
        public static string CanonizePath(string path)
        {
            // GetFullPath throws on null or empty input, so callers must pass a non-empty path.
            path = Path.GetFullPath(path);
            path = path.Replace(
                Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // A trailing separator is removed unless the path is only a root. For example, "C:\"
            // stays "C:\" because it equals its root, while "C:\Data\" becomes "c:\data" on
            // Windows.
            if ((path.Length > 0) &&
                (path[path.Length - 1] == Path.DirectorySeparatorChar))
            {
                string pathRoot = Path.GetPathRoot(path);
                if (path.Length > pathRoot.Length)
                    path = path.Substring(0, path.Length - 1);
            }

            // Lowercasing on case-insensitive systems lets callers compare the results with plain
            // string equality.
            if (!IsCaseSensitive)
                return path.ToLowerInvariant();
            else
                return path;
        }

        // Replaces alternative separators and removes a trailing separator
        public static string CanonizeRelativePath(string path)
        {
            path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            if (path.Length > 0 && path[path.Length - 1] == Path.DirectorySeparatorChar)
                path = path.Substring(0, path.Length - 1);

            if (!IsCaseSensitive)
                return path.ToLowerInvariant();

            return path;
        }

        public static string AbsoluteDirectory(string dir)
        {
            // A null or empty input resolves to the current working directory.
            if ((dir == null) || (dir.Length == 0))
                dir = ".";
            dir = Path.GetFullPath(dir);
            dir = dir.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // The result always ends with a separator, e.g. "C:\Data" becomes "C:\Data\".
            if (dir[dir.Length - 1] != Path.DirectorySeparatorChar)
            {
                dir = dir + Path.DirectorySeparatorChar;
            }

            return dir;
        }

        // Path compare
        //
        // p1 and p2 can be partial strings because they are used as plain strings
        static int ComparePath(string p1, string p2)
        {
            if(IsCaseSensitive)
                return StringComparer.InvariantCulture.Compare(p1, p2);
            else
                return StringComparer.InvariantCultureIgnoreCase.Compare(p1, p2);
        }

        // dir1 and dir2 need to be absolute directory strings
        public static int CompareAbsoluteDirectories(string dir1, string dir2)
        {
            // The separator is appended so that "C:\a" and "C:\a\" compare equal. An empty string
            // is left empty.
            if ((dir1.Length > 0) && (dir1[dir1.Length - 1] != Path.DirectorySeparatorChar))
                dir1 = dir1 + Path.DirectorySeparatorChar;
            if ((dir2.Length > 0) && (dir2[dir2.Length - 1] != Path.DirectorySeparatorChar))
                dir2 = dir2 + Path.DirectorySeparatorChar;

            return ComparePath(dir1, dir2);
        }

        // dir1 and dir2 can be relative directories
        public static int CompareDirectories(string dir1, string dir2)
        {
            return CompareAbsoluteDirectories(AbsoluteDirectory(dir1), AbsoluteDirectory(dir2));
        }

        // basedir is the baseDir
        // dir (or file) is the path to check if it is part of basedir
        public static bool IsPartOf(string path, string baseDir)
        {
            if (path.Length == 0)
                throw new ArgumentException("string must not be empty", "path");
            if (baseDir.Length == 0)
                throw new ArgumentException("string must not be empty", "baseDir");

            // if the path does not contain a directory separator at the end, we need to add it temporarily to the string because baseDir has one
            if (path.Length == baseDir.Length - 1 && path[path.Length - 1] != Path.DirectorySeparatorChar)
            {
                path = path + Path.DirectorySeparatorChar;
            }
            // This is a prefix match that includes the trailing separator of baseDir. With baseDir
            // "C:\data\", "C:\data\x.dll" is part of it and "C:\database" is not.
            if (path.Length < baseDir.Length)
                return false;

            return ComparePath(path.Substring(0, baseDir.Length), baseDir) == 0;
        }

        // check if two paths are a part of each other
        public static bool AreRelatedDirectories(string dir1, string dir2)
        {
            // True when either directory contains the other, which includes the case where they
            // are equal.
            return IsPartOf(dir1, dir2) || IsPartOf(dir2, dir1);
        }

        // Filename attributes
        public static bool FileExtensionMatch(FileSystemInfo fsi, string fileNameExtension)
        {
            // A null extension matches every file. "txt" and ".txt" are both compared as ".txt",
            // and an empty string becomes ".".
            if (fileNameExtension == null)
                return true;
            if (fileNameExtension.Length == 0 || fileNameExtension[0] != '.')
                fileNameExtension = "." + fileNameExtension;
            return ComparePath(fsi.Extension, fileNameExtension) == 0;
        }

    }
}
