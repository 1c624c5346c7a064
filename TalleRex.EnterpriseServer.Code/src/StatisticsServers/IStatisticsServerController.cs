/*
 * Declares the contract for statistics sites in a package. It provides a proxy per statistics
 * service, paged and listed site queries, site add, update and delete with a separate login
 * lookup, and XML-based backup, restore and import of service items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.StatisticsServers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.StatisticsServers;

/// <summary>
/// Configures, manages, and imports/exports statistics server sites and credentials, including backup and restore operations.
/// </summary>
public interface IStatisticsServerController
{
    /// <summary>
    /// Returns a proxy for the statistics service given by serviceId, and GetServers takes the same
    /// id.
    /// </summary>
    StatisticsServerProxy GetStatisticsServer(int serviceId);
    DataSet GetRawStatisticsSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    List<StatsSite> GetStatisticsSites(int packageId, bool recursive);

    StatsServer[] GetServers(int serviceId);

    StatsSite GetSite(int itemId);
    /// <summary>
    /// Site login details have their own call, keyed by the same itemId as GetSite.
    /// </summary>
    StatsSiteLogin GetSiteLogin(int itemId);
    int AddSite(StatsSite item);
    int UpdateSite(StatsSite item);
    int DeleteSite(int itemId);

    List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
    void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
    int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
    int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
}
