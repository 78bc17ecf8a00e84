namespace Solrilor.FileExport.UserInterface {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResFileExport {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ResFileExport() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Solrilor.FileExport.UserInterface.ResFileExport", typeof(ResFileExport).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error saving file: {0}.
        /// </summary>
        internal static string ErrorSavingFileS0 {
            get {
                return ResourceManager.GetString("ErrorSavingFileS0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid channels..
        /// </summary>
        internal static string InvalidChannels {
            get {
                return ResourceManager.GetString("InvalidChannels", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No traces selected for saving..
        /// </summary>
        internal static string NoTracesSelectedForSaving {
            get {
                return ResourceManager.GetString("NoTracesSelectedForSaving", resourceCulture);
            }
        }
    }
}
