/*
 * Defines three public string constants, each holding the text of its own name.
 */
namespace Solrilor.TransPC.Devices.Api2
{
    public static class BoardInfoDefinitions
    {
        public const string SerialNr = "SerialNr";
        public const string NumberOfInputs = "NumberOfInputs";
        public const string BoardType = "BoardType";
    }
}
