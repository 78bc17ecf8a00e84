/*
 * A mutable pair of identifier and value strings, created empty or with both set at once.
 */
namespace Solrilor.TransPC.Devices.Api2.Internal.SettingFiles
{
    public class Parameter3P
    {
        public Parameter3P() { }
        public Parameter3P(string id, string value)
        {
            Id = id;
            Value = value;
        }
        public string Id { get; set; }
        public string Value { get; set; }
    }
}
