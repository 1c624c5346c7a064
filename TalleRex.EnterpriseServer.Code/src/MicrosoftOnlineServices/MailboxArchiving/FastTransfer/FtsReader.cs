using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.FastTransfer;

/// <summary>
/// A node in the FAST Transfer propertyList (FTS).
/// </summary>
/// <param name="Offset">Byte offset of the element in the reassembled stream (for diagnostics).</param>
/// <param name="Tag">The 32-bit tag.</param>
/// <param name="IsMarker">True for fltMarker elements.</param>
/// <param name="Property">The property, for a non-marker element.</param>
public sealed record FtsElement(int Offset, uint Tag, bool IsMarker, FtsProperty? Property);

/// <summary>
/// A named MAPI property per [MS-OXCDATA] 2.9.
/// </summary>
public sealed record FtsNamedProperty(Guid PropertySet, uint? Dispid, string? Name)
{
    /// <summary>
    /// Dispid is formatted as at least four hex digits, e.g. 0x8101 gives "...:0x8101".
    /// </summary>
    public override string ToString() => Name is null ? $"{PropertySet}:0x{Dispid:X4}" : $"{PropertySet}:'{Name}'";
}

/// <summary>
/// A MAPI property per [MS-OXPROPS]. The Tag is PropID:PropType; its high 16 bits are the PropId.
/// </summary>
/// <remarks>
/// Value types: 0x0002 Int16, 0x0003 Int32, 0x0004 Float, 0x0005 Double, 0x0006 Int64 (CY as Int64 ten-thousandths),
/// 0x0007 FloatingTime (OLE date), 0x000A Error, 0x000B Boolean (default 2-byte size), 0x0014 Int64, 0x0040 Time (FILETIME),
/// 0x0048 Guid, 0x001E String8, 0x001F Unicode, 0x0102 Binary,
/// 0x101E|0x101F MultipleString8/Unicode, 0x1102 MultipleBinary (count prefixed).
/// </remarks>
public sealed record FtsProperty(uint Tag, ushort Id, ushort Type, FtsNamedProperty? Named, object? Value)
{
    /// <summary>The 2-byte prefix read before the value when the type carries the 0x4000 bit.</summary>
    public ushort? Prefix { get; init; }

    /// <summary>The exact value bytes as they appeared on the stream, for the fixed-width types above.</summary>
    public byte[]? Raw { get; init; }
}

/// <summary>
/// A recipient per [MS-OXCFXICS] 2.2.4.4: the propList between StartRecip and EndToRecip.
/// </summary>
public sealed class FtsRecipient
{
    public List<FtsProperty> Properties { get; } = new();
}

/// <summary>
/// An attachment per [MS-OXCFXICS] 2.2.4.3: the propList between NewAttach and EndAttach.
/// For an embedded message, <see cref="EmbeddedMessage"/> holds its contents.
/// </summary>
public sealed class FtsAttachment
{
    public List<FtsProperty> Properties { get; } = new();
    public FtsMessage? EmbeddedMessage { get; set; }
}

/// <summary>
/// A message's contents per [MS-OXCFXICS] 2.2.4.2: properties, recipients and attachments.
/// </summary>
public sealed class FtsMessage
{
    public List<FtsProperty> Properties { get; } = new();
    public List<FtsRecipient> Recipients { get; } = new();
    public List<FtsAttachment> Attachments { get; } = new();

    /// <summary>Contents markers BuildMessage does not otherwise interpret.</summary>
    public List<string> UnhandledMarkers { get; } = new();

    /// <summary>Looks a value up by its canonical PidTag PropId, e.g. Get(0x0E08) for PR_MESSAGE_SIZE.</summary>
    public object? Get(ushort id) => Properties.FirstOrDefault(p => p.Named is null && p.Id == id)?.Value;
}

