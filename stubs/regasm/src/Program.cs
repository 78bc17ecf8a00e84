// Stand-in for the .NET Framework's Assembly Registration Tool (regasm.exe), which does not exist
// under Mono. It registers or unregisters the COM-creatable classes of an assembly in the registry
// that Mono keeps (HKEY_CLASSES_ROOT: ProgId and CLSID keys, InprocServer32 with class, assembly,
// runtime version and, with /codebase, the code base), and prints what it did. It writes no type
// library: /tlb is reported as not written.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Solrilor.Stubs.RegAsm
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string file = args.FirstOrDefault(a => !a.StartsWith("/"));
            bool unregister = args.Contains("/u", StringComparer.OrdinalIgnoreCase);
            bool codebase = args.Contains("/codebase", StringComparer.OrdinalIgnoreCase);
            string tlb = args.Where(a => a.StartsWith("/tlb", StringComparison.OrdinalIgnoreCase)).Select(a => a.Substring(4).TrimStart(':')).FirstOrDefault();
            if (file == null)
            {
                Console.WriteLine("Syntax: regasm AssemblyPath [/u] [/codebase] [/tlb[:FileName]]");
                return 100;
            }
            // Relative names are looked up in the working directory, then beside this tool.
            string path = File.Exists(file) ? Path.GetFullPath(file) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            try
            {
                Assembly assembly = Assembly.LoadFrom(path);
                var types = assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && IsComVisible(t)).ToList();
                foreach (Type type in types)
                {
                    string clsid = type.GUID.ToString("B").ToUpperInvariant();
                    string progId = type.GetCustomAttribute<ProgIdAttribute>()?.Value ?? type.FullName;
                    if (unregister)
                    {
                        Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
                        Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid, false);
                        Console.WriteLine("Unregistered {0} {1} ({2})", type.FullName, clsid, progId);
                        continue;
                    }
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
                    {
                        key.SetValue("", type.FullName);
                        using (RegistryKey id = key.CreateSubKey("CLSID"))
                            id.SetValue("", clsid);
                    }
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
                    {
                        key.SetValue("", type.FullName);
                        using (RegistryKey id = key.CreateSubKey("ProgId"))
                            id.SetValue("", progId);
                        using (RegistryKey server = key.CreateSubKey("InprocServer32"))
                        {
                            server.SetValue("", "mscoree.dll");
                            server.SetValue("Class", type.FullName);
                            server.SetValue("Assembly", assembly.FullName);
                            server.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                            if (codebase)
                                server.SetValue("CodeBase", new Uri(path).AbsoluteUri);
                        }
                    }
                    Console.WriteLine("Registered {0} {1} ({2})", type.FullName, clsid, progId);
                }
                if (tlb != null && !unregister)
                    Console.WriteLine("Type library {0} not written: there is no COM type library exporter here.", tlb.Length > 0 ? tlb : Path.ChangeExtension(path, ".tlb"));
                Console.WriteLine(unregister ? "Types un-registered successfully" : "Types registered successfully");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("RegAsm : error RA0000 : " + ex.Message);
                return 100;
            }
        }

        /// <summary>ComVisible of the type, else of its assembly, else true (the default).</summary>
        private static bool IsComVisible(Type type)
        {
            ComVisibleAttribute visible = type.GetCustomAttribute<ComVisibleAttribute>() ?? type.Assembly.GetCustomAttribute<ComVisibleAttribute>();
            return visible == null || visible.Value;
        }
    }
}
