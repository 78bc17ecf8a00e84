/*
 * Searches and deletes Windows registry keys across every RegistryView except Default. FindKeys
 * opens each hive's base key in parallel and walks its subtree depth-first through the private
 * RegistryKeys recursion. It collects keys whose last name segment contains the search text as
 * RegistryResult values of hive, view and hive-relative path, which DeleteKey reopens with full
 * control to remove. The recursive walker opens each subkey read-only, yields it, descends into
 * it, and disposes it afterwards, so a yielded key must not be used once its subtree has been
 * walked.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solrilor.Utils
{
    public class RegistryHelper
    {
        public static IEnumerable<RegistryResult> FindKeys(string keyName)
        {
            // Enum.GetValues returns a RegistryHive[] at run time, so this cast succeeds and
            // Parallel.ForEach receives typed items.
            var regHive = (IEnumerable<RegistryHive>)Enum.GetValues(typeof(RegistryHive));
            var x = Enum.GetValues(typeof(RegistryView));

            foreach (var regViewItem in x)
            {
                if ((RegistryView)regViewItem == RegistryView.Default)
                {
                    continue;
                }

                // A fresh bag is made for each view. Hive bodies add to it concurrently, and it is
                // yielded only after Parallel.ForEach has finished every hive of that view, in no
                // fixed order.
                var findResult = new ConcurrentBag<RegistryResult>();
                // FindKeys is an iterator, so none of this runs until the caller enumerates. An
                // exception thrown in any hive body surfaces from Parallel.ForEach as an
                // AggregateException.
                Parallel.ForEach(regHive, currentRegHive =>
                {
                    // These two hives are skipped here, although the public RegistryKeys walk
                    // includes them.
                    if (currentRegHive == RegistryHive.DynData || currentRegHive == RegistryHive.PerformanceData)
                        return;

                    using (RegistryKey rootKey = RegistryKey.OpenBaseKey(currentRegHive, (RegistryView)regViewItem))
                    {
                        string currentKeyName = GetKeyName(rootKey.Name);
                        // string.Contains is ordinal and case-sensitive. Only the last path
                        // segment is tested, so a matching parent name is not reported again for
                        // each child.
                        if (currentKeyName.Contains(keyName))
                        {
                            var r = new RegistryResult(currentRegHive, (RegistryView)regViewItem, rootKey.Name.Replace(currentKeyName + "\\", ""));
                            findResult.Add(r);
                        }

                        var keys = RegistryKeys(rootKey);
                        foreach (RegistryKey key in keys)
                        {
                            currentKeyName = GetKeyName(key.Name);
                            if (currentKeyName.Contains(keyName))
                            {
                                // The stored path is relative to the hive:
                                // "HKEY_CURRENT_USER\Software\Foo" becomes "Software\Foo", the
                                // form DeleteKey passes to OpenSubKey.
                                var r = new RegistryResult(currentRegHive, (RegistryView)regViewItem, key.Name.Replace(rootKey.Name + "\\", ""));
                                findResult.Add(r);
                            }
                        }
                    }
                });

                foreach (var result in findResult)
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Yields the base key for every non-default view and every hive, each followed depth-first
        /// by its readable subkeys. Each base key is disposed by its using block once its subtree
        /// is exhausted or the caller disposes the enumerator.
        /// </summary>
        public static IEnumerable<RegistryKey> RegistryKeys()
        {
            Array regHive = Enum.GetValues(typeof(RegistryHive));
            Array regView = Enum.GetValues(typeof(RegistryView));

            foreach (var regViewItem in regView)
            {
                if ((RegistryView)regViewItem == RegistryView.Default)
                {
                    continue;
                }

                foreach (var regHiveItem in regHive)
                {
                    using (RegistryKey rootKey = RegistryKey.OpenBaseKey((RegistryHive)regHiveItem, (RegistryView)regViewItem))
                    {
                        yield return rootKey;
                        foreach (var key in RegistryKeys(rootKey))
                        {
                            yield return key;
                        }
                    }
                }
            }
        }

        private static IEnumerable<RegistryKey> RegistryKeys(RegistryKey key)
        {
            string[] subKeyNames = null;

            // A key whose subkey names cannot be read counts as having no children, so the walk
            // continues past access errors.
            try
            {
                subKeyNames = key.GetSubKeyNames();
            }
            catch (Exception)
            {
                subKeyNames = new string[0];
            }

            foreach (var subKeyName in subKeyNames)
            {
                RegistryKey subKey = null;
                try
                {
                    // Opens the subkey read-only; an exception or a null result skips that subkey
                    // and its whole subtree.
                    subKey = key.OpenSubKey(subKeyName);
                }
                catch (Exception)
                {
                }

                if (subKey != null)
                {
                    yield return subKey;
                    foreach (var childKey in RegistryKeys(subKey))
                    {
                        yield return childKey;
                    }
                    // The key is disposed only after its entire subtree has been yielded.
                    subKey.Dispose();
                }

                subKey = null;
            }
        }

        /// <summary>
        /// Returns false when the key cannot be opened or deleted. A missing path makes OpenSubKey
        /// return null, and the exception that follows is caught like any other.
        /// </summary>
        public static bool DeleteKey(RegistryResult result)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(result.Hive, result.View))
            {
                if (root == null)
                {
                    return false;
                }

                try
                {
                    using (RegistryKey key = root.OpenSubKey(result.Path,
                        RegistryKeyPermissionCheck.ReadWriteSubTree,
                        System.Security.AccessControl.RegistryRights.FullControl))
                    {
                        // DeleteSubKey throws for a key that has children, so a key with subkeys
                        // needs DeleteSubKeyTree.
                        if (key.SubKeyCount > 0)
                        {
                            root.DeleteSubKeyTree(result.Path);
                        }
                        else
                        {
                            root.DeleteSubKey(result.Path);
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the text after the last backslash, for example "Foo" for
        /// "HKEY_CURRENT_USER\Software\Foo", or the whole name when there is no backslash.
        /// </summary>
        private static string GetKeyName(string name)
        {
            string[] s = name.Split(new[] { '\\' });
            return s[s.Length - 1];
        }
    }

    public class RegistryResult
    {
        private RegistryHive _hive;
        private RegistryView _view;
        private string _path;

        public RegistryResult(RegistryHive hive, RegistryView view, string path)
        {
            _hive = hive;
            _view = view;
            _path = path;
        }

        public RegistryHive Hive { get { return _hive; } }
        public RegistryView View { get { return _view; } }
        public string Path { get { return _path; } }
        /// <summary>
        /// Each read opens a new base key handle, and disposing it is left to the caller.
        /// </summary>
        public RegistryKey RegistryRootKey { get { return RegistryKey.OpenBaseKey(Hive, View); } }

        public override string ToString()
        {
            return string.Format("{0}\\{1}", RegistryRootKey.Name, Path);
        }
    }
}