/// <summary>
/// Parses an ExportMessages content buffer - a series of (type, length, data) records -
/// into its constituent FastTransfer propertyLists per [MS-OXCFXICS]:
/// the contents markers, properties and named properties.
/// </summary>
public sealed class FtsReader
{
    public const uint StartTopFld = 0x40090003;
    public const uint StartSubFld = 0x400A0003;
    public const uint EndFolder = 0x400B0003;
    public const uint StartMessage = 0x400C0003;
    public const uint StartFAIMsg = 0x40100003;
    public const uint EndMessage = 0x400D0003;
    public const uint StartEmbed = 0x40010003;
    public const uint EndEmbed = 0x40020003;
    public const uint StartRecip = 0x40030003;
    public const uint EndToRecip = 0x40040003;
    public const uint NewAttach = 0x40000003;
    public const uint EndAttach = 0x400E0003;
    public const uint IncrSyncChg = 0x40120003;
    public const uint IncrSyncChgPartial = 0x407D0003;
    public const uint IncrSyncDel = 0x40130003;
    public const uint IncrSyncEnd = 0x40140003;
    public const uint IncrSyncRead = 0x402F0003;
    public const uint IncrSyncStateBegin = 0x403A0003;
    public const uint IncrSyncStateEnd = 0x403B0003;
    public const uint IncrSyncMessage = 0x40150003;
    public const uint FXErrorInfo = 0x40180003;

    // Every tag read as a marker rather than as a property.
    private static readonly HashSet<uint> Markers = new()
    {
        StartTopFld, StartSubFld, EndFolder, StartMessage, StartFAIMsg, EndMessage,
        StartEmbed, EndEmbed, StartRecip, EndToRecip, NewAttach, EndAttach,
        IncrSyncChg, IncrSyncChgPartial, IncrSyncDel, IncrSyncEnd, IncrSyncRead,
        IncrSyncStateBegin, IncrSyncStateEnd, IncrSyncMessage, FXErrorInfo
    };

    // The export record type whose data carries the FastTransfer stream.
    public const uint FastTransferRecordType = 2;

    private readonly byte[] _data;
    private int _pos;

    /// <summary>Size in bytes of a boolean as it appears on the stream.</summary>
    public int BooleanSize { get; init; } = 2;

    public List<FtsElement> Elements { get; } = new();

    public FtsReader(byte[] data) => _data = data;

    /// <summary>
    /// Splits the record layer of an ExportMessages content buffer: the concatenated (RecordType un32, Size un32, Data) records.
    /// </summary>
    public static List<(uint Type, byte[] Data)> ReadExportRecords(byte[] data)
    {
        var records = new List<(uint, byte[])>();
        var o = 0;
        while (o + 8 <= data.Length)
        {
            var type = BitConverter.ToUInt32(data, o);
            var size = BitConverter.ToInt32(data, o + 4);
            // Size is read as a signed int, so a value above int.MaxValue comes out negative and
            // is rejected here. Comparing against the bytes left, not o + 8 + size, keeps the sum
            // from overflowing.
            if (size < 0 || size > data.Length - o - 8)
                throw new InvalidDataException($"Export record at offset {o} (type {type}, length {size}) runs past the end ({data.Length})");
            records.Add((type, data.AsSpan(o + 8, size).ToArray()));
            o += 8 + size;
        }
        // Fewer than 8 bytes left over cannot form a record header, so the loop stops and this
        // reports them as trailing data rather than dropping them.
        if (o != data.Length)
            throw new InvalidDataException($"{data.Length - o} trailing bytes after the last export record");
        return records;
    }

    /// <summary>Parses a single exported item - the FastTransferRecordType-2 data of one ExportMessages record - into its message contents.</summary>
    public static FtsMessage ParseExportedItem(byte[] exportData)
    {
        // The data of every type-2 record is joined in order before parsing, because a single
        // property may be split across records; parsing each record alone would cut values at
        // record edges.
        var fml = ReadExportRecords(exportData).Where(r => r.Type == FastTransferRecordType).SelectMany(r => r.Data).ToArray();
        return BuildMessage(new FtsReader(fml).ReadAll());
    }

    /// <summary>The current read offset in the stream.</summary>
    public int Position => _pos;

    /// <summary>Turns the markers in a parsed element stream into a message: its Recipients, Attachments and unhandled markers. Properties stay in order.</summary>
    public static FtsMessage BuildMessage(IReadOnlyList<FtsElement> elements)
    {
        var i = 0;
        var message = new FtsMessage();
        ReadMessageContent(elements, ref i, message, endMarker: null);
        return message;
    }

