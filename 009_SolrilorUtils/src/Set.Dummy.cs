namespace Solrilor.Utils
{
    public partial class Set<T>
    {
        /// <summary>
        /// Placeholder value of the internal dictionary; it carries nothing.
        /// </summary>
        [System.Serializable]
        private class Dummy
        {
        }
    }
}
