/*
 * Accepts a name as one HDF5 path component: nonempty, no NUL or '/', not '.' or '..'.
 */
using System;
using HDF5.Library.Native;

namespace HDF5
{
    class HDF5Utils
    {
        public static bool ValidHDF5Name(String name)
        {
            return name.Length > 0 && name.IndexOf('\0') < 0 && name.IndexOf('/') < 0 && name != "." && name != "..";
        }
    }
}
