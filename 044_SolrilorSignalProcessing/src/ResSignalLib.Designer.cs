namespace Solrilor.SignalProcessing
{
    /// <summary>Resource class</summary>
    /// <remarks>Internal class containing resource strings for internationalisation.</remarks>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class ResSignalLib
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal ResSignalLib()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Solrilor.SignalProcessing.ResSignalLib", typeof(ResSignalLib).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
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

        internal static string DirectionMustBe1Or1
        {
            get
            {
                return ResourceManager.GetString("DirectionMustBe1Or1", resourceCulture);
            }
        }

        internal static string FreqMustBe0
        {
            get
            {
                return ResourceManager.GetString("FreqMustBe0", resourceCulture);
            }
        }

        internal static string TheEnumeratorIsNotPositionedAtALevelChange
        {
            get
            {
                return ResourceManager.GetString("TheEnumeratorIsNotPositionedAtALevelChange", resourceCulture);
            }
        }

        internal static string TheHighLevelMustBeGreaterThanTheLowLevel
        {
            get
            {
                return ResourceManager.GetString("TheHighLevelMustBeGreaterThanTheLowLevel", resourceCulture);
            }
        }

        internal static string TheNumberOfBinsMustBePositiveButIsZero
        {
            get
            {
                return ResourceManager.GetString("TheNumberOfBinsMustBePositiveButIsZero", resourceCulture);
            }
        }

        internal static string TheSpecifiedDataRangeFallsOutsideOfTheArrayIndexRange
        {
            get
            {
                return ResourceManager.GetString("TheSpecifiedDataRangeFallsOutsideOfTheArrayIndexRange", resourceCulture);
            }
        }

        internal static string TheUpperWindowLevelMustBeGreaterThanTheLowerWindowLevel
        {
            get
            {
                return ResourceManager.GetString("TheUpperWindowLevelMustBeGreaterThanTheLowerWindowLevel", resourceCulture);
            }
        }
    }
}
