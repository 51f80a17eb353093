/*
 * Gzip-compresses a byte array at a level picked from the export setting, and turns gzip data back
 * into the original bytes.
 */
using System.IO.Compression;
using Jalsavo.Sdk.Porter.Business;

namespace Jalsavo.AppearanceElements.Porters.Base
{
    public static class CompressionHelper
    {
        public static async Task<byte[]> CompressGZip(byte[] data, ExportCompressionLevel exportCompressionLevel)
        {
            // Balanced maps to Optimal; any value not listed falls back to NoCompression, which
            // still yields valid gzip output.
            var compressionLevel = exportCompressionLevel switch
            {
                ExportCompressionLevel.Fastest => CompressionLevel.Fastest,
                ExportCompressionLevel.Balanced => CompressionLevel.Optimal,
                ExportCompressionLevel.SmallestSize => CompressionLevel.SmallestSize,
                _ => CompressionLevel.NoCompression
            };

            using var outputStream = new MemoryStream();
            await using (var gzipStream = new GZipStream(outputStream, compressionLevel))
            {
                await gzipStream.WriteAsync(data);
            }

            // The gzip stream is disposed at the end of its block, before this line, so its final
            // block and trailer are already in outputStream; reading earlier would give truncated
            // data.
            return outputStream.ToArray();
        }

        public static async Task<byte[]> UncompressGZip(byte[] compressedData)
        {
            byte[] decompressedData;
            using (var compressedStream = new MemoryStream(compressedData))
            await using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            using (var decompressedStream = new MemoryStream())
            {
                await gzipStream.CopyToAsync(decompressedStream);
                decompressedData = decompressedStream.ToArray();
            }

            return decompressedData;
        }
    }
}
