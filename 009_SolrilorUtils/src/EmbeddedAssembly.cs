using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Solrilor.Utils
{
    public class EmbeddedAssembly
    {
        /// <summary>
        /// Keyed by assembly FullName. Loading the same assembly twice makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        static Dictionary<string, Assembly> dic;

        /// <summary>
        /// Ładuje dll jako embeded resource do dziedziczonego assemblera
        /// </summary>
        /// <param name="embeddedResource">Nazwa pliku  (file manager -> embedded resource) utworzonego jako embedded resource</param>
        /// <param name="fileName">Nazwa ładowanego dynamicznie asemblera</param>
        /// <example>
        /// // kod musi znaleźć się w pliku który nie dziedziczy po żadnej bibliotece wymienionej za pomocą "using ..." na początku pliku
        /// static FormMain()
        /// {
        ///     EmbeddedAssembly.Load("Vixen.Vendor.Ftd2xx.dll", "Ftd2xx.dll");
        /// }
        /// </example>        
        public static void Load(string embeddedResource, string fileName)
        {
            if (dic == null)            
                dic = new Dictionary<string, Assembly>();

            byte[] ba = null;
            Assembly asm = null;

            // The resource name must match the manifest resource name exactly, including its
            // namespace prefix.
            using (Stream stm = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedResource))
            {
                if (stm == null)
                    throw new Exception(embeddedResource + " is not found in Embedded Resources.");

                // try load assemly 
                ba = new byte[(int)stm.Length];
                stm.Read(ba, 0, (int)stm.Length);
                try
                {
                    // Loading from memory is tried first. On any failure the bytes are written to
                    // a temp file and loaded from disk.
                    asm = Assembly.Load(ba);
                    dic.Add(asm.FullName, asm);
                    return;
                }
                catch { }
            }

            bool fileOk = false;
            string tempFile = "";

            // oblicza hash dla danej tablicy bajtów
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            {
                string fileHash = BitConverter.ToString(sha1.ComputeHash(ba)).Replace("-", string.Empty);

                tempFile = Path.GetTempPath() + fileName;
                
                // An existing temp file is reused only when its SHA1 hash matches the embedded
                // bytes. Otherwise it is overwritten.
                if (File.Exists(tempFile))
                {
                    byte[] bb = File.ReadAllBytes(tempFile); 
                    string tempFileHash = BitConverter.ToString(sha1.ComputeHash(bb)).Replace("-", string.Empty);
                    
                    // oblicza hash dla pliku tymczasowego oraz weryfikuje względem tablicy ba
                    if (fileHash == tempFileHash)
                    {
                        fileOk = true;
                    } 
                    else
                    {
                        fileOk = false;
                    }
                }
                else
                    fileOk = false;
            }

            if (!fileOk)
            {
                File.WriteAllBytes(tempFile, ba);
            }
            
            asm = Assembly.LoadFile(tempFile);

            dic.Add(asm.FullName, asm);

            return;
        }

        public static Assembly Get(string assemblyFullName)
        {
            // Returns null when nothing has been loaded or the full name is unknown. The match is
            // exact on FullName.
            if (dic == null || dic.Count == 0)
                return null;

            if (dic.ContainsKey(assemblyFullName))
            {
                return dic[assemblyFullName];
            }

            return null;
        }
    }
}
