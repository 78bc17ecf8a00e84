/*
 * Describes a device parameter by its id, the level it applies to, and whether it can be read and
 * written. The two-argument constructor grants both read and write. The parameterless one leaves
 * Id null, Level at System and both flags false.
 */
namespace Solrilor.Devices
{
    public enum AccessLevel
    {
        System,
        Device,
        Board,
        Channel
    };

    public class ParameterAccess
    {
        public ParameterAccess()
        {
        }

        public ParameterAccess(string id, AccessLevel accessLevel, bool canRead, bool canWrite)
        {
            Id = id;
            Level = accessLevel;
            CanRead = canRead; 
            CanWrite = canWrite;
        }

        public ParameterAccess(string id, AccessLevel accessLevel) : this(id, accessLevel, true, true)
        {
        }

        public string Id { get; set; }

        public AccessLevel Level { get; set; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }
    }
}
