using System.Collections.Generic;

namespace Solrilor.Plots.UserInterface
{
    /// <summary>
    /// The mnemonic tables of an application: names that a digital bus shows for its values.
    /// Stored with the layout.
    /// </summary>
    public class MnemonicData
    {
        public List<MnemonicTable> Tables = new List<MnemonicTable>();
    }

    /// <summary>
    /// One named table of bus values and their texts.
    /// </summary>
    public class MnemonicTable
    {
        public string TableName = "";

        public List<MnemonicEntry> Entries = new List<MnemonicEntry>();

        /// <summary>
        /// The text for a bus value, null when the table has none.
        /// </summary>
        public string GetText(int value)
        {
            MnemonicEntry entry = Entries.Find(item => item.Value == value);
            return entry == null ? null : entry.Text;
        }
    }

    public class MnemonicEntry
    {
        public int Value;
        public string Text;
    }
}
