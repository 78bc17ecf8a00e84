namespace Solrilor.Utils.Plugin
{
    /// <summary>
    /// What Plugin.TryLoad loads: the file, and whether instances of its compatible types are made.
    /// </summary>
    public class PluginConfiguration
    {
        public string Filepath { get; set; }

        public bool EnableCreateInstance { get; set; } = true;
    }
}