    // Contents of a message object optionally containing recipient and attachment lists - [MS-OXCFXICS] 2.2.4.2.
    // An attachment holds its properties and, for an embedded message, the contents between StartEmbed and EndEmbed.
    private static void ReadMessageContent(IReadOnlyList<FtsElement> elements, ref int index, FtsMessage message, uint? endMarker)
    {
        while (index < elements.Count)
        {
            var element = elements[index++];
            if (!element.IsMarker)
            {
                message.Properties.Add(element.Property!);
                continue;
            }
            // The end marker is tested before the switch, so when reading an embedded message,
            // EndEmbed ends this level instead of being logged as unhandled.
            if (endMarker is not null && element.Tag == endMarker.Value) return;

            switch (element.Tag)
            {
                case StartMessage or StartFAIMsg:
                    // The message's properties follow.
                    break;
                // EndMessage ends reading even with elements left; anything after it is ignored
                // and not added to this message.
                case EndMessage:
                    return;
                case StartRecip:
                    {
                        var recipient = new FtsRecipient();
                        // A recipient holds only properties until EndToRecip. Any other marker
                        // makes Property null and throws, so a stream that omits EndToRecip fails
                        // here rather than silently absorbing the rest.
                        while (index < elements.Count && (!elements[index].IsMarker || elements[index].Tag != EndToRecip))
                            recipient.Properties.Add(elements[index++].Property ?? throw new InvalidDataException(
                                $"Unexpected marker {MarkerName(elements[index - 1].Tag)} in a recipient at offset {elements[index - 1].Offset}"));
                        // When the list ran out without an EndToRecip, this steps past the end;
                        // the outer loop then stops, and the recipient is still added.
                        index++;    // EndToRecip
                        message.Recipients.Add(recipient);
                        break;
                    }
                case NewAttach:
                    {
                        var attachment = new FtsAttachment();
                        while (index < elements.Count)
                        {
                            var inner = elements[index++];
                            if (inner.IsMarker && inner.Tag == EndAttach) break;
                            if (inner.IsMarker && inner.Tag == StartEmbed)
                            {
                                attachment.EmbeddedMessage = new FtsMessage();
                                // The nested call advances the shared index past EndEmbed, so the
                                // attachment loop resumes with the element after the embedded
                                // message. Embedding may nest to any depth.
                                ReadMessageContent(elements, ref index, attachment.EmbeddedMessage, endMarker: EndEmbed);
                                continue;
                            }
                            if (inner.IsMarker)
                                throw new InvalidDataException(
                                    $"Unexpected marker {MarkerName(inner.Tag)} in an attachment at offset {inner.Offset}");
                            attachment.Properties.Add(inner.Property!);
                        }
                        message.Attachments.Add(attachment);
                        break;
                    }
                default:
                    // Folder and incremental-sync markers are kept as name@offset, e.g.
                    // "IncrSyncChg@128", so callers can report them without the parse failing.
                    message.UnhandledMarkers.Add($"{MarkerName(element.Tag)}@{element.Offset}");
                    break;
            }
        }
    }

    public static string MarkerName(uint tag) => tag switch
    {
        StartTopFld => nameof(StartTopFld),
        StartSubFld => nameof(StartSubFld),
        EndFolder => nameof(EndFolder),
        StartMessage => nameof(StartMessage),
        StartFAIMsg => nameof(StartFAIMsg),
        EndMessage => nameof(EndMessage),
        StartEmbed => nameof(StartEmbed),
        EndEmbed => nameof(EndEmbed),
        StartRecip => nameof(StartRecip),
        EndToRecip => nameof(EndToRecip),
        NewAttach => nameof(NewAttach),
        EndAttach => nameof(EndAttach),
        IncrSyncChg => nameof(IncrSyncChg),
        IncrSyncChgPartial => nameof(IncrSyncChgPartial),
        IncrSyncDel => nameof(IncrSyncDel),
        IncrSyncEnd => nameof(IncrSyncEnd),
        IncrSyncRead => nameof(IncrSyncRead),
        IncrSyncStateBegin => nameof(IncrSyncStateBegin),
        IncrSyncStateEnd => nameof(IncrSyncStateEnd),
        IncrSyncMessage => nameof(IncrSyncMessage),
        FXErrorInfo => nameof(FXErrorInfo),
        _ => $"0x{tag:X8}"
    };

