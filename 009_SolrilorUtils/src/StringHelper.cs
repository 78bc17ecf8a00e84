using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Solrilor.Utils
{
    /// <summary>
    /// String comparison, replacement and rendering helpers.
    /// </summary>
    public static class StringHelper
    {
        private static readonly Random _random = new Random();
        private const string RandomChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Ordinal comparison; null and empty count as equal.
        /// </summary>
        public static bool CompareString(string a, string b)
        {
            return CompareString(a, b, StringComparison.Ordinal);
        }

        /// <summary>
        /// True when both strings are equal under comparison; null and empty count as equal.
        /// </summary>
        public static bool CompareString(string a, string b, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
                return true;
            return string.Equals(a, b, comparison);
        }

        /// <summary>
        /// Replaces the length characters at index by replacement.
        /// </summary>
        public static string Replace(string text, string replacement, int index, int length)
        {
            return text.Substring(0, index) + replacement + text.Substring(index + length);
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, found with the given comparison, by newValue.
        /// </summary>
        public static string Replace(string text, string oldValue, string newValue, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
                return text;
            var result = new StringBuilder();
            int pos = 0;
            int found;
            while ((found = text.IndexOf(oldValue, pos, comparison)) >= 0)
            {
                result.Append(text, pos, found - pos).Append(newValue);
                pos = found + oldValue.Length;
            }
            result.Append(text, pos, text.Length - pos);
            return result.ToString();
        }

        /// <summary>
        /// Turns bare line feeds (as XML reading leaves them) back into "\r\n".
        /// </summary>
        public static string RestoreCR(string text)
        {
            if (text == null)
                return null;
            return text.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>
        /// Random letters and digits of the given length.
        /// </summary>
        public static string RandomString(int length)
        {
            var chars = new char[length];
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                    chars[i] = RandomChars[_random.Next(RandomChars.Length)];
            }
            return new string(chars);
        }

        /// <summary>
        /// A random string of 8 letters and digits.
        /// </summary>
        public static string GetRandomString()
        {
            return RandomString(8);
        }

        /// <summary>
        /// MD5 hash of the UTF-8 text as hexadecimal digits, upper case if asked for.
        /// </summary>
        public static string GetMD5Hash(string text, bool upperCase)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                var result = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    result.Append(b.ToString(upperCase ? "X2" : "x2"));
                return result.ToString();
            }
        }

        /// <summary>
        /// Shortens text with "..." at its end until it fits into width pixels in font.
        /// </summary>
        public static string TruncateString(string text, Font font, int width)
        {
            if (string.IsNullOrEmpty(text) || TextRenderer.MeasureText(text, font).Width <= width)
                return text;
            for (int length = text.Length - 1; length > 0; length--)
            {
                string candidate = text.Substring(0, length) + "...";
                if (TextRenderer.MeasureText(candidate, font).Width <= width)
                    return candidate;
            }
            return "...";
        }

        /// <summary>
        /// Appends one "Name: value" line for each public readable property of obj.
        /// </summary>
        public static void RenderProperties(StringBuilder builder, object obj)
        {
            if (obj == null)
                return;
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    AppendProperty(builder, property, obj);
            }
        }

        /// <summary>
        /// Appends one "Name: value" line for each public static property of type whose name is
        /// not a key of excludes.
        /// </summary>
        public static void RenderStaticProperties(StringBuilder builder, Type type, IDictionary<string, bool> excludes)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (property.CanRead && (excludes == null || !excludes.ContainsKey(property.Name)))
                    AppendProperty(builder, property, null);
            }
        }

        private static void AppendProperty(StringBuilder builder, PropertyInfo property, object obj)
        {
            object value;
            try
            {
                value = property.GetValue(obj);
            }
            catch (Exception ex)
            {
                value = ex.GetBaseException().Message;
            }
            builder.AppendLine(property.Name + ": " + value);
        }
    }
}
