using System.Globalization;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// Translation between ARSoft's record model and IDnsProvider's neutral one.
/// </summary>
/// <remarks>
/// ARSoft names its enum RecordType while ours is DnsRecordType, and the numeric values differ - so the bridge is by name,
/// and a type only one side knows has no counterpart on the other.
/// </remarks>
public static class DnsRecordMapper
{
    /// <returns>The equivalent of the ARSoft type, or null when IDnsProvider has no value for it.</returns>
    public static DnsRecordType? ToOurs(RecordType type)
    {
        // IsDefined rejects a name that parsed as a number, so only named members are returned.
        if (Enum.TryParse<DnsRecordType>(type.ToString(), true, out DnsRecordType value) && Enum.IsDefined(value)) {
            return value;
        }

        return null;
    }

    /// <returns>The ARSoft type to query for, or null for NONE and ANY. NONE is invalid in a question, and ANY asks for
    /// every type at once - neither is an answer worth requesting.</returns>
    public static RecordType? ToQueryType(DnsRecordType type)
    {
        if (type == DnsRecordType.None || type == DnsRecordType.Any) {
            return null;
        }

        // Same name-based bridge in reverse; a name ARSoft does not know gives null, so the type
        // cannot be queried.
        if (Enum.TryParse<RecordType>(type.ToString(), true, out RecordType value) && Enum.IsDefined(value)) {
            return value;
        }

        return null;
    }

    public static DnsRecord Map(DnsRecordBase record)
    {
        // A negative TTL is clamped to 0 before the cast, since casting it to uint would wrap to a
        // huge value.
        var result = new DnsRecord { RecordName = TrimDot(record.Name?.ToString()), TimeToLive = (uint)Math.Max(record.TimeToLive, 0) };

        // ARSoft models the common types with dedicated classes and everything else as a generic DnsRecord, so MX, TXT and SRV
        // have to come out of their own fields rather than out of the textual dump
        switch (record) {
            case ARecord v4:
                result.RecordType = DnsRecordType.A;
                result.RecordData = v4.Address.ToString();
                break;

            case AaaaRecord v6:
                result.RecordType = DnsRecordType.AAAA;
                result.RecordData = v6.Address.ToString();
                break;

            case MxRecord mx:
                result.RecordType = DnsRecordType.MX;
                result.RecordData = TrimDot(mx.ExchangeDomainName?.ToString());
                result.MxPriority = mx.Preference;
                break;

            case TxtRecord txt:
                result.RecordType = DnsRecordType.TXT;

                // TXT data longer than 255 octets is carried as several strings that belong together; a receiver joins them
                // without a separator - joining them with one would split an SPF or DKIM record for no reason
                result.RecordData = string.Concat(txt.TextParts);
                break;

            case NsRecord ns:
                result.RecordType = DnsRecordType.NS;
                result.RecordData = TrimDot(ns.NameServer?.ToString());
                break;

            case CNameRecord cname:
                result.RecordType = DnsRecordType.CNAME;
                result.RecordData = TrimDot(cname.CanonicalName?.ToString());
                break;

            case PtrRecord ptr:
                result.RecordType = DnsRecordType.PTR;
                result.RecordData = TrimDot(ptr.PointerDomainName?.ToString());
                break;

            case SrvRecord srv:
                result.RecordType = DnsRecordType.SRV;
                result.RecordData = TrimDot(srv.Target?.ToString());
                result.SrvPriority = srv.Priority;
                result.SrvWeight = srv.Weight;
                result.SrvPort = srv.Port;
                break;

            case CAARecord caa:
                result.RecordType = DnsRecordType.CAA;
                result.CaaFlags = caa.Flags;
                result.CaaTag = caa.Tag;
                result.CaaValue = caa.Value;

                // 0 issue "letsencrypt.org" is what appears as the record's data anywhere else
                result.RecordData = $"{caa.Flags} {caa.Tag} \"{caa.Value}\"";
                break;

            case DNameRecord dname:
                result.RecordType = DnsRecordType.DNAME;
                result.RecordData = TrimDot(dname.Target?.ToString());
                break;

            default: {
                DnsRecordType? type = ToOurs(record.RecordType);

                // A type with no counterpart is stored as None, and its number is kept in
                // RecordText.
                result.RecordType = type ?? DnsRecordType.None;
                result.RecordData = RecordData(record);

                if (type == null) {
                    // No enum value at all - keep the numeric type as text so the answer is not dropped
                    result.RecordText = $"TYPE{((int)record.RecordType).ToString(CultureInfo.InvariantCulture)}";
                }

                break;
            }
        }

        return result;
    }

    /// <summary>
    /// The RDATA of a generic record, without the owner name, TTL, class and type that the dump starts with.
    /// </summary>
    public static string RecordData(DnsRecordBase record)
    {
        string text = record.ToString() ?? string.Empty;
        // A limit of 5 keeps the RDATA in one piece with its own spaces; for example "host. 300 IN
        // TYPE99 a b c" yields "a b c".
        string[] head = text.Split(new[] { ' ', '\t' }, 5, StringSplitOptions.RemoveEmptyEntries);

        // A dump with fewer than five fields has no RDATA, giving empty.
        return head.Length == 5 ? head[4] : string.Empty;
    }

    // Names come back with the root dot - strip exactly one
    public static string TrimDot(string name)
    {
        // The name must not be null; every caller passes the result of ToString, which may be
        // null.
        if (name.EndsWith(".", StringComparison.Ordinal) == false) {
            return name;
        }

        return name.Substring(0, name.Length - 1);
    }

    /// <summary>
    /// Two answers describe the same data regardless of order and of the TTL, which rotates between identical responses.
    /// </summary>
    internal static bool SameAnswer(IEnumerable<DnsRecord> left, IEnumerable<DnsRecord> right)
    {
        // TTL is left out of the key so responses with different remaining TTLs compare equal. SRV
        // priority, weight and port are compared; CAA fields beyond RecordData are not.
        static string Key(DnsRecord record) => $"{record.RecordType}|{record.MxPriority}|{record.SrvPriority}|{record.SrvWeight}|{record.SrvPort}|{record.RecordData}";

        // Both sides are sorted, so order does not matter, but duplicates count: a record repeated
        // on one side only makes the answers differ.
        return left.Select(Key).OrderBy(key => key, StringComparer.OrdinalIgnoreCase)
                   .SequenceEqual(right.Select(Key).OrderBy(key => key, StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
    }
}
