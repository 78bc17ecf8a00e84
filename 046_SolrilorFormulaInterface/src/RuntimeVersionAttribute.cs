/*
 * Tags an assembly, class or method with a major.minor runtime version. For example, (2, 1) prints
 * as "Runtime Version: 2.1". System.Version throws for negative parts.
 */
using System;

namespace Solrilor.FormulaInterface
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public class RuntimeVersionAttribute : Attribute
    {
        public RuntimeVersionAttribute(Int32 major, Int32 minor)
        {
            Version = new Version(major, minor);
        }
        public Version Version { get; private set; }

        public override string ToString()
        {
            return $"Runtime Version: {Version.Major}.{Version.Minor}";
        }
    }
}
