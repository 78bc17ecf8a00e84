/*
 * Declares a named symbol type and an enum of six version kinds, covering program, server, board
 * and input hardware.
 */
namespace Solrilor.FormulaEditor
{
    public interface SymType
    {
        string Name { get; }
    }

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
