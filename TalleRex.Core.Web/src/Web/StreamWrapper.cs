// The pass-through stream that TalleRex.Core.Web's Xml writer, SoapLogger and ResourceVirtualFile wrap streams in, and the LZMA
// reader of ResourceVirtualFile's "vfile7z://" resources.
using System;
using System.IO;

namespace TalleRex.Core.Web
{
    /// <summary>
    /// Reads from and writes to <see cref="BaseStream"/>; notes whether it is read or written (Mode, set at the first
    /// read or write) and closes the base stream with itself when it owns it.
    /// </summary>
    public class StreamWrapper : Stream
    {
        StreamModes mode;
        bool modeSet;

        public StreamWrapper(bool ownsStream = true) : this(null, ownsStream) { }

        public StreamWrapper(Stream baseStream, bool ownsStream = true)
        {
            BaseStream = baseStream;
            OwnsStream = ownsStream;
        }

        public Stream BaseStream { get; set; }

        public bool OwnsStream { get; set; }

        public bool IsMemoryStream => BaseStream is MemoryStream;

        public virtual StreamModes Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        void Use(StreamModes used)
        {
            if (modeSet) return;
            modeSet = true;
            Mode = used;
        }

        public override bool CanRead => BaseStream.CanRead;
        public override bool CanSeek => BaseStream.CanSeek;
        public override bool CanWrite => BaseStream.CanWrite;
        public override long Length => BaseStream.Length;

        public override long Position
        {
            get { return BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            Use(StreamModes.Read);
            return BaseStream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Use(StreamModes.Write);
            BaseStream.Write(buffer, offset, count);
        }

        public override void Flush() => BaseStream?.Flush();
        public override long Seek(long offset, SeekOrigin origin) => BaseStream.Seek(offset, origin);
        public override void SetLength(long value) => BaseStream.SetLength(value);

        public override void Close()
        {
            if (OwnsStream)
                BaseStream?.Close();
            base.Close();
        }
    }

    /// <summary>
    /// Reads an .lzma stream (5 bytes of coder properties, the 8-byte unpacked length, the packed data) through the
    /// served SharpCompress decoder.
    /// </summary>
    public class LzmaStream : StreamWrapper
    {
        public LzmaStream(Stream packed) : base(Open(packed), true) { }

        static Stream Open(Stream packed)
        {
            var properties = new byte[5];
            var length = new byte[8];
            if (packed.Read(properties, 0, 5) != 5 || packed.Read(length, 0, 8) != 8)
                throw new InvalidDataException("No LZMA header.");
            var outputSize = BitConverter.ToInt64(length, 0);
            return new SharpCompress.Compressors.LZMA.LzmaStream(properties, packed, -1, outputSize);
        }
    }
}
