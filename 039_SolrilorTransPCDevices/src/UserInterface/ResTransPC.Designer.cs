namespace Solrilor.TransPC.Devices.UserInterface
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class ResTransPC
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ResTransPC()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager temp = new ResourceManager("Solrilor.TransPC.Devices.UserInterface.ResTransPC", typeof(ResTransPC).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Connected
        {
            get
            {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }

        internal static string Error
        {
            get
            {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        internal static string NoDevicesFound
        {
            get
            {
                return ResourceManager.GetString("NoDevicesFound", resourceCulture);
            }
        }

        internal static string SearchDevices
        {
            get
            {
                return ResourceManager.GetString("SearchDevices", resourceCulture);
            }
        }
    }
}
