// Stand-in for AvoEx's AesEncryptor: real AES (System.Security.Cryptography, CBC with PKCS7 padding) under a fixed key
// of the stand-in's own; each encryption gets a fresh IV, kept in front of the cipher text, and the result is base64.
// A value that doesn't decrypt (not base64, wrong length or padding) gives null rather than throwing, so callers that
// compare the result with an expected text just see "not that".
using System;
using System.Security.Cryptography;
using System.Text;

namespace AvoEx
{
    public static class AesEncryptor
    {
        private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("RoadTrip2017 stand-in AesEncryptor key"));
        private const int IvSize = 16;

        public static string Encrypt(string value) => value == null ? null : Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(value)));

        public static byte[] Encrypt(byte[] data)
        {
            if (data == null) return null;
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(data, aes.IV, PaddingMode.PKCS7);
                var result = new byte[IvSize + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IvSize);
                Buffer.BlockCopy(cipher, 0, result, IvSize, cipher.Length);
                return result;
            }
        }

        /// <summary>The plain bytes, or null if the data doesn't decrypt.</summary>
        public static byte[] Decrypt(byte[] data)
        {
            if (data == null || data.Length < IvSize * 2 || data.Length % IvSize != 0) return null;
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = key;
                    var iv = new byte[IvSize];
                    Buffer.BlockCopy(data, 0, iv, 0, IvSize);
                    return aes.DecryptCbc(new ReadOnlySpan<byte>(data, IvSize, data.Length - IvSize), iv, PaddingMode.PKCS7);
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        public static byte[] Decrypt(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            try
            {
                return Decrypt(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>The plain text, or null if the value doesn't decrypt.</summary>
        public static string DecryptString(string base64)
        {
            var bytes = Decrypt(base64);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }
    }
}
