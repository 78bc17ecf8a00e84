namespace Solrilor.FFT
{
    /// <summary>Resource class</summary>
    /// <remarks>Internal class containing resource strings for internationalisation.</remarks>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class ResFFT
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal ResFFT()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Solrilor.FFT.ResFFT", typeof(ResFFT).Assembly);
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

        internal static string CannotTakeLogOfZeroOrNegativeNumber
        {
            get
            {
                return ResourceManager.GetString("CannotTakeLogOfZeroOrNegativeNumber", resourceCulture);
            }
        }

        internal static string DimensionArrayMustNotHaveLength0
        {
            get
            {
                return ResourceManager.GetString("DimensionArrayMustNotHaveLength0", resourceCulture);
            }
        }

        internal static string InPlaceRealFFTIsNotSupportedForMultipleDimensions
        {
            get
            {
                return ResourceManager.GetString("InPlaceRealFFTIsNotSupportedForMultipleDimensions", resourceCulture);
            }
        }

        internal static string KMustNotBeGreaterThanN
        {
            get
            {
                return ResourceManager.GetString("KMustNotBeGreaterThanN", resourceCulture);
            }
        }

        internal static string NMustBe2
        {
            get
            {
                return ResourceManager.GetString("NMustBe2", resourceCulture);
            }
        }

        internal static string NumbersMustNotBeNegative
        {
            get
            {
                return ResourceManager.GetString("NumbersMustNotBeNegative", resourceCulture);
            }
        }

        internal static string Only1Or1AreAllowed
        {
            get
            {
                return ResourceManager.GetString("Only1Or1AreAllowed", resourceCulture);
            }
        }

        internal static string OnlyDCTTypeIIIIIIAndIVAreSupported
        {
            get
            {
                return ResourceManager.GetString("OnlyDCTTypeIIIIIIAndIVAreSupported", resourceCulture);
            }
        }

        internal static string OnlyDSTTypeIIIIIIAndIVAreSupported
        {
            get
            {
                return ResourceManager.GetString("OnlyDSTTypeIIIIIIAndIVAreSupported", resourceCulture);
            }
        }

        internal static string SpecifiedDataRangeIsOutsideTheBoundsOfTheArray
        {
            get
            {
                return ResourceManager.GetString("SpecifiedDataRangeIsOutsideTheBoundsOfTheArray", resourceCulture);
            }
        }

        internal static string SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray
        {
            get
            {
                return ResourceManager.GetString("SpecifiedInputDataRangeIsOutsideTheBoundsOfTheArray", resourceCulture);
            }
        }

        internal static string SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray
        {
            get
            {
                return ResourceManager.GetString("SpecifiedOutputDataRangeIsOutsideTheBoundsOfTheArray", resourceCulture);
            }
        }

        internal static string TheInputAndOutputDataRangeMustNotOverlap
        {
            get
            {
                return ResourceManager.GetString("TheInputAndOutputDataRangeMustNotOverlap", resourceCulture);
            }
        }

        internal static string XMinMustBeSmallerThanXMax
        {
            get
            {
                return ResourceManager.GetString("XMinMustBeSmallerThanXMax", resourceCulture);
            }
        }
    }
}
