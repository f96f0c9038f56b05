/*
 * Compresses text into gzip bytes of its UTF-8 form, optionally as a Base64 string, and
 * DecompressFromBase64String turns such a Base64 string back into the text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Lanvafen.ZipLib
{
    /// <summary>
    /// Compresses text (UTF-8, gzip) for the service envelopes that the server and the client exchange.
    /// </summary>
    public static class ZipCompressor
    {
        public static byte[] Compress(string text)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                }
                // Read only after the inner using has closed the gzip stream, which writes its
                // last block and footer then; ToArray still works on the closed MemoryStream.
                return output.ToArray();
            }
        }

        public static string CompressAndConvertToBase64String(string text)
        {
            return Convert.ToBase64String(Compress(text));
        }

        public static string DecompressFromBase64String(string base64)
        {
            using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
