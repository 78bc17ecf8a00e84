using System;
using System.Text;

namespace Solrilor.NorlabexAwt
{
   /// <summary>
   /// Conversions of the .awt header fields.
   /// </summary>
   public static class Helper
   {
      internal static readonly DateTime Epoch = new DateTime(1970, 1, 1);

      /// <summary>
      /// The characters after the length byte; a length beyond the buffer is cut to it.
      /// </summary>
      public static string ReadPascalString(byte[] data)
      {
         if (data == null || data.Length == 0)
         {
            return "";
         }
         return Encoding.ASCII.GetString(data, 1, Math.Min(data[0], data.Length - 1));
      }

      /// <summary>
      /// The whole seconds of a time point; the caller adds NanoSec where it needs them.
      /// </summary>
      public static DateTime ConvertTriggerPoint(TPTime time)
      {
         return Epoch.AddSeconds(time.Seconds);
      }

      internal static TPTime ToTPTime(DateTime time)
      {
         long ticks = time.Ticks - Epoch.Ticks;
         return new TPTime { Seconds = (uint)(ticks / TimeSpan.TicksPerSecond), NanoSec = (uint)(ticks % TimeSpan.TicksPerSecond * 100) };
      }

      internal static byte[] ToPascalString(string text, int length)
      {
         var data = new byte[length];
         byte[] chars = Encoding.ASCII.GetBytes(text ?? "");
         data[0] = (byte)Math.Min(chars.Length, length - 1);
         Array.Copy(chars, 0, data, 1, data[0]);
         return data;
      }
   }
}
