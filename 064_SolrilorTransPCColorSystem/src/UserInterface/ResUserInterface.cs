namespace Solrilor.TransPC.ColorSystem.UserInterface
{
    /// <summary>
    /// Strongly typed access to ResUserInterface.resx: the texts of the colour chooser dialog and
    /// its example picture.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResUserInterface
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Solrilor.TransPC.ColorSystem.UserInterface.ResUserInterface", typeof(ResUserInterface).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap ColorInputExample
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ColorInputExample", Culture); }
        }

        internal static string Error
        {
            get { return ResourceManager.GetString("Error", Culture); }
        }

        internal static string ErrorLoadingInputColors
        {
            get { return ResourceManager.GetString("ErrorLoadingInputColors", Culture); }
        }

        internal static string OpenColorTemplate
        {
            get { return ResourceManager.GetString("OpenColorTemplate", Culture); }
        }

        internal static string TraceColorDefinitions
        {
            get { return ResourceManager.GetString("TraceColorDefinitions", Culture); }
        }
    }
}
