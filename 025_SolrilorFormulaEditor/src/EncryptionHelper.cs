using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Encrypts the text of a formula file with its password: AES (Rijndael with 128-bit blocks) in
    /// CBC mode, the key derived from the password with PBKDF2 and a random salt. The result is
    /// Base64 of salt, IV and cipher text, so the same text gives another string each time.
    /// </summary>
    public static class EncryptionHelper
    {
        // The formula file keeps its password encrypted under this phrase (EncryptedPassword); the
        // text itself is encrypted under the password.
        private const string StoredPasswordPhrase = "Solrilor.FormulaEditor.FormulaPassword";
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        /// <summary>
        /// Encrypts text with the password.
        /// </summary>
        public static string EncryptRijndael(string text, string password)
        {
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            using (var aes = CreateAes(password, salt))
            using (var stream = new MemoryStream())
            {
                aes.GenerateIV();
                stream.Write(salt, 0, salt.Length);
                stream.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                    crypto.Write(plain, 0, plain.Length);
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Decrypts text made by EncryptRijndael with the same password. A wrong password throws a
        /// CryptographicException.
        /// </summary>
        public static string DecryptRijndael(string cipherText, string password)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            using (var aes = CreateAes(password, salt))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = SaltSize + iv.Length;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, offset, data.Length - offset);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// Decrypts the password stored in a formula file.
        /// </summary>
        public static string DecryptRijndael(string encryptedPassword)
        {
            return DecryptRijndael(encryptedPassword, StoredPasswordPhrase);
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var derive = new Rfc2898DeriveBytes(password ?? "", salt, Iterations))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }
    }
}
