namespace Solrilor.Utils {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResUtils {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResUtils() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solrilor.Utils.ResUtils", typeof(ResUtils).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture для текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///íà áåç XX online.
        /// </summary>
        internal static string CopyingError {
            get {
                return ResourceManager.GetString("CopyingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///véÒâF ×UÙîæ˘  (Hex-=≠≠JÅS“nã^-=°˝).
        /// </summary>
        internal static string ImageNotFound {
            get {
                return ResourceManager.GetString("ImageNotFound", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string QuantityNameDimensionless {
            get {
                return ResourceManager.GetString("QuantityNameDimensionless", resourceCulture);
            }
        }
        
        internal static string QuantityNameCustom {
            get {
                return ResourceManager.GetString("QuantityNameCustom", resourceCulture);
            }
        }
        
        internal static string QuantityNameElectricPotential {
            get {
                return ResourceManager.GetString("QuantityNameElectricPotential", resourceCulture);
            }
        }
        
        internal static string QuantityNameElectricCurrent {
            get {
                return ResourceManager.GetString("QuantityNameElectricCurrent", resourceCulture);
            }
        }
        
        internal static string QuantityNameLength {
            get {
                return ResourceManager.GetString("QuantityNameLength", resourceCulture);
            }
        }
        
        internal static string QuantityNameArea {
            get {
                return ResourceManager.GetString("QuantityNameArea", resourceCulture);
            }
        }
        
        internal static string QuantityNameTime {
            get {
                return ResourceManager.GetString("QuantityNameTime", resourceCulture);
            }
        }
        
        internal static string QuantityNamePressure {
            get {
                return ResourceManager.GetString("QuantityNamePressure", resourceCulture);
            }
        }
        
        internal static string QuantityNameElectricCharge {
            get {
                return ResourceManager.GetString("QuantityNameElectricCharge", resourceCulture);
            }
        }
        
        internal static string QuantityNameForce {
            get {
                return ResourceManager.GetString("QuantityNameForce", resourceCulture);
            }
        }
        
        internal static string QuantityNameAcceleration {
            get {
                return ResourceManager.GetString("QuantityNameAcceleration", resourceCulture);
            }
        }
        
        internal static string QuantityNameSpeed {
            get {
                return ResourceManager.GetString("QuantityNameSpeed", resourceCulture);
            }
        }
        
        internal static string QuantityNameTemperature {
            get {
                return ResourceManager.GetString("QuantityNameTemperature", resourceCulture);
            }
        }
        
        internal static string QuantityNameMass {
            get {
                return ResourceManager.GetString("QuantityNameMass", resourceCulture);
            }
        }
        
        internal static string QuantityNameEnergy {
            get {
                return ResourceManager.GetString("QuantityNameEnergy", resourceCulture);
            }
        }
        
        internal static string QuantityNameRatio {
            get {
                return ResourceManager.GetString("QuantityNameRatio", resourceCulture);
            }
        }
    }
}
