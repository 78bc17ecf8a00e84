using System.Globalization;

namespace Solrilor.Utils
{
    /// <summary>
    /// Entry of a language list: one of LanguageManager's cultures, shown by its own name.
    /// </summary>
    public class LanguageItem
    {
        public LanguageItem(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }

        public CultureInfo CultureInfo { get; private set; }

        public override string ToString()
        {
            return CultureInfo.NativeName;
        }
    }
}
