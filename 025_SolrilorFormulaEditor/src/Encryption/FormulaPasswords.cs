using System;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor.Encryption
{
    /// <summary>
    /// Passwords the user chose to remember when opening an encrypted formula, kept for the running
    /// program per file and kind (normal or developer password), so that file opens without asking
    /// again.
    /// </summary>
    public static class FormulaPasswords
    {
        private static readonly Dictionary<string, string> _passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// True when a password is remembered for the file and it is the one the file holds
        /// encrypted.
        /// </summary>
        public static bool EncryptedPasswordExists(string filepath, string encryptedPassword, bool useDeveloperPassword)
        {
            string password;
            lock (_passwords)
            {
                if (!_passwords.TryGetValue(Key(filepath, useDeveloperPassword), out password))
                    return false;
            }
            return password.Equals(EncryptionHelper.DecryptRijndael(encryptedPassword));
        }

        /// <summary>
        /// Remembers the password entered for the file.
        /// </summary>
        public static void SetFormulaCode(string filepath, string password, bool useDeveloperPassword)
        {
            lock (_passwords)
            {
                _passwords[Key(filepath, useDeveloperPassword)] = password;
            }
        }

        private static string Key(string filepath, bool useDeveloperPassword)
        {
            return (useDeveloperPassword ? "D|" : "N|") + filepath;
        }
    }
}
