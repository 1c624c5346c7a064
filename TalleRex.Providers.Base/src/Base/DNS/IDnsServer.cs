/*
 * Contract for managing zones and records on a single DNS server. It covers creating, updating and
 * deleting primary and secondary zones, editing the SOA record, and reading, exporting, adding and
 * deleting records. It also suspends and resumes zones and reports their state.
 */
namespace TalleRex.Providers.Base.DNS
{
    /// <summary>
    /// Instance methods work with one DNS server
    /// </summary>
    public interface IDnsServer
    {
        bool ZoneExists(string zoneName);
        string[] GetZones();
        /// <summary>
        /// Primary zones take lists of secondary and notify servers; secondary zones take the list
        /// of master servers.
        /// </summary>
        void AddPrimaryZone(string zoneName, string[] secondaryServers, string[] notifyServers);
        void AddSecondaryZone(string zoneName, string[] masterServers);
        void UpdatePrimaryZone(string zoneName, string[] secondaryServers, string[] notifyServers);
        void UpdateSecondaryZone(string zoneName, string[] masterServers);
        void DeleteZone(string zoneName);
        void UpdateSoaRecord(string zoneName, string host, string primaryNsServer, string primaryPerson);

        /// <summary>
        /// Record calls take the zone name plus DnsRecord objects, either one at a time or as
        /// arrays.
        /// </summary>
        DnsRecord[] GetZoneRecords(string zoneName);
        ExportDnsRecord[] ExportZoneRecords(string zoneName);
        DnsSOARecord GetDnsSOARecord(string zoneName);
        void SetDnsSOARecord(string zoneName, DnsSOARecord soaRec);
        void AddZoneRecord(string zoneName, DnsRecord record);
        void AddZoneRecords(string zoneName, DnsRecord[] records);
        void DeleteZoneRecord(string zoneName, DnsRecord record);
        void DeleteZoneRecords(string zoneName, DnsRecord[] records);
        void StartDnsServerZoneTransfer(string zoneName);

        void SuspendZone(string zoneName);
        void ResumeZone(string zoneName);
        DnsZoneState GetZoneState(string zoneName);
        /// <summary>
        /// Batch form of GetZoneState that covers several zone names in one call.
        /// </summary>
        DnsZoneStateEntry[] GetZoneStates(string[] zoneNames);
    }
}
