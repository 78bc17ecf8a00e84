using System;
using System.Diagnostics;
using System.IO;

namespace Solrilor.Utils.Tracer
{
	public class LogFileManager
	{
        private static String id;

        public static FileStream OpenFile(String suffix)
        {
            // try to open log file with retrieved time span, do not initialize on first start
            FileStream stream = LogFileManager.OpenFile(suffix, ref id, TracerConfiguration.GetNewFileSizeThreshold(suffix));
            if (stream != null) return stream;

            // try to continue logging in a new file
            // it is important that all files but possibly the last one must be smaller
            // otherwise the first opened log file may cause all future log files to be "broken"
            // as a result, maximum space for log files is TracerConfiguration.MaximumLogSizeInMB * 2
            LogFileManager.id = null;
            return LogFileManager.OpenFile(suffix, ref id, TracerConfiguration.GetNewFileSizeThreshold(suffix));
        }

        public static FileStream OpenFile(String suffix, ref String fileId, Int64 maxSizeForAppend)
        {
            if (fileId == null)
            {
                // file id is null - must find one that has appendable size
                for (Int32 appendix = 0; true; appendix++)
                {
                    // The loop only ends when a file opens, so it keeps trying new numbers until
                    // one is small enough and not locked.
                    Debug.Assert(appendix < Int32.MaxValue, "Assertion error!", "Non-appendable files named \"node-YYMMDD\" and \"node-YYMMDD-N\" for all N < 2147483647!");

                    // try to open next file
                    String localFileId = String.Format(appendix == 0 ? @"{0:yyMMdd}" : @"{0:yyMMdd}-{1}", DateTime.UtcNow, appendix);
                    FileStream stream = LogFileManager.OpenFile(suffix, ref localFileId, maxSizeForAppend);
                    if (stream != null)
                    {
                        fileId = localFileId;
                        return stream;
                    }
                }
            }

            // trying to continue appending to an existing file
            String filePath = TracerConfiguration.LogFileNameBase + fileId + suffix;
            String dirName  = Path.GetDirectoryName(filePath);
            // GetDirectoryName returns null for a root path, which would make this line throw.
            if (dirName.Length > 0) Directory.CreateDirectory(dirName);
            try
            {
                // attempt to open for append
                FileStream stream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                // In Append mode the position starts at the end of the file, so it equals the
                // current file size.
                if (stream.Position > maxSizeForAppend)
                {
                    // file big enough, create new one
                    stream.Close();
                    return null;
                }
                // file small enough, continue
                return stream;
            }
            catch (IOException ex)
            {
                // error opening file
                if (ex.GetType() == typeof(IOException))
                {
                    // file probably has incompatible sharing mode, try to open another one
                    return null;
                }

                // other exceptions are not expected
                throw;
            }
        }
    }
}
