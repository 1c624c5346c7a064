/*
 * Declares the DNS zone operations a controller provides. It creates and removes zones for a
 * package on a given service, and turns global record templates into concrete records for a host
 * and domain. It pulls external IP addresses out of text and lists, imports, backs up and restores
 * provider items for import and export.
 */
using System;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Xml;
using ARSoft.Tools.Net;
using LukeSkywalker.IPNetwork;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Common;
using TalleRex.Core.Common.Common.DomainAvailabelService;
using TalleRex.Core.Common.Interfaces;
using TalleRex.Core.Common.Providers.Attributes;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.DomainRegistrar;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Utils;
using TalleRex.CoreTemplates.UI;
using TalleRex.EnterpriseServer.Code;
using TalleRex.Providers;
using TalleRex.Providers.DNS;
using WhoisClient;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.MicrosoftDomain;

namespace TalleRex.EnterpriseServer
{
    public  interface IDnsServerController
    {
        int AddZone(int packageId, int serviceId, string zoneName);
        /// <summary>
        /// Unlike the three-argument overload, this one lets the caller say whether the zone is
        /// also added as a package item and whether global DNS records are skipped.
        /// </summary>
        int AddZone(int packageId, int serviceId, string zoneName, bool addPackageItem, bool ignoreGlobalDNSRecords);
        /// <summary>
        /// Identifies the zone by its item ID rather than by zone name, and reports the outcome as
        /// an int.
        /// </summary>
        int DeleteZone(int zoneItemId);
        /// <summary>
        /// Combines the global record templates with the given host name, domain name and service
        /// IP, and returns the resulting DnsRecord list.
        /// </summary>
        List<DnsRecord> BuildDnsResourceRecords(List<GlobalDnsRecord> records,
            string hostName, string domainName, string serviceIP);
        /// <summary>
        /// Returns one string per address found in the input text.
        /// </summary>
        string[] GetExternalIPAddressesFromString(string str);

        #region Import/Export support

        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);

        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);

        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);

        /// <summary>
        /// Receives both the saved XML node and the target package, service and item IDs, so a
        /// restored item can be placed into a different package than it came from.
        /// </summary>
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);

        #endregion
    }
}
