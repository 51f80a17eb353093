/*
 * Computes the SHA-256 hash of a byte array and returns it as lowercase hexadecimal text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Jalsavo.AppearanceElements.Porters.Base
{
    public static class CryptoHelper
    {
        public static async Task<string> ToSha256(byte[] bytes)
        {
            using var ms = new MemoryStream(bytes);
            var hash = await SHA256.HashDataAsync(ms);
            return ConvertBytesToHexString(hash);
        }

        private static string ConvertBytesToHexString(byte[] bytes)
        {
            var builder = new StringBuilder();
            foreach (var b in bytes)
            {
                // "x2" gives two lowercase digits per byte, so 10 becomes "0a" and a 32-byte hash
                // gives 64 characters.
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
