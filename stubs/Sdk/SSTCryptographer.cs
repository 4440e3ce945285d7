// Stand-in for the maker's request encryption library (DalnetoBase.Web.Encryption.SSTCryptographer),
// which cannot be had: AES-256-CBC with the key taken as the SHA-256 of the key string, a random
// 16-byte IV put before the cipher text, the whole returned as base64 text (it holds '+', '/', '=').
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalnetoBase.Web.Encryption
{
    public static class SSTCryptographer
    {
        public static string Encrypt(string text, string key)
        {
            using (var aes = CreateAes(key))
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var encryptor = aes.CreateEncryptor())
                    using (var crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        crypto.Write(plain, 0, plain.Length);
                        crypto.FlushFinalBlock();
                        return Convert.ToBase64String(output.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Throws (FormatException or CryptographicException) when the text is not base64 or the
        /// key is wrong.
        /// </summary>
        public static string Decrypt(string cipher, string key)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using (var aes = CreateAes(key))
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length < ivLength)
                {
                    throw new CryptographicException("Cipher text is too short.");
                }
                byte[] iv = new byte[ivLength];
                Array.Copy(data, iv, ivLength);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