    /// <summary>Reads every element of the propList, until the stream is consumed.</summary>
    public List<FtsElement> ReadAll()
    {
        // Elements is the instance list, so calling ReadAll again appends to the same list instead
        // of starting over.
        var elements = Elements;

        // Every four bytes read as a tag are either a marker, which has no payload, or a property,
        // whose value is read at once; stream order is kept in Elements.
        while (_pos < _data.Length)
        {
            var offset = _pos;
            var tag = ReadUInt32();

            if (Markers.Contains(tag))
            {
                elements.Add(new FtsElement(offset, tag, IsMarker: true, Property: null));
                continue;
            }

            elements.Add(new FtsElement(offset, tag, IsMarker: false, Property: ReadPropertyValue(tag)));
        }

        return elements;
    }

    // A propValue per [MS-OXCDATA]: the tag (PropID:PropType), optionally a named-property header,
    // then the value. A type carrying the 0x4000 bit has a 2-byte prefix before the value.
    private FtsProperty ReadPropertyValue(uint tag)
    {
        var type = (ushort)(tag & 0xFFFF);
        var id = (ushort)(tag >> 16);

        FtsNamedProperty? named = null;
        // PropIds 0x8000 and above are named properties: a 16-byte GUID, a kind byte, then either
        // a 4-byte dispid (kind 0) or a null-terminated UTF-16 name (kind 1). This header comes
        // before the 0x4000 prefix.
        if (id >= 0x8000)
        {
            var guid = new Guid(ReadBytes(16));
            var kind = ReadByte();
            named = kind switch
            {
                0 => new FtsNamedProperty(guid, ReadUInt32(), Name: null),
                1 => new FtsNamedProperty(guid, Dispid: null, ReadNullTerminatedUnicode()),
                _ => throw new InvalidDataException($"Unknown named-property kind 0x{kind:X2} at offset {_pos - 1}")
            };
        }

        ushort? prefix = null;
        if ((type & 0xC000) == 0x4000)
        {
            prefix = BitConverter.ToUInt16(ReadBytes(2));
            // The 0x4000 bit is removed before ReadValue, so the stored Type and the fixed-size
            // check see the plain type, while Tag still keeps the original bits.
            type = (ushort)(type & ~0x4000);
        }

        var valueOffset = _pos;
        var value = ReadValue(type);
        // Raw holds the value bytes only, starting after any named header and prefix;
        // variable-length types get null.
        return new FtsProperty(tag, id, type, named, value) { Prefix = prefix, Raw = IsFixedSize(type) ? _data.AsSpan(valueOffset, _pos - valueOffset).ToArray() : null };
    }

    /// <summary>
    /// Any type with the 0x1000 (multi-valued) or 0x8000 (code page) bit is variable length, even
    /// when its low bits match a fixed type.
    /// </summary>
    public static bool IsFixedSize(ushort type) => (type & 0x9000) == 0
        && type is 0x2 or 0x3 or 0x4 or 0x5 or 0x6 or 0x7 or 0xA or 0xB or 0x14 or 0x40 or 0x48;

    // A multi-valued propValue per [MS-OXCDATA] 2.11.1.1: a 4-byte value count, then the values of the
    // single-valued type (the type with the 0x1000 bit removed).
    private object? ReadValue(ushort type)
    {
        if ((type & 0x1000) == 0) return ReadSingle(type);

        var count = (int)ReadUInt32();
        // The count is checked against the bytes left, since every value takes at least one byte;
        // without this a corrupt count could allocate a huge array before any read fails.
        if (count < 0 || count > _data.Length - _pos)
            throw new InvalidDataException($"Value count {count} at offset {_pos - 4} runs past the end of the stream ({_data.Length})");
        var single = (ushort)(type & ~0x1000);
        var values = new object?[count];
        for (var i = 0; i < count; i++) values[i] = ReadSingle(single);
        return values;
    }

