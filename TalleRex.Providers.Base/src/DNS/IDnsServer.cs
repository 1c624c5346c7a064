// The DNS server contract that the server agent's "DNSServer" service (TalleRex.Providers.WebServices) casts its provider to, under the
// TalleRex.Providers.DNS names that TalleRex.Server's DNSServerController and TalleRex.CoreEsToServerProxy's DNSServer proxy exchange; its members are
// the calls of that controller. (Base.DNS.IDnsServer is the enterprise server's form of it.)
namespace TalleRex.Providers.DNS
{
    public interface IDnsServer
    {
        bool ZoneExists(string zoneName);
        string[] GetZones();
        void AddPrimaryZone(string zoneName, string[] secondaryServers, string[] notifyServers);
        void AddSecondaryZone(string zoneName, string[] masterServers);
        void DeleteZone(string zoneName);
        void UpdateSoaRecord(string zoneName, string host, string primaryNsServer, string primaryPerson);
        DnsSOARecord GetDnsSOARecord(string zoneName);
        void SetDnsSOARecord(string zoneName, DnsSOARecord soaRec);
        DnsRecord[] GetZoneRecords(string zoneName);
        void AddZoneRecord(string zoneName, DnsRecord record);
        void DeleteZoneRecord(string zoneName, DnsRecord record);
        void AddZoneRecords(string zoneName, DnsRecord[] records);
        void DeleteZoneRecords(string zoneName, DnsRecord[] records);
    }
}
