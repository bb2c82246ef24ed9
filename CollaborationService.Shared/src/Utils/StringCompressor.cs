/*
 * Turns a string into gzip-compressed Base64 text and back. CompressString gzips the UTF-8 bytes
 * and prefixes them with a 4-byte count of the original UTF-8 length. DecompressString reads that
 * prefix and inflates at most that many bytes before decoding UTF-8. BitConverter writes and reads
 * the prefix, so both sides use the machine's byte order.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CollaborationService.Shared.Utils
{
    public static class StringCompressor
    {
        public static string CompressString(string text)
        {
            var buffer = Encoding.UTF8.GetBytes(text);
            var memoryStream = new System.IO.MemoryStream();
            // leaveOpen is true so that disposing the gzip stream, which flushes its final block,
            // still leaves the memory stream readable for the copy below.
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gZipStream.Write(buffer, 0, buffer.Length);
            }

            memoryStream.Position = 0;

            var compressedData = new byte[memoryStream.Length];
            memoryStream.Read(compressedData, 0, compressedData.Length);

            // The layout is [4-byte length][gzip data]; for "héllo" the prefix holds 6, the UTF-8
            // byte count, not the 5 characters.
            var gZipBuffer = new byte[compressedData.Length + 4];
            Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
            return Convert.ToBase64String(gZipBuffer);
        }

        public static string DecompressString(string compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memoryStream = new System.IO.MemoryStream())
            {
                var dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                if (dataLength < 0)
                {
                    throw new FormatException("The compressed text has an invalid length prefix.");
                }

                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                memoryStream.Position = 0;
                using (var outputStream = new System.IO.MemoryStream())
                {
                    using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                    {
                        var chunk = new byte[4096];
                        int read;
                        // Each read is capped at the bytes still owed, so the output stops at
                        // exactly dataLength; for example, 10000 takes reads of 4096, 4096 and
                        // 1808, and a shorter stream simply ends the loop early.
                        while (outputStream.Length < dataLength &&
                               (read = gZipStream.Read(chunk, 0, (int)Math.Min(chunk.Length, dataLength - outputStream.Length))) > 0)
                        {
                            outputStream.Write(chunk, 0, read);
                        }
                    }

                    var buffer = outputStream.ToArray();
                    return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                }
            }
  
        }
    }
}
