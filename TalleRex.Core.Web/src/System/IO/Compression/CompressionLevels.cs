/*
 * Names the compression levels: optimal, fastest, or no compression.
 */
using System.IO.Compression;

namespace System.IO.Compression
{
    public enum CompressionLevels
    {
        Optimal,
        Fastest,
        NoCompression,
    }
}
