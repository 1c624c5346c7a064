/*
 * Declares DNS zone operations for hosting packages: adding, repairing and deleting zones,
 * building resource records from global records, import, backup and restore, suspension and state
 * queries. A zone is named by package id, service id and zone name when it is created or repaired,
 * and by its zone item id afterwards.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.DnsServers
{
    public interface IDnsServerController
    {
        int AddZone(int packageId, int serviceId, string zoneName);
        /// <summary>
        /// This overload also chooses whether a package item is recorded and whether global DNS
        /// records are ignored.
        /// </summary>
        int AddZone(int packageId, int serviceId, string zoneName, bool addPackageItem, bool ignoreGlobalDNSRecords);
        /// <summary>
        /// This is the only zone operation here that returns a Task, so callers must await it.
        /// </summary>
        Task RepairZone(int packageId, int serviceId, string zoneName, bool ignoreGlobalDNSRecords);
        int DeleteZone(int zoneItemId);
        /// <summary>
        /// Takes the global record list together with a host name, domain name and service IP and
        /// produces concrete DnsRecord entries.
        /// </summary>
        List<DnsRecord> BuildDnsResourceRecords(List<GlobalDnsRecord> records, string hostName, string domainName, string serviceIP);
        string[] GetIPAddressFromString(string str);

        // import
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);

        // backup/restore
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName,
                        int packageId, int serviceId, ResourceGroupInfo group);

        /// <summary>
        /// origin defaults to System when omitted, as in SuspendDatabase.
        /// </summary>
        int SuspendZone(int zoneItemId, ServiceItemSuspendOrigin origin = ServiceItemSuspendOrigin.System);
        int ResumeZone(int zoneItemId);

        /// <summary>
        /// Returns the current state of a DNS zone.
        /// </summary>
        DnsZoneState GetZoneState(int zoneItemId);

        /// <summary>
        /// Returns the states of multiple DNS zones, keyed by zone item id.
        /// </summary>
        Dictionary<int, DnsZoneState> GetZoneStates(int packageId, string groupName, int[] zoneItemIds);
    }
}
