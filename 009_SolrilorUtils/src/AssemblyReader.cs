/*
 * Reads metadata from one Assembly that may be null: company and product attributes, assembly and
 * file versions, the file location split into name and directory, and the referenced assemblies
 * found beside it. Each member that reads the assembly first checks for null and then returns an
 * empty string, a 0.0 Version, an empty list or null. The static factories pick the assembly from
 * the entry point, a type or an object's runtime type. The filename members derive from
 * AssemblyLocation, and ReferencedAssemblies filters by AssemblyPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Solrilor.Utils
{
    public class AssemblyReader
    {
        private Assembly _assembly;

        public AssemblyReader(Assembly assembly)
        {
            this._assembly = assembly;
        }

        public string CompanyName
        {
            get
            {
                if (this._assembly == null)
                {
                    return "";
                }
                else
                {
                    // Only the first AssemblyCompanyAttribute declared directly on the assembly is
                    // read.
                    AssemblyCompanyAttribute assemblyAttributeCompany = (AssemblyCompanyAttribute)this._assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0];
                    return assemblyAttributeCompany.Company;
                }
            }
        }

        public string ProductName
        {
            get
            {
                if (this._assembly == null)
                {
                    return "";
                }
                else
                {
                    AssemblyProductAttribute assemblyAttributeProduct = (AssemblyProductAttribute)this._assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
                    return assemblyAttributeProduct.Product;
                }
            }
        }

        /// <summary>
        /// For a Location of C:\app\Tool.exe this yields Tool; AssemblyFilename yields Tool.exe and
        /// AssemblyPath yields C:\app.
        /// </summary>
        public string AssemblyFilenameWithoutExtension
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(this.AssemblyLocation); }
        }

        public string AssemblyFilename
        {
            get { return System.IO.Path.GetFileName(this.AssemblyLocation); }
        }

        public string AssemblyLocation
        {
            get
            {
                if (this._assembly == null)
                {
                    return "";
                }
                else
                {
                    return this._assembly.Location;
                }
            }
        }

        public string AssemblyPath
        {
            get
            {
                if (this._assembly == null)
                {
                    return "";
                }
                else
                {
                    return System.IO.Path.GetDirectoryName(this._assembly.Location);
                }
            }
        }

        public List<string> ReferencedAssemblies()
        {
            List<string> rev = new List<string>();
            if (this._assembly == null)
            {
                return rev;
            }

            // Each reference is resolved by simple name only, so version and culture from the
            // AssemblyName play no part in which file is loaded.
            AssemblyName[] assemblies = _assembly.GetReferencedAssemblies();

            foreach (var item in assemblies)
            {
                Assembly assembly = null;
                try
                {
                    // The bare file name is resolved against the process's current directory, and
                    // a successful load leaves the assembly loaded in the process.
                    assembly = Assembly.LoadFrom(item.Name + ".dll");
                }
                catch (Exception)
                {
                }

                // A failed .dll load is swallowed and the .exe form is tried next; references
                // found under neither name are skipped.
                if (assembly == null)
                {
                    try
                    {
                        assembly = Assembly.LoadFrom(item.Name + ".exe");
                    }
                    catch (Exception)
                    {

                    }
                }

                if (assembly != null)
                {
                    string adress = assembly.Location;
                    // Only assemblies whose file lies in this assembly's directory or below it are
                    // kept, so framework references loaded from elsewhere drop out.
                    if (adress.StartsWith(this.AssemblyPath))
                    {
                        rev.Add(adress);
                    }
                }
            }
            return rev;
        }

        private string GetFilePathFromAssemblyName(AssemblyName assemblyName)
        {
            // Converts the reference's code base URI to a local directory and unescapes sequences
            // such as %20; with no code base it returns null.
            string codeBase = assemblyName.CodeBase;
            if (string.IsNullOrEmpty(codeBase)) return null;
            UriBuilder ub = new UriBuilder(codeBase);
            string localPath = Uri.UnescapeDataString(ub.Path);
            return System.IO.Path.GetDirectoryName(localPath);
        }

        public Version AssemblyFileVersion
        {
            get
            {
                // A null assembly reports version 0.0, as AssemblyVersion does.
                if (this._assembly == null) return new Version();
                AssemblyFileVersionAttribute assemblyFileVersionAttribute = (AssemblyFileVersionAttribute)this._assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)[0];
                return new Version(assemblyFileVersionAttribute.Version);
            }
        }

        public Version AssemblyVersion
        {
            get
            {
                if (this._assembly == null)
                {
                    return new Version();
                }
                else
                {
                    // This is the identity version from the assembly name, which can differ from
                    // the file version above.
                    return this._assembly.GetName().Version;
                }
            }
        }

        public Assembly Assembly
        {
            get
            {
                return this._assembly;
            }
        }



        //**************************************************************
        //****************** STATIC PART *******************************
        //**************************************************************

        public static AssemblyReader FromEntryAssembly()
        {
            // GetEntryAssembly can return null, for example when no managed entry point exists;
            // the reader then reports empty values.
            return new AssemblyReader(Assembly.GetEntryAssembly());
        }

        public static AssemblyReader FromType<T>()
        {
            return new AssemblyReader(Assembly.GetAssembly(typeof(T)));
        }

        public static AssemblyReader FromObject(Object obj)
        {
            // Uses the runtime type, so a derived object reports the assembly of the derived
            // class.
            return new AssemblyReader(Assembly.GetAssembly(obj.GetType()));
        }

        /// <summary>
        /// Gets the required attribute from the assembly and returns null if the requested attribute was not found.
        /// </summary>
        public T GetAssemblyAttribute<T>()
            where T : System.Attribute
        {
            if (this._assembly == null)
            {
                return null;
            }
            else
            {
                Object[] attributes = _assembly.GetCustomAttributes(typeof(T), false);
                if (attributes == null || attributes.Length == 0)
                {
                    return null;
                }
                else
                {
                    // Only attributes declared directly on the assembly are searched;
                    // SingleOrDefault throws if more than one of type T is present.
                    return attributes.OfType<T>().SingleOrDefault();
                }
            }
        }

    }
}
