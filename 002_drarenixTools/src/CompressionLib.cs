using System.IO;
using System.IO.Compression;
using System.Text;

namespace drarenix.Tools;

/// <summary>
/// Provides compression and decompression functionalities using the GZip algorithm.
/// The string variants carry a 4-byte length prefix ahead of the compressed payload.
/// </summary>
public static class CompressionLib
{
    #region String Compression & Decompression (GZip + Base64)

    /// <summary>
    /// Compresses a string using GZip and returns a Base64-encoded string
    /// containing a 4-byte (Int32) prefix with the original UTF-8 byte length.
    /// </summary>
    public static string CompressString(string text)
    {
        // Empty input gives "" rather than an encoded empty payload, and DecompressString maps ""
        // back to "".
        if (string.IsNullOrEmpty(text)) return string.Empty;

        var uncompressedData = Encoding.UTF8.GetBytes(text);
        using var compressedStream = new MemoryStream();
        // leaveOpen keeps compressedStream usable afterwards. Disposing the GZipStream at the end
        // of this block flushes the final block before the buffer is read.
        using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Compress, true))
        {
            gzipStream.Write(uncompressedData, 0, uncompressedData.Length);
        }

        compressedStream.Position = 0;
        // Read compressed result into a temporary buffer
        var compressedBytesArray = new byte[compressedStream.Length];
        compressedStream.Read(compressedBytesArray, 0, compressedBytesArray.Length);

        // Use a single allocation buffer for the combined [Header + Payload]
        var finalBytes = new byte[compressedBytesArray.Length + 4];
        Buffer.BlockCopy(compressedBytesArray, 0, finalBytes, 4, compressedBytesArray.Length);
        // The prefix is the UTF-8 byte count, not the char count, in machine byte order
        // (little-endian on x86/x64). For example, "é" is one char but gives a prefix of 2.
        Buffer.BlockCopy(BitConverter.GetBytes(uncompressedData.Length), 0, finalBytes, 0, 4);

        return Convert.ToBase64String(finalBytes);
    }

    /// <summary>
    /// Decompresses a Base64 encoded GZip compressed string.
    /// </summary>
    public static string DecompressString(string compressedText)
    {
        if (string.IsNullOrEmpty(compressedText)) return string.Empty;

        // Invalid Base64 throws FormatException. Input that decodes to fewer than 4 bytes makes
        // the MemoryStream constructor below throw.
        var compressedBytes = Convert.FromBase64String(compressedText);

        // Let GZipStream consume the compressed data after skipping the 4-byte header,
        // avoiding an unnecessary allocation of a separate offset buffer.
        using var compressedStream = new MemoryStream(compressedBytes, 4, compressedBytes.Length - 4);
        using var gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress);
        using var decompressedStream = new MemoryStream();

        gzipStream.CopyTo(decompressedStream);
        return Encoding.UTF8.GetString(decompressedStream.ToArray());
    }

    #endregion



    #region Byte Compression & Decompression (Direct byte[] @ GZip)

    /// <summary>
    /// Compresses a byte array using GZip. Runs synchronously.
    /// </summary>
    public static byte[] Compress(byte[] data)
    {
        using var compressedStream = new MemoryStream();

        // Disposing the GZipStream before ToArray is what writes the GZip trailer. ToArray still
        // works on a disposed MemoryStream.
        using (var gzipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, leaveOpen: false))
        {
            gzipStream.Write(data);
        }

        return compressedStream.ToArray();
    }

    /// <summary>
    /// Compresses a byte array using GZip asynchronously.
    /// </summary>
    public static async Task<byte[]> CompressAsync(byte[] data)
    {
        using var compressedStream = new MemoryStream();

        using (var gzipStream = new GZipStream(compressedStream, CompressionLevel.Optimal, leaveOpen: false))
        {
            // ConfigureAwait(false) means continuations do not resume on the caller's
            // synchronization context.
            await gzipStream.WriteAsync(data).ConfigureAwait(false);
        }

        return compressedStream.ToArray();
    }

    /// <summary>
    /// Decompresses a GZip compressed byte array. Runs synchronously.
    /// </summary>
    public static byte[] Decompress(byte[] compressedData)
    {
        using var decompressedStream = new MemoryStream();
        using var compressedStream = new MemoryStream(compressedData);

        // The whole decompressed output is buffered in memory with no size cap.
        using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress, leaveOpen: false))
        {
            gzipStream.CopyTo(decompressedStream);
        }

        return decompressedStream.ToArray();
    }

    /// <summary>
    /// Decompresses a GZip compressed byte array asynchronously.
    /// </summary>
    public static async Task<byte[]> DecompressAsync(byte[] compressedData)
    {
        using var decompressedStream = new MemoryStream();
        using var compressedStream = new MemoryStream(compressedData);

        using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress, leaveOpen: false))
        {
            await gzipStream.CopyToAsync(decompressedStream).ConfigureAwait(false);
        }

        return decompressedStream.ToArray();
    }

    #endregion
}
