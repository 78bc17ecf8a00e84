/*
 * Declares an enum, nested in the partial Functions class, that names six kinds of version value
 * to choose between.
 */
namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        public enum VersionEnum
        {
            ProgramVersion,
            ServerVersion,
            BoardHardwareVersion,
            BoardDriverVersion,
            BoardFirmwareVersion,
            InputHardwareVersion
        }
    }
}
