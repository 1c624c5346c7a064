using System;

namespace TalleRex.Providers.Base.DNS
{
    /// <summary>A record of a DNS zone, as DNS servers and domain registrars exchange it.</summary>
    [Serializable]
    public class DnsRecord
    {
        public DnsRecordType RecordType { get; set; }

        public string RecordName { get; set; }

        public string RecordData { get; set; }

        public int MxPriority { get; set; }

        public int SrvPriority { get; set; }

        public int SrvWeight { get; set; }

        public int SrvPort { get; set; }

        /// <summary>"&lt;Type&gt;_&lt;Name&gt;": how the enterprise server finds a record again among a domain's records.</summary>
        public string RecordIdentifier
        {
            get { return RecordType + "_" + RecordName; }
        }

        /// <summary>The TTL a resolver answered with (external lookups).</summary>
        public uint TimeToLive { get; set; }

        public byte CaaFlags { get; set; }

        public string CaaTag { get; set; }

        public string CaaValue { get; set; }

        /// <summary>For a type with no DnsRecordType value (stored as None): "TYPE&lt;number&gt;".</summary>
        public string RecordText { get; set; }

        /// <summary>The record's data as a zone file writes it: MX with its priority, SRV with priority, weight and port
        /// (the portal's DnsRecordModel compares an expected record with the one found by it).</summary>
        public string FormatedRecordData
        {
            get
            {
                if (RecordType == DnsRecordType.MX) return MxPriority + " " + RecordData;
                if (RecordType == DnsRecordType.SRV) return SrvPriority + " " + SrvWeight + " " + SrvPort + " " + RecordData;
                return RecordData;
            }
        }
    }

    /// <summary>The start-of-authority record of a zone.</summary>
    [Serializable]
    public class DnsSOARecord : DnsRecord
    {
        public string PrimaryNsServer { get; set; }

        public string PrimaryPerson { get; set; }

        public string SerialNumber { get; set; }

        public string RefreshInterval { get; set; }

        public string RetryInterval { get; set; }

        public string ExpireLimit { get; set; }

        public string MinimumTimeToLive { get; set; }

        public string SoaTimeToLive { get; set; }
    }

    /// <summary>The state of one zone, for a query about several zones at once.</summary>
    [Serializable]
    public class DnsZoneStateEntry
    {
        public string ZoneName { get; set; }

        public DnsZoneState State { get; set; }
    }

    /// <summary>A zone record as an export lists it.</summary>
    [Serializable]
    public class ExportDnsRecord : DnsRecord
    {
    }
}
