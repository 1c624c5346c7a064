/*
 * Declares the contract for statistics-site operations on the enterprise server. It covers lookup
 * of a statistics server and its servers by service id, paged raw listings, and site add, update
 * and delete, each returning an int. It also covers import, backup and restore of items. It holds
 * only declarations, so behavior comes from the implementing class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.Statistics;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    public interface IStatisticsServerController
    {
        StatisticsServer GetStatisticsServer(int serviceId);
        /// <summary>
        /// The listing takes an optional filter column and value, a sort column, and a window given
        /// by startRow and maximumRows. It returns an untyped DataSet rather than StatsSite
        /// objects.
        /// </summary>
        DataSet GetRawStatisticsSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<StatsSite> GetStatisticsSites(int packageId, bool recursive);
        StatsServer[] GetServers(int serviceId);
        StatsSite GetSite(int itemId);
        int AddSite(StatsSite item);
        int UpdateSite(StatsSite item);
        int DeleteSite(int itemId);
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
    }
}
