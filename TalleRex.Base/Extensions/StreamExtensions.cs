using System.IO;

namespace TalleRex.Base.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        public static byte[] ReadBytes(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
