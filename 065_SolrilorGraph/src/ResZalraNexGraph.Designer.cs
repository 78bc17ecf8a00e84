namespace Solrilor.Graph {
    /// <summary>
    ///   Strongly typed resource class for the texts of the graph library.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResZalraNexGraph {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ResZalraNexGraph() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solrilor.Graph.ResZalraNexGraph", typeof(ResZalraNexGraph).Assembly);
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
        
        internal static string CellBoundsNotAssigned {
            get {
                return ResourceManager.GetString("CellBoundsNotAssigned", resourceCulture);
            }
        }
        
        internal static string DataArraysHaveDifferentLengths {
            get {
                return ResourceManager.GetString("DataArraysHaveDifferentLengths", resourceCulture);
            }
        }
        
        internal static string DrawingNotEstablished {
            get {
                return ResourceManager.GetString("DrawingNotEstablished", resourceCulture);
            }
        }
        
        internal static string InvalidNumberFormat {
            get {
                return ResourceManager.GetString("InvalidNumberFormat", resourceCulture);
            }
        }
        
        internal static string SubDivisorsMustBe0 {
            get {
                return ResourceManager.GetString("SubDivisorsMustBe0", resourceCulture);
            }
        }
    }
}
