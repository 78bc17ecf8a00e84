namespace Solrilor.Controls.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx: the palette icon of the colour plate and
    /// the arrows of the expander header.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solrilor.Controls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap ArrowDown {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ArrowDown", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ArrowLeft {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ArrowLeft", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ArrowRight {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ArrowRight", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap ArrowUp {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ArrowUp", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap palette {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("palette", resourceCulture)));
            }
        }
    }
}
