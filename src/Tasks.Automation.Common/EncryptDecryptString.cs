using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// AES encryption of strings under a pass phrase; Decrypt throws on text that is not such a ciphertext.
    /// </summary>
    public static class EncryptDecryptString
    {
        /// <summary>
        /// The fixed salt makes the same key always derive the same AES key and IV. Changing it
        /// makes existing ciphertexts undecryptable.
        /// </summary>
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Tasks.Automation");

        public static string Encrypt(string plainText, string key)
        {
            using (Aes aes = CreateAes(key))
            using (MemoryStream output = new MemoryStream())
            {
                // The CryptoStream must be disposed before ToArray, so that the final padded block
                // is written.
                using (CryptoStream stream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plainText);
                    stream.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                // Throws on text that is not Base64, or whose padding does not check out under
                // this key.
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, Salt, 1000))
            {
                // 32 bytes selects AES-256. The IV is the next 16 bytes of the same derivation, so
                // equal plaintexts under one key give equal ciphertexts.
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
            }
            return aes;
        }
    }
}
