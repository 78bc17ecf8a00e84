using System;
using System.IO;

namespace Solrilor.Utils
{

    /// <summary>
    /// return Assembly Information
    /// </summary>
    public static class AssemblyHelper
        {

        /// <summary>
        /// Test if the file is a .exe or .dll
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>True if the File is an Assembly or false if the File is not an Assembly or could not be loaded</returns>
        public static bool IsAssembly(string filepath)
        {
            long peHeader;
            long netHeader;
            UInt16 numSections;
            UInt32[] iatDataDirectory = new uint[16];
            UInt32[] iatVirtualAddress = new uint[16];

            try
            {
                // Any failure ends in the catch and returns false. That includes a missing file,
                // denied access, or a file too short to hold the headers.
                Stream fStream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
                using (BinaryReader r = new BinaryReader(fStream))
                {
                    //verify the location of the file
                    fStream.Position = 0x3C;
                    // Offset 0x3C of the DOS header holds the file offset of the PE signature.
                    peHeader = r.ReadUInt32();
                    fStream.Position = peHeader;
                    uint signature = r.ReadUInt32();
                    ushort Machine = r.ReadUInt16();
                    numSections = r.ReadUInt16();
                    uint timestamp = r.ReadUInt32();
                    uint ptrSymbolTable = r.ReadUInt32();
                    uint numSymbols = r.ReadUInt32();
                    UInt16 optHeaderSize = r.ReadUInt16();
                    UInt16 characteristics = r.ReadUInt16();
                    long optHeaderStart = fStream.Position;
                    UInt16 optMagic = r.ReadUInt16();

                    // The data directories begin 0x60 bytes (0x70 for PE32+) into the optional header, which
                    // follows the 20-byte COFF header just read. A position above 65535 makes
                    // ToUInt16 throw, which also yields false.
                    netHeader = System.Convert.ToUInt16(System.Convert.ToUInt16(optHeaderStart) + (optMagic == 0x20b ? 0x70 : 0x60));
                    fStream.Position = netHeader;

                    for (int i = 0; i < 15; i++)
                    {
                        iatDataDirectory[i] = r.ReadUInt32();
                        iatVirtualAddress[i] = r.ReadUInt32();
                    }
                }

                // Directory entry 14 is the CLR runtime header, and a nonzero address there marks
                // a managed assembly.
                return !(iatDataDirectory[14] == 0);
            }

            catch (Exception)
            {
                return false;
            }
        }
    }
}
