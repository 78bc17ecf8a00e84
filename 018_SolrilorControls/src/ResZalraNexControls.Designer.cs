namespace Solrilor.Controls
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResZalraNexControls {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResZalraNexControls() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solrilor.Controls.ResZalraNexControls", typeof(ResZalraNexControls).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AtLeastOneOfTheColorsMustBeOpaque {
            get {
                return ResourceManager.GetString("AtLeastOneOfTheColorsMustBeOpaque", resourceCulture);
            }
        }
        
        internal static string NewValueMustBeOfTypeCollection {
            get {
                return ResourceManager.GetString("NewValueMustBeOfTypeCollection", resourceCulture);
            }
        }
        
        internal static string ValueMustBeOfTypeCollection {
            get {
                return ResourceManager.GetString("ValueMustBeOfTypeCollection", resourceCulture);
            }
        }
    }
}