    // Property type values per [MS-OXCDATA] 2.11.1.
    private object? ReadSingle(ushort type)
    {
        // The 0x8000 type bit: the low 15 bits are a code page, the value a counted byte string.
        if ((type & 0x8000) != 0)
            return ReadCodePageString(type);

        return type switch
        {
            0x0002 => BitConverter.ToInt16(ReadBytes(2)),
            0x0003 => BitConverter.ToInt32(ReadBytes(4)),
            0x0004 => BitConverter.ToSingle(ReadBytes(4)),
            0x0005 => BitConverter.ToDouble(ReadBytes(8)),
            0x0006 => BitConverter.ToInt64(ReadBytes(8)),
            0x0007 => DateTime.FromOADate(BitConverter.ToDouble(ReadBytes(8))),
            0x000A => BitConverter.ToUInt32(ReadBytes(4)),
            0x000B => ReadBytes(BooleanSize).Any(b => b != 0),
            0x0014 => BitConverter.ToInt64(ReadBytes(8)), // an 8-byte value, fixed size
            0x0040 => FileTime(BitConverter.ToInt64(ReadBytes(8))),
            0x0048 => new Guid(ReadBytes(16)),
            0x001E => Encoding.Latin1.GetString(ReadVarBytes()).TrimEnd('\0'),
            0x001F => Encoding.Unicode.GetString(ReadVarBytes()).TrimEnd('\0'),
            0x000D or 0x00FB or 0x00FD or 0x00FE or 0x0102 => ReadVarBytes(),
            _ => throw new InvalidDataException(
                $"Unknown property type 0x{type:X4} at offset {_pos}")
        };
    }

    // A string in the code page given by the type; the raw bytes when that code page is unavailable.
    private object ReadCodePageString(ushort type)
    {
        // The code page is the low 15 bits, e.g. type 0x84E4 gives 0x04E4 = 1252.
        var codePage = type & 0x7FFF;
        var bytes = ReadVarBytes();
        try { return Encoding.GetEncoding(codePage).GetString(bytes).TrimEnd('\0'); }
        catch (Exception) { return bytes; }
    }

    // PtypTime values like 0x7FFFFFFFFFFFFFFF mean "never"; DateTime.FromFileTimeUtc throws past its max.
    private static object FileTime(long ft) =>
        ft < 0 || ft > DateTime.MaxValue.ToFileTimeUtc() ? ft : DateTime.FromFileTimeUtc(ft);

    /// <summary>4-byte count prefix, then that many bytes.</summary>
    private byte[] ReadVarBytes()
    {
        var length = (int)ReadUInt32();
        // The length is cast from an unsigned 32-bit value, so anything above int.MaxValue becomes
        // negative; both checks turn such input into InvalidDataException rather than an
        // allocation or an out-of-range read.
        if (length < 0 || length > _data.Length - _pos)
            throw new InvalidDataException($"Length {length} at offset {_pos - 4} runs past the end of the stream ({_data.Length})");
        return ReadBytes(length);
    }

    // PtypNamedPropertyName is a UTF-16LE string, null-terminated. [MS-OXCDATA] 2.9.
    private string ReadNullTerminatedUnicode()
    {
        var start = _pos;
        while (_pos + 1 < _data.Length && !(_data[_pos] == 0 && _data[_pos + 1] == 0)) _pos += 2;
        var value = Encoding.Unicode.GetString(_data, start, _pos - start);
        _pos += 2;
        return value;
    }

    private byte ReadByte()
    {
        if (_pos >= _data.Length) throw new EndOfStreamException($"Unexpected end of stream at offset {_pos}");
        return _data[_pos++];
    }

    private uint ReadUInt32() => BitConverter.ToUInt32(ReadBytes(4));

    private byte[] ReadBytes(int count)
    {
        if (count < 0 || count > _data.Length - _pos)
            throw new EndOfStreamException($"Need {count} bytes at offset {_pos}, stream is {_data.Length}");
        var bytes = _data.AsSpan(_pos, count).ToArray();
        _pos += count;
        return bytes;
    }
}
