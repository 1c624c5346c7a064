// Stands in for Microsoft.Hadoop.Avro's generic container reader (no registry serves the package): the records of an
// Avro object container file, read through Apache.Avro, as dynamic records whose fields read as members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Avro.File;
using Avro.Generic;

namespace Microsoft.Hadoop.Avro
{
    /// <summary>
    /// One record: each field reads as a member (record.Body, record.SystemProperties["key"]); nested records read as
    /// records, maps as dictionaries, arrays as object arrays.
    /// </summary>
    public sealed class AvroRecord : DynamicObject
    {
        private readonly Dictionary<string, object> _fields;

        internal AvroRecord(GenericRecord record)
        {
            _fields = record.Schema.Fields.ToDictionary(f => f.Name, f => Convert(record.GetValue(f.Pos)));
        }

        public object this[string name] => _fields[name];

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return _fields.TryGetValue(binder.Name, out result);
        }

        public override IEnumerable<string> GetDynamicMemberNames() => _fields.Keys;

        private static object Convert(object value)
        {
            switch (value)
            {
                case GenericRecord record:
                    return new AvroRecord(record);
                case GenericEnum avroEnum:
                    return avroEnum.Value;
                case GenericFixed avroFixed:
                    return avroFixed.Value;
                case IDictionary<string, object> map:
                    return map.ToDictionary(p => p.Key, p => Convert(p.Value));
                case byte[] bytes:
                    return bytes;
                case string text:
                    return text;
                case IEnumerable items:
                    return items.Cast<object>().Select(Convert).ToArray();
                default:
                    return value;
            }
        }
    }
}

namespace Microsoft.Hadoop.Avro.Container
{
    public static class AvroContainer
    {
        /// <summary>A reader of the container file in the stream, its schema taken from the file's header.</summary>
        public static IAvroReader<object> CreateGenericReader(Stream stream)
        {
            return new GenericContainerReader(stream);
        }
    }

    public interface IAvroReader<T> : IDisposable
    {
        /// <summary>Moves to the next block of records; false at the end of the file.</summary>
        bool MoveNext();

        IAvroReaderBlock<T> Current { get; }
    }

    public interface IAvroReaderBlock<T>
    {
        IEnumerable<T> Objects { get; }
    }

    internal sealed class GenericContainerReader : IAvroReader<object>
    {
        // Blocks of at most this many records, so a large file is not held in memory at once.
        private const int BlockSize = 1000;

        private readonly IFileReader<GenericRecord> _reader;

        public GenericContainerReader(Stream stream)
        {
            _reader = DataFileReader<GenericRecord>.OpenReader(stream, true);
        }

        public IAvroReaderBlock<object> Current { get; private set; }

        public bool MoveNext()
        {
            var records = new List<object>();
            while (records.Count < BlockSize && _reader.HasNext())
            {
                records.Add(new AvroRecord(_reader.Next()));
            }
            Current = new Block(records);
            return records.Count > 0;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }

        private sealed class Block : IAvroReaderBlock<object>
        {
            public Block(IEnumerable<object> objects)
            {
                Objects = objects;
            }

            public IEnumerable<object> Objects { get; }
        }
    }
}
