// Stand-in for the I18N library's ControlsFactory (the library is not to be had): only the text
// normalisation 022's FFT axis calls.
namespace I18N
{
    public static class ControlsFactory
    {
        /// <summary>
        /// Number texts of some cultures group digits with the narrow or the figure no-break
        /// space, which fonts often do not have; they become the common no-break space.
        /// </summary>
        public static string NormalizeInvisibleNoBreakingSpace(string text)
        {
            if (text == null)
                return null;
            return text.Replace('\u202F', '\u00A0').Replace('\u2007', '\u00A0');
        }
    }
}
