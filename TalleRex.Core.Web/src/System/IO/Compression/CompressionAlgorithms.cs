/*
 * Names the compression choices: none, LZMA or Deflate.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;

namespace System.IO.Compression
{
    public enum CompressionAlgorithms
    {
        Uncompressed,
        Lzma,
        Deflate,
    }
}
