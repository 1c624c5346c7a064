using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers
{
    /// <summary>
    /// Hosted DNS zones: each zone is a DnsZone service item of a hosting space, kept on the space's
    /// DNS service through the server agent's DNSServer proxy. A zone starts with the SOA and NS
    /// records its DNS server gives it and, unless asked not to, the global DNS record templates
    /// that apply to the space. A suspended zone keeps its records in
    /// SuspendedServiceItems (ProviderStateData) while they are off the DNS server.
    /// The ResourceGroups table names this class as the DNS group's import and backup controller.
    /// </summary>
    public class DnsServerController : IDnsServerController, IImportController, IBackupController
    {
        private const string TaskSource = "DNS_ZONE";

        /// <summary>Template tokens of global DNS records, replaced by BuildDnsResourceRecords.</summary>
        private const string HostNameToken = "[host_name]";
        private const string DomainNameToken = "[domain_name]";
        private const string IpToken = "[ip]";

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;

        public DnsServerController(SecurityContext securityContext, ITaskManager taskManager,
            Defer<IPackageController> packageController, Defer<IServerController> serverController,
            ApiEnviromentHelper apiEnviromentHelper, IDbContextFactory dbContextFactory)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _packageController = packageController;
            _serverController = serverController;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dbContextFactory = dbContextFactory;
        }

        private DNSServerProxy GetDNSServer(int serviceId)
        {
            return ServiceProviderHelper.Setup(new DNSServerProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        public int AddZone(int packageId, int serviceId, string zoneName)
        {
            return AddZone(packageId, serviceId, zoneName, true, false);
        }

        /// <summary>
        /// Creates the primary zone on the DNS service when the server does not hold it yet, adds
        /// the zone's records and, with addPackageItem, records the zone as a DnsZone item of the
        /// space. Returns the new item's id (0 when no item is recorded), or the negative code of a
        /// failed account or space check.
        /// </summary>
        public int AddZone(int packageId, int serviceId, string zoneName, bool addPackageItem, bool ignoreGlobalDNSRecords)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            var packageCheck = _securityContext.CheckPackage(packageId, DemandPackage.IsActive);
            if (packageCheck < 0) return packageCheck;

            using (_taskManager.StartTask(TaskSource, "ADD", zoneName))
            {
                try
                {
                    var dns = GetDNSServer(serviceId);
                    if (!dns.ZoneExists(zoneName))
                        dns.AddPrimaryZone(zoneName, new string[0], new string[0]);

                    var records = GetZoneTemplateRecords(packageId, zoneName, ignoreGlobalDNSRecords);
                    if (records.Count > 0)
                        dns.AddZoneRecords(zoneName, records.ToArray());

                    if (!addPackageItem)
                        return 0;

                    var itemId = _packageController.Value.AddPackageItem(new DnsZone
                    {
                        Name = zoneName,
                        PackageId = packageId,
                        ServiceId = serviceId
                    });
                    _taskManager.ItemId = itemId;
                    return itemId;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Puts back what AddZone gives a zone: creates it when the server lost it and adds the
        /// template records the zone is missing (records already there stay).
        /// </summary>
        public Task RepairZone(int packageId, int serviceId, string zoneName, bool ignoreGlobalDNSRecords)
        {
            using (_taskManager.StartTask(TaskSource, "REPAIR", zoneName))
            {
                try
                {
                    var dns = GetDNSServer(serviceId);
                    if (!dns.ZoneExists(zoneName))
                        dns.AddPrimaryZone(zoneName, new string[0], new string[0]);

                    var existing = dns.GetZoneRecords(zoneName) ?? new DnsRecord[0];
                    var missing = GetZoneTemplateRecords(packageId, zoneName, ignoreGlobalDNSRecords)
                        .Where(r => !existing.Any(e => e.RecordType == r.RecordType
                                                       && string.Equals(e.RecordName, r.RecordName, StringComparison.OrdinalIgnoreCase)
                                                       && string.Equals(e.RecordData, r.RecordData, StringComparison.OrdinalIgnoreCase)))
                        .ToArray();

                    if (missing.Length > 0)
                        dns.AddZoneRecords(zoneName, missing);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes the zone from its DNS service and its item from the space. Returns 0, a negative
        /// check code, or -1 when the item is not a DNS zone.
        /// </summary>
        public int DeleteZone(int zoneItemId)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (_packageController.Value.GetPackageItem(zoneItemId) is not DnsZone zone)
                return -1;

            using (_taskManager.StartTask(TaskSource, "DELETE", zone.Name, zoneItemId))
            {
                try
                {
                    var dns = GetDNSServer(zone.ServiceId);
                    if (dns.ZoneExists(zone.Name))
                        dns.DeleteZone(zone.Name);

                    _packageController.Value.DeletePackageItem(zoneItemId);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Makes zone records of the templates: in a record's name and data the tokens [host_name],
        /// [domain_name] and [ip] become the host name, the domain name and the record's IP (the
        /// external address of the template's IP address, else serviceIP). An A record with no data
        /// takes that IP; a template that still has no data is skipped.
        /// </summary>
        public List<DnsRecord> BuildDnsResourceRecords(List<GlobalDnsRecord> records, string hostName, string domainName, string serviceIP)
        {
            var result = new List<DnsRecord>();
            if (records == null)
                return result;

            foreach (var record in records)
            {
                var ip = !string.IsNullOrEmpty(record.ExternalIP) ? record.ExternalIP : serviceIP;
                var recordType = Enum.TryParse(record.RecordType, true, out DnsRecordType parsed) ? parsed : DnsRecordType.Other;

                var data = ReplaceTokens(record.RecordData, hostName, domainName, ip);
                if (string.IsNullOrEmpty(data) && (recordType == DnsRecordType.A || recordType == DnsRecordType.AAAA))
                    data = ip;
                if (string.IsNullOrEmpty(data))
                    continue;

                result.Add(new DnsRecord
                {
                    RecordType = recordType,
                    RecordName = ReplaceTokens(record.RecordName, hostName, domainName, ip) ?? string.Empty,
                    RecordData = data,
                    MxPriority = record.MxPriority,
                    SrvPriority = record.SrvPriority,
                    SrvWeight = record.SrvWeight,
                    SrvPort = record.SrvPort
                });
            }

            return result;
        }

        /// <summary>
        /// The IP addresses a text lists, separated by commas, semicolons or white space; parts
        /// that are no IP address are left out.
        /// </summary>
        public string[] GetIPAddressFromString(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return new string[0];

            return str.Split(new[] { ',', ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => global::System.Net.IPAddress.TryParse(s, out _))
                .ToArray();
        }

        #region Import

        /// <summary>
        /// Zones on the space's DNS service that no DNS zone item of that service holds yet.
        /// </summary>
        public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, ResourceGroups.Dns);
            if (serviceId == 0)
                return new List<string>();

            var zones = GetDNSServer(serviceId).GetZones() ?? new string[0];
            return zones
                .Where(zone => _packageController.Value.GetServiceItemsCountByNameAndServiceId(serviceId, ResourceGroups.Dns, zone, typeof(DnsZone)) == 0)
                .ToList();
        }

        /// <summary>
        /// Records a zone that the space's DNS service already holds as a DNS zone item of the space.
        /// </summary>
        public void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, ResourceGroups.Dns);
            if (serviceId == 0)
                return;

            _packageController.Value.AddPackageItem(new DnsZone
            {
                Name = itemName,
                PackageId = packageId,
                ServiceId = serviceId
            });
        }

        #endregion

        #region Backup

        /// <summary>
        /// Writes the zone's records (as the DNS server holds them) under a "records" element.
        /// </summary>
        public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
        {
            if (item is not DnsZone zone)
                return 0;

            var records = GetDNSServer(zone.ServiceId).GetZoneRecords(zone.Name) ?? new DnsRecord[0];

            writer.WriteStartElement("records");
            new XmlSerializer(typeof(DnsRecord[])).Serialize(writer, records);
            writer.WriteEndElement();
            return 0;
        }

        /// <summary>
        /// Brings a zone back from its backup: the zone is created on the service when missing, the
        /// backed-up records the zone lacks are added, and the item is recorded when the space does
        /// not hold it.
        /// </summary>
        public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName,
            int packageId, int serviceId, ResourceGroupInfo group)
        {
            if (itemType != typeof(DnsZone))
                return 0;

            var dns = GetDNSServer(serviceId);
            if (!dns.ZoneExists(itemName))
                dns.AddPrimaryZone(itemName, new string[0], new string[0]);

            var recordsNode = itemNode?.SelectSingleNode("records/ArrayOfDnsRecord");
            if (recordsNode != null)
            {
                using var reader = new StringReader(recordsNode.OuterXml);
                var records = (DnsRecord[])new XmlSerializer(typeof(DnsRecord[])).Deserialize(reader);
                var existing = dns.GetZoneRecords(itemName) ?? new DnsRecord[0];
                var missing = records
                    .Where(r => r.RecordType != DnsRecordType.SOA
                                && !existing.Any(e => e.RecordType == r.RecordType && e.RecordName == r.RecordName && e.RecordData == r.RecordData))
                    .ToArray();
                if (missing.Length > 0)
                    dns.AddZoneRecords(itemName, missing);
            }

            if (_packageController.Value.GetPackageItemByName(packageId, itemName, typeof(DnsZone)) == null)
            {
                _packageController.Value.AddPackageItem(new DnsZone
                {
                    Name = itemName,
                    PackageId = packageId,
                    ServiceId = serviceId
                });
            }

            return 0;
        }

        #endregion

        #region Suspension

        /// <summary>
        /// Takes the zone's records other than SOA and NS off the DNS server and keeps them, with the
        /// origin, in the item's SuspendedServiceItems row. A zone that is already suspended stays
        /// as it is. Returns 0, a negative check code, or -1 when the item is not a DNS zone.
        /// </summary>
        public int SuspendZone(int zoneItemId, ServiceItemSuspendOrigin origin = ServiceItemSuspendOrigin.System)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (_packageController.Value.GetPackageItem(zoneItemId) is not DnsZone zone)
                return -1;

            using (_taskManager.StartTask(TaskSource, "SUSPEND", zone.Name, zoneItemId))
            {
                try
                {
                    using var db = _dbContextFactory.Create();
                    if (db.SuspendedServiceItems.Any(s => s.ItemId == zoneItemId))
                        return 0;

                    var dns = GetDNSServer(zone.ServiceId);
                    var records = (dns.GetZoneRecords(zone.Name) ?? new DnsRecord[0])
                        .Where(r => r.RecordType != DnsRecordType.SOA && r.RecordType != DnsRecordType.NS)
                        .ToArray();

                    db.SuspendedServiceItems.Add(new SuspendedServiceItemsEntity
                    {
                        ItemId = zoneItemId,
                        SuspendOrigin = (byte)origin,
                        SuspendedDate = DateTime.UtcNow,
                        SuspendedByUserId = _securityContext.User?.UserId,
                        ProviderStateData = SerializeRecords(records)
                    });
                    db.SaveChanges();

                    if (records.Length > 0)
                        dns.DeleteZoneRecords(zone.Name, records);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Puts the records a suspension kept back on the DNS server and removes the suspension row.
        /// A zone that is not suspended stays as it is.
        /// </summary>
        public int ResumeZone(int zoneItemId)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (_packageController.Value.GetPackageItem(zoneItemId) is not DnsZone zone)
                return -1;

            using (_taskManager.StartTask(TaskSource, "RESUME", zone.Name, zoneItemId))
            {
                try
                {
                    using var db = _dbContextFactory.Create();
                    var suspended = db.SuspendedServiceItems.FirstOrDefault(s => s.ItemId == zoneItemId);
                    if (suspended == null)
                        return 0;

                    var records = DeserializeRecords(suspended.ProviderStateData);
                    if (records.Length > 0)
                        GetDNSServer(zone.ServiceId).AddZoneRecords(zone.Name, records);

                    db.SuspendedServiceItems.Remove(suspended);
                    db.SaveChanges();
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Paused while the zone is suspended, Running when its DNS service holds it, Unknown when
        /// the item is no zone or the service does not hold it.
        /// </summary>
        public DnsZoneState GetZoneState(int zoneItemId)
        {
            if (_packageController.Value.GetPackageItem(zoneItemId) is not DnsZone zone)
                return DnsZoneState.Unknown;

            using (var db = _dbContextFactory.Create())
            {
                if (db.SuspendedServiceItems.Any(s => s.ItemId == zoneItemId))
                    return DnsZoneState.Paused;
            }

            return GetDNSServer(zone.ServiceId).ZoneExists(zone.Name) ? DnsZoneState.Running : DnsZoneState.Unknown;
        }

        /// <summary>
        /// The states of the space's zones among zoneItemIds (the DNS zone items of the group in the
        /// space); ids that are not such items are left out.
        /// </summary>
        public Dictionary<int, DnsZoneState> GetZoneStates(int packageId, string groupName, int[] zoneItemIds)
        {
            var result = new Dictionary<int, DnsZoneState>();
            if (zoneItemIds == null || zoneItemIds.Length == 0)
                return result;

            var zones = _packageController.Value.GetPackageItemsByType(packageId, groupName, typeof(DnsZone))
                .Where(item => zoneItemIds.Contains(item.Id))
                .ToList();
            if (zones.Count == 0)
                return result;

            HashSet<int> suspended;
            using (var db = _dbContextFactory.Create())
            {
                var ids = zones.Select(z => z.Id).ToList();
                suspended = db.SuspendedServiceItems.Where(s => ids.Contains(s.ItemId)).Select(s => s.ItemId).ToHashSet();
            }

            foreach (var byService in zones.GroupBy(z => z.ServiceId))
            {
                var serverZones = new HashSet<string>(GetDNSServer(byService.Key).GetZones() ?? new string[0], StringComparer.OrdinalIgnoreCase);
                foreach (var zone in byService)
                {
                    result[zone.Id] = suspended.Contains(zone.Id)
                        ? DnsZoneState.Paused
                        : serverZones.Contains(zone.Name) ? DnsZoneState.Running : DnsZoneState.Unknown;
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// The global record templates that apply to the space (none when ignored), built for the
        /// zone.
        /// </summary>
        private List<DnsRecord> GetZoneTemplateRecords(int packageId, string zoneName, bool ignoreGlobalDNSRecords)
        {
            if (ignoreGlobalDNSRecords)
                return new List<DnsRecord>();

            return BuildDnsResourceRecords(_serverController.Value.GetDnsRecordsTotal(packageId), string.Empty, zoneName, string.Empty);
        }

        private static string ReplaceTokens(string text, string hostName, string domainName, string ip)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return text
                .Replace(HostNameToken, hostName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                .Replace(DomainNameToken, domainName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                .Replace(IpToken, ip ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private static string SerializeRecords(DnsRecord[] records)
        {
            using var writer = new StringWriter();
            new XmlSerializer(typeof(DnsRecord[])).Serialize(writer, records);
            return writer.ToString();
        }

        private static DnsRecord[] DeserializeRecords(string data)
        {
            if (string.IsNullOrEmpty(data))
                return new DnsRecord[0];

            using var reader = new StringReader(data);
            return (DnsRecord[])new XmlSerializer(typeof(DnsRecord[])).Deserialize(reader);
        }
    }
}
