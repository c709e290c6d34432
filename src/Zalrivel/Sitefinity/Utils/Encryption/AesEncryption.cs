/*
 * Encrypts text so that the same input gives different output on each call, by drawing a new salt
 * per call and using the fresh IV that Aes.Create supplies. DecryptStringAES reads the layout back
 * by fixed offsets, the 16-byte salt first and then one AES block of IV. Both sides derive a
 * 32-byte, AES-256 key from the secret and salt through GetKey, so SaltSize, KeyIterations and the
 * key length must stay the same on both sides or stored values no longer decrypt.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Encryption
{
    /// <summary>
    /// Encrypted text is "AES:" and the Base64 of a random salt, a random IV and the cipher text; the
    /// key is derived from the secret and the salt with PBKDF2.
    /// </summary>
    public class AesEncryption : IEncryption
    {
        private const string Prefix = "AES:";
        private const int SaltSize = 16;
        private const int KeyIterations = 1000;

        public bool IsEncrypted(string value)
        {
            return value != null && value.StartsWith(Prefix, StringComparison.Ordinal);
        }

        public string EncryptStringAES(string plainText, string secret)
        {
            plainText = plainText ?? throw new ArgumentNullException(nameof(plainText));

            using (var aes = Aes.Create())
            using (var output = new MemoryStream())
            {
                var salt = new byte[SaltSize];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(salt);
                }

                aes.Key = GetKey(secret, salt);
                output.Write(salt, 0, salt.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream flushes the final padded block into output; ToArray
                // still works on the MemoryStream after the CryptoStream has closed it.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(bytes, 0, bytes.Length);
                }

                return Prefix + Convert.ToBase64String(output.ToArray());
            }
        }

        public string DecryptStringAES(string cipherText, string secret)
        {
            if (!IsEncrypted(cipherText))
            {
                throw new ArgumentException("The text is not encrypted.", nameof(cipherText));
            }

            // Text after the prefix that is not valid Base64 throws FormatException.
            var data = Convert.FromBase64String(cipherText.Substring(Prefix.Length));

            using (var aes = Aes.Create())
            {
                var ivSize = aes.BlockSize / 8;
                aes.Key = GetKey(secret, data.Take(SaltSize).ToArray());
                aes.IV = data.Skip(SaltSize).Take(ivSize).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    // Example: with the default 128-bit block, ivSize is 16, so the cipher text
                    // starts at byte 32; a wrong secret or altered bytes usually throws
                    // CryptographicException from the padding check.
                    var bytes = decryptor.TransformFinalBlock(data, SaltSize + ivSize, data.Length - SaltSize - ivSize);
                    return Encoding.UTF8.GetString(bytes);
                }
            }
        }

        private static byte[] GetKey(string secret, byte[] salt)
        {
            using (var deriveBytes = new Rfc2898DeriveBytes(secret, salt, KeyIterations))
            {
                return deriveBytes.GetBytes(32);
            }
        }
    }
}
